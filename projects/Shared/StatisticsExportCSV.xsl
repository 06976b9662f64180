<?xml version="1.0" encoding="utf-8"?>
<!-- The statistics export (StatisticsExport, export type STATS) turns its userstatslist through this
     stylesheet: a header, then a line for each user and exported statistic, with fields separated by ';'. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text" />
  <xsl:template match="/userstatslist">
    <xsl:text>PersonalId;Lastname;Firstname;DateFrom;DateTo;Statistic;StatSum;StatCount&#10;</xsl:text>
    <xsl:for-each select="userstat">
      <xsl:value-of select="concat(user/@personalid, ';', user/@lastname, ';', user/@name, ';', substring(datefrom, 1, 10), ';', substring(dateto, 1, 10), ';', statisticsum/@name, ';', statisticsum/@statsum, ';', statisticsum/@statcount)" />
      <xsl:text>&#10;</xsl:text>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>

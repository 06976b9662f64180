/*
 * Describes a stored SQL report whose parameter names and column widths exist in two forms: a
 * semicolon-joined string that carries the Property attribute, and a string list written as XML
 * elements. GetFromThis copies the report and fills whichever form is missing from the other,
 * using the private split and join helpers, so the copy carries both forms.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain
{
    [XmlRoot("SQLReport")]
    [DBTable]
    public class SQLReport : FentevoObject
    {	    
        [XmlElement("sqlreportname")]
        [Property]
        public string SQLReportName { get; set; }

        [XmlElement("description")]
        [Property]
        public string Description { get; set; }

        [XmlElement("sqlstatement")]
        [Property(ColumnType = "StringClob")]
        public string SQLStatement { get; set; }

        [XmlElement("landscape")]
        public bool Landsacpe { get; set; }

        [XmlIgnoreElement]
        [Property]
        public string SQLParameters { get; set; }

        [XmlElement("sqlparameter")]
        public List<string> SQLParameter { get; set; }

        [XmlIgnoreElement]
        [Property]
        public string ColumnsWidths { get; set; }

        [XmlElement("columnswidths")]
        public List<string> ColumnsWidth { get; set; }

        [XmlElement]
        [Property]
        public FileFormat OutputFormat { get; set; }

        /// <summary>
        /// Takes a shallow MemberwiseClone, so a list left untouched below is shared with this
        /// instance. The string form wins when present. A non-null SQLParameters, even an empty
        /// one, replaces the list. ColumnsWidths must also be non-empty to win, so an empty
        /// ColumnsWidths is rebuilt from ColumnsWidth instead.
        /// </summary>
        public SQLReport GetFromThis()
        {
            SQLReport newSQLReport = new SQLReport();
            newSQLReport = (SQLReport)this.MemberwiseClone();

            if (newSQLReport.SQLParameters != null)
            {
                newSQLReport.SQLParameter = getParameterListFromString(SQLParameters);
            }
            else if (newSQLReport.SQLParameter != null)
            {
                newSQLReport.SQLParameters = getParameterStringFromList(SQLParameter);
            }
            if (newSQLReport.ColumnsWidths != null && newSQLReport.ColumnsWidths != "")
            {
                newSQLReport.ColumnsWidth = getParameterListFromString(newSQLReport.ColumnsWidths);
            }
            else if (newSQLReport.ColumnsWidth != null)
            {
                newSQLReport.ColumnsWidths = getParameterStringFromList(newSQLReport.ColumnsWidth);
            }


            return newSQLReport;
        }

        /// <summary>
        /// Splits on ';', trims each piece and drops empty ones, so a null or empty input yields an
        /// empty list. Example: "a; b;;c" adds a, then b, skips the empty piece, and the tail "c"
        /// is added after the loop. With "a;" the input ends with the delimiter, so finalEndList is
        /// false and no tail is read.
        /// </summary>
        private List<string> getParameterListFromString(string paramString)
        {
            var parametersFinalList = new List<string>();
            
            
            if (paramString != null && paramString != "")
            {
                var finalEndList = true;

                while (true)
                {
                    var indexOfDelimeter = paramString.IndexOf(';');

                    if (indexOfDelimeter >= 0)
                    {
                        var targetString = paramString.Substring(0, indexOfDelimeter).Trim();

                        if (targetString != "")
                            parametersFinalList.Add(targetString);
                        
                        indexOfDelimeter++;

                        if (indexOfDelimeter < paramString.Length)
                        {
                            paramString = paramString.Substring(indexOfDelimeter, paramString.Length - indexOfDelimeter);
                        }
                        else
                        {
                            finalEndList = false;
                            break;
                        }
                    }
                    else
                        break;
                }

                if (finalEndList)
                {
                    string targetEndString = paramString.Trim();
                    if (targetEndString != "")
                        parametersFinalList.Add(targetEndString);
                }
            }
            return parametersFinalList;
        }

        /// <summary>
        /// Joins the items by appending ';' after each one and then dropping the last character: a
        /// and b give "a;b;" and then "a;b". A null or empty list gives "". Empty items survive
        /// here but are dropped when the string is split back.
        /// </summary>
        private string getParameterStringFromList(List<string> parametersList)
        {
            var parameterString = "";

            if (parametersList != null)
            {
                foreach (var parameter in parametersList)
                {
                    parameterString = parameterString + parameter + ";";
                }
            }

            if (parameterString.Length > 0)
                parameterString = parameterString.Substring(0, parameterString.Length - 1);

            return parameterString;
        }

    }
}

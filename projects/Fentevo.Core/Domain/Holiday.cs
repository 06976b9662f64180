/*
 * Stores a named holiday date, either fixed to one day or recurring every year. It answers whether
 * the holiday falls on a given date or within an inclusive range.
 */
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
  [XmlRoot( "holiday" )]
  [DBTable]
  public class Holiday : FentevoObject
  { 
    [XmlAttribute( "date" )]
    [Property]
    public DateTime HolidayDate { get; set; }

    [XmlAttribute( "name" )]
    [Property]
    public string Name { get; set; }

    [XmlAttribute( "recurring" )]
    [Property( Default = "0" )]
    public bool Recurring { get; set; }

    public bool IsValid(DateTime date)
    {
      // Recurring holidays compare only month and day, so a recurring 29 February matches only in
      // leap years; the time of day is ignored in both branches.
      if(Recurring)
        return (this.HolidayDate.Month == date.Month) && (this.HolidayDate.Day == date.Day);
      else
        return this.HolidayDate.Date == date.Date;
    }

    public bool IsValid( DateTime dateFrom, DateTime dateTo )
    {
      // Within one year, the month and day must lie inclusively between the ends. Ranges spanning
      // more than one year boundary always match. Crossing one boundary matches either tail; for
      // 20 Dec to 5 Jan, 1 Jan matches but 1 Jul does not.
      if( Recurring )
        if( dateFrom.Year == dateTo.Year )
          return
            (this.HolidayDate.Month > dateFrom.Month || (this.HolidayDate.Month == dateFrom.Month && this.HolidayDate.Day >= dateFrom.Day)) &&
            (this.HolidayDate.Month < dateTo.Month || (this.HolidayDate.Month == dateTo.Month && this.HolidayDate.Day <= dateTo.Day));
        else if( dateTo.Year - dateFrom.Year > 1 )
          return true;
        else
          return (this.HolidayDate.Month > dateFrom.Month || (this.HolidayDate.Month == dateFrom.Month && this.HolidayDate.Day >= dateFrom.Day)) ||
            (this.HolidayDate.Month < dateTo.Month || (this.HolidayDate.Month == dateTo.Month && this.HolidayDate.Day <= dateTo.Day));
      else
        return (this.HolidayDate.Date >= dateFrom.Date && this.HolidayDate.Date <= dateTo.Date);
    }
  }
}

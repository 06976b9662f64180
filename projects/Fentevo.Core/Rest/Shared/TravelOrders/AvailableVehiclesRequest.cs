/*
 * Describes a vehicle availability query as a list of days, each a date string with its own start
 * and end times, plus a flag for including the last user.
 */
using System;
using System.Collections.Generic;

namespace Fentevo.Rest.Shared.TravelOrders
{    
  public class AvailableVehiclesRequest
    {
        public AvailableVehiclesRequest()
        {
        }

        public bool IncludeLastUser { get; set; }

        /// <summary>
        /// Neither this list nor DailyPeriod.Periods is created by a constructor, so both are null
        /// unless set by the caller or deserializer.
        /// </summary>
        public List<DailyPeriod> Periods { get; set; }
    }
  public class DailyPeriod
  {
      public DailyPeriod()
      {
      }

      public string Date { get; set; }

      public List<Period> Periods { get; set; }
  }

  public class Period
  {
      public Period()
      {
      }

      public DateTime Start { get; set; }

      public DateTime End { get; set; }

  }  
}

/*
 * Stores one link between a region id and a holiday id, and each of the two columns declares its
 * own named index.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Fentevo.DomainMapper;
using PelmeRia;    

namespace Fentevo.Domain
{
    [DBTable]
    public class RegionHoliday : FentevoObject
    {
		[Property(Index = "IX_RegionHolidays_RegionId")]
        public int RegionId { get; set;}

        [Property(Index = "IX_RegionHolidays_HolidayId")]
        public int HolidayId { get; set;}
    }
}

/*
 * One row of a vehicle report: travel order number, vehicle name and registration plate, a
 * person's last and first name, initial and final mileage, and begin and end dates.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.Models.DTO
{
    public class VehicleReportLine
    {
        public int TravelOrderNumber { get; set; } = 0;
        public string VehicleName { get; set; }
        public string VehicleRegistrationPlate { get; set; }
        public string LastAndFirstName { get; set; }
        /// <summary>
        /// The number and mileage fields default to zero and both dates to DateTime.MinValue.
        /// </summary>
        public int InitialMileage { get; set; } = 0;
        public int FinalMileage { get; set; } = 0;
        public DateTime DateBegin { get; set; } = DateTime.MinValue;
        public DateTime DateEnd { get; set; } = DateTime.MinValue;
    }
}

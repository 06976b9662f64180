/*
 * Input for one vehicle: a name, a registration plate, the last mileage, optional registration and
 * service dates, and an IncludeLastUser flag.
 */
using System;

namespace Fentevo.Rest.Shared.TravelOrders
{
    public class VehiclesRequest
    {
        public int Id { set; get; }
        public string Name { set; get; }
        public string RegistrationPlate { set; get; }
        public int LastMileage { set; get; }
        public DateTime? RegistrationDate { set; get; }
        public DateTime? ServiceDate { set; get; }
        public bool IncludeLastUser { set; get; }
    }
}

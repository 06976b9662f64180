/*
 * Input describing one travel order: its number and state, the owning user, lists of destinations
 * and expenses, and the vehicle, transport type, mileage, distance, cost and granted advance with
 * the date it was received.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain;

namespace Fentevo.Rest.Shared.TravelOrders
{
    public class TravelOrderRequest
    {

        public int Id { set; get; }
        public int? TravelOrderNumber { set; get; }
        public TravelOrderStates TravelOrderState { set; get; }
        public int UserId { get; set; }
        /// <summary>
        /// No constructor initializes these lists, so they stay null when a request leaves them
        /// out.
        /// </summary>
        public List<TravelOrderDestination> TravelOrderDestinations { set; get; }
        public List<TravelOrderExpense> TravelOrderExpenses { set; get; }



        public int? VehicleId { get; set; }
        public string Vehicle { get; set; }
        public TransportTypesEnum TransportTypeId { set; get; }
        public int? DistanceTraveled { get; set; }
        public int? InitialMileage { get; set; }
        public int? FinalMileage { get; set; }
        public decimal? Cost { get; set; }
        public decimal? GrantedAdvance { get; set; }
        public DateTime? GrantedAdvanceReceivedDate { get; set; }

    }
}

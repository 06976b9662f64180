/*
 * Static data access for the daily allowance settings that TravelOrderCalculation uses for country
 * code SI. Every read, write and delete goes to the shared FentevoObjectCollection store for
 * DailyAllowanceSlo. Add and Update copy the same seven value fields from a
 * DailyAllowancesSloRequest onto a domain object and save it. UpdateSave stores an object the
 * caller has already built. TravelOrderCalculation reads every entry through GetAll and keeps only
 * the one with the latest ValidFrom.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;
using System.Collections.Generic;
using Fentevo.Rest.Shared.TravelOrders;

namespace Fentevo.Application.Repositories;

public static class DailyAllowanceSloRepository
{
    public static List<DailyAllowanceSlo> GetAll()
    {
        return FentevoObjectCollection<DailyAllowanceSlo>.GetAll();
    }
    
    public static DailyAllowanceSlo Get(int id)
    {
        return FentevoObjectCollection<DailyAllowanceSlo>.GetIfSet(id);
    }
    
    /// <summary>
    /// Builds a new object from the request without using request.Id and returns the id that Save
    /// reports.
    /// </summary>
    public static int Add(DailyAllowancesSloRequest request)
    {
        var newObject = new DailyAllowanceSlo()
        {
            ReducedAllowanceAmount = request.ReducedAllowanceAmount,
            HalfAllowanceAmount = request.HalfAllowanceAmount,
            FullAllowanceAmount = request.FullAllowanceAmount,
            HalfAllowanceReducedPercentageForIncludedBreakfast = request.HalfAllowanceReducedPercentageForIncludedBreakfast,
            FullAllowanceReducedPercentageForIncludedBreakfast = request.FullAllowanceReducedPercentageForIncludedBreakfast,
            CostPerKmForPrivateVehicle = request.CostPerKmForPrivateVehicle,
            ValidFrom = request.ValidFrom
        };
        
        // The 0 start value is always replaced by Save's result on the next line.
        int newId = 0;
        newId = FentevoObjectCollection<DailyAllowanceSlo>.Save(newObject);
        return newId;
    }
    
    /// <summary>
    /// Saves the given object as is, with no copying from a request, and returns the id from Save.
    /// </summary>
    public static int UpdateSave(DailyAllowanceSlo w)
    {
        int resultId = 0;
        resultId = FentevoObjectCollection<DailyAllowanceSlo>.Save(w);
        return resultId;
    }
    
    /// <summary>
    /// Deletes only when the lookup yields an object, so an unknown id is ignored without error.
    /// </summary>
    public static void Delete(int id)
    {
        var existingObject = FentevoObjectCollection<DailyAllowanceSlo>.GetIfSet(id);
        if (existingObject != null)
        {
            FentevoObjectCollection<DailyAllowanceSlo>.Delete(existingObject);
        }
    }
    
    /// <summary>
    /// Looks up the object by request.Id and overwrites all seven value fields. If no object is
    /// found, nothing is saved and no error is raised.
    /// </summary>
    public static void Update(DailyAllowancesSloRequest request)
    {
        var existingObject = FentevoObjectCollection<DailyAllowanceSlo>.GetIfSet(request.Id);
        if (existingObject != null)
        {
            existingObject.ReducedAllowanceAmount = request.ReducedAllowanceAmount;
            existingObject.HalfAllowanceAmount = request.HalfAllowanceAmount;
            existingObject.FullAllowanceAmount = request.FullAllowanceAmount;
            existingObject.HalfAllowanceReducedPercentageForIncludedBreakfast = request.HalfAllowanceReducedPercentageForIncludedBreakfast;
            existingObject.FullAllowanceReducedPercentageForIncludedBreakfast = request.FullAllowanceReducedPercentageForIncludedBreakfast;
            existingObject.CostPerKmForPrivateVehicle = request.CostPerKmForPrivateVehicle;
            existingObject.ValidFrom = request.ValidFrom;
            
            FentevoObjectCollection<DailyAllowanceSlo>.Save(existingObject);
        }
    }
}

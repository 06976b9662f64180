/*
 * Loads, saves and deletes travel orders with their destinations, daily allowances and expenses
 * through the static map classes. A read builds an order in layers. First comes the order row,
 * then its destinations by start date, then each destination's daily allowances by date, then its
 * expenses. Display fields such as state name, employee, first date and combined purposes are
 * filled from user, department and cached company and purpose lookups. Deletion removes children
 * before the order row, and saving writes only through TravelOrderMap.
 */
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Translations;
using Fentevo.Domain.Shared;
using Fentevo.DomainMaps;
using Fentevo.DAL;
using Fentevo.Rest.Shared.TravelOrders;
using Fentevo.Application.Managers;
using Fentevo.Models.DTO;

namespace Fentevo.Application.Repositories;

public static class TravelOrdersRepository
{
    public static List<TravelOrder> GetTravelOrders(string language)
    {
        // The filter has no WHERE clause, so every order is selected and only sorted.
        var where = $" ORDER BY TravelOrderNumber";
        var travelOrders = TravelOrderMap.SelectAllWhere(where);

        foreach (var travelOrder in travelOrders)
        {
            // Enum.GetName gives null for a value outside TravelOrderStates, and
            // TranslateTravelOrderState then falls back to an empty string.
            travelOrder.TravelOrderStateName = TranslateTravelOrderState(Enum.GetName(typeof(TravelOrderStates), travelOrder.TravelOrderState), language);

            // Each order costs one destination query plus one allowance query per destination,
            // then one expense query and a user lookup.
            travelOrder.TravelOrderDestinations = GetTravelOrderDestinationsForId(travelOrder.Id);
            // Orders without destinations keep FirstDate and CombinedTravelPurposes unset.
            if (travelOrder.TravelOrderDestinations != null && travelOrder.TravelOrderDestinations.Count > 0)
            {
                travelOrder.FirstDate = travelOrder.TravelOrderDestinations.Min(d => d.DateBegin);
                // Each destination becomes "company (purpose)". The free-text Purpose wins over
                // the cached TravelPurpose name, and with neither only the company name is used.
                // Entries are joined with ", ".
                travelOrder.CombinedTravelPurposes = string.Join(", ", travelOrder.TravelOrderDestinations.Select(d =>
                {
                    if(d.Purpose == null || d.Purpose.Length == 0)
                    {
                        if (d.TravelPurposeId != null)
                        {
                            // A company or purpose missing from the cache gives a null name, which
                            // concatenates as empty, e.g. " (purpose)".
                            return FentevoObjectCollection<Company>.GetIfSet(d.CompanyId)?.Name + " (" + FentevoObjectCollection<TravelPurpose>.GetIfSet(d.TravelPurposeId.Value)?.Name + ")";
                        }
                        else
                            return FentevoObjectCollection<Company>.GetIfSet(d.CompanyId)?.Name;
                    }
                    else
                    {
                        return FentevoObjectCollection<Company>.GetIfSet(d.CompanyId)?.Name + " (" + d.Purpose + ")";
                    } 
                }));
            }

            travelOrder.TravelOrderExpenses = TravelExpensesRepository.GetTravelExpensesForTravelOrderId(travelOrder.Id);

            var user = UsersRepository.GetUser(travelOrder.UserId);
            if (user != null)
            {
                travelOrder.LastAndFirstName = user.LastAndFirstName;
                // Department stays null when the department lookup finds nothing.
                travelOrder.Department = DepartmentsRepository.Get(user.DepartmentId)?.Name;
            }
        }

        return travelOrders;
    }

    /// <summary>
    /// One line for each travel order made with the vehicle whose destinations meet the period:
    /// number, vehicle, employee, mileages, the first start and the last end of its destinations.
    /// Orders without destinations are left out.
    /// </summary>
    public static List<VehicleReportLine> GetTravelOrdersForVehicleReport(int vehicleId, DateTime fromTime, DateTime toTime)
    {
        var parameters = new List<DbMapParameter> { DBManager.MakeDbMapParameter("vehicleId", System.Data.DbType.Int32, vehicleId) };
        // DBManager.DbParamChar supplies the parameter prefix, so the vehicleId parameter above
        // binds here.
        var travelOrders = TravelOrderMap.SelectAllWhere($"WHERE VehicleId = {DBManager.DbParamChar}vehicleId ORDER BY TravelOrderNumber", parameters);
        // The vehicle is looked up once for all lines. If it is not cached, each line falls back
        // to the order's own Vehicle text and has no plate.
        Vehicle vehicle = FentevoObjectCollection<Vehicle>.GetIfSet(vehicleId);

        var lines = new List<VehicleReportLine>();
        foreach (var travelOrder in travelOrders)
        {
            var destinations = GetTravelOrderDestinationsForId(travelOrder.Id);
            if (destinations == null || destinations.Count == 0) continue;
            DateTime dateBegin = destinations.Min(d => d.DateBegin);
            DateTime dateEnd = destinations.Max(d => d.DateEnd);
            // Keeps orders whose destination span touches the period, inclusive at both ends. E.g.
            // span 3rd–5th against period 5th–10th: dateEnd equals fromTime, so the order is kept.
            if (dateBegin > toTime || dateEnd < fromTime) continue;

            lines.Add(new VehicleReportLine
            {
                TravelOrderNumber = travelOrder.TravelOrderNumber ?? 0,
                VehicleName = vehicle?.Name ?? travelOrder.Vehicle,
                VehicleRegistrationPlate = vehicle?.RegistrationPlate,
                LastAndFirstName = UsersRepository.GetUser(travelOrder.UserId)?.LastAndFirstName,
                InitialMileage = travelOrder.InitialMileage ?? 0,
                FinalMileage = travelOrder.FinalMileage ?? 0,
                DateBegin = dateBegin,
                DateEnd = dateEnd,
            });
        }
        return lines;
    }

    private static string TranslateTravelOrderState(string stateName, string language)
    {
        // The key is "pn_" plus the lower-cased state name, and the state name itself is the
        // fallback text. A null name gives key "pn_" and fallback "".
        return TranslationManager.Translate("pn_" + stateName?.ToLower(), stateName ?? "", language);
    }

    /// <summary>
    /// Returns the destinations of one order sorted by DateBegin, each carrying its daily
    /// allowances fetched by a further query.
    /// </summary>
    public static List<TravelOrderDestination> GetTravelOrderDestinationsForId(int id)
    {
        // The ":id" placeholder binds to the parameter named "id" below.
        string where = $"WHERE TravelOrderId =:id";
        var parameters = new List<DbMapParameter>
        {
            new()
            {
                Name = "id",
                ParamType = System.Data.DbType.Int32,
                Value = id
            }
        };


        where += $" ORDER BY DateBegin";

        var travelList = TravelOrderDestinationMap.SelectAllWhere(where, parameters);
        
        foreach (var travelOrderDestination in travelList)
        {
            travelOrderDestination.TravelOrderDailyAllowances = GetTravelOrderDailyAllowancesForId(travelOrderDestination.Id);
        }
        return travelList;
    }
    /// <summary>
    /// Returns the daily allowances of one destination, sorted by Date.
    /// </summary>
    public static List<TravelOrderDailyAllowance> GetTravelOrderDailyAllowancesForId(int id)
    {
        string where = $"WHERE TravelOrderDestinationId =:id";
        var parameters = new List<DbMapParameter>
        {
            new()
            {
                Name = "id",
                ParamType = System.Data.DbType.Int32,
                Value = id
            }
        };
        where += $" ORDER BY Date";

        var list = TravelOrderDailyAllowanceMap.SelectAllWhere(where, parameters);
        return list;
    }

    /// <summary>
    /// Copies the request into a new TravelOrder. Display fields such as state name or employee are
    /// not set on the returned object.
    /// </summary>
    public static TravelOrder SaveTravelOrder(TravelOrderRequest request)
    {
        // The advance received date is dropped whenever GrantedAdvance is 0.
        var travelOrder = new TravelOrder
        {
            Id = request.Id,
            TravelOrderNumber = request.TravelOrderNumber,
            TravelOrderState = request.TravelOrderState,
            UserId = request.UserId,
            TravelOrderDestinations = request.TravelOrderDestinations,
            VehicleId = request.VehicleId,
            Vehicle = request.Vehicle,
            TransportTypeId = request.TransportTypeId,
            DistanceTraveled = request.DistanceTraveled,
            InitialMileage = request.InitialMileage,
            FinalMileage = request.FinalMileage,
            Cost = request.Cost,
            GrantedAdvance = request.GrantedAdvance,
            GrantedAdvanceReceivedDate = request.GrantedAdvance == 0 ? null : request.GrantedAdvanceReceivedDate,
        };

        if (travelOrder.Id == 0)
        {
            // Id 0 marks a new order, and the id returned by Insert is stored so the caller gets
            // it back.
            travelOrder.Id = TravelOrderMap.Insert(travelOrder);
        }
        else
        {
            TravelOrderMap.Update(travelOrder);
        }

        return travelOrder;
    }

    /// <summary>
    /// Unlike GetTravelOrders, this uses the configured default language rather than a caller's. It
    /// fills EmployeeName and EmployeeAddress instead of LastAndFirstName and Department.
    /// </summary>
    public static TravelOrder? GetTravelOrderById(int travelOrderId)
    {
        var travelOrder = TravelOrderMap.Select(travelOrderId);
        var language = CodeksConfigManager.codeksDefaultLanguage;
        travelOrder.TravelOrderStateName = TranslateTravelOrderState(Enum.GetName(typeof(TravelOrderStates), travelOrder.TravelOrderState), language);

        var user = UsersRepository.GetUser(travelOrder.UserId);
        if (user != null)
        {
            travelOrder.EmployeeName = user.LastAndFirstName;
            // The address is the user's permanent residence from their details, and is read only
            // when the user exists.
            var userDetails = UserDetailsRepository.GetForUser(travelOrder.UserId);
            if (userDetails != null)
            {
                travelOrder.EmployeeAddress = userDetails.PermanentResidence;
            }

        }

        travelOrder.TravelOrderDestinations = GetTravelOrderDestinationsForId(travelOrder.Id);
        if (travelOrder.TravelOrderDestinations != null && travelOrder.TravelOrderDestinations.Count > 0)
        {
            travelOrder.FirstDate = travelOrder.TravelOrderDestinations.Min(d => d.DateBegin);
            // Purposes here leave out company names. A destination with neither text nor purpose
            // id adds an empty entry, e.g. "A, , B".
            travelOrder.CombinedTravelPurposes = string.Join(", ", travelOrder.TravelOrderDestinations.Select(d =>
            {
                if (d.Purpose == null || d.Purpose.Length == 0)
                {
                    if (d.TravelPurposeId != null)
                    {
                        return FentevoObjectCollection<TravelPurpose>.GetIfSet(d.TravelPurposeId.Value)?.Name;
                    }
                    else
                        return "";
                }
                else
                {
                    return d.Purpose;
                }
            }));
        }

        travelOrder.TravelOrderExpenses = TravelExpensesRepository.GetTravelExpensesForTravelOrderId(travelOrder.Id);

        return travelOrder;
    }

    /// <summary>
    /// Removes an order and everything under it, children first.
    /// </summary>
    public static void DeleteTravelOrder(int travelOrderId)
    {
        // The integer id is written into the filter text, with no bound parameter.
        var where = $"WHERE TravelOrderId = {travelOrderId.ToString()}";
        // Destination ids are read before any delete because allowances are found only through
        // them.
        var destinations = GetTravelOrderDestinationsForId(travelOrderId);
        foreach (var destination in destinations)
        {
            var where2 = $"WHERE TravelOrderDestinationId = {destination.Id.ToString()}";
            TravelOrderDailyAllowanceMap.DeleteAllWhere(where2);
        }
        TravelOrderDestinationMap.DeleteAllWhere(where);
        TravelOrderExpenseMap.DeleteAllWhere(where);
        where = $"WHERE Id = {travelOrderId.ToString()}";
        TravelOrderMap.DeleteAllWhere(where);
    }

    public static int? GetNextTravelOrderNumber()
    {
        // Loads every order sorted by number, highest first, just to read the top one.
        var list = TravelOrderMap.SelectAll("ORDER BY TravelOrderNumber DESC");
        if (list.Count == 0)
        {
            return 1;
        }

        if (list[0].TravelOrderNumber == null)
        {
            return 1;
        }
        // Next number is one above the highest, e.g. 41 gives 42. It is 1 when there are no orders
        // or the top row has no number.
        return list[0].TravelOrderNumber + 1;
    }
}

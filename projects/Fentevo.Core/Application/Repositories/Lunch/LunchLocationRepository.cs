/*
 * Manages lunch locations and their setup: which places are flagged as lunch locations, which
 * timetables and intervals they are linked to, their settings, and lunch menu types and menu
 * groups. Every method is static and reloads data from the domain collections, repositories and
 * the LunchPlaceData, LunchMenuType and LunchMenuGroup maps on each call, so nothing is kept
 * between calls. The place-timetable links in LunchPlaceData drive the interval lookups, and the
 * place settings drive the ordering deadline. Menu groups tie a place, an interval and a menu type
 * together, and a menu type cannot be deleted while any group refers to it.
 */
using System.Data;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.Lunch;
using Fentevo.DomainMaps;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories.Lunch;

public class LunchLocationRepository {

    /// <summary>
    /// Loads every Place and keeps those whose isLunchLocation flag is set.
    /// </summary>
    public static List<Place> GetAllLunchLocations() {
        List<Place> list = new List<Place>();
        list = DomainMapper.FentevoObjectCollection<Place>.GetAll().Where(p => p.isLunchLocation).ToList();
        return list;
    }

    /// <summary>
    /// A lunch location is kept when any access returned for the user at the current time has that
    /// place's id. Place order follows GetAllLunchLocations.
    /// </summary>
    public static List<Place> GetUserLunchLocations(int userId) {
        List<Place> list = new List<Place>();
        List<Place> placeList = GetAllLunchLocations();
        List<Access> accesses = AccessGroupsRepository.GetAccessesForUser(userId, null, DateTime.Now, null, false);
        foreach (var place in placeList) {
            Access? userAccess = accesses.Where(ac => ac.PlaceId == place.Id).FirstOrDefault();
            if (userAccess != null) {
                list.Add(place);
            }
        }
        return list;
    }
    
    public static List<Place> GetLunchPlacesForSupplier(int supplierId) {
        List<Place> list = new List<Place>();
        List<Place> supplierList = new List<Place>();
        list =  DomainMapper.FentevoObjectCollection<Place>.GetAll().Where(p => p.isLunchLocation).ToList();
        // First throws if no administrator has this id.
        Administrator administrator = AdminsRepository.All().Where(adm =>  adm.Id == supplierId).First();
        // A SuperHero administrator gets every lunch location unfiltered.
        if (administrator.SuperHero)
            return list;
        
        ACL acl = new ACL(administrator);
        // Update is called with the administrator's id before the list is filtered down to places
        // the ACL allows for View.
        acl.Update(administrator.Id);
        supplierList = acl.FilterList<Place>(ObjectTypeEnum.Place, ActionsEnum.View, list);
        return supplierList;
    }

    public static List<Domain.Timetable> GetLunchTimetables() {
        // Returns the Timetable collection's result for property "Type" with the value Lunch.
        List<Domain.Timetable> lunchTimetables = DomainMapper.FentevoObjectCollection<Timetable>.GetByPropertyIfSet("Type", Timetable.TimetableType.Lunch);
        return lunchTimetables;
    }

    public static void AddPlaceTimetable(LunchPlaceData lld) {
        Place? place = PlacesRepository.GetPlace(lld.PlaceId);
        Timetable? timetable = TimetablesRepository.Get(lld.TimetableId);
        // The link is inserted only when both records exist, the place is a lunch location and the
        // timetable is a lunch timetable. Otherwise nothing happens and no error is raised.
        // Existing links are not checked, so the same pair can be inserted twice.
        if (place != null && timetable != null && place.isLunchLocation && timetable.Type == Timetable.TimetableType.Lunch) {
            LunchPlaceDataMap.Insert(lld);
        }
    }

    public static void RemovePlaceTimetable(int placeId, int timetableId) {
        // Loads every link and deletes each row matching the pair, so duplicate rows are all
        // removed. An unmatched pair deletes nothing.
        List<LunchPlaceData>? toDelete = GetLunchLocationsData()
            .Where(lunplacedata => lunplacedata.PlaceId == placeId && lunplacedata.TimetableId == timetableId)
            .ToList();
        if (toDelete != null && toDelete.Count > 0) {
            foreach (var item in toDelete) {
                LunchPlaceDataMap.Delete(item);
            }
        }
    }

    public static List<LunchPlaceData> GetLunchLocationsData() {
        return LunchPlaceDataMap.SelectAll(false);
    }

    /// <summary>
    /// Collects the intervals of every linked timetable. Distinct relies on TimetableInterval's own
    /// equality, so a timetable linked to several places contributes its intervals once only if
    /// that equality treats them as equal.
    /// </summary>
    public static List<TimetableInterval> GetLocationIntervals() {
        List<TimetableInterval> list = new List<TimetableInterval>();
        List<LunchPlaceData> lldl = GetLunchLocationsData();
        foreach (var lld in lldl) {
            List<TimetableInterval> ldl = TimetablesRepository.GetIntervalsForTimetable(lld.TimetableId);
            list.AddRange(ldl);
        }
        list = list.Distinct().ToList();
        return list;
    }

    public static List<Interval> GetIntervalsForLocation(int placeId) {
        List<Interval> intervals = new List<Interval>();
        List<LunchPlaceData> lld = GetLunchLocationsData();
        // Only the first link for the place is used. A place with no link yields 0, and the method
        // returns an empty list.
        int timetableId = lld.FirstOrDefault(ld=> ld.PlaceId == placeId)?.TimetableId ?? 0;
        if ( timetableId == 0)
            return intervals;
        List<TimetableInterval> tld = TimetablesRepository.GetIntervalsForTimetable(timetableId);
        foreach (var td in tld) {
            // Each TimetableInterval is resolved to its Interval, keeping the timetable's order.
            Interval interval = TimetablesRepository.GetInterval(td.IntervalId);
            intervals.Add(interval);
        }
        return intervals;
    }

    public static List<Setting> GetLunchLocationSettings(int placeId) {
        List<Setting> list = new List<Setting>();
        string keySearch = "LunchPlace";
        if (placeId != 0) {
            // For example, place 5 searches for "LunchPlace5-".
            keySearch += placeId.ToString() + "-";
        }

        // Placeid 0 matches every key containing "LunchPlace", ignoring case. A place's keys read
        // LunchPlace<id>-<setting>, so place 1 leaves out place 10's. CardNumberLength is
        // always included whatever the place.
        list = SettingsRepository.All().Where(s => s.Key.IndexOf(keySearch, StringComparison.OrdinalIgnoreCase) > -1 || s.Key=="CardNumberLength").ToList();
        return list;
    } 

    /// <summary>
    /// The name is stored as given. It is found by GetLunchLocationSettings only if it follows the
    /// LunchPlace&lt;id&gt;-&lt;setting&gt; key form.
    /// </summary>
    public static void AddUpdatePlaceSetting(string settingName, string value) {
        SettingsRepository.SetValue(settingName, value);
    }

    /// <summary>
    /// Maps each lunch place id to the interval ids of the first timetable linked to it. Places
    /// with no link, or whose timetable has no intervals, get no key. Ids repeated within the
    /// timetable are kept.
    /// </summary>
    public static Dictionary<int, List<int>> GetAllLocationIntervals() {
        Dictionary<int, List<int>> locationIntervals = new Dictionary<int, List<int>>();
        List<Place> places = GetAllLunchLocations();
        List<LunchPlaceData> placeDatas = GetLunchLocationsData();
        foreach (var place in places) {
            LunchPlaceData? placeData = placeDatas.FirstOrDefault(pd => pd.PlaceId == place.Id);
            if (placeData != null) {
                List<TimetableInterval?>? intervals = TimetablesRepository.GetIntervalsForTimetable(placeData.TimetableId);
                if (intervals != null) {
                    foreach (var tInterval in intervals) {
                        if (locationIntervals.Keys.Contains(place.Id)) {
                            locationIntervals[place.Id].Add(tInterval.IntervalId);
                        } else {
                            List<int> list = new List<int>();
                            list.Add(tInterval.IntervalId);
                            locationIntervals.Add(place.Id, list);
                        }
                    }
                }
            }
        }
        return locationIntervals;
    }

    /// <summary>
    /// Returns DateTime.MinValue when the place has no settings, no key containing "LockedDays", or
    /// the interval is not found. A value that fails to parse counts as 0.
    /// </summary>
    public static DateTime GetLunchOrderingLimit(int PlaceId, int IntervalId) {
        DateTime dt = DateTime.MinValue;
        List<Setting> plSet = GetLunchLocationSettings(PlaceId);
        if (plSet != null && plSet.Count > 0) {
            int lockedDays = 0;
            // With placeId 0 the settings cover every place, so this is the first matching key of
            // any place.
            Setting? setting = plSet.FirstOrDefault(ls => ls.Key.Contains("LockedDays"));
            if (setting != null) {
                int.TryParse(setting.Value, out lockedDays);

                Interval interval = TimetablesRepository.GetInterval(IntervalId);
                if (interval != null) {
                    dt = DateTime.Today;
                    Setting? hourLimit = plSet.FirstOrDefault(ls => ls.Key.Contains("HourLimit"));
                    if (lockedDays > 0)
                        dt = dt.AddDays(lockedDays);
                    if (hourLimit != null) {
                        int hourLimitValue = 0;
                        int.TryParse(hourLimit.Value, out hourLimitValue);
                        // With no locked days the limit is counted back from the interval start.
                        // Example: StartMin 720 and HourLimit 120 give today 00:00 + 720 − 120
                        // minutes = 10:00 today. With locked days the limit is added to midnight
                        // of the shifted day instead. Example: LockedDays 2 and HourLimit 600 give
                        // 10:00 two days from today. Without an HourLimit key the result stays at
                        // midnight.
                        if (lockedDays == 0) {
                            dt = dt.AddMinutes(interval.StartMin);
                            dt = dt.AddMinutes(-1*hourLimitValue);
                        } else {
                            dt = dt.AddMinutes(hourLimitValue);
                        }
                    }
                    return dt;
                }
            }
        }
        return dt;
    }

    public static LunchMenuType GetMenuType(int MenuTypeId) {
        return LunchMenuTypeMap.Select(MenuTypeId);
    }

    public static List<LunchMenuType> GetAllMenuTypes() {
        return LunchMenuTypeMap.SelectAll();
    }
    
    /// <summary>
    /// Follows the menu groups for the place and interval and returns each menu type once, in group
    /// order. The duplicate check uses LunchMenuType's equality.
    /// </summary>
    public static List<LunchMenuType> GetMenuTypes(int placeId, int intervalId) {
        List<LunchMenuType> list = new List<LunchMenuType>();
        List<LunchMenuGroup> menuGroups = GetMenuGroups(placeId, intervalId);
        foreach (var menuGroup in menuGroups) {
            LunchMenuType? lunchMenuType = GetMenuType(menuGroup.MenuTypeId);
            if (lunchMenuType != null && !list.Contains(lunchMenuType)) {
                list.Add(lunchMenuType);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns 0 when a type with exactly the same name, compared case-sensitively, already exists.
    /// Otherwise it returns the value from LunchMenuTypeMap.Insert.
    /// </summary>
    public static int AddMenuType(string TypeName) {
        List<LunchMenuType> list = GetAllMenuTypes();
        if (list != null && list.Count > 0) {
            List<string> names = list.Select(c=> c.Name).ToList();
            if (names.Contains(TypeName))
                return 0;
        }
        LunchMenuType type = new LunchMenuType() {Name = TypeName};
        return LunchMenuTypeMap.Insert(type);
    }

    public static void UpdateMenuType(int menuTypeId, string TypeName) {
        var type = GetMenuType(menuTypeId);
        if (type != null) {
            type.Name = TypeName;
            LunchMenuTypeMap.Update(type);
        }
    }

    /// <summary>
    /// Returns false when the type does not exist or any menu group still refers to it, and true
    /// after deleting it.
    /// </summary>
    public static bool DeleteMenuType(int TypeId) {
        LunchMenuType? delete = GetMenuType(TypeId);
        if (delete == null)
            return false;
        
        List<LunchMenuGroup> used = GetAllMenuGroups();

        if (used != null && used.Count > 0) {
            List<LunchMenuGroup>? ulist = used.Where(ag => ag.MenuTypeId == delete.Id).ToList();
            if (ulist != null && ulist.Count > 0)
                return false;
        }
        LunchMenuTypeMap.Delete(delete);
        return true;
    }

    public static List<LunchMenuGroup> GetAllMenuGroups() {
        return LunchMenuGroupMap.SelectAll();
    }
    
    /// <summary>
    /// Returns 0 when a group with the same place, interval and menu type already exists, so each
    /// triple is stored at most once. Otherwise it returns the value from LunchMenuGroupMap.Insert.
    /// </summary>
    public static int AddMenuGroup(int placeId, int intervalId, int menuTypeId) {
        List<LunchMenuGroup> used = GetAllMenuGroups();

        if (used != null && used.Count > 0) {
            List<LunchMenuGroup>? ulist = used.Where(ag => ag.IntervalId == intervalId && ag.PlaceId == placeId && ag.MenuTypeId==menuTypeId).ToList();
            if (ulist != null && ulist.Count > 0)
                return 0;
        }
        LunchMenuGroup group = new LunchMenuGroup() { IntervalId = intervalId, PlaceId = placeId, MenuTypeId = menuTypeId};
        return LunchMenuGroupMap.Insert(group);
    }

    /// <summary>
    /// Returns false when no group has this id, and true once it is deleted.
    /// </summary>
    public static bool RemoveMenuGroup(int MenuGroupId) {
        LunchMenuGroup? delete = GetMenuGroup(MenuGroupId);
        if (delete == null)
            return false;

        LunchMenuGroupMap.Delete(delete);
        return true;
    }

    public static LunchMenuGroup GetMenuGroup(int menuGroupId) {
        return LunchMenuGroupMap.Select(menuGroupId);
    }

    public static List<LunchMenuGroup> GetMenuGroups(int placeId, int intervalId) {
        // The filter uses named parameters bound below rather than values joined into the text.
        // The two clauses are joined with a newline.
        string where = String.Join("\n", ["where PlaceId = :placeId", "and IntervalId = :intervalId"]);
        List<DbMapParameter> parameters = new List<DbMapParameter>{new DbMapParameter {Name="placeId", ParamType = DbType.Int32, Value = placeId}, 
            new DbMapParameter {Name="intervalId", ParamType = DbType.Int32, Value = intervalId}};

        return LunchMenuGroupMap.SelectAllWhere(where, parameters);
    }
}

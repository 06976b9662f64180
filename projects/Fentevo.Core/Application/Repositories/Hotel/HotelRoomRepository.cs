using Fentevo.DomainMapper;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories.Hotel
{
    public class HotelRoomRepository
    {
        /// <summary>
        /// Метод возвращает из базы только нескрытые объекты комнат отеля
        /// </summary>
        /// <returns></returns>
        public static List<HotelRoom> GetAllHotelRooms()
        {
            // Loads every room and filters deleted ones in memory.
            return FentevoObjectCollection<HotelRoom>.GetAll().Where(hr => !hr.Deleted).ToList();
        }

        /// <summary>
        /// Метод возвращает только нескрытые отдельные объекты с типом Hotel Room, отсортированные согласно дереву мест на объекте
        /// </summary>
        /// <returns></returns>
        public static List<HotelRoom> GetAllHotelRoomsStructured()
        {
            List<HotelRoom> ArrStructured = new List<HotelRoom>(); 
            List<HotelRoom> ArrAll = GetAllHotelRooms();
            List<Place> Places = PlacesRepository.GetStructuredPlaces(); 

            List<int> structuredPlaces = new List<int>();
            foreach (Place p in Places)
            {
                structuredPlaces.Add(p.Id);
                if (p.Places != null && p.Places.Count > 0)
                {
                    foreach (Place sp in p.Places)
                    {
                        AddSubPlace(structuredPlaces, sp);
                    }
                }
            }
            HotelRoom h; 
            foreach (int placeId in structuredPlaces)
            {
                h = ArrAll.Where(ar => ar.PlaceId == placeId).FirstOrDefault();
                if (h != null)
                {
                    ArrStructured.Add(h);
                } 
            }
            return ArrStructured;
        }

        /// <summary>
        /// Adds the place and then all its descendants in pre-order. It recurses once per level and
        /// assumes the Places tree has no cycles.
        /// </summary>
        private static void AddSubPlace(List<int> structuredPlaces, Place p)
        {
            structuredPlaces.Add(p.Id);
            if (p.Places != null && p.Places.Count > 0)
            {
                foreach (Place sp in p.Places)
                {
                    AddSubPlace(structuredPlaces, sp);
                }
            }
        }

        /// <summary>
        /// Метод возвращает объект комнаты отеля по его Id
        /// </summary>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public static HotelRoom GetHotelRoomById(int roomId)
        {
            return FentevoObjectCollection<HotelRoom>.GetAll().Where(hr => hr.Id == roomId).FirstOrDefault();
        }

        /// <summary>
        /// Метод возвращает объект комнаты отеля по Id соответствующего ей PlaceId
        /// </summary>
        /// <param name="placeId"></param>
        /// <returns></returns>
        public static HotelRoom GetHotelRoomFromPlaceId(int placeId)
        {
            return FentevoObjectCollection<HotelRoom>.GetAll().Where(hr => hr.PlaceId == placeId).FirstOrDefault();
        }

        /// <summary>
        /// Метод возвращает список номеров-комнат отдельных объектов, доступных для тех или иных групп пользователей
        /// </summary>
        /// <param name="roomId"></param>
        /// <returns></returns>
        public static List<HotelRoomAccessGroups> GetAccessGroupsForRoom(int roomId)
        {
            return FentevoObjectCollection<HotelRoomAccessGroups>.GetAll().Where(hrag => !hrag.Deleted && hrag.HotelRoomId == roomId).ToList();
        }

        /// <summary>
        /// Метод сохраняет в базе данных объект комнаты отдельного объекта
        /// </summary>
        /// <param name="room"></param>
        public static void SaveHotelRoomDescription(HotelRoom room)
        {
            FentevoObjectCollection<HotelRoom>.Save(room);
        }

        /// <summary>
        /// Метод удаляет объект комнаты отдельного объекта 
        /// (в фактичности - Fentevo-объекты не удаляются, а помечаются как удалённые)
        /// </summary>
        /// <param name="hotelRoomId"></param>
        public static void DeleteHotelRoom(int hotelRoomId)
        {
            // Deleting the room also deletes every link between it and shared areas. Its
            // access-group records are left untouched.
            HotelRoom hr = GetHotelRoomById(hotelRoomId);
            FentevoObjectCollection<HotelRoom>.Delete(hr); 
            List<HotelRoomAdditionalPlace> relations = GetCommonPlacesForHotelRoom(hotelRoomId); 
            foreach(HotelRoomAdditionalPlace r in relations)
            {
                FentevoObjectCollection<HotelRoomAdditionalPlace>.Delete(r);
            }
        }

        /// <summary>
        /// Makes the stored access groups of the room equal to the distinct ids in newGroups.
        /// Example: stored {1, 2}, new {2, 3, 3} deletes 1, keeps 2 and adds one record for 3. An
        /// empty list deletes all records for the room. A null list throws on Distinct.
        /// </summary>
        public static void UpdateRoomAccessGroups(int roomId, List<int> newGroups) 
        {
            List<int> nGroups = newGroups.Distinct().ToList();
            List<HotelRoomAccessGroups> oldGroups = FentevoObjectCollection<HotelRoomAccessGroups>.GetAllByProperty("HotelRoomId", roomId);
            List<int> oldGroupIds = oldGroups.Select(erg => erg.AccessGroupId).ToList();

            List<int> toRetain = new List<int>();

            foreach (int oldGroupId in oldGroupIds)
            {
                if (!nGroups.Contains(oldGroupId))
                {
                    // Every stored record with this group id is deleted, so duplicate records for
                    // a group all go.
                    List<HotelRoomAccessGroups> groupsToDelete = oldGroups.Where(erg => erg.AccessGroupId == oldGroupId).ToList();
                    foreach (HotelRoomAccessGroups oldg in groupsToDelete)
                    {
                        FentevoObjectCollection<HotelRoomAccessGroups>.Delete(oldg);
                    }
                }
                else
                {
                    toRetain.Add(oldGroupId);
                }
            }
            foreach (int newGroupId in nGroups) 
            {
                // Groups already stored are not saved again, so retained groups keep their
                // existing records.
                if (!toRetain.Contains(newGroupId)) 
                {
                    HotelRoomAccessGroups newRoomAccessGroup = new HotelRoomAccessGroups();
                    newRoomAccessGroup.AccessGroupId = newGroupId;
                    newRoomAccessGroup.HotelRoomId = roomId;
                    FentevoObjectCollection<HotelRoomAccessGroups>.Save(newRoomAccessGroup);
                }

            }


        }

        /// <summary>
        /// Метод возвращает с базы данных Id всех общих коридоров и зон, которые относятся к указанной комнате
        /// </summary>
        /// <param name="HotelRoomId"></param>
        /// <returns></returns>
        public static List<int> GetHotelRoomCommonPassages(int HotelRoomId) 
        {
            return FentevoObjectCollection<HotelRoomAdditionalPlace>.GetByPropertyIfSet("HotelRoomId", HotelRoomId)
            .Select(hr => hr.AdditionalPlaceId).ToList();
        }


        /// <summary>
        /// Метод создаёт новую связь между комнатой отеля и дополнительной зоной в базе (таблице "HotelRoomAdditionalPlaces")
        /// </summary>
        /// <param name="hotelRoomId"></param>
        /// <param name="commonPlaceId"></param>
        public static void AddCommonPlaceToHotelRoom(int hotelRoomId, int commonPlaceId)
        {
            HotelRoomAdditionalPlace hrap = new HotelRoomAdditionalPlace()
            {
                HotelRoomId = hotelRoomId,
                AdditionalPlaceId = commonPlaceId
            };
            FentevoObjectCollection<HotelRoomAdditionalPlace>.Save(hrap);
        }

        /// <summary>
        /// Метод извлекает всю информацию о дополнительных зонах, связанных с указанной комнатой
        /// </summary>
        /// <param name="hotelRoomId"></param>
        /// <returns></returns>
        public static List<HotelRoomAdditionalPlace> GetCommonPlacesForHotelRoom(int hotelRoomId)
        {
            return FentevoObjectCollection<HotelRoomAdditionalPlace>.GetByPropertyIfSet("HotelRoomId", hotelRoomId);
        }


        /// <summary>
        /// Метод удаляет данные из таблицы базы данных, отвечающей за связь комнат отелей и дополнительных зон
        /// </summary>
        /// <param name="hrap"></param>
        public static void RemoveHotelCommonRoom(HotelRoomAdditionalPlace hrap)
        {
            FentevoObjectCollection<HotelRoomAdditionalPlace>.Delete(hrap);
        }

        /// <summary>
        /// Метод удаляет указанную зону из всех комнат, с которыми ранее была ассоциирована
        /// </summary>
        /// <param name="commonRoomId"></param>
        public static void RemoveCommonRoomFromHotelRooms(int commonRoomId)
        {
            List<HotelRoomAdditionalPlace> hraps = FentevoObjectCollection<HotelRoomAdditionalPlace>.GetByPropertyIfSet("AdditionalPlaceId", commonRoomId);
            foreach (HotelRoomAdditionalPlace hrap in hraps)
            {
                RemoveHotelCommonRoom(hrap);
            }
        }

        /// <summary>
        /// Метод возвращает TRUE или FALSE, в зависимости от того, есть ли свободные комнаты отеля в указанном периоде
        /// + метод возвращает список занятых в данный момент комнат отеля ( повторяющиеся значения не включаются в список)
        /// </summary>
        /// <param name="HotelRoomIds"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTo"></param>
        public static bool AreRoomsAvailableInPeriod(List<int> HotelRoomIds, DateTime dateFrom, DateTime dateTo, int allowedGroupReservationId,  ref string unavailableRooms) 
        {
            // Returns false if any of the given rooms has an active visitor in the period.
            // Visitors belonging to allowedGroupReservationId do not count as occupying.
            List<ActiveVisitor> activeVisitors = HotelGuestRepository.GetActiveVisitorsForPeriod(dateFrom, dateTo, false);
            activeVisitors = activeVisitors.Where(vip => HotelRoomIds.Contains(vip.GuestRoomId) && ! (vip.GuestGroupResevationId == allowedGroupReservationId)).ToList();

            if (activeVisitors.Count > 0) 
            {
                // Each occupied room appears once. Rooms that no longer resolve by id are left out
                // of the text. Names are sorted and joined with ", ", e.g. "101, 102".
                List<int> routIds = activeVisitors.Select(vp => vp.GuestRoomId).Distinct().ToList();
                List<string> roomNames = new List<string>();
                foreach(int routId in routIds) 
                {
                    HotelRoom r = GetHotelRoomById(routId);
                    if (r != null) 
                    { 
                        roomNames.Add(r.Name);
                    }
                }
                roomNames.Sort();
                unavailableRooms = string.Join(", ", roomNames);  
                return false; 
            }
            else return true;
        }

        public static List<Place> GetHotelAdditionalServicePlaces()
        {
            //получить список всех мест, которые отмечены данным флагом - IsHotelAdditionalService
            List<Place> ArrAll = FentevoObjectCollection<Place>.GetAll();
            List<Place> ArrFlagged = ArrAll.Where(p => p.IsHotelAdditionalService == true).ToList();
            return ArrFlagged;  
        }
    }
}

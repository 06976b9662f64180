/*
 * Builds encrypted hotel access files for a guest, issues random virtual card numbers, and handles
 * check-out, removal and card availability for hotel guests. GenerateHotelFile gathers a guest's
 * cards from an active visit or a reservation and walks the readers under the room's place to
 * describe its Bluetooth and WiFi devices. It then serializes the result to XML, encrypts it with
 * the static AesKey and AesIV, writes it to a file and returns a shorter encrypted code as well.
 * GenerateHotelGuestVirtualCard draws numbers until IsCardUnique finds no card store using them.
 * The availability queries load active hotel-guest UserCards and drop card strings already held in
 * the period, optionally counting user cards too.
 */
using Fentevo.Application.Managers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.DomainMaps;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.Reports;
using MimeKit;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Fentevo.Application.Repositories.Hotel
{
    public partial class HotelGuestRepository
    {
        #region Generate Hotel key file

        /// <summary>AES key and IV of the access files, held as BackgroundTaskPelmeRiaOperation holds its own.</summary>
        private static byte[] AesKey = new byte[32];
        /// <summary>
        /// The 32-byte key and 16-byte IV fit the AES-256 key size and the AES block size; both
        /// encryptions in GenerateHotelFile use this same static pair, so anything reading either
        /// output needs the same values.
        /// </summary>
        private static byte[] AesIV = new byte[16];

        /// <summary>The picture an access file carries: the Codeks logo the report headers print, or none when it is missing.</summary>
        private static string base64ImageFixed => File.Exists("Assets/codeks.png") ? Convert.ToBase64String(File.ReadAllBytes("Assets/codeks.png")) : null;

        /// <summary>
        /// Generates hotel access file
        /// </summary>
        /// <param name="reservationEncryptedString">Returns oneline string for transfer in eVem reservation.</param>
        private static string GenerateHotelFile(ActiveVisitor av, HotelReservationGuest hrg, HotelRoom hr, ref string reservationEncryptedString)
        {
            string hotelFile = "";
            List<int> passcodes = new List<int>();
            List<long> virtualCards = new List<long>();
            // These defaults stay when both av and hrg are null: no cards, both times
            // DateTime.MinValue, an empty name and guestID 0.
            DateTime timeFrom = DateTime.MinValue;
            DateTime timeTo = DateTime.MinValue;
            string guestName = string.Empty;
            int guestID = 0;

            //Collecting data
            if (av != null)
            {
                // An active visit takes precedence: hrg is read only when av is null, and the id,
                // times, name and cards all come from the same source.
                guestID = av.Id;
                timeFrom = av.TimeIn;
                timeTo = av.TimeOut;
                guestName = av.LastAndFirstName;
                var acards = GetAllCardsForGuest(av.Id);
                foreach (var d in acards)
                {
                    switch (d.CardType)
                    {
                        case GuestCardTypes.Codeks:
                            // A GuestCardTypes.Codeks card counts only when its string parses as a
                            // positive int; for example "00123" gives 123, while "0" or "abc" is
                            // skipped.
                            if (int.TryParse(d.Card, out int ucard) && ucard > 0)
                            {
                                passcodes.Add(int.Parse(d.Card));
                            }
                            break;
                        case GuestCardTypes.Mobile:
                        case GuestCardTypes.Virtual:
                            // Mobile and Virtual cards go to virtualCards under the same
                            // positive-int test, so a card string beyond the int range is left out
                            // even though the list holds long values. Card types not named here
                            // are ignored.
                            if (int.TryParse(d.Card, out int card) && card > 0)
                            {
                                virtualCards.Add(card);
                            }
                            break;
                    }
                }
            }
            else if (hrg != null)
            {
                guestID = hrg.Id;
                timeFrom = hrg.TimeIn;
                timeTo = hrg.TimeOut;
                guestName = hrg.LastAndFirstName;
                // Reservation guests read their cards from the reservation tables, with the same
                // split by card type as the active-visit branch.
                var cards = HotelReservationRepository.GetGuestCardsForReservationUser(hrg.Id);
                foreach (var d in cards)
                {
                    switch (d.CardType)
                    {
                        case GuestCardTypes.Codeks:
                            if (int.TryParse(d.Card, out int ucard) && ucard > 0)
                            {
                                passcodes.Add(int.Parse(d.Card));
                            }
                            break;
                        case GuestCardTypes.Mobile:
                        case GuestCardTypes.Virtual:
                            if (int.TryParse(d.Card, out int card) && card > 0)
                            {
                                virtualCards.Add(card);
                            }
                            break;
                    }
                }
            }

            #region Setting properties of new hotel access file

            //Basic stuff
            HotelPasscodes hotel_passcodes = new HotelPasscodes();
            hotel_passcodes.DateFrom = timeFrom;
            hotel_passcodes.DateTo = timeTo;
            hotel_passcodes.CompanyName = CodeksConfigManager.CompanyName;
            hotel_passcodes.CompanyGuid = CodeksConfigManager.SystemGUID;
            // The property reads and encodes the image file again on each access, using a path
            // relative to the working directory; a missing file leaves Base64Image null.
            hotel_passcodes.Base64Image = base64ImageFixed;
            hotel_passcodes.ReservationName = guestName;
            // The identifier joins guest id, room id, both dates as ddMMyyyy and the system GUID,
            // then keeps only the string's hash code as decimal text; a null hr contributes an
            // empty room part.
            hotel_passcodes.UniqueIdentifier = $"{guestID}{hr?.Id}{timeFrom.ToString("ddMMyyyy")}{timeTo.ToString("ddMMyyyy")}{CodeksConfigManager.SystemGUID}".GetHashCode().ToString();

            //Rooms
            hotel_passcodes.HotelPlaces = new List<HotelPlace>();
            // Every passcode and virtual card gathered above goes into this one room, and it is
            // the only HotelPlace the file carries.
            var room = new HotelPlace()
            {
                RoomName = hr?.Name,
                RoomDescription = hr?.Description,
                Passcodes = passcodes,
                VirtualCards = virtualCards
            };
            room.HotelDevices = new List<HotelDevice>();
            //Devices
            var parent_place = PlacesRepository.GetPlace(hr.PlaceId);
            var devices = new List<HotelDevice>();
            foreach (var place in parent_place.Places)
            {
                if (place.ConnectedReader > 0)
                {
                    var rdr = HardwareRepository.GetReader(place.ConnectedReader);
                    if (rdr != null && rdr.Parent > 0)
                    {
                        var controller = HardwareRepository.GetController(rdr.Parent);
                        if (controller != null && controller.Parent > 0)
                        {
                            //Bluetooth
                            if (place.HasBluetooth)
                            {
                                // The Bluetooth key depends on the reader type:
                                // rutcBluetoothManindra uses the controller's Address parameter,
                                // rutcOpenAppBluetoothManindra the reader's Tag parameter, and any
                                // other type falls back to "0".
                                string controllerAddr = "0";
                                switch (rdr.Type)
                                {
                                    case PelmeRia.ReaderType.rutcBluetoothManindra:
                                        controllerAddr = controller.Parameters?.FirstOrDefault(cp => cp.Keyword == "Address")?.Value;
                                        break;
                                    case PelmeRia.ReaderType.rutcOpenAppBluetoothManindra:
                                        controllerAddr = rdr.Parameters?.FirstOrDefault(rp => rp.Keyword == "Tag")?.Value;
                                        break;
                                    default:
                                        controllerAddr = "0";
                                        break;
                                }

                                // Devices are merged by controller address, so several readers on
                                // one controller share one HotelDevice, and its communication and
                                // output lists build up across them.
                                var d = devices.FirstOrDefault(d => d.ControllerAddress == controllerAddr);
                                if (d == null)
                                {
                                    d = new HotelDevice()
                                    {
                                        IsMainRoomDevice = true,
                                        ComSupport = new List<HotelDevice.SupportedCommunication>(),
                                        AffectedOutput = new List<int>(),
                                    };
                                    devices.Add(d);
                                }
                                d.BluetoothName = place.BluetoothDeviceName;
                                d.BluetoothAddress = place.BluetoothMACAddress;
                                d.ComSupport.Add(HotelDevice.SupportedCommunication.Bluetooth);
                                // ControllerAddress is assigned only for the two Bluetooth reader
                                // types; a device created under the default case keeps whatever
                                // address it had, null when new.
                                if (rdr.Type == PelmeRia.ReaderType.rutcBluetoothManindra)
                                    d.ControllerAddress = controller.Parameters?.FirstOrDefault(cp => cp.Keyword == "Address")?.Value;
                                else if (rdr.Type == PelmeRia.ReaderType.rutcOpenAppBluetoothManindra)
                                    d.ControllerAddress = rdr.Parameters?.FirstOrDefault(rp => rp.Keyword == "Tag")?.Value;

                                // Reader parameters named Door followed by a number with value
                                // "true" mark outputs this device switches; for example Door2 =
                                // true adds 2, while a suffix that does not parse gives 0 and is
                                // dropped.
                                foreach (var param in rdr.Parameters.Where(rdrp => rdrp.Keyword.StartsWith("Door")))
                                {
                                    if (param.Value == "true")
                                    {
                                        int.TryParse(param.Keyword.Substring(4), out int outputNumber);
                                        if (outputNumber > 0) d.AffectedOutput.Add(outputNumber);
                                    }
                                }
                            }

                            //WiFi
                            if (place.HasWiFi && place.ConnectedReader > 0)
                            {
                                // The object GetTopLevel returns for the controller supplies the
                                // Host and Port2 parameters; without it no WiFi data is added for
                                // this place.
                                var comm = controller.GetTopLevel();
                                if (comm != null)
                                {
                                    var controllerAddress = controller.Parameters?.FirstOrDefault(cp => cp.Keyword == "Address")?.Value;
                                    var d = devices.FirstOrDefault(d => d.ControllerAddress == controllerAddress);
                                    if (d == null)
                                    {
                                        d = new HotelDevice()
                                        {
                                            IsMainRoomDevice = true,
                                            ComSupport = new List<HotelDevice.SupportedCommunication>(),
                                            AffectedOutput = new List<int>(),
                                        };
                                        devices.Add(d);
                                    }
                                    var controllerIp = comm.Parameters?.FirstOrDefault(cp => cp.Keyword == "Host")?.Value;
                                    var controllerPort = comm.Parameters?.FirstOrDefault(cp => cp.Keyword == "Port2")?.Value;
                                    var readerNumber = rdr.ReaderNumber;

                                    // The device is found or created before this check, so a
                                    // missing Host, Port2 or Address still leaves an entry in
                                    // devices, only without WiFi support or endpoint data.
                                    if (!string.IsNullOrEmpty(controllerIp) && !string.IsNullOrEmpty(controllerPort) && !string.IsNullOrEmpty(controllerAddress))
                                    {
                                        d.ComSupport.Add(HotelDevice.SupportedCommunication.WiFi);
                                        d.AllowedSSID = place.AllowedSSID;
                                        d.ReaderNumber = readerNumber;
                                        d.ControllerIP = controllerIp;
                                        d.ControllerPort = controllerPort;
                                        d.ControllerAddress = controllerAddress;

                                        foreach (var param in rdr.Parameters.Where(rdrp => rdrp.Keyword.StartsWith("Door")))
                                        {
                                            if (param.Value == "true")
                                            {
                                                int.TryParse(param.Keyword.Substring(4), out int outputNumber);
                                                if (outputNumber > 0) d.AffectedOutput.Add(outputNumber);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            room.HotelDevices.AddRange(devices);

            #endregion

            hotel_passcodes.HotelPlaces.Add(room);

            // The whole HotelPasscodes graph, image included, is serialized to XML in memory;
            // Flush pushes the writer's buffered output into ms before the stream is rewound and
            // read.
            MemoryStream ms = new MemoryStream();
            XmlWriter xw = XmlWriter.Create(ms);
            var xs = new XmlSerializer(hotel_passcodes.GetType());
            xs.Serialize(xw, hotel_passcodes);
            xw.Flush();

            //convert stream to string
            ms.Seek(0, SeekOrigin.Begin);
            StreamReader reader = new StreamReader(ms, Encoding.UTF8);
            // The rewound stream is read back as UTF-8 text. The Base64 encode below and the
            // decode inside the encrypt call cancel out, so the cipher input is the UTF-8 bytes of
            // this XML.
            string text = reader.ReadToEnd(); 

            //Bijekca nakon encodiranja
            text = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

            //HRF file
            var encrypted = Crypto.JEncryptAES(Convert.FromBase64String(text), AesKey, AesIV);
            // The cipher bytes become one Base64 line, which is the entire content written to the
            // file.
            var encryptedString = Convert.ToBase64String(encrypted);

            //Write into file
            string filename = "HotelReservation_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Millisecond.ToString() + ".jhf";
            // Files go to a Fentevo/Hotel reservations folder under the user's Documents, created
            // on first use; the name is built from the year, the month and the current millisecond
            // (0 to 999).
            string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Fentevo", "Hotel reservations");
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            // hotelFile, the full path, is what the method returns.
            hotelFile = Path.Combine(filePath, filename);

            // A StreamWriter on a path creates or replaces the file; Close flushes the single
            // Base64 line and releases the file.
            var writer = new StreamWriter(hotelFile);
            writer.WriteLine(encryptedString);
            writer.Close();

            #region String for reservation app

            //HRS for online reservation
            hotel_passcodes.Base64Image = null; //Slike ne šaljemo.
            // Base64Image is cleared only after the file is written, so the file keeps the picture
            // and this second copy goes without it. The same object is otherwise serialized,
            // converted and encrypted exactly as in the first pass, with the same key and IV.
            MemoryStream ms2 = new MemoryStream();
            XmlWriter xw2 = XmlWriter.Create(ms2);
            var xs2 = new XmlSerializer(hotel_passcodes.GetType());
            xs2.Serialize(xw2, hotel_passcodes);
            xw2.Flush();

            //convert stream to string
            ms2.Seek(0, SeekOrigin.Begin);
            StreamReader reader2 = new StreamReader(ms2, Encoding.UTF8);
            string text2 = reader2.ReadToEnd();

            //Bijekca nakon encodiranja
            text2 = Convert.ToBase64String(Encoding.UTF8.GetBytes(text2));

            var encrypted2 = Crypto.JEncryptAES(Convert.FromBase64String(text2), AesKey, AesIV);
            var encryptedString2 = Convert.ToBase64String(encrypted2);
            // The ref parameter receives an empty line, then the start marker, the Base64 code and
            // the end marker, each on its own line, so the code can be cut out between the
            // markers.
            var sb = new StringBuilder();
            sb.AppendLine();
            sb.AppendLine("-------------- RESERVATION CODE START -------------------");
            sb.AppendLine(encryptedString2);
            sb.AppendLine("---------------- RESERVATION CODE END ---------------------");
            reservationEncryptedString = sb.ToString();

            #endregion

            // The caller gets the file path here and the marker-wrapped code through
            // reservationEncryptedString.
            return hotelFile;
        }

        #endregion

        #region Generate guest virtual card

        /// <summary>
        /// Draws card numbers until IsCardUnique finds none of the checked stores using one; the
        /// loop has no attempt limit and returns the first free number as decimal text.
        /// </summary>
        public static string GenerateHotelGuestVirtualCard()
        {
            string hotelVirtualCard = string.Empty;

            bool isVirtualCardValid = false;
            string virtualCard = string.Empty;
            while (!isVirtualCardValid)
            {
                virtualCard = GenerateVirtualCardNumber();
                isVirtualCardValid = IsCardUnique(virtualCard);
            }
            hotelVirtualCard = virtualCard;
            return hotelVirtualCard;
        }
        //Customized method for generating a virtual card
        private static string GenerateVirtualCardNumber()
        {
            // GetInt32's upper bound is exclusive, so sc runs from 1 to 14 and cn from 0 to
            // 268435454. sc is shifted left 20 bits and cn is added; for example sc = 2 and cn =
            // 100 give 2097152 + 100 = 2097252.
            int sc = RandomNumberGenerator.GetInt32(1, 15);
            int cn = RandomNumberGenerator.GetInt32(0, 268435455);
            long c = sc << 20;
            c += cn;
            return c.ToString();
        }

        //Method to check if the generated card is already in use
        private static bool IsCardUnique(string Card)
        {
            // Returns false at the first store holding the same card string, checking additional
            // visitor cards, reservation guest cards, activated mobile cards, users and user cards
            // in that order. Matching is exact on the string, so "0123" and "123" count as
            // different.
            string Where = "WHERE Card =:card";

            List<DbMapParameter> mapParams = new List<DbMapParameter>()
            {
                new DbMapParameter
                {
                    Name = "card",
                    ParamType = DbType.String,
                    Value = Card
                }
            };
            //Candidates for table ActiveVisitorsAdditionalCards

            var acards = ActiveVisitorsAdditionalCardsMap.SelectAllWhere(Where, mapParams);
            if (acards.Count > 0)
                return false;
            //Candidates for table HotelReservationGuestCards

            var hrgcards = HotelReservationGuestCardsMap.SelectAllWhere(Where, mapParams);
            if (hrgcards.Count > 0)
                return false;
            //Candidates for table ActivatedMobileCard

            var amc = FentevoObjectCollection<ActivatedMobileCard>.GetAll().Where(amc => amc.MobileCard == Card).ToList();
            if (amc.Count > 0)
                return false;
            //Candidates for table User

            var users = FentevoObjectCollection<User>.GetAll().Where(u => u.Card == Card).ToList();
            if (users.Count > 0)
                return false;
            //Candidates for table UserCard

            var ucards = FentevoObjectCollection<UserCard>.GetAll().Where(uc => uc.Card == Card).ToList();
            if (ucards.Count > 0)
                return false;
            return true;
        }
        #endregion

        #region ActiveVisitor/Resevation

        /// <summary>
        /// Get last group guest number id
        /// </summary>
        public static int GetNextGuestGroupId()
        {
            int nextGuestId = 0;
            // Rows are sorted by GuestGroupResevationId descending so the first one returned
            // carries the highest id; for example a highest value of 41 gives 42, and an empty
            // table gives 0.
            List<ActiveVisitor> guests = ActiveVisitorMap.SlicedSelectAllWhere("ORDER BY GuestGroupResevationId DESC", null, 1, 0);
            if (guests.Count > 0)
            {
                nextGuestId = guests[0].GuestGroupResevationId + 1;
            }
            return nextGuestId;
        }


        public static ActiveVisitorsAdditionalCards GetActiveVisitorAdditionalCardById(int activeVisitorAdditionalCardId)
        {
            ActiveVisitorsAdditionalCards activeVisitorAdditionalCard = ActiveVisitorsAdditionalCardsMap.Select(activeVisitorAdditionalCardId);

            return activeVisitorAdditionalCard;
        }

        /// <summary>
        /// Method for deleting visit of Guest in HOTEL
        /// </summary>
        /// <param name="activeVisitor"> the ActiveVisitor</param>
        public static void RemoveHotelVisitor(ActiveVisitor activeVisitor)
        {
            // The visitor row is deleted first, then each additional card and service listed on
            // the passed object.
            ActiveVisitorMap.Delete(activeVisitor);
            //Deleting from ActiveVisitorsAdditionalCards 
            foreach (ActiveVisitorsAdditionalCards item in activeVisitor.GuestAddititonalCards)
                ActiveVisitorsAdditionalCardsMap.Delete(item);

            //Deleting from ActiveVisitorService
            foreach (ActiveVisitorService aas in activeVisitor.GuestAdditionalServices)
                ActiveVisitorServiceMap.Delete(aas);
        }

        public static void RemoveActiveVisitorAdditionalCardById(int activeVisitorAdditionalCard)
        {
            // An id with no matching row yields null here and nothing is deleted.
            ActiveVisitorsAdditionalCards activeVisitorCard = GetActiveVisitorAdditionalCardById(activeVisitorAdditionalCard);
            if (activeVisitorCard != null)
            {
                ActiveVisitorsAdditionalCardsMap.Delete(activeVisitorCard);
            }
        }

        /// <summary>
        /// Method for adding additional services in HOTEL
        /// </summary>
        /// <param name="service"> the instance of ActiveVisitorService</param>
        public static void AddActiveVisitorService(ActiveVisitorService service)
        {
            ActiveVisitorServiceMap.Insert(service);
        }

        /// <summary>
        /// Method for removing additional services from the HOTEL
        /// </summary>
        /// <param name="activeVisitorServiceId">the ID of ActiveVisitorService</param>
        public static void RemoveActiveVisitorServiceById(int activeVisitorServiceId)
        {
            ActiveVisitorService service = ActiveVisitorServiceMap.Select(activeVisitorServiceId);
            ActiveVisitorServiceMap.Delete(service);
        }

        /// <summary>
        /// Marks as not present every active guest whose TimeOut is already past, compared with the
        /// local clock; for example a TimeOut of 10:00 is checked out on a run at 10:01.
        /// </summary>
        public static void AutomaticActiveVisitorCheckout()
        {

            DateTime currentDate = DateTime.Now;
            List<ActiveVisitor> activeGuests = GetAllActiveGuests();
            List<int> visitorsForCheckout = new List<int>();
            foreach (ActiveVisitor av in activeGuests)
            {
                if (av.TimeOut < currentDate)
                {
                    visitorsForCheckout.Add(av.Id);
                }
            }
            // Ids are collected first and each visitor is read again by id before the update; one
            // that no longer exists is skipped.
            foreach (int vis in visitorsForCheckout)
            {
                ActiveVisitor activeVisitor = ActiveVisitorMap.Select(vis);
                if (activeVisitor != null)
                {
                    activeVisitor.PresentStatus = false;
                    ActiveVisitorMap.Update(activeVisitor);
                }
            }
        }

        public static List<UserCard> GetAvailableCardsForGuestForPeriod(DateTime dateFrom, DateTime dateTo)
        {
            List<UserCard> availableCards = new List<UserCard>();

            // Selects non-deleted, active hotel-guest cards in the assigned state 3, then keeps
            // those not in use during the period, counting user cards as in use too.
            string Where = string.Join("\n", new string[]{
                "WHERE Deleted=:deleted",
                "AND CardType=:cardType",
                "AND AssignedStatus=:assignedStatus",
                "AND Status=:status"
            });

            List<DbMapParameter> mapParams = new List<DbMapParameter>()
            {
                new DbMapParameter
                {
                    Name = "deleted",
                    ParamType = DbType.Boolean,
                    Value = false
                },
                new DbMapParameter
                {
                    Name = "cardType",
                    ParamType = DbType.Int32,
                    Value = 6 //UserCard type - "HotelGuest"
                },
                new DbMapParameter
                {
                    Name = "assignedStatus",
                    ParamType = DbType.Int32,
                    Value = 3 //Status - "Taken"
                },
                new DbMapParameter
                {
                    Name = "status",
                    ParamType = DbType.Int32,
                    Value = 1 //Active
                }
            };

            List<UserCard> hotelGuestCards = UserCardMap.SelectAllWhere(Where, mapParams);

            // Passing true makes any card also set on a user unavailable, besides those held by
            // guests in the period.
            availableCards = GetAvailableCardsForPeriod(hotelGuestCards, dateFrom, dateTo, true);
            return availableCards;
        }

        /// <summary>
        /// Collects every card string in use, from users when excludeCodeksUserCards is true, from
        /// active visitors in the period and from reservation guests in the period, then keeps the
        /// cards of cardsToFilter whose Card is not among them. Order of cardsToFilter is
        /// preserved, and an empty input returns an empty list.
        /// </summary>
        private static List<UserCard> GetAvailableCardsForPeriod(List<UserCard> cardsToFilter, DateTime dateFrom, DateTime dateTo, bool excludeCodeksUserCards)
        {
            List<string> usedCards = new List<string>();

            //Cards of Codeks users
            if (excludeCodeksUserCards)
            {
                List<User> users = UsersRepository.GetAllUsers();
                usedCards.AddRange(users.Select(uc => uc.Card).Distinct().ToList());
            }

            //Cards of active guests
            List<ActiveVisitor> activeVisitors = GetActiveVisitorsForPeriod(dateFrom, dateTo, false);
            // GetActiveVisitorsForPeriod is called with false as its third argument; whatever that
            // flag selects decides which visitors' cards count as used.
            foreach (ActiveVisitor av in activeVisitors)
            {
                List<ActiveVisitorsAdditionalCards> guestCards = GetAllCardsForGuest(av.Id);
                usedCards.AddRange(guestCards.Select(a => a.Card).Distinct().ToList());
            }

            //Cards of reservation guests
            List<HotelReservationGuest> reservationGuests = HotelReservationRepository.GetHotelReservationGuestsForPeriod(dateFrom, dateTo);
            foreach (HotelReservationGuest hrg in reservationGuests)
            {
                List<HotelReservationGuestCards> reservationCards = HotelReservationRepository.GetGuestCardsForReservationUser(hrg.Id);
                usedCards.AddRange(reservationCards.Select(h => h.Card).Distinct().ToList());
            }

            List<UserCard> availableCards = new List<UserCard>();
            foreach (UserCard card in cardsToFilter)
            {
                // The test compares whole card strings; repeats across the sources are harmless
                // because only membership matters.
                if (!usedCards.Contains(card.Card))
                {
                    availableCards.Add(card);
                }
            }
            return availableCards;
        }

        public static List<UserCard> GetAvailiblePermanentCards()
        {
            List<UserCard> availableCards = new List<UserCard>();
            // AssignedStatus values 3 and 4 are both accepted; being ints, they are written
            // straight into the IN list, while the other filters use parameters.
            List<int> assState = new List<int> { 3, 4 };

            string Where = string.Join("\n", new string[]{
                $"WHERE Deleted = {DBManager.DbParamChar}deleted",
                $"AND CardType = {DBManager.DbParamChar}cardType",
                $"AND AssignedStatus IN (" + string.Join(", ", assState) + ")",
                $"AND Status = {DBManager.DbParamChar}status",
            });

            List<DbMapParameter> mapParams = new List<DbMapParameter>()
            {
                new DbMapParameter
                {
                    Name = "deleted",
                    ParamType = DbType.Boolean,
                    Value = false
                },
                new DbMapParameter
                {
                    Name = "cardType",
                    ParamType = DbType.Int32,
                    Value = 6 //UserCard type - "HotelGuest"
                },
                new DbMapParameter
                {
                    Name = "status",
                    ParamType = DbType.Int32,
                    Value = 1 //Active
                }
            };

            List<UserCard> hotelGuestCards = UserCardMap.SelectAllWhere(Where, mapParams);

            // Availability runs from now to DateTime.MaxValue, so a card held by any current or
            // future guest is excluded, while cards set on users are not counted here.
            availableCards = GetAvailableCardsForPeriod(hotelGuestCards, DateTime.Now, DateTime.MaxValue, false);
            return availableCards;
        }
        #endregion  
    }
}

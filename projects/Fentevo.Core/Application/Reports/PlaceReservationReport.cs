/*
 * Builds a reservations sheet that lists, for each chosen reservation location and each day of the
 * period, the booked time ranges and the user who booked each one. It then saves the sheet and
 * returns the file name. GenerateReport sets up the worksheet and the heading row, loads all users
 * once into AllUsers, and calls AddPlaceReservationDataForLocation for each place. Both of those
 * writers write at currentWsRow and advance it, so rows appear in the order the calls are made.
 * CreateColumnHeader runs before the data loop so the headings land above every data row.
 */
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Message = Fentevo.FentevoLib.Logger.Message;
using Domain = Fentevo.Domain;


namespace Fentevo.Application.Reports
{
    public class PlaceReservationReport : ReportBase
    {
        private const string reportName = "PlaceReservationReport";
        private IMessageLog log = MessageLogFactory.GetMessageLogger(); // Logger
        private int[] columnWidth = new int[] { 26, 25, 89, 33, 56, 61, 61, 45, 45, 51, 54, 54, 54, 54, 175, 61, 68, 61, 61, 65, 61, 61, 61, 87, 155, 104 };
        /// <summary>
        /// Shared row cursor for every writer. It starts at 0 and is only ever advanced, by one per
        /// written row.
        /// </summary>
        private int currentWsRow = 0;
        private DateTime reportPeriodStart;
        private DateTime reportPeriodEnd;
        private FileFormat exportFormat;
        /// <summary>
        /// Filled once per GenerateReport call, so each reservation's user is found by Id in this
        /// list.
        /// </summary>
        private List<Domain.User> AllUsers = new List<Domain.User>();



        public PlaceReservationReport(ReportCreatorInfo creatorInfo) : base(creatorInfo)
        {
            
        }

        /// <summary>
        /// An empty placeIds means every reservation location. Returns the file name, or null if
        /// building or saving the sheet throws.
        /// </summary>
        public string GenerateReport(List<int> placeIds, DateTime start, DateTime stop, FileFormat OutputFormat)
        {
            
            Log(Message.ER_DataBind, reportName, "Generate start");
            exportFormat = OutputFormat;

            string result = String.Empty;
            reportPeriodStart = start;
            reportPeriodEnd = stop;
            try
            {


                workSheet = spreadsheetDoc.Worksheets.Add(TranslatedStrings.Report.Translate(reportLang));
                workSheet.PrintOptions.PrintGridlines = true;

                {
                    


                    spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Title] = TranslationManager.Translate("am_reservations", "Reservations", reportLang);
                    spreadsheetDoc.DocumentProperties.BuiltIn[BuiltInDocumentProperties.Company] = CodeksConfigManager.CompanyName;

                    this.CreateHeader();
                    this.CreateFooter();

                }
                CreateColumnHeader();


                AllUsers = UsersRepository.GetAllUsers();
                List<Domain.Place> locations = PlacesRepository.GetReservationLocations();
                // An empty list is replaced by the Ids of all reservation locations. An Id that is
                // not among those locations fails the null check below and gives no rows.
                if (placeIds.Count == 0)
                    placeIds = locations.Select(rp => rp.Id).ToList();

                foreach (int placeId in placeIds)
                {
                    
                    Domain.Place p = locations.FirstOrDefault(rp => rp.Id == placeId);
                    if (p != null)
                        AddPlaceReservationDataForLocation(p);

                }

                double tableWidth = GemBox.Spreadsheet.LengthUnitConverter.Convert(workSheet.PrintOptions.PageWidth - workSheet.PrintOptions.RightMargin, LengthUnit.Millimeter, LengthUnit.Point);
                int numberOfColumns = 4; //ukupan broj kolona u tabeli


                // Only the four written columns (location, from, to, user) are auto-fitted.
                for (int col = 0; col < numberOfColumns; col++)
                {
                    workSheet.Columns[col].AutoFit();
                }



                // Save the document
                result = reportName + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTimeUtils.GetUTCTimeInMiliseconds() + "." + OutputFormat.ToString();
                // A save failure is logged and gives null, as failures before this point do.
                try
                {
                    Save(result, OutputFormat);
                    Log(Message.ER_DataBind, reportName, "Generation successfully finished");
                }
                catch (Exception ex)
                {
                    Log(Message.ER_DataBindingError, reportName, "Error saving report: " + ex.Message, ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log(Message.ER_DataBindingError, reportName, ex.Message, ex);
                return null;
            }

            return result;
        }

        /// <summary>
        /// Writes one block per day of the report period that has at least one reservation at place
        /// p. The block is a row with the place name and the date, then one row per reservation
        /// with its from time, to time and user. Reservations are fetched once for the whole period
        /// and filtered per day in memory.
        /// </summary>
        private void AddPlaceReservationDataForLocation(Domain.Place p)
        {
            List<Domain.AddonReservations.PlaceReservation> reservations = AddonReservationsRepository.GetReservations(p.Id, reportPeriodStart, reportPeriodEnd);

            

            // Steps one day at a time while before reportPeriodEnd; the tests below use only the
            // date part. Example: a start of 1 March 00:00 and an end of 3 March 00:00 gives the
            // days 1 and 2 March, but not 3 March.
            for (var startDate = reportPeriodStart; startDate < reportPeriodEnd; startDate = startDate.AddDays(1))
            {
                // A reservation counts for a day when it starts on or before that date and ends
                // after its midnight. So one running from 22:00 to 02:00 the next day shows on
                // both days, while one ending exactly at midnight does not show on the next day.
                var reservationsForDate = reservations.Where(r => r.reservationStart.Date <= startDate.Date && r.reservationEnd > startDate.Date).ToList();
                if (reservationsForDate != null && reservationsForDate.Count > 0)
                {
                    WriteData(p.Name, currentWsRow, 0, 1);
                    WriteData(startDate.ToShortDateString(), currentWsRow, 1, 1); 
                    currentWsRow+=1;

                    // Several reservations on the same day go through MergePlaceReservation before
                    // being written; a single one is written as it is.
                    if (reservationsForDate.Count > 1)
                    {
                        reservationsForDate = AddonReservationsRepository.MergePlaceReservation(reservationsForDate);
                    }

                    foreach (Domain.AddonReservations.PlaceReservation reservation in reservationsForDate)
                    {
                        // A reservation with no user Id above 0, or whose user is not in AllUsers,
                        // writes no row. The place and date row above has already been written by
                        // then.
                        if (reservation.userId > 0)
                        {
                            var user = AllUsers.FirstOrDefault(au => au.Id == reservation.userId);
                            if (user != null)
                            {
                                // The reservation start is passed to MaxOrDefault with this day's
                                // midnight, and its end to MinOrDefault with the next midnight.
                                // The results are written as times of day in the from and to
                                // columns.
                                DateTime reservationStart = DateTimeUtils.MaxOrDefault(reservation.reservationStart, startDate.Date);
                                DateTime reservationEnd = DateTimeUtils.MinOrDefault(reservation.reservationEnd, startDate.Date.AddDays(1));
                                WriteData(reservationStart.ToShortTimeString(), currentWsRow, 1, 1);
                                WriteData(reservationEnd.ToShortTimeString(), currentWsRow, 2, 1);
                                WriteData(user.LastAndFirstName, currentWsRow, 3, 1);
                                currentWsRow+=1;

                            }
                        }
                    }
                }
               

            }


        }


        /// <summary>
        /// Writes the four translated headings at the current row and moves the cursor down one.
        /// GenerateReport calls it before any data row.
        /// </summary>
        public void CreateColumnHeader()
        {
            
            int row = currentWsRow;

            WriteData(TranslationManager.Translate("mm_place", "Location", reportLang), row, 0, 1);
            WriteData(TranslationManager.Translate("mm_from", "From", reportLang), row, 1, 1);
            WriteData(TranslationManager.Translate("mm_to", "To", reportLang), row, 2, 1);
            WriteData(TranslationManager.Translate("mm_user", "User", reportLang), row, 3, 1);

            currentWsRow += 1;
        }



    }
}

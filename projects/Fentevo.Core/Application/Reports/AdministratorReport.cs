/*
 * Builds a Siberix report of administrator activity. The constructor fixes the report language,
 * and GenerateReport sets up one A4 portrait section, adds a header and footer through ReportBase
 * helpers, fills the body and returns the name that PublishReport gives back. CreateBody builds a
 * single grid once through prepareGrid. For each id that resolves to an Administrator, it loads
 * that administrator's trace messages for the from–to range and passes both, paired in an
 * AdminData, to printAdminData. Each administrator therefore forms a block in the same grid: a
 * bold name row, then one five-column row per trace message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

using Siberix.Report;
using Siberix.Report.Grid;
using Siberix.Report.Text;
using Siberix.Report.Section;
using Siberix.Graphics;
using Siberix.Graphics.Fonts;

namespace Fentevo.Application.Reports
{
    /// <summary>
    /// Pairs one administrator with its trace messages so printAdminData gets both in one argument;
    /// instances are created only in CreateBody.
    /// </summary>
    internal class AdminData
    {
        public Administrator Admin { get; set; }
        public List<TraceMessage> AdminTraceMessage { get; set; }
    }


    public class AdministratorReport : ReportBase
    {
        /// <summary>
        /// Bold 10-point Arial drawn with the shared header brush; used only for the two cells that
        /// open each administrator block.
        /// </summary>
        private Siberix.Report.Text.Style boldStyleCodeksRed = new Siberix.Report.Text.Style(
            new ArialBold(10), ReportBase.HeaderSolidBrush);

        /// <summary>
        /// A non-blank lang wins, and a whitespace-only value counts as blank. Otherwise the
        /// DefaultLanguage setting is used, or "en" when that setting returns null.
        /// </summary>
        public AdministratorReport(string lang)
        {
            if (!String.IsNullOrWhiteSpace(lang))
            {
                reportLang = lang;
            }
            else
                reportLang = SettingsRepository.GetValue("DefaultLanguage") == null ? "en" : SettingsRepository.GetValue("DefaultLanguage");
        }

        /// <summary>
        /// The from and to values serve twice: they label the section header and they limit the
        /// trace lookup for every administrator in CreateBody. PublishReport runs only after the
        /// body is filled.
        /// </summary>
        public string GenerateReport(List<int> adminIds, DateTime from, DateTime to)
        {
            // Create report
            Report r = new Report();
            r.Info.Title = TranslatedStrings.Report.Translate(reportLang); //used for pdf properties
            r.Info.Creator = "Codeks TA"; //used for pdf properties
            r.Info.Copyright = "©2012 Fentevo Codeks";

            // Create section (active area of report)
            ISection s = r.AddSection();
            s.Size = PageSize.A4;
            s.Alignment.Horizontal = HorizontalAlignment.Center;
            s.Orientation = Orientation.Portrait;
            s.Spacings.All = 15;
            s.Spacings.Vertical = 26;

            // Create header and footer
            CreateSectionHeader(s, from, to, "csm_administrator_report");
            CreateFooter(s, false, Orientation.Portrait);

            // Create body
            CreateBody(s, adminIds, from, to);

            string fileName = PublishReport(r, "AdministratorReport");
            return fileName;
        }

        private void CreateBody(ISection section, List<int> adminsIds, DateTime from, DateTime to)
        {
            IGrid grid = prepareGrid(section);
            foreach (int adminId in adminsIds)
            {
                // Ids for which GetIfSet returns null are skipped, so an unknown id produces
                // neither a block nor an error row.
                Administrator admin = DomainMapper.FentevoObjectCollection<Administrator>.GetIfSet(adminId);

                if (admin != null)
                {
                    AdminData aData = new AdminData();
                    aData.Admin = admin;
                    // Issues one repository call per administrator, restricted to the from–to
                    // range and that administrator's Id.
                    aData.AdminTraceMessage = AdminsRepository.FindAdminTrace(from, to, admin.Id);
                    printAdminData(grid, aData);
                }
            }
        }

        /// <summary>
        /// Five columns of RelativeWidth(20) split the width into equal fifths. The five translated
        /// titles must stay in the same order as the five cells that printAdminData writes for each
        /// trace message.
        /// </summary>
        private IGrid prepareGrid(ISection section)
        {
            IGrid grid = section.AddGrid();

            // setup columns and borders
            grid.AddColumn().Width = new RelativeWidth(20);
            grid.AddColumn().Width = new RelativeWidth(20);
            grid.AddColumn().Width = new RelativeWidth(20);
            grid.AddColumn().Width = new RelativeWidth(20);
            grid.AddColumn().Width = new RelativeWidth(20);

            grid.Borders = new Borders();
            grid.Borders.Left = new Siberix.Report.Border(Siberix.Graphics.Pens.Black);
            grid.Borders.Right = new Siberix.Report.Border(Siberix.Graphics.Pens.Black);
            grid.Borders.Corners.TopLeft = new Siberix.Report.Corner(Siberix.Graphics.Pens.Black, 5);
            grid.Borders.Corners.TopRight = new Siberix.Report.Corner(Siberix.Graphics.Pens.Black, 5);
            grid.Borders.Bottom = new Siberix.Report.Border(Siberix.Graphics.Pens.Black);

            // Create header for the new gridController
            Siberix.Report.Grid.IHeader header = CreateHeader(grid);

            // Create row in header
            IRow row = header.AddRow();

            // Add cell to row
            AddCellToHeader(row, TranslationManager.Translate("blk_event_time", "Event time", reportLang));
            AddCellToHeader(row, TranslationManager.Translate("am_stat_actions", "Action", reportLang));
            AddCellToHeader(row, TranslationManager.Translate("trace_objecttype", "Object type", reportLang));
            AddCellToHeader(row, TranslationManager.Translate("am_fd_object", "Object", reportLang));
            AddCellToHeader(row, TranslationManager.Translate("trace_message", "Message", reportLang));

            return grid;
        }

        /// <summary>
        /// rowCounter starts at 1 for the name row and grows by one per message row, and each cell
        /// receives it. For an administrator with three messages, the rows get 1, 2, 3 and 4.
        /// </summary>
        private void printAdminData(IGrid grid, AdminData adminData)
        {
            int rowCounter = 1;
            //print administrator name row
            IRow row = grid.AddRow();
            Administrator admin = adminData.Admin;

            // The name row fills only two of the five columns: the translated "Administrator:"
            // label, then Lastname and Name joined by a space.
            AddCellToRow(row, rowCounter, TranslationManager.Translate("csm_administrator", "Administrator", reportLang) + ":", HorizontalAlignment.Center, VerticalAlignment.Middle, boldStyleCodeksRed);
            AddCellToRow(row, rowCounter, adminData.Admin.Lastname + " " + adminData.Admin.Name, HorizontalAlignment.Center, VerticalAlignment.Middle, boldStyleCodeksRed);

            foreach (TraceMessage message in adminData.AdminTraceMessage)
            {
                rowCounter++;
                row = grid.AddRow();
                // Both halves come from the same Time value, for example short date + " - " +
                // short time, in the current culture's formats.
                AddCellToRow(row, rowCounter, message.Time.ToShortDateString() + " - " + message.Time.ToShortTimeString(), HorizontalAlignment.Center, VerticalAlignment.Middle, null);
                AddCellToRow(row, rowCounter, message.Action.DeclaredName(), HorizontalAlignment.Center, VerticalAlignment.Middle, null);
                AddCellToRow(row, rowCounter, message.ObjectType, HorizontalAlignment.Center, VerticalAlignment.Middle, null);
                AddCellToRow(row, rowCounter, message.ObjectName, HorizontalAlignment.Center, VerticalAlignment.Middle, null);
                // The stored message text is passed as the translation key, with a fixed fallback
                // text as the second argument.
                AddCellToRow(row, rowCounter, TranslationManager.Translate(message.Message, "Unknow message", reportLang), HorizontalAlignment.Center, VerticalAlignment.Middle, null);
            }
        }
    }
}

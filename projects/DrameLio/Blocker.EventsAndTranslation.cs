/*
 * Event handlers and UI translation for the Blocker main form. Toolbar buttons import users from a
 * CSV or Excel file, open the card-reading dialog, and cancel pending user edits; each then
 * reloads the group and user lists. The events tab shares one period model between the period
 * dropdown, the two date pickers and the previous/next buttons: the "from" picker sets the window,
 * the "to" picker is derived from it, and every change ends in a single reload through
 * ReloadHardwareEvents. A timer moves live events from the session buffer into the bound list.
 * TranslateForm relabels the controls and rebuilds the period dropdown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.CustomComponents;
using Fentevo.Domain;
using PelmeRia;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using log4net;
using log4net.Config;

namespace DrameLio
{
    public partial class Blocker : Form
    {
        #region Buttons Click Methods

        private void btnImport_Click(object sender, EventArgs e)
        {
            // Only CSV and Excel filters are offered, so the extension checks below pick the
            // matching importer; the comparison is lower-cased so ".CSV" and ".Xlsx" are handled
            // too.
            OpenFileDialog ofdFile = new OpenFileDialog();
            ofdFile.Filter = "CSV Files (*.csv)|*.csv| Excel Files (*.xls; *.xlsx)|*.xls;*.xlsx";
            if (ofdFile.ShowDialog() == DialogResult.OK)
            {
                if (Path.GetExtension(ofdFile.FileName).ToLower() == ".csv")
                {
                    BlockerRepository.ImportUsersFromCSV(ofdFile.FileName);
                }

                if (Path.GetExtension(ofdFile.FileName).ToLower() == ".xls" ||
                    Path.GetExtension(ofdFile.FileName).ToLower() == ".xlsx")
                {
                    BlockerRepository.ImportUsersFromExcel(ofdFile.FileName);
                }
                // Groups are reloaded before users, since import may create groups as well as
                // users; this happens after any confirmed dialog, even if neither importer ran.
                LoadGroups();
                LoadUsers();
            }
        }

        // Read cards from Readers
        private void btnReadCards_Click(object sender, EventArgs e)
        {
            // Reading cards needs at least one group and one user, and a selected list item that
            // is exactly a User, because the item is cast to User for the dialog.
            if ((lstGroups.Items.Count > 0) && (lstUsers.Items.Count > 0) && (lstUsers.SelectedItem != null) && (lstUsers.SelectedItem.GetType() == typeof(User)))
            {
                ReadCardsForm readCards = new ReadCardsForm(language);
                readCards.currentUser = (User)lstUsers.SelectedItem;
                // The dialog gets GetNextUser as a callback so it can move on to the following
                // user without closing.
                readCards.nextUserProcedure = new NextUserDelegate(GetNextUser);
                readCards.ShowDialog();
                // Users are reloaded after the modal dialog closes so newly assigned cards show in
                // the list.
                LoadUsers();
            }
        }

        /// <summary>
        /// Used as the card dialog's next-user callback; it moves the list selection as a side
        /// effect. With 5 users and index 3 selected, the index becomes 4 and that user is
        /// returned; with index 4 selected, nothing changes and null is returned, which marks the
        /// end of the list.
        /// </summary>
        public User GetNextUser()
        {
            if (lstUsers.SelectedIndex < (lstUsers.Items.Count - 1))
            {
                lstUsers.SelectedIndex++;
                return (User)lstUsers.SelectedItem;
            }
            return null;
        }

        // Cancel Non-Controller user data changes
        private void btnUsrCancel_Click(object sender, EventArgs e)
        {
            // Cancelling re-enables the lists that were locked while an edit was in progress.
            grbGroups.Enabled = true;
            grbUsers.Enabled = true;
            grbPlaces.Enabled = true;
            if (LastAdminAction == AdminActions.AddGroup)
            {
                // A group added but not saved is discarded by removing the currently selected
                // groups.
                RemoveGroups(lstGroups.SelectedItems, true);
            }
            if (LastAdminAction == AdminActions.UpdateUser)
            {
                grbUserData.Enabled = true;
            }
            LoadGroups();
            LoadUsers();
            // The action is cleared before SetUsersTabButtons so the buttons are set for the idle
            // state rather than for the cancelled action.
            LastAdminAction = AdminActions.None;
            SetUsersTabButtons();
        }
        #endregion

        #region HardwareEvents Events
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            // Refresh ignores the date and user filters and just asks for the last 20 events.
            EventsList = HardwareEventsRepository.GetLastXEvents(20, null, null);
        }

        /// <summary>
        /// Builds the filters from the events tab and queries the repository over the picker range,
        /// then rebinds the grid. Only the user filter comes from the UI; the other id lists are
        /// passed empty or null.
        /// </summary>
        private void ReloadHardwareEvents()
        {
            List<int> doorNumbers = new List<int>();
            
            List<int> userAccessLevels = null;
            List<int> controllerIds = new List<int>();
            List<int> readerIds = new List<int>();
            List<int> userIds = new List<int>();
            List<int> userOTIds = new List<int>();

            // Every user in Users must have an entry in EventsFilterUserSelections, because the
            // result of FindObjectWithItem is used directly.
            foreach (User user in Users)
            {
                if (EventsFilterUserSelections.FindObjectWithItem(user).Selected)
                    userIds.Add(user.Id);
            }
            // An empty selection becomes null, which is how "no user filter" is passed to the
            // repository.
            if (userIds.Count == 0)
                userIds = null;
            
            int total = 0;

            EventsList = HardwareEventsRepository.FindEvents(datePickerFrom.Value, datePickerTo.Value, userAccessLevels, readerIds, userIds, userOTIds, doorNumbers, ref total, 0, 0, true, null, false, 0, 500000, null, "");
            hwEventsBindingSource.DataSource = EventsList;                        
        }

        private void ddlEventsPeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The handlers are detached so that changing the "from" value below does not start its
            // own reload; the single explicit call further down does the reload once the period is
            // set.
            datePickerFrom.ValueChanged -= datePicker_ValueChanged;
            datePickerTo.ValueChanged -= datePicker_ValueChanged;

            btnPreviousEventsPeriod.Enabled = true;
            btnNextEventsPeriod.Enabled = true;

            switch (ddlEventsPeriod.SelectedIndex)
            {
                case (int)enumEventsPeriod.MONTH:
                    // Month snaps "from" to the first day of its month and Week to the first day
                    // of its week; Day keeps the date. In these three modes "to" is computed and
                    // so is disabled.
                    datePickerFrom.Value = DateTimeUtils.GetFirstDayOfMonth(datePickerFrom.Value);
                    datePickerTo.Enabled = false;
                    break;
                case (int)enumEventsPeriod.WEEK:
                    datePickerFrom.Value = DateTimeUtils.GetFirstDayOfWeek(datePickerFrom.Value);
                    datePickerTo.Enabled = false;
                    break;
                case (int)enumEventsPeriod.DAY:
                    datePickerTo.Enabled = false;
                    break;
                // Custom leaves both pickers editable and turns off period stepping, since there
                // is no fixed length to step by.
                case (int)enumEventsPeriod.CUSTOM:
                    datePickerTo.Enabled = true;
                    btnPreviousEventsPeriod.Enabled = false;
                    btnNextEventsPeriod.Enabled = false;
                    break;
            }

            // Called directly with null arguments; the handler reads neither, so this just
            // recomputes "to" and reloads.
            datePicker_ValueChanged(null, null);

            // Reattached after the update so later picker edits again recompute the range and
            // reload.
            datePickerFrom.ValueChanged += datePicker_ValueChanged;
            datePickerTo.ValueChanged += datePicker_ValueChanged;
        }

        /// <summary>
        /// Derives the "to" date from "from" for the fixed periods, then reloads. From 1 March,
        /// Month gives 1 March plus one month minus one day, which is 31 March. Week gives a "to"
        /// seven days later, so 3 March gives 10 March. Day makes both dates the same. For Custom
        /// "to" is left as the user set it.
        /// </summary>
        private void datePicker_ValueChanged(object sender, EventArgs e)
        {

            switch (ddlEventsPeriod.SelectedIndex)
            {
                case (int)enumEventsPeriod.MONTH:
                    datePickerTo.Value = datePickerFrom.Value.AddMonths(1).AddDays(-1);
                    break;
                case (int)enumEventsPeriod.WEEK:
                    datePickerTo.Value = datePickerFrom.Value.AddDays(7);
                    break;
                case (int)enumEventsPeriod.DAY:
                    datePickerTo.Value = datePickerFrom.Value;
                    break;
            }

            ReloadHardwareEvents();
        }

        /// <summary>
        /// Shared by the previous and next buttons; the sender picks the direction, -1 for previous
        /// and +1 otherwise.
        /// </summary>
        private void btnPreviousEventsPeriod_Click(object sender, EventArgs e)
        {
            int multiplication = 1;
            if (sender == btnPreviousEventsPeriod)
                multiplication = -1;


            // Detached for the same reason as in the period change: one reload after the shift,
            // not one for each picker update.
            datePickerFrom.ValueChanged -= datePicker_ValueChanged;
            datePickerTo.ValueChanged -= datePicker_ValueChanged;

            switch (ddlEventsPeriod.SelectedIndex)
            {
                // Month steps by calendar months, so 1 March goes to 1 February or 1 April. Week
                // steps 7 days and Day steps one day. Custom matches no case and "from" is left
                // unchanged.
                case (int)enumEventsPeriod.MONTH:
                    datePickerFrom.Value = datePickerFrom.Value.AddMonths(multiplication);
                    break;
                case (int)enumEventsPeriod.WEEK:
                    datePickerFrom.Value = datePickerFrom.Value.AddDays(multiplication * 7);
                    break;
                case (int)enumEventsPeriod.DAY:
                    datePickerFrom.Value = datePickerFrom.Value.AddDays(multiplication);
                    break;
            }

            datePicker_ValueChanged(null, null);

            datePickerFrom.ValueChanged += datePicker_ValueChanged;
            datePickerTo.ValueChanged += datePicker_ValueChanged;
        }

        private void cmbSelectedUsers_TextChanged(object sender, EventArgs e)
        {
            // Clearing the user filter box deselects every user, so the next query has no user
            // filter; no reload is started here.
            if (cmbSelectedUsers.Text == string.Empty)
            {
                foreach (User user in Users)
                {
                    if (EventsFilterUserSelections.FindObjectWithItem(user).Selected)
                        EventsFilterUserSelections.FindObjectWithItem(user).Selected = false;
                }
            }
        }

        private void timerShowLiveEvents_Tick(object sender, EventArgs e)
        {
            // The flag is set on every tick, so the session keeps collecting hardware events for
            // as long as the timer runs.
            blockerSession.LoadHardwareEvents = true;
            if (blockerSession.HardwareEventsBuffer.Count > 0)
            {
                foreach (var newEvent in blockerSession.HardwareEventsBuffer)
                {
                    // Each buffered event is inserted at index 0, so newer entries appear above
                    // older ones; a buffer of a, b, c leaves c at the top, then b, then a.
                    EventsList.Insert(0, newEvent);
                }
                hwEventsBindingSource.DataSource = EventsList;
                // The buffer is cleared after copying so the next tick does not insert the same
                // events again.
                blockerSession.HardwareEventsBuffer.Clear();
                // ResetBindings(true) makes the grid reread the whole list, including its
                // structure, after the in-place inserts.
                hwEventsBindingSource.ResetBindings(true);
            }
        }
        #endregion

        #region Components Events
        private void chkLiveEvents_CheckedChanged(object sender, EventArgs e)
        {
            // The buffer is emptied whenever live mode is toggled, so events gathered before the
            // change are never shown.
            blockerSession.HardwareEventsBuffer.Clear();
            // The timer runs only in live mode. The filter and period controls are disabled
            // meanwhile, because live events are inserted at the top of the list whatever the
            // period or user filter is.
            timerShowLiveEvents.Enabled = chkLiveEvents.Checked;
            ddlEventsPeriod.Enabled = !chkLiveEvents.Checked;
            datePickerFrom.Enabled = !chkLiveEvents.Checked;
            datePickerTo.Enabled = !chkLiveEvents.Checked;
            cmbSelectedUsers.Enabled = !chkLiveEvents.Checked;

            btnNextEventsPeriod.Enabled = !chkLiveEvents.Checked;
            btnPreviousEventsPeriod.Enabled = !chkLiveEvents.Checked;
        }
        #endregion

        private void btnPrintReport_Click(object sender, EventArgs e)
        {
            List<int> portIds = null;
            List<int> doorNumbers = new List<int>();
            List<int> userAccessLevels = new List<int>();
            List<int> controllerIds = new List<int>();
            List<int> readerIds = new List<int>();
            List<int> userIds = new List<int>();

            // The Id of each user selected in the events filter is collected into one of the
            // report's id lists, which is sent as null when empty, as in ReloadHardwareEvents.
            foreach (User user in Users)
            {
                if (EventsFilterUserSelections.FindObjectWithItem(user).Selected)
                    readerIds.Add(user.Id);
            }
            if (readerIds.Count == 0)
                readerIds = null;

            // The report is written to the user's Personal (Documents) folder. The repository
            // returns a file name, which is combined with that folder again to find it.
            string returnFile = BlockerRepository.HardwareEventsReport(datePickerFrom.Value, datePickerTo.Value, doorNumbers, userAccessLevels, controllerIds, readerIds, userIds, portIds, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
            // The report opens in the shell's default program only if the file was created;
            // otherwise nothing happens.
            if (File.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), returnFile)))
                Process.Start(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), returnFile));
        }        

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            BlockerSplashForm blockerSplash;

            // The splash form is reused as the About box by setting its progress to 100, and it is
            // disposed once the modal dialog closes.
            blockerSplash = new BlockerSplashForm();
            blockerSplash.language = language;
            blockerSplash.SetProgressInfo(100, "About Blocker");
            blockerSplash.ShowDialog();
            blockerSplash.Dispose();
        }

        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // An empty or null language is replaced with "en" in the form's own field, so later
            // uses also see "en".
            if (language == null || language == "") language = "en";
            // The manual is looked up by a relative path, so it is resolved against the process
            // working directory. For language "de" the name is "BlockerManual-de.pdf"; if that is
            // missing the English manual is used, and if neither exists nothing opens.
            string manualPath = "BlockerManual-" + language + ".pdf";
            if (!File.Exists(manualPath)) manualPath = "BlockerManual-en.pdf";
            if (File.Exists(manualPath))
            {
                Process.Start(manualPath);
            }
        }

        #region Language methods
        /// <summary>
        /// Each Translate call gets a key, the control's current text as the fallback, and the
        /// target language, so an untranslated key keeps the current label.
        /// </summary>
        private void TranslateForm(string toLanguage)
        {
            //tab pages
            tabHardware.Text = TranslationManager.Translate("blk_hardware_setup", this.tabHardware.Text, toLanguage);
            // Keys with different prefixes are mixed here; each control uses whichever prefix its
            // key was stored under.
            tabUsers.Text = TranslationManager.Translate("mm_users_and_access", this.tabUsers.Text, toLanguage);
            tabMonitor.Text = TranslationManager.Translate("blk_view_events", this.tabMonitor.Text, toLanguage);
            aboutToolStripMenuItem.Text = TranslationManager.Translate("blk_about", this.aboutToolStripMenuItem.Text, toLanguage);
            helpToolStripMenuItem.Text = TranslationManager.Translate("blk_help", this.helpToolStripMenuItem.Text, toLanguage);

            //hardware setup tab
            //comm properties
            lblCommParams.Text = TranslationManager.Translate("blk_communications_parameters", this.lblCommParams.Text, toLanguage);
            rdoSerial.Text = TranslationManager.Translate("blk_serial", rdoSerial.Text, toLanguage);
            rdoTcpIP.Text = TranslationManager.Translate("blk_network_tcp_ip", rdoTcpIP.Text, toLanguage);
            rdoUSB.Text = TranslationManager.Translate("blk_usb", rdoUSB.Text, toLanguage);
            lblSerialPort.Text = TranslationManager.Translate("blk_serial_port", this.lblSerialPort.Text, toLanguage);
            lblIPAddress.Text = TranslationManager.Translate("blk_ip_address", this.lblIPAddress.Text, toLanguage);
            lblTCPPort.Text = TranslationManager.Translate("blk_tcp_port", this.lblTCPPort.Text, toLanguage);
            lblUSBId.Text = TranslationManager.Translate("blk_usb_id", this.lblUSBId.Text, toLanguage);
            btnFindCommunication.Text = TranslationManager.Translate("blk_find_communications", this.btnFindCommunication.Text, toLanguage);
            groupBoxCommunicationType.Text = TranslationManager.Translate("blk_communication_type", this.groupBoxCommunicationType.Text, toLanguage);

            //hardware parameters
            //controller parameters
            grbControllerData.Text = TranslationManager.Translate("blk_controller_parameters", this.grbControllerData.Text, toLanguage);
            lblControllerName.Text = TranslationManager.Translate("blk_name", this.lblControllerName.Text, toLanguage);
            lblCtrlType.Text = TranslationManager.Translate("mm_type", this.lblCtrlType.Text, toLanguage);
            btnChangeControllerAddress.Text = TranslationManager.Translate("blk_change", this.btnChangeControllerAddress.Text, toLanguage);
            lblControllerAddress.Text = TranslationManager.Translate("blk_address", this.lblControllerAddress.Text, toLanguage);
            label1.Text = TranslationManager.Translate("blk_open_in", this.label1.Text, toLanguage);
            lblOpenFor.Text = TranslationManager.Translate("blk_open_for", this.lblOpenFor.Text, toLanguage);
            lblAlarmIn.Text = TranslationManager.Translate("blk_alarm_in", this.lblAlarmIn.Text, toLanguage);
            lblSeconds1.Text = lblSeconds2.Text = lblSeconds3.Text = TranslationManager.Translate("blk_seconds", this.lblSeconds1.Text, null);

            //reader parameters
            grbReaderData.Text = TranslationManager.Translate("blk_reader_parametrs", this.grbReaderData.Text, toLanguage);
            lblReaderPlace.Text = TranslationManager.Translate("blk_place_installed", this.lblReaderPlace.Text, toLanguage);
            lblRdrType.Text = TranslationManager.Translate("blk_reader_type", this.lblRdrType.Text, toLanguage);
            lblReaderNo.Text = TranslationManager.Translate("blk_reader_number", this.lblReaderNo.Text, toLanguage);
            lblDoorNo.Text = TranslationManager.Translate("blk_door_number", this.lblDoorNo.Text, toLanguage);
            grbDirection.Text = TranslationManager.Translate("mm_direction", this.grbDirection.Text, toLanguage);
            radDirectionPass.Text = TranslationManager.Translate("takit_pass", this.radDirectionPass.Text, toLanguage);
            radDirectionEntry.Text = TranslationManager.Translate("mm_entry", this.radDirectionEntry.Text, toLanguage);
            radDirectionExit.Text = TranslationManager.Translate("mm_exit", this.radDirectionExit.Text, toLanguage);
            chkNegateOutput.Text = "Negate output Door" + nudDoorNumber.Value;
            // The key and fallback include the door number; for door 2 the key is
            // "hw_nc_push_button_door2", so each door needs its own translation entry.
            chkNCDoorSwitch.Text = TranslationManager.Translate("hw_nc_push_button_door" + nudDoorNumber.Value, "NC Push button Door" + nudDoorNumber.Value, toLanguage);
            chkNCNegSensor.Text = TranslationManager.Translate("hw_nc_sensor_door" + nudDoorNumber.Value, "NC Sensor door" + nudDoorNumber.Value, toLanguage);

            //buttons
            btnFindControlelrs.Text = TranslationManager.Translate("blk_find_hardware", this.btnFindControlelrs.Text, toLanguage);
            btnAddController.Text = TranslationManager.Translate("takit_add_controller", this.btnAddController.Text, toLanguage);
            btnAddReader.Text = TranslationManager.Translate("takit_add_reader", this.btnAddReader.Text, toLanguage);
            btnRemoveController.Text = TranslationManager.Translate("blk_remove_controller", this.btnRemoveController.Text, toLanguage);
            btnRemoveReader.Text = TranslationManager.Translate("blk_remove_reader", this.btnRemoveReader.Text, toLanguage);
            btnHwSave.Text = TranslationManager.Translate("blk_save_changes", this.btnHwSave.Text, toLanguage);
            btnHwCancel.Text = TranslationManager.Translate("blk_cancel_changes", this.btnHwCancel.Text, toLanguage);

            //Users tab
            grbPlaces.Text = TranslationManager.Translate("mm_places", this.grbPlaces.Text, toLanguage);
            grbGroups.Text = TranslationManager.Translate("mm_groups", this.grbGroups.Text, toLanguage);
            grbUsers.Text = TranslationManager.Translate("mm_users", this.grbUsers.Text, toLanguage);
            grbUserData.Text = TranslationManager.Translate("mm_user_data", this.grbUserData.Text, toLanguage);
            lblUserFirstName.Text = TranslationManager.Translate("mm_first_name", this.lblUserFirstName.Text, toLanguage);
            lblUserLastName.Text = TranslationManager.Translate("mm_last_name", this.lblUserLastName.Text, toLanguage);
            lblUserCard.Text = TranslationManager.Translate("mm_card", this.lblUserCard.Text, toLanguage);
            lblInGroup.Text = TranslationManager.Translate("blk_in_group", this.lblInGroup.Text, toLanguage);
            btnSendTables.Text = TranslationManager.Translate("mm_send_tables", this.btnSendTables.Text, toLanguage);
            btnGroupAdd.Text = TranslationManager.Translate("mm_add_group", this.btnGroupAdd.Text, toLanguage);
            btnAddUser.Text = TranslationManager.Translate("mm_add_user", this.btnAddUser.Text, toLanguage);
            btnImport.Text = TranslationManager.Translate("blk_import_users", this.btnImport.Text, toLanguage);
            btnReadCards.Text = TranslationManager.Translate("blk_read_cards", this.btnReadCards.Text, toLanguage);
            btnGroupRemove.Text = TranslationManager.Translate("blk_remove_group", this.btnGroupRemove.Text, toLanguage);
            btnUsrRemove.Text = TranslationManager.Translate("blk_remove_user", this.btnUsrRemove.Text, toLanguage);
            btnUsrSave.Text = TranslationManager.Translate("blk_save_changes", this.btnUsrSave.Text, toLanguage);
            btnUsrCancel.Text = TranslationManager.Translate("blk_cancel_changes", this.btnUsrCancel.Text, toLanguage);

            //monitor tab
            chkLiveEvents.Text = TranslationManager.Translate("blk_show_live_events", this.chkLiveEvents.Text, toLanguage);
            lblFilterData.Text = TranslationManager.Translate("blk_period_filter", this.lblFilterData.Text, toLanguage);
            btnPreviousEventsPeriod.Text = TranslationManager.Translate("blk_previous", this.btnPreviousEventsPeriod.Text, toLanguage);
            lblUsersFilter.Text = TranslationManager.Translate("blk_users_filter", this.lblUsersFilter.Text, toLanguage);
            btnPrintReport.Text = TranslationManager.Translate("blk_print_report", this.btnPrintReport.Text, toLanguage);
            // Items.Clear drops the current selection. The period switches compare SelectedIndex
            // with enumEventsPeriod values, so the four items below must stay in this order.
            ddlEventsPeriod.Items.Clear();
            ddlEventsPeriod.Items.Add(TranslationManager.Translate("blk_month", "Month", toLanguage));
            ddlEventsPeriod.Items.Add(TranslationManager.Translate("blk_week", "Week", toLanguage));
            ddlEventsPeriod.Items.Add(TranslationManager.Translate("blk_day", "Day", toLanguage));
            ddlEventsPeriod.Items.Add(TranslationManager.Translate("blk_custom", "Custom", toLanguage));
        }
        #endregion

        #region Designer

        /// <summary>
        /// Standard designer disposal: the components container is released only on explicit
        /// disposal, never from the finalizer path, before the base form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}

/*
 * Edits the hardware tree of the Blocker form (communication line, controllers and their readers)
 * and keeps the list of passage places under the root place. Selecting a tree node sets
 * CurrentBlockerState to UpdatingEdits, fills the editors from the node's Tag object, then sets it
 * back to Ready. The change handlers only act while the state is Ready, so filling the editors in
 * code is not counted as a user edit. Once an area is edited, its dirty flag is set and the other
 * areas and the tree are disabled until Save or Cancel, which reload the hardware and clear all
 * three flags. Controllers and readers added in the editor carry Id -1 until Save inserts them
 * through BlockerRepository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using log4net;
using Castle.ActiveRecord;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Translations;
using GemBox.Spreadsheet;
using PelmeRia;
using Fentevo.DomainMapper;


namespace DrameLio
{
	public partial class Blocker : Form
    {
        /// <summary>
        /// Finds or creates the root place, then fills lstPlaces and the group context menu with
        /// the Passage places directly under it. RootPlace is only assigned when a place with
        /// Parent 0 is found or when the collection is empty; if several places have Parent 0, the
        /// last one enumerated wins.
        /// </summary>
        private void LoadPlaces()
        {
            log.Debug("Loading places...");
            UpdateStatusText(TranslationManager.Translate("blk_loading_places", "Loading places ...", language));
            // Lets the form repaint the status text before the blocking database reads below.
            Application.DoEvents();

            var places = FentevoObjectCollection<Fentevo.Domain.Place>.GetAll();
            if (places.Count() < 1)
            {
                // Add returns the new place's id, and GetPlace reads it back, so RootPlace is the
                // stored record rather than the object built here; reservationMaxTimeBefore is set
                // to the largest int.
                RootPlace = PlacesRepository.GetPlace(
                    PlacesRepository.Add(new Fentevo.Domain.Place("Blocker building") { Parent = 0,
                     Type = PlaceTypes.Building, isTimeAttendance = true, reservationIntervalDuration = 10,
                     reservationMinIntervalCount = 1, reservationMaxTimeBefore = int.MaxValue }));
            }
            else
            {
                foreach (Fentevo.Domain.Place pl in places)
                {
                    if (pl.Parent == 0)
                        RootPlace = pl;
                }
            }

            // Both lists are cleared before refilling, so calling this again (as
            // btnRemoveReader_Click does) does not duplicate entries.
            lstPlaces.Items.Clear();
            contextMenuGroups.Items.Clear();
            Passages = PlacesRepository.FindSubPlaces(RootPlace.Id, PlaceTypes.Passage);
            foreach (Fentevo.Domain.Place p in Passages)
            {
                lstPlaces.Items.Add(p);
                // Each passage gets a checkable menu item whose Tag holds the Place, and all items
                // share one CheckedChanged handler.
                var toolStripMenuItem1 = new ToolStripMenuItem(p.Name);
                toolStripMenuItem1.Tag = p;
                toolStripMenuItem1.CheckOnClick = true;
                toolStripMenuItem1.CheckedChanged += ToolStripMenuItem1_CheckedChanged;
                contextMenuGroups.Items.Add(toolStripMenuItem1);
            }
        }

        /// <summary>
        /// Copies the communication line's type and parameters into the radio buttons and fields,
        /// then shows only the parameter panel for the checked radio. A type other than the three
        /// handled leaves the radios as they were. Any exception is logged and reported in the
        /// status line, and the fields may then be only partly filled.
        /// </summary>
        private void RefreshCommEdits()
        {
            try
            {
                switch (CommLine.Type)
                {
                    case (CommType.TCPIP):
                        rdoTcpIP.Checked = true;
                        txtIPAddress.Text = CommLine.GetParameterValue("Host");
                        var Port = CommLine.GetParameterValue("Port");
                        // An empty Port parameter falls back to 100. Convert.ToInt32 throws on
                        // text that is not a number, and the catch below logs it and shows a
                        // status message.
                        if (Port == string.Empty)
                        {
                            Port = "100";
                        }
                        // For example a stored Port of "8080" shows as 8080; a number outside the
                        // control's Minimum/Maximum makes the NumericUpDown throw, which also ends
                        // in the catch below.
                        nudTCPPort.Value = Convert.ToInt32(Port);
                        break;

                    case (CommType.Serial):
                        rdoSerial.Checked = true;
                        ddlSerialPort.Text = CommLine.GetParameterValue("Port");
                        break;

                    case (CommType.USB):
                        rdoUSB.Checked = true;
                        ddlUSBId.Text = CommLine.GetParameterValue("USBSerialNumber");
                        break;
                }

                // Protocol is read for every line type, after the type-specific fields.
                ddlCommProtocol.Text = CommLine.GetParameterValue("Protocol");
                // comm mode is settable from the controllers so it is not displayed or set from here

                pnlCommSerialParams.Visible = rdoSerial.Checked;
                pnlCommNetParams.Visible = rdoTcpIP.Checked;
                pnlCommUSBParams.Visible = rdoUSB.Checked;
            }
            catch (Exception ex)
            {
                log.Error("Unexpected error updating Communications parameters: ", ex);
                UpdateStatusText(TranslationManager.Translate("blk_unexpected_error_updating_communications_parameters", "Unexpected error updating Communications parameters", language));
            }
        }

        /// <summary>
        /// Fills the controller name, type, address and the three timing fields from the
        /// controller's parameters. Convert.ToInt16 throws on text that is not a number or is above
        /// 32767, and nothing here catches it.
        /// </summary>
        private void RefreshControllerEdits(Fentevo.Domain.Controller ctrlr)
        {
            txtControllerName.Text = ctrlr.Name;
            ddlCtrlType.SelectedItem = ctrlr.Type;
            int addr = Convert.ToInt16(ctrlr.GetParameterValue("Address"));
            // An address of 0 or below is shown as 1.
            if (addr > 0)
            {
                nudControlerAddress.Value = addr;
            }
            else
            {
                nudControlerAddress.Value = 1;
            }

            int openFor;
            int openIn;
            int alarmIn;
            // The open-in field is backed by the TimeEnergyFor parameter; btnHwSave_Click writes
            // nudOpenIn back to the same name.
            openIn= Convert.ToInt16(ctrlr.GetParameterValue("TimeEnergyFor"));
            openFor = Convert.ToInt16(ctrlr.GetParameterValue("TimeOpenFor"));
            alarmIn = Convert.ToInt16(ctrlr.GetParameterValue("TimeAlarmIn"));
            // Values above 1000 are divided by 1000 with integer division, so 3000 shows as 3 and
            // 2500 as 2; exactly 1000 is not divided and is left to the clamp below.
            if (openFor > 1000)
                openFor /= 1000;
            if (openIn > 1000)
                openIn /= 1000;
            if (alarmIn > 1000)
                alarmIn /= 1000;

            // if stored number is greater than max allowed by the control, set to max
            if (openFor > nudOpenFor.Maximum)
                openFor = (int)nudOpenFor.Maximum;
            if (openIn > nudOpenIn.Maximum)
                openIn = (int)nudOpenIn.Maximum;
            if (alarmIn > nudAlarmIn.Maximum)
                alarmIn = (int)nudAlarmIn.Maximum;

            // Setting Value outside the control's Minimum still throws, since only the Maximum is
            // clamped above.
            nudOpenFor.Value = openFor;
            nudOpenIn.Value = openIn;
            nudAlarmIn.Value = alarmIn;
        }

        /// <summary>
        /// Fills the reader name, number and type, picks the door number from the Door1..Door16
        /// flags, sets the direction radio and then refreshes the door checkboxes from the
        /// controller.
        /// </summary>
        private void RefreshReaderEdits(Fentevo.Domain.Reader rdr)
        {
            txtReaderPlace.Text = rdr.Name;
            nudReaderNumber.Value = rdr.ReaderNumber;
            ddlReaderType.SelectedItem = rdr.Type;

            // The flags are tested in ascending order, so when several are "true" the highest
            // number wins; when none is, nudDoorNumber keeps its previous value. Only the exact
            // text "true" counts.
            if (rdr.GetParameterValue("Door1") == "true")
            {
                nudDoorNumber.Value = 1;
            }
            if (rdr.GetParameterValue("Door2") == "true")
            {
                nudDoorNumber.Value = 2;
            }
            if (rdr.GetParameterValue("Door3") == "true")
            {
                nudDoorNumber.Value = 3;
            }
            if (rdr.GetParameterValue("Door4") == "true")
            {
                nudDoorNumber.Value = 4;
            }
            if (rdr.GetParameterValue("Door5") == "true")
            {
                nudDoorNumber.Value = 5;
            }
            if (rdr.GetParameterValue("Door6") == "true")
            {
                nudDoorNumber.Value = 6;
            }
            if (rdr.GetParameterValue("Door7") == "true")
            {
                nudDoorNumber.Value = 7;
            }
            if (rdr.GetParameterValue("Door8") == "true")
            {
                nudDoorNumber.Value = 8;
            }
            if (rdr.GetParameterValue("Door9") == "true")
            {
                nudDoorNumber.Value = 9;
            }
            if (rdr.GetParameterValue("Door10") == "true")
            {
                nudDoorNumber.Value = 10;
            }
            if (rdr.GetParameterValue("Door11") == "true")
            {
                nudDoorNumber.Value = 11;
            }
            if (rdr.GetParameterValue("Door12") == "true")
            {
                nudDoorNumber.Value = 12;
            }
            if (rdr.GetParameterValue("Door13") == "true")
            {
                nudDoorNumber.Value = 13;
            }
            if (rdr.GetParameterValue("Door14") == "true")
            {
                nudDoorNumber.Value = 14;
            }
            if (rdr.GetParameterValue("Door15") == "true")
            {
                nudDoorNumber.Value = 15;
            }
            if (rdr.GetParameterValue("Door16") == "true")
            {
                nudDoorNumber.Value = 16;
            }
            // Direction codes match those written on Save: "1" entry, "2" exit; "3" and any other
            // value, including an unset one, select pass.
            switch (rdr.GetParameterValue("Direction"))
            {
                case "1":
                    radDirectionEntry.Checked = true;
                    break;
                case "2":
                    radDirectionExit.Checked = true;
                    break;
                case "3":
                default:
                    radDirectionPass.Checked = true;
                    break;
            }
            changeDoorParameters(rdr);

        }

        /// <summary>
        /// Shows the controller's per-door settings for the door in nudDoorNumber and relabels the
        /// three checkboxes with that number. The controller is looked up from rdr.Parent; when it
        /// is not found the checkboxes keep their state but the labels still change.
        /// </summary>
        private void changeDoorParameters(Fentevo.Domain.Reader rdr)
        {
            var ctrlr = FentevoObjectCollection<Fentevo.Domain.Controller>.GetIfSet(rdr.Parent);
            if (ctrlr != null)
            {
                // For door 3 the names read are OutPolarityDoor3, Door3NegSwitch and
                // Door3NegSensor, the same names btnHwSave_Click writes; only the exact text
                // "true" checks a box.
                string param = "OutPolarityDoor" + nudDoorNumber.Value.ToString();
                if (ctrlr.GetParameterValue(param) == "true")
                {
                    chkNegateOutput.Checked = true;
                }
                else
                {
                    chkNegateOutput.Checked = false;
                }
                param = "Door" + nudDoorNumber.Value.ToString() + "NegSwitch";
                if (ctrlr.GetParameterValue(param) == "true")
                {
                    chkNCDoorSwitch.Checked = true;
                }
                else
                {
                    chkNCDoorSwitch.Checked = false;
                }
                param = "Door" + nudDoorNumber.Value.ToString() + "NegSensor";
                if (ctrlr.GetParameterValue(param) == "true")
                {
                    chkNCNegSensor.Checked = true;
                }
                else
                {
                    chkNCNegSensor.Checked = false;
                }
            }
            // The negate-output label is built without translation, while the other two use
            // translation keys that include the door number, such as hw_nc_push_button_door3.
            chkNegateOutput.Text = "Negate output Door" + nudDoorNumber.Value;
            chkNCDoorSwitch.Text = TranslationManager.Translate("hw_nc_push_button_door" + nudDoorNumber.Value, "NC Push button Door" + nudDoorNumber.Value, language);
            chkNCNegSensor.Text = TranslationManager.Translate("hw_nc_sensor_door" + nudDoorNumber.Value, "NC Sensor door" + nudDoorNumber.Value, language);
        }

        /// <summary>
        /// Starts adding a controller: an unsaved Controller with Id -1 is put under the first root
        /// node and selected, and btnHwSave_Click treats Id -1 as "insert". The type dropdown is
        /// enabled only while adding; Cancel and Save reload the tree, which drops the placeholder
        /// if it was not saved.
        /// </summary>
        private void btnAddController_Click(object sender, EventArgs e)
        {
            ddlCtrlType.Enabled = true;
            UpdateStatusText(TranslationManager.Translate("blk_adding_controller_enter_new_controller_data_and_click_save", "Adding controller. Enter new controller data and click Save", language));
            LastAdminAction = AdminActions.AddController;
            pnlHwControllerTree.Enabled = false;

            Fentevo.Domain.Controller ctrlr = new Fentevo.Domain.Controller();
            ctrlr.Id = -1;
            ctrlr.Name = "New controller";
            ctrlr.Type = ControllerType.SWEETCHIP;
            TreeNode newctrNode = new TreeNode(ctrlr.Name);
            newctrNode.Tag = ctrlr;
            treeHardware.Nodes[0].Nodes.Add(newctrNode);
            // Selecting the node raises treeHardware_AfterSelect, which refills the controller
            // editors from the new object before the defaults below are set.
            treeHardware.SelectedNode = newctrNode;

            txtControllerName.Text = ctrlr.Name;
            ddlCtrlType.SelectedItem = ctrlr.Type;
            nudAlarmIn.Value = 3;
            nudOpenFor.Value = 3;
            nudOpenIn.Value = 3;
        }

        /// <summary>
        /// Discards pending edits by reloading the hardware tree from storage, re-enabling every
        /// area and clearing the three dirty flags.
        /// </summary>
        private void btnHwCancel_Click(object sender, EventArgs e)
        {
            ddlCtrlType.Enabled = false;
            ddlCtrlType.Enabled = false;
            LastAdminAction = AdminActions.None;
            CurrentBlockerState = EditorState.Ready;
            LoadHardware();
            pnlHwControllerTree.Enabled = true;
            pnlHwCommData.Enabled = true;
            grbControllerData.Enabled = true;
            grbReaderData.Enabled = true;
            // Selecting the root node refreshes the editors through treeHardware_AfterSelect.
            treeHardware.SelectedNode = treeHardware.Nodes[0];
            IsRdrDataChanged = false;
            IsCtrlDataChanged = false;
            IsCommDataChanged = false;
            setHardwareTabButtons();
        }

        /// <summary>
        /// Saves up to three independent areas, each only when its dirty flag is set: the
        /// communication line, the selected or parent controller, and the selected reader.
        /// Afterwards it reloads hardware and groups, re-enables the editors and clears the flags.
        /// </summary>
        private void btnHwSave_Click(object sender, EventArgs e)
        {
            if (IsCommDataChanged)
            {
                // save key communications settings
                if (rdoSerial.Checked)  //Serial
                {
                    CommLine.Type = CommType.Serial;
                    HardwareRepository.UpdateCommunicationParameter(CommLine.Id, "Port", ddlSerialPort.Text);
                }
                else // TCP
                {
                    CommLine.Type = CommType.TCPIP;
                    HardwareRepository.UpdateCommunicationParameter(CommLine.Id, "Host", txtIPAddress.Text);
                    HardwareRepository.UpdateCommunicationParameter(CommLine.Id, "Port", nudTCPPort.Value.ToString());
                }
                if (rdoUSB.Checked)
                {
                    CommLine.Type = CommType.USB;
                    HardwareRepository.UpdateCommunicationParameter(CommLine.Id, "USBSerialNumber", ddlUSBId.Text);
                }
                HardwareRepository.UpdateCommunicationParameter(CommLine.Id, "Protocol", ddlCommProtocol.Text);
                // The line's name and its possibly changed type are written after its parameters.
                HardwareRepository.UpdateCommunicationLine(CommLine.Id, CommLine.Name, CommLine.Type);
            }

            if (IsCtrlDataChanged && treeHardware.SelectedNode != null)
            {
                UpdateStatusText(TranslationManager.Translate("blk_saving_controller_data_please_wait", "Saving controller data. Please wait...", language));
                Fentevo.Domain.Controller ct = new Fentevo.Domain.Controller();
                // When a reader node is selected, controller edits belong to the reader's parent
                // controller node.
                if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Controller))
                {
                    ct = (Fentevo.Domain.Controller)treeHardware.SelectedNode.Tag;
                }
                if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Reader)) // if this is a reader, use his controller
                {
                    var rdr = (Fentevo.Domain.Reader)treeHardware.SelectedNode.Tag;
                    ct = (Fentevo.Domain.Controller)treeHardware.SelectedNode.Parent.Tag;
                }
                // Id -1 marks a controller created by btnAddController_Click;
                // AddControllerAndReader stores it with a default reader and returns the new id,
                // which the parameter writes below use.
                if (ct.Id == -1) // new device
                {
                    ct.Id = 0;
                    //BEGIN added default READER
                    ct.Id = BlockerRepository.AddControllerAndReader(ct, (ControllerType)(ddlCtrlType.SelectedItem), nudControlerAddress.Value.ToString(), txtControllerName.Text,
                        CommLine.Id, RootPlace.Id, Convert.ToInt16(nudOpenIn.Value), Convert.ToInt16(nudOpenFor.Value),  Convert.ToInt16(nudAlarmIn.Value), true, null);
                    //END added default READER
                }
                ct.Type = (ControllerType)ddlCtrlType.SelectedItem;
                ct.Name = txtControllerName.Text;
                // These writes run for new and existing controllers alike, so a new controller's
                // address and times are written again here.
                HardwareRepository.UpdateControllerParameter(ct.Id, "Address", nudControlerAddress.Value.ToString());
                HardwareRepository.UpdateControllerParameter(ct.Id, "TimeEnergyFor", nudOpenIn.Value.ToString());
                HardwareRepository.UpdateControllerParameter(ct.Id, "TimeOpenFor", nudOpenFor.Value.ToString());
                HardwareRepository.UpdateControllerParameter(ct.Id, "TimeAlarmIn", nudAlarmIn.Value.ToString());
                // CardLng is written as "11" on every controller save, whatever the editor shows.
                HardwareRepository.UpdateControllerParameter(ct.Id, "CardLng", "11");

                {
                    // Persists the controller name and type set just above.
                    FentevoObjectCollection<Fentevo.Domain.Controller>.Save(ct);
                }
            }

            if (IsRdrDataChanged)
            {
                // Reader edits are saved only when the selected node holds a Reader.
                if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Reader))
                {
                    UpdateStatusText(TranslationManager.Translate("blk_saving_reader_data_please_wait", "Saving reader data. Please wait...", language));
                    Fentevo.Domain.Reader rdr = (Fentevo.Domain.Reader)treeHardware.SelectedNode.Tag;
                    rdr.ReaderNumber = Convert.ToInt16(nudReaderNumber.Value);
                    // Id -1 marks a reader created by btnAddReader_Click; AddReaderAndPlace
                    // creates the reader and its place under RootPlace for the parent controller,
                    // and the returned reader replaces rdr so later writes use its real id.
                    if (rdr.Id == -1) // new reader
                    {
                        Fentevo.Domain.Controller ctr = (Fentevo.Domain.Controller)treeHardware.SelectedNode.Parent.Tag;
                        using (new SessionScope())
                        {
                            rdr = BlockerRepository.AddReaderAndPlace(txtReaderPlace.Text, RootPlace.Id, ctr.Id,
                                (ReaderType)ddlReaderType.SelectedItem, rdr.ReaderNumber);
                        }
                    }
                    else
                    {
                        rdr.Name = txtReaderPlace.Text;
                        rdr.Type = (ReaderType)ddlReaderType.SelectedItem;
                        rdr.ReaderNumber = Convert.ToInt16(nudReaderNumber.Value);
                        FentevoObjectCollection<Fentevo.Domain.Reader>.Save(rdr);

                        // An existing reader's connected place is renamed to match the reader's
                        // name.
                        Fentevo.Domain.Place pl = PlacesRepository.GetPlace(rdr.ConnectedPlaceId);
                        if (pl != null)
                        {
                            pl.Name = txtReaderPlace.Text;
                            FentevoObjectCollection<Fentevo.Domain.Place>.Save(pl);
                        }
                    }

                    // All sixteen door flags are set false and then the chosen one true, so
                    // exactly one flag is "true" for RefreshReaderEdits to read back; for door 5,
                    // Door1..Door16 become "false" and then Door5 "true".
                    using (new SessionScope())
                    {
                        //remove all doors
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door1", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door2", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door3", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door4", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door5", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door6", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door7", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door8", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door9", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door10", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door11", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door12", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door13", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door14", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door15", "false");
                        HardwareRepository.UpdateReaderParameter(rdr.Id, "Door16", "false");

                        string param = "Door" + nudDoorNumber.Value.ToString();
                        HardwareRepository.UpdateReaderParameter(rdr.Id, param, "true");

                        // The codes written here match the switch in RefreshReaderEdits; if no
                        // direction radio is checked, Direction is not written.
                        if (radDirectionEntry.Checked)
                        {
                            HardwareRepository.UpdateReaderParameter(rdr.Id, "Direction", "1");
                        }
                        else if (radDirectionPass.Checked)
                        {
                            HardwareRepository.UpdateReaderParameter(rdr.Id, "Direction", "3");
                        }
                        else if (radDirectionExit.Checked)
                        {
                            HardwareRepository.UpdateReaderParameter(rdr.Id, "Direction", "2");
                        }

                        // Door polarity and normally-closed settings are stored on the parent
                        // controller, keyed by door number, as read back in changeDoorParameters.
                        Fentevo.Domain.Controller ct = (Fentevo.Domain.Controller)treeHardware.SelectedNode.Parent.Tag;
                        int doorNr = (int)nudDoorNumber.Value;
                        param = "OutPolarityDoor" + doorNr.ToString();

                        if (chkNegateOutput.Checked)
                        {
                            HardwareRepository.UpdateControllerParameter(ct.Id, param, "true");
                        }
                        else
                        {
                            HardwareRepository.UpdateControllerParameter(ct.Id, param, "false");
                        }
                        param = "Door" + doorNr + "NegSwitch";
                        if (chkNCDoorSwitch.Checked)
                        {
                            HardwareRepository.UpdateControllerParameter(ct.Id, param, "true");
                        }
                        else
                        {
                            HardwareRepository.UpdateControllerParameter(ct.Id, param, "false");
                        }
                        param = "Door" + doorNr + "NegSensor";
                        if (chkNCNegSensor.Checked)
                        {
                            HardwareRepository.UpdateControllerParameter(ct.Id, param, "true");
                        }
                        else
                        {
                            HardwareRepository.UpdateControllerParameter(ct.Id, param, "false");
                        }
                    }
                }
            }

            // The tree is rebuilt from storage, so nodes and Tag objects from before the save are
            // replaced.
            LoadHardware();
            LoadGroups();
            CurrentBlockerState = EditorState.UpdatingEdits;
            treeHardware.SelectedNode = treeHardware.Nodes[0];
            CurrentBlockerState = EditorState.Ready;
            LastAdminAction = AdminActions.None;
            pnlHwControllerTree.Enabled = true;
            pnlHwCommData.Enabled = true;
            grbControllerData.Enabled = true;
            grbReaderData.Enabled = true;
            IsRdrDataChanged = false;
            IsCtrlDataChanged = false;
            IsCommDataChanged = false;
            setHardwareTabButtons();
            // This message is shown after any Save click, whatever the flags were.
            tssStatusLine.Text = TranslationManager.Translate("blk_changes_successfully_saved!", "Changes successfully saved!", language);
        }

        /// <summary>
        /// Handles edits to the communication fields. While Ready it marks them changed, locks the
        /// tree and the controller and reader groups so only these fields stay editable, and shows
        /// the parameter panel for the checked radio.
        /// </summary>
        private void CommDataChanged(object sender, EventArgs e)
        {
            if (CurrentBlockerState == EditorState.Ready)
            {
                IsCommDataChanged = true;
                pnlHwControllerTree.Enabled = false;
                grbReaderData.Enabled = false;
                grbControllerData.Enabled = false;

                pnlCommSerialParams.Visible = rdoSerial.Checked;
                pnlCommNetParams.Visible = rdoTcpIP.Checked;
                pnlCommUSBParams.Visible = rdoUSB.Checked;

                LastAdminAction = AdminActions.UpdateCommunication;
                setHardwareTabButtons();
            }
        }

        /// <summary>
        /// Handles controller field edits while Ready: marks them changed and locks the tree,
        /// communication panel and reader group until Save or Cancel.
        /// </summary>
        private void ctrlData_Changed(object sender, EventArgs e)
        {
            if (CurrentBlockerState == EditorState.Ready)
            {
                IsCtrlDataChanged = true;
                LastAdminAction = AdminActions.UpdateController;
                pnlHwControllerTree.Enabled = false;
                pnlHwCommData.Enabled = false;
                grbReaderData.Enabled = false;
                setHardwareTabButtons();
            }
        }

        /// <summary>
        /// Handles reader field edits while Ready: marks them changed and locks the tree,
        /// communication panel and controller group until Save or Cancel.
        /// </summary>
        private void readerData_Changed(object sender, EventArgs e)
        {
            if (CurrentBlockerState == EditorState.Ready)
            {
                IsRdrDataChanged = true;

                LastAdminAction = AdminActions.UpdateReader;

                pnlHwControllerTree.Enabled = false;
                pnlHwCommData.Enabled = false;
                grbControllerData.Enabled = false;
                setHardwareTabButtons();
            }
        }

        /// <summary>
        /// Marks the reader data changed (only while Ready), then reloads the three door checkboxes
        /// for the new door number; the selected node's Tag must be a Reader, or the cast throws.
        /// </summary>
        private void doorNumber_Changed(object sender, EventArgs e)
        {
            readerData_Changed(sender, e);
            changeDoorParameters((Fentevo.Domain.Reader)(treeHardware.SelectedNode.Tag));
        }

        private void treeHardware_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // UpdatingEdits makes the change handlers ignore the editor updates made below.
            CurrentBlockerState = EditorState.UpdatingEdits;

            // A controller node shows only the controller group and clears its dirty flag after
            // the refill.
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Controller))
            {
                grbControllerData.Visible = true;
                grbReaderData.Visible = false;
                RefreshControllerEdits((Fentevo.Domain.Controller) treeHardware.SelectedNode.Tag);
                IsCtrlDataChanged = false;
            }
            // A reader node shows both groups and fills them from the reader and from its parent
            // node's controller.
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Reader))
            {
                grbControllerData.Visible = true;
                grbReaderData.Visible = true;
                RefreshReaderEdits((Fentevo.Domain.Reader)treeHardware.SelectedNode.Tag);
                RefreshControllerEdits((Fentevo.Domain.Controller)treeHardware.SelectedNode.Parent.Tag);
            }
            // The communication node hides both groups.
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Communication))
            {
                grbControllerData.Visible = false;
                grbReaderData.Visible = false;
            }
            CurrentBlockerState = EditorState.Ready;
            setHardwareTabButtons();
        }

        /// <summary>
        /// Deletes the selected controller after confirmation: each of its readers' connected
        /// places is deleted with its children first, then the controller itself. The tree is then
        /// reloaded and the root selected.
        /// </summary>
        private void btnRemoveController_Click(object sender, EventArgs e)
        {
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Controller))
            {
                if (MessageBox.Show(TranslationManager.Translate("blk_do_you_really_want_to_delete_controller", "Do you realy want to delete controller", language)
                    + " " + treeHardware.SelectedNode.Text + "? \r\n"
                    + TranslationManager.Translate("blk_this_will_also_delete_all_its_readers_and_access_permissions", "This will also delete all its readers and access permissions.", language),
                    TranslationManager.Translate("blk_controller_delete", "Controller delete", language),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    tssStatusLine.Text = TranslationManager.Translate("blk_deleting_controller", "Deleting controller...", language);
                    // Lets the status text repaint before the deletes run.
                    Application.DoEvents();
                    Fentevo.Domain.Controller ctrlr = (Fentevo.Domain.Controller)(treeHardware.SelectedNode.Tag);
                    foreach (var rdr in ctrlr.Readers)
                    {
                        Fentevo.Domain.Place rdrPlace = PlacesRepository.GetPlace(rdr.ConnectedPlaceId);
                        if (rdrPlace != null)
                        {
                            PlacesRepository.DeletePlaceAndChildren(rdrPlace);
                        }
                    }
                    HardwareRepository.DeleteController(ctrlr.Id);
                    LoadHardware();
                    treeHardware.SelectedNode = treeHardware.Nodes[0];
                    LastAdminAction = AdminActions.None;
                    setHardwareTabButtons();
                    tssStatusLine.Text = TranslationManager.Translate("blk_controller_successfully_deleted.", "Controller successfully deleted.", language);

                }
            }
        }

        /// <summary>
        /// Starts adding a reader under the selected controller; nothing happens for other nodes.
        /// The unsaved Reader has Id -1, number 1, Parent set to the controller id, and the default
        /// reader type for the controller's type.
        /// </summary>
        private void btnAddReader_Click(object sender, EventArgs e)
        {

            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Controller))
            {

                tssStatusLine.Text = TranslationManager.Translate("blk_adding_reader_enter_new_reader_data_and_click_save", "Adding rader. Enter new reader data and click Save", language);
                LastAdminAction = AdminActions.AddReader;
                pnlHwControllerTree.Enabled = false;
                Fentevo.Domain.Controller ctrlr = (Fentevo.Domain.Controller)(treeHardware.SelectedNode.Tag);
                Fentevo.Domain.Reader rdr = new Fentevo.Domain.Reader();
                rdr.Id = -1;
                rdr.Name = "New reader";
                rdr.Parent = ctrlr.Id;

                rdr.ReaderNumber = 1;
                rdr.Type = FentevoDevices.GetByControllerType((ctrlr.Type)).readerType;
                TreeNode newrdnNode = new TreeNode(rdr.Name);
                newrdnNode.Tag = rdr;
                treeHardware.SelectedNode.Nodes.Add(newrdnNode);
                // Selecting the new node raises treeHardware_AfterSelect, which fills the reader
                // and controller editors; name and type are then set again and focus moves to the
                // name box.
                treeHardware.SelectedNode = newrdnNode;
                txtReaderPlace.Text = rdr.Name;
                ddlReaderType.SelectedItem = rdr.Type;
                 this.ActiveControl = txtReaderPlace;
            }
        }

        /// <summary>
        /// Deletes the selected reader after confirmation, together with its connected place and
        /// that place's children.
        /// </summary>
        private void btnRemoveReader_Click(object sender, EventArgs e)
        {
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Reader))
            {
                if (MessageBox.Show(TranslationManager.Translate("blk_do_you_really_want_to_delete_reader", "Do you really want to delete reader", language)
                    + " " + treeHardware.SelectedNode.Text + "? \n"
                    + TranslationManager.Translate("blk_this_will_also_delete_access_permissions", "This will also delete access permissions.", language),
                    TranslationManager.Translate("blk_reader_delete", "Reader delete", language),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    tssStatusLine.Text = TranslationManager.Translate("blk_deleting_reader", "Deleting reader...", language);
                    Application.DoEvents();
                    //currently I have nothing to do with the parent node. In the future, if the ctr has children readers, I must check or uncheck the box.
                    TreeNode pNode = treeHardware.SelectedNode.Parent;
                    Fentevo.Domain.Reader rdr = (Fentevo.Domain.Reader)(treeHardware.SelectedNode.Tag);
                    // The place is fetched before the reader is deleted; both deletes run in one
                    // SessionScope.
                    Fentevo.Domain.Place rdrPlace = PlacesRepository.GetPlace(rdr.ConnectedPlaceId);
                    using (new SessionScope())
                    {
                        HardwareRepository.DeleteReader(rdr.Id);
                        if (rdrPlace != null)
                        {
                            PlacesRepository.DeletePlaceAndChildren(rdrPlace);
                        }
                    }
                    LastAdminAction = AdminActions.None;
                    // Only this node is removed from the tree instead of reloading it; the
                    // passages list is then rebuilt through LoadPlaces.
                    treeHardware.Nodes.Remove(treeHardware.SelectedNode);
                    setHardwareTabButtons();
                    UpdateHardwareManager();
                    LoadPlaces();
                    tssStatusLine.Text = TranslationManager.Translate("blk_reader_successfully_deleted", "Reader successfully deleted.", language);
                }
            }
        }
    }
}

/*
 * Provides a single-window editor for one communication line, its controllers and their readers,
 * backed by repository calls and a hardware manager that is re-initialised after every change. The
 * tree is always rebuilt by LoadHardware in three levels: the root node tagged with the
 * communication line, controller nodes under it, and reader nodes under each controller; many
 * handlers rely on that shape when they cast SelectedNode.Tag or Parent.Tag. CurrentEditorState is
 * set to UpdatingEdits while code fills the edit controls, so the change handlers, which act only
 * in the Ready state, do not mistake that filling for user edits. A user edit sets one of three
 * dirty flags, locks the other panels, and switches the buttons through setHardwareTabButtons.
 * Save writes only the flagged parts, then reloads the tree. Cancel discards everything by
 * reloading from the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DAL;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Manager;
using System.Net.Sockets;
using PelmeRia;
using Fentevo.Application.TA;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.Application;
using Fentevo.Utils;
using CodeksServiceManager.SimpleHardwareEditor;
using static CodeksServiceManager.SimpleHardwareEditor.SimpleEditorDefinitions;
using Fentevo.CustomComponents.InputMessageBox;
using log4net.Config;
using log4net;
using Domain = Fentevo.Domain;

namespace CodeksServiceManager.SimpleHardwareEditor {
    public partial class SimpleHardwareEditorForm : Form {
        /// <summary>
        /// Static log4net logger; its appenders come from the XmlConfigurator.Configure call in the
        /// constructor.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(typeof(SimpleHardwareEditorForm));
        /// <summary>
        /// Timetable id passed to SimpleHardwareEditorRepository.AddControllerAndReader for
        /// discovered controllers; the first-run path in Shown sets it to 1.
        /// </summary>
        public int defaultTimetableId;
        /// <summary>
        /// Group whose Id is given to discovered controllers; when it is null, -1 is passed
        /// instead.
        /// </summary>
        public AccessesCollection defaultGroup;

        /// <summary>
        /// Drives which buttons setHardwareTabButtons enables; every change handler and add button
        /// sets it, and Save, Cancel and the remove handlers reset it to None.
        /// </summary>
        private AdminActions LastAdminAction = AdminActions.None;
        /// <summary>
        /// Gate for the change handlers: CommDataChanged, ctrlData_Changed and readerData_Changed
        /// do nothing unless this is Ready, so code that fills controls sets UpdatingEdits first.
        /// </summary>
        private EditorState CurrentEditorState = EditorState.None;

        private List<Fentevo.Domain.Controller> Controllers;
        private List<Communication> Communications;
        public static List<Place> Passages;
        private List<AccessesCollection> Groups;
        public Fentevo.Application.Managers.HardwareManager hm = null;
        /// <summary>
        /// The one communication line being edited; LoadHardware takes the first line from the
        /// database or creates one.
        /// </summary>
        private Communication CommLine;
        /// <summary>
        /// Place used as the parent for places created with new readers; LoadPlaces sets it to a
        /// place whose Parent is 0.
        /// </summary>
        public Place RootPlace;
        private Timetable DefaultTimetable;
        /// <summary>
        /// Address shown when the controller was loaded into the edits; nudControlerAddress_Changed
        /// compares typed values against it.
        /// </summary>
        private int oldControllerAddress = 0;
        /// <summary>
        /// In first-run mode the Shown handler runs discovery and closes the form, and already
        /// known controllers are only logged rather than reported in a message box.
        /// </summary>
        public bool isFirstRun = false;

        /// <summary>
        /// Language code used to translate the fallback root place name; the constructor trims it
        /// and keeps "en" when no language is passed.
        /// </summary>
        public string language = "en";

        /// <summary>
        /// Dirty flags, one per edit group; Save writes a group only when its flag is set, and Save
        /// and Cancel clear all three.
        /// </summary>
        private bool IsCommDataChanged = false;
        private bool IsCtrlDataChanged = false;
        private bool IsRdrDataChanged = false;

        /// <summary>
        /// Runs the whole start-up on the UI thread behind a splash screen: working folder, Data
        /// folder, logging, domain layer, dropdowns, hardware manager and then the data. The order
        /// matters: the dropdowns must hold ControllerType and ReaderType items before LoadData,
        /// because the refresh methods select items by those values.
        /// </summary>
        public SimpleHardwareEditorForm(bool firstRunParam = false, string languageParam = null) {
            SplashScreenForm ssf = new SplashScreenForm();
            ssf.Show();
            ssf.SetProgressInfo(2, "Initializing...");

            isFirstRun = firstRunParam;
            language = languageParam ?? language;
            language = language.Trim();

            // The three timing limits are raised to Int16.MaxValue after the designer setup,
            // matching the Convert.ToInt16 used when these values are loaded and saved.
            InitializeComponent();
            nudAlarmIn.Maximum = Int16.MaxValue;
            nudOpenFor.Maximum = Int16.MaxValue;
            nudOpenIn.Maximum = Int16.MaxValue;
            StartPosition = FormStartPosition.CenterScreen;

            // The serial port list is filled once, from the ports present when the form is built.
            ddlSerialPort.Items.AddRange(SerialPort.GetPortNames());


            Process currentProcess = Process.GetCurrentProcess();
            // The current directory is set to the executable's folder so relative paths, such as
            // the Data folder below, resolve next to the program whatever folder it was started
            // from.
            System.IO.Directory.SetCurrentDirectory(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath));
            string dataDir = Fentevo.FentevoLib.Utils.JDirectory.GetExecutingAssemblyLocation("Data");
            if (!Directory.Exists(dataDir)) {
                log.Debug($"Creating Data directory: {dataDir}");
                Directory.CreateDirectory(dataDir);
            }
            XmlConfigurator.Configure();

            ssf.SetProgressInfo(20, "Initializing database...");
            log.Debug($"Domain init...");
            var di = new DomainInitializer(null, CodeksConfigManager.GetCryptoKeyFileLocation(), null, false, Fentevo.Application.TA.TAUtils.RecalculateDailySums);
            log.Debug($"Domain init complete.");

            ssf.SetProgressInfo(50, "Setting user controls...");
            FillControllerTypeDdList();
            FillReaderTypeDdList();

            ssf.SetProgressInfo(60, "Starting hardware manager...");
            log.Debug($"Start hardware manager...");
            hm = Fentevo.Application.Managers.HardwareManager.Instance;
            // Wait blocks the UI thread until the hardware manager has finished initialising, so
            // LoadData and the status timer never run before it is ready.
            hm.Init().Wait();

            log.Debug($"Loading data...");
            ssf.SetProgressInfo(80, "Loading data from database...");
            LoadData();
            log.Debug($"Loading data complete.");

            // Selecting the root raises AfterSelect, which hides both edit groups, sets the state
            // to Ready and sets the buttons for the root selection.
            treeHardware.SelectedNode = treeHardware.Nodes[0];
            IsCommDataChanged = false;
            LastAdminAction = AdminActions.None;
            log.Debug($"Fentevo Hardware manager started");

            ssf.SetProgressInfo(100, "Ready!");
            // The status timer is started only after data is loaded, because its Tick walks the
            // controller nodes of the tree.
            timerHardwareStatus.Start();
            ssf.Close();
            ssf.Dispose();
        }

        private void LoadData() {
            LoadHardware();
        }

        /// <summary>
        /// DoEvents lets the status strip repaint right away, since the long repository calls that
        /// follow run on the UI thread.
        /// </summary>
        private void UpdateStatusText(string text) {
            tssStatusLine.Text = text;
            Application.DoEvents();
        }

        /// <summary>
        /// Every timer tick (the designer sets 1500 ms) colours each controller node light green
        /// when the manager reports its device status as OK and red otherwise. Each controller
        /// reported by the manager is matched to a tree node by comparing the domain controller
        /// found through DeviceStatus.ControllerId with the node's Tag by Id; only direct children
        /// of the root are checked, and reader nodes are never coloured.
        /// </summary>
        private void timerHardwareStatus_Tick(object sender, EventArgs e) {
            if (hm != null) {
                    List<PelmeRia.IFentevoController> ctrls = hm.FENVIRO.GetControllers();
                    foreach (var ctrl in ctrls) {
                        var c = FentevoObjectCollection<Domain.Controller>.Get(ctrl.DeviceStatus.ControllerId);
                        foreach (TreeNode tn in treeHardware.Nodes[0].Nodes) {
                            if (tn.Tag.GetType() == typeof(Domain.Controller)) {
                                Domain.Controller c2 = (Domain.Controller)tn.Tag;
                                if (c2.Id == c.Id) {
                                    if (ctrl.DeviceStatus.Status == PelmeRia.Manager.FentevoDeviceStatus.Statuses.OK) {
                                        tn.BackColor = Color.LightGreen;
                                    } else {
                                        tn.BackColor = Color.Red;
                                    }
                                }
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Opens the communication discovery dialog with the status timer stopped, and on OK copies
        /// the chosen line into the matching transport fields and saves. Assignments that change a
        /// field raise CommDataChanged while the editor is Ready, which sets IsCommDataChanged so
        /// the save writes the line. btnHwSave_Click is async void, so it runs up to its first
        /// await and returns; in first-run mode controller discovery then starts at once.
        /// </summary>
        private async void btnFindCommunication_Click(object sender, EventArgs e) {
            timerHardwareStatus.Stop();
            FindCommunicationLinesForm findComms = new FindCommunicationLinesForm(ref hm);
            findComms.isFirstRun = isFirstRun;
            findComms.ShowDialog();
            if (findComms.DialogResult == DialogResult.OK) {
                var discoveredLine = findComms.selectedLine;
                switch (discoveredLine.Transport) {
                    case CommType.USB:
                        rdoUSB.Checked = true;
                        ddlUSBId.Text = discoveredLine.UsbSerial;
                        break;
                    case CommType.TCP_IP:
                        rdoTcpIP.Checked = true;
                        txtIPAddress.Text = discoveredLine.IP;
                        // The discovered port has to lie within the designer range of 1 to 64000,
                        // or the NumericUpDown rejects the assignment.
                        nudTCPPort.Value = discoveredLine.Port;
                        break;
                    case CommType.RS485:
                        rdoSerial.Checked = true;
                        ddlSerialPort.Text = discoveredLine.ComPort;
                        break;
                    default:
                        break;
                }
                btnHwSave_Click(null, null);
                if (isFirstRun) { btnFindControllers_Click(null, null); }
            } else {
                // The dialog received the manager by reference, so it is re-initialised when
                // discovery is cancelled.
                await hm.Init();
            }
            timerHardwareStatus.Start();
        }

        /// <summary>
        /// Shows the controller discovery dialog for CommLine and adds each selected controller
        /// that is not yet stored. A controller counts as stored when
        /// HardwareRepository.FindControllerById finds the same line, type and address; the type
        /// comes from the reported model. For a new controller the user is asked for a passage name
        /// (it stays null if the prompt is cancelled), and the controller with its reader is added
        /// inside a transaction. A failure there is rolled back, logged, and the loop goes on with
        /// the next controller. The tree and manager are reloaded whatever the dialog returned.
        /// </summary>
        private async void btnFindControllers_Click(object sender, EventArgs e) {
            FindControllersForm findCtrls = new FindControllersForm(CommLine, ref hm);
            findCtrls.isFirstRun = isFirstRun;
            findCtrls.ShowDialog();

            if (findCtrls.DialogResult == DialogResult.OK) {
                string dodaj = string.Empty;
                foreach (var discoveredController in findCtrls.controllersToAdd) {
                    ControllerType ct = HardwareRepository.GetControllerTypeFromModel(discoveredController.Model);
                    var isCtrlrAlreadyIn = HardwareRepository.FindControllerById(CommLine.Id, ct, discoveredController.Address) != null;
                    if (isCtrlrAlreadyIn == false) {
                        String controllerName = discoveredController.Model;
                        String passageName = null;

                        var input = new InputMessageBoxForm("Controller " + controllerName + " details",
                        "Enter the name of the passage where it is installed",
                        "Discovered controller: " + discoveredController.Model + " address " + discoveredController.Address.ToString(), "", CharacterCasing.Normal);
                        input.ShowDialog();
                        if (input.DialogResult == DialogResult.OK)
                        {
                            passageName = input.inputText;
                        }
                        input.Dispose();

                        int defaultGroupId = -1;
                        if (defaultGroup != null) {
                            defaultGroupId = defaultGroup.Id;
                        }

                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction()) {
                            try {
                                // Each controller has its own transaction, so one failure does not
                                // undo controllers already committed in the same loop.
                                var c = SimpleHardwareEditorRepository.AddControllerAndReader(discoveredController.Address, discoveredController.Model, controllerName, CommLine.Id, RootPlace.Id, passageName, defaultGroupId, defaultTimetableId);
                                transaction.Commit();
                            }
                            catch (Exception ex) {
                                transaction.Rollback();
                                log.Error($"Failed to add controller {discoveredController.Model} or readers to Codeks", ex);
                            }
                        }
                        passageName = null;
                    }
                    else if (isCtrlrAlreadyIn && isFirstRun == false) {
                        MessageBox.Show("Controller " + discoveredController.Model + " with address " + discoveredController.Address.ToString() + " is already in database", "Can't add a controller", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (isCtrlrAlreadyIn && isFirstRun == true) {
                        log.Info($"FirstRun: Controller {discoveredController.Model} with address {discoveredController.Address.ToString()} is already in database. Not adding.");
                    }
                }
            }
            LoadHardware();
            await hm.Init();
        }

        /// <summary>
        /// Replaces the designer's placeholder strings with the ControllerType values that are
        /// supported. The Format handler shows each value's DeclaredName while SelectedItem stays
        /// the enum, which is what RefreshControllerEdits and Save compare and cast. The handler is
        /// added on every call, so this method is meant to run once.
        /// </summary>
        private void FillControllerTypeDdList() {
            ddlCtrlType.Items.Clear();
            ddlCtrlType.Format += (sender, e) => e.Value = ((ControllerType)e.ListItem).DeclaredName();
            var ctrlTypes = HardwareDefaultsRepository.GetSupportedControllerTypes();
            foreach (ControllerType ct in ctrlTypes) {
                ddlCtrlType.Items.Add(ct);
            }
        }

        /// <summary>
        /// Replaces the designer strings with ReaderType values, so SelectedItem can be cast
        /// straight to ReaderType on save.
        /// </summary>
        private void FillReaderTypeDdList() {
            ddlReaderType.Items.Clear();
            ddlReaderType.Items.Add(ReaderType.WIEGAND_FAIL);
            ddlReaderType.Items.Add(ReaderType.WIEGAND);
            ddlReaderType.Items.Add(ReaderType.IBUTTON);
        }

        /// <summary>
        /// Rebuilds all editor state from the database. When no communication line exists, a TCP/IP
        /// line is created with the default parameters; otherwise the first line is used. The edits
        /// are filled in the UpdatingEdits state so the change handlers ignore them. The tree is
        /// then rebuilt with the line as the root's Tag, and places are loaded so RootPlace is set
        /// before any save needs its Id.
        /// </summary>
        private void LoadHardware() {
            log.Debug($"Loading hardware...");
            //Load the hardware
            Communications = HardwareRepository.GetHardware();
            if (Communications.Count() < 1) {
                CommLine = HardwareRepository.AddCommunicationLine("Fentevo Communication", CommType.TCP_IP);
                List<CommunicationParameter> defPars = HardwareDefaultsRepository.GetDefaultCommunicationParametersList(CommType.TCP_IP);
                foreach (CommunicationParameter par in defPars) {
                    HardwareRepository.AddCommunicationParameter(CommLine.Id, par.Keyword, par.Value);
                }
            } else {
                //Communication line exists - we do not support multiple communication lines
                CommLine = Communications.First();
            }
            //Set the user controls with communication line enabled
            CurrentEditorState = EditorState.UpdatingEdits;
            // Runs while the state is UpdatingEdits, so the radio and text changes it makes do not
            // set IsCommDataChanged.
            RefreshCommEdits();

            //fill the TreeView
            treeHardware.Nodes.Clear();
            // Clearing and re-adding the nodes drops every reference to placeholder nodes with Id
            // -1, which is how Cancel discards unsaved additions.
            treeHardware.Nodes.Add("Hardware List");
            treeHardware.TopNode = treeHardware.Nodes[0];
            treeHardware.Nodes[0].Tag = CommLine;

            //Add controllers as child nodes
            LoadControllers();

            LoadPlaces();
            treeHardware.ExpandAll();
            CurrentEditorState = EditorState.Ready;
            UpdateStatusText("Hardware data successfully loaded.");
        }

        /// <summary>
        /// Adds one node per controller of CommLine under the root, each with one child node per
        /// reader, and tags every node with its domain object. Controllers is rebuilt from scratch
        /// on each call, so it always matches the tree.
        /// </summary>
        private void LoadControllers() {
            log.Debug($"Loading controllers...");
            UpdateStatusText("Loading controllers...");
            Application.DoEvents();
            Controllers = new List<Domain.Controller>();
            foreach (Domain.Controller ctrl in CommLine.ControllersList) {
                TreeNode ctrlNode = new TreeNode(ctrl.Name);
                ctrlNode.Tag = ctrl;
                Controllers.Add(ctrl);
                foreach (Reader rdr in ctrl.Readers) {
                    TreeNode rdrNode = new TreeNode(rdr.Name);
                    rdrNode.Tag = rdr;
                    ctrlNode.Nodes.Add(rdrNode);
                }
                treeHardware.Nodes[0].Nodes.Add(ctrlNode);
            }
        }

        /// <summary>
        /// Makes sure a root place exists. When there are no places at all, one is created of type
        /// Building, named after the configured company name or, if that is empty, the translated
        /// fallback name. Otherwise the loop keeps the last place in enumeration order whose Parent
        /// is 0; if none has Parent 0, RootPlace keeps whatever value it had before.
        /// </summary>
        private void LoadPlaces() {
            log.Debug($"Loading places...");
            UpdateStatusText("Loading places ...");
            Application.DoEvents();
            //Load all places
            var allPlaces = FentevoObjectCollection<Place>.GetAll();
            if (allPlaces.Count() < 1) {
                //create a "root" place first
                var companyName = CodeksConfigManager.CompanyName;
                if (string.IsNullOrEmpty(companyName)) {
                    companyName = Fentevo.FentevoLib.Translations.TranslationManager.Translate("mm_building", "Building", language);
                }
                Place plc = new Place() { Name = companyName, Type = PlaceTypes.Building };
                var rootId = PlacesRepository.AddPlace(plc, 0, 0);
                RootPlace = PlacesRepository.GetPlace(rootId);
            } else {
                foreach (Place plc in allPlaces) {
                    if (plc.Parent == 0) RootPlace = plc;
                }

            }
        }

        /// <summary>
        /// Copies the stored line type and its parameters into the communication controls and shows
        /// only the panel for the selected transport. Any exception is logged and reported in the
        /// status line instead of being thrown, which leaves the controls partly filled.
        /// </summary>
        private void RefreshCommEdits() {
            try {
                switch (CommLine.Type) {
                    case CommType.TCP_IP:
                        rdoTcpIP.Checked = true;
                        txtIPAddress.Text = CommLine.GetParameterValue("Host");
                        string portValue = CommLine.GetParameterValue("Port");
                        // An empty stored port falls back to 100, the same value the designer
                        // gives the port field.
                        if (portValue == string.Empty) { portValue = "100"; }
                        // The port is read as a 32-bit value, because the port field allows up to
                        // 64000. On an error the catch below logs it, and the panel visibility
                        // lines are skipped.
                        nudTCPPort.Value = Convert.ToInt32(portValue);
                        break;
                    case CommType.RS485:
                        rdoSerial.Checked = true;
                        ddlSerialPort.Text = CommLine.GetParameterValue("ComPort");
                        break;
                    case CommType.USB:
                        rdoUSB.Checked = true;
                        ddlUSBId.Text = CommLine.GetParameterValue("USBSerialNumber");
                        break;
                    default:
                        break;
                }
                // The visibility lines sit after the switch, so an unknown line type leaves
                // whichever radio was already checked, and its panel, in place.
                pnlCommSerialParams.Visible = rdoSerial.Checked;
                pnlCommNetParams.Visible = rdoTcpIP.Checked;
                pnlCommUSBParams.Visible = rdoUSB.Checked;
            } catch (Exception e) {
                log.Error("Unexpected error updating Communications parameters: ", e);
                UpdateStatusText("Unexpected error updating Communications parameters");
            }

        }

        /// <summary>
        /// Fills the controller edits from a stored controller. Parameters are parsed with
        /// Convert.ToInt16, so stored text that is not numeric throws here. An address of zero or
        /// less is shown as 1, because the control's range is 1 to 255; for example a stored "0"
        /// shows as 1, and oldControllerAddress then records 1.
        /// </summary>
        private void RefreshControllerEdits(Domain.Controller ctrlr) {
            txtControllerName.Text = ctrlr.Name;
            ddlCtrlType.SelectedItem = ctrlr.Type;
            var address = Convert.ToInt16(ctrlr.GetParameterValue("Address"));
            if (address > 0) {
                nudControlerAddress.Value = address;
            }
            else {
                nudControlerAddress.Value = 1;
            }
            oldControllerAddress = (int)nudControlerAddress.Value;
            nudOpenFor.Value = Convert.ToInt16(ctrlr.GetParameterValue("TimeOpenFor"));
            nudOpenIn.Value = Convert.ToInt16(ctrlr.GetParameterValue("TimeOpenIn"));
            nudAlarmIn.Value = Convert.ToInt16(ctrlr.GetParameterValue("TimeAlarmIn"));
        }

        /// <summary>
        /// Fills the reader edits. Door parameters are checked from Door1 to Door16 and each "true"
        /// overwrites the number, so the highest true door wins: with Door2 and Door5 both "true"
        /// the field shows 5. With no true door, or an unknown Direction, the field keeps the value
        /// it had for the previously shown reader. Direction codes are 3 for pass, 1 for entry and
        /// 2 for exit, the same codes Save writes.
        /// </summary>
        private void RefreshReaderEdits(Domain.Reader rdr) {
            txtReaderPlace.Text = rdr.Name;
            nudReaderNumber.Value = rdr.ReaderNumber;
            ddlReaderType.SelectedItem = rdr.Type;
            if (rdr.GetParameterValue("Door1") == "true") { nudDoorNumber.Value = 1; }
            if (rdr.GetParameterValue("Door2") == "true") { nudDoorNumber.Value = 2; }
            if (rdr.GetParameterValue("Door3") == "true") { nudDoorNumber.Value = 3; }
            if (rdr.GetParameterValue("Door4") == "true") { nudDoorNumber.Value = 4; }
            if (rdr.GetParameterValue("Door5") == "true") { nudDoorNumber.Value = 5; }
            if (rdr.GetParameterValue("Door6") == "true") { nudDoorNumber.Value = 6; }
            if (rdr.GetParameterValue("Door7") == "true") { nudDoorNumber.Value = 7; }
            if (rdr.GetParameterValue("Door8") == "true") { nudDoorNumber.Value = 8; }
            if (rdr.GetParameterValue("Door9") == "true") { nudDoorNumber.Value = 9; }
            if (rdr.GetParameterValue("Door10") == "true") { nudDoorNumber.Value = 10; }
            if (rdr.GetParameterValue("Door11") == "true") { nudDoorNumber.Value = 11; }
            if (rdr.GetParameterValue("Door12") == "true") { nudDoorNumber.Value = 12; }
            if (rdr.GetParameterValue("Door13") == "true") { nudDoorNumber.Value = 13; }
            if (rdr.GetParameterValue("Door14") == "true") { nudDoorNumber.Value = 14; }
            if (rdr.GetParameterValue("Door15") == "true") { nudDoorNumber.Value = 15; }
            if (rdr.GetParameterValue("Door16") == "true") { nudDoorNumber.Value = 16; }
            switch (rdr.GetParameterValue("Direction")) {
                case "3":
                    radDirectionPass.Checked = true;
                    break;
                case "1":
                    radDirectionEntry.Checked = true;
                    break;
                case "2":
                    radDirectionExit.Checked = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds an unsaved controller node whose Id is -1, the marker Save uses to create the
        /// controller instead of updating it. The tree is disabled so the selection cannot move
        /// away from the placeholder before Save or Cancel. Selecting the node raises AfterSelect,
        /// which returns the state to Ready; from then on any change to a controller field runs
        /// ctrlData_Changed, and Save creates the controller only once that has set
        /// IsCtrlDataChanged.
        /// </summary>
        private void btnAddController_Click(object sender, EventArgs e) {
            UpdateStatusText("Adding controller. Enter new controller data and click Save");
            LastAdminAction = AdminActions.AddController;
            pnlHwControllerTree.Enabled = false;
            var c = new Domain.Controller();
            c.Id = -1;
            c.Name = "New controller";
            c.Type = ControllerType.FACTORY_CPU3;
            TreeNode ctrlrTreeNode = new TreeNode(c.Name);
            ctrlrTreeNode.Tag = c;
            treeHardware.Nodes[0].Nodes.Add(ctrlrTreeNode);
            treeHardware.SelectedNode = ctrlrTreeNode;

            txtControllerName.Text = c.Name;
            ddlCtrlType.SelectedItem = c.Type;
            nudAlarmIn.Value = 3;
            nudOpenFor.Value = 3;
            nudOpenIn.Value = 3;
        }

        /// <summary>
        /// Throws away every pending edit by reloading from the database and re-initialising the
        /// manager, then unlocks all panels and clears the dirty flags. Controls are not set back
        /// one by one: reloading rebuilds the tree, and selecting the root hides both edit groups.
        /// </summary>
        private async void btnHwCancel_Click(object sender, EventArgs e) {
            LastAdminAction = AdminActions.None;
            CurrentEditorState = EditorState.Ready;
            LoadHardware();
            await hm.Init();
            pnlHwControllerTree.Enabled = true;
            pnlHwCommData.Enabled = true;
            grbControllerData.Enabled = true;
            grbReaderData.Enabled = true;
            treeHardware.SelectedNode = treeHardware.Nodes[0];
            IsRdrDataChanged = false;
            IsCtrlDataChanged = false;
            IsCommDataChanged = false;
            setHardwareTabButtons();
        }

        /// <summary>
        /// Writes the flagged groups in order: communication line, then controller, then reader. It
        /// then reloads the tree, re-initialises the manager and returns the editor to its idle
        /// state. Other handlers call it directly; being async void, it returns to them at the
        /// await on hm.Init, after the writes and the reload have already run.
        /// </summary>
        private async void btnHwSave_Click(object sender, EventArgs e) {
            //save communication data if it has changed
            var iii = DateTime.Now;
            // With Serial checked only ComPort is written. Any other choice goes to the else
            // branch and writes Host and Port as TCP/IP; when USB is checked, the block after it
            // then sets the type to USB and writes the serial number, so the last assignment
            // decides the stored type.
            if (IsCommDataChanged) {
                if (rdoSerial.Checked) {
                    CommLine.Type = CommType.RS485;
                    HardwareRepository.UpdateCommunicationParameter(CommLine.Id, "ComPort", ddlSerialPort.Text);
                }
                else {
                    CommLine.Type = CommType.TCP_IP;

                    HardwareRepository.UpdateCommunicationParameter(CommLine.Id, "Host", txtIPAddress.Text);
                    HardwareRepository.UpdateCommunicationParameter(CommLine.Id, "Port", nudTCPPort.Value.ToString());
                }
                if (rdoUSB.Checked) {
                    CommLine.Type = CommType.USB;
                    HardwareRepository.UpdateCommunicationParameter(CommLine.Id, "USBSerialNumber", ddlUSBId.Text);
                }
                HardwareRepository.UpdateCommunicationLine(CommLine.Id, CommLine.Name, CommLine.Type);
            }            
            //save controller data (including reader data) if it has changed
            if (IsCtrlDataChanged && (treeHardware.SelectedNode !=null) ) {
                UpdateStatusText("Saving controller data. Please wait...");
                var ctrlr = new Domain.Controller();
                // The controller is found from the selected node: either the controller itself or,
                // for a reader node, its parent. That relies on readers always sitting directly
                // under their controller.
                if (treeHardware.SelectedNode.Tag.GetType() == typeof(Domain.Controller)) {
                    ctrlr = (Domain.Controller)treeHardware.SelectedNode.Tag;
                }
                if (treeHardware.SelectedNode.Tag.GetType() == typeof(Domain.Reader)) {
                    Domain.Reader r = (Domain.Reader)treeHardware.SelectedNode.Tag;
                    ctrlr = (Domain.Controller)treeHardware.SelectedNode.Parent.Tag;
                }

                // Id -1 marks a placeholder from btnAddController_Click; the repository creates
                // the controller and its reader, and the returned Id is used by the parameter
                // updates that follow.
                if (ctrlr.Id == -1) {
                    //new controller - create the controller
                    ctrlr.Id = 0;
                    ctrlr.Id = SimpleHardwareEditorRepository.AddControllerAndReader(ctrlr, (ControllerType)ddlCtrlType.SelectedItem, (byte)nudControlerAddress.Value, txtControllerName.Text, CommLine.Id, RootPlace.Id, Convert.ToInt16(nudOpenIn.Value), Convert.ToInt16(nudOpenFor.Value), Convert.ToInt16(nudAlarmIn.Value));
                }
                ctrlr.Type = (ControllerType)ddlCtrlType.SelectedItem;
                ctrlr.Name = txtControllerName.Text;
                // The address and timing parameters are written on every controller save, so the
                // values from the edits also reach a newly created controller.
                HardwareRepository.UpdateControllerParameter(ctrlr.Id, "Address", nudControlerAddress.Value.ToString());
                HardwareRepository.UpdateControllerParameter(ctrlr.Id, "TimeOpenIn", nudOpenIn.Value.ToString());
                HardwareRepository.UpdateControllerParameter(ctrlr.Id, "TimeOpenFor", nudOpenFor.Value.ToString());
                HardwareRepository.UpdateControllerParameter(ctrlr.Id, "TimeAlarmIn", nudAlarmIn.Value.ToString());
                FentevoObjectCollection<Domain.Controller>.Save(ctrlr);
                // izmena kontrolera ide uvek radi slanja update-a kontrolera. ReaderId je uvek jednak 0 pri snimanju izmene kontrolera
                HardwareRepository.UpdateLastHardwareChange(0, ctrlr.Id, 0);

            }
            //save reader data if it has changed
            if (IsRdrDataChanged) {
                if (treeHardware.SelectedNode.Tag.GetType() == typeof(Domain.Reader)) {
                    UpdateStatusText("Saving reader data. Please wait...");
                    Domain.Reader rdr = (Domain.Reader)treeHardware.SelectedNode.Tag;
                    // A reader with Id -1 comes from btnAddReader_Click; it and its place are
                    // created in one transaction under the selected node's parent controller and
                    // RootPlace.
                    if (rdr.Id == -1) {
                        var ctrlr = (Domain.Controller)treeHardware.SelectedNode.Parent.Tag;
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction()) {
                            try {
                                rdr = SimpleHardwareEditorRepository.AddReaderAndPlace(txtReaderPlace.Text, RootPlace.Id, ctrlr.Id, (ReaderType)ddlReaderType.SelectedItem);
                                transaction.Commit();
                            }
                            catch (Exception ex) {
                                transaction.Rollback();
                                log.Error($"Failed to save reader data", ex);
                            }
                        }
                    } else {
                        // For an existing reader the name, type and number are saved, and the
                        // connected place is renamed to the same text, so the place name and the
                        // reader name stay in sync.
                        rdr.Name = txtReaderPlace.Text;
                        rdr.Type = (ReaderType)ddlReaderType.SelectedItem;
                        rdr.ReaderNumber = (int)Convert.ToInt16(nudReaderNumber.Value);
                        FentevoObjectCollection<Domain.Reader>.Save(rdr);
                        HardwareRepository.UpdateLastHardwareChange(rdr.Id, 0, rdr.Id);


                        Place plc = PlacesRepository.GetPlace(rdr.ConnectedPlaceId);
                        if (plc != null) {
                            plc.Name = txtReaderPlace.Text;
                            FentevoObjectCollection<Place>.Save(plc);
                        } else {
                            //reader nije povezan na plc, sto nece da se desi
                        }
                    }
                    // All sixteen door flags are cleared and then the chosen one is set, all in
                    // one transaction, so that after a commit exactly one DoorN is "true".
                    // RefreshReaderEdits reads that back. The direction codes written here match
                    // the ones it decodes.
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction()) {
                        try {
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
                            var rdrDoors = "Door" + nudDoorNumber.Value.ToString();
                            HardwareRepository.UpdateReaderParameter(rdr.Id, rdrDoors, "true");
                            if (radDirectionEntry.Checked) { HardwareRepository.UpdateReaderParameter(rdr.Id, "Direction", "1"); }
                            if (radDirectionPass.Checked) { HardwareRepository.UpdateReaderParameter(rdr.Id, "Direction", "3"); }
                            if (radDirectionExit.Checked) { HardwareRepository.UpdateReaderParameter(rdr.Id, "Direction", "2"); }
                            transaction.Commit();
                        }
                        catch (Exception ex) {
                            transaction.Rollback();
                            log.Error($"Failed to update reader parameters", ex);
                        }
                    }
                }
            }
            LoadHardware();
            await hm.Init();
            // The root is selected in the UpdatingEdits state, and AfterSelect then puts the state
            // back to Ready.
            CurrentEditorState = EditorState.UpdatingEdits;
            treeHardware.SelectedNode = treeHardware.Nodes[0];
            CurrentEditorState = EditorState.Ready;
            LastAdminAction = AdminActions.None;
            pnlHwControllerTree.Enabled = true;
            pnlHwCommData.Enabled = true;
            grbControllerData.Enabled = true;
            grbReaderData.Enabled = true;
            IsRdrDataChanged = false;
            IsCtrlDataChanged = false;
            IsCommDataChanged = false;
            setHardwareTabButtons();
            UpdateStatusText("Changes successfully saved!");
        }

        /// <summary>
        /// Wired to every communication control. In the Ready state it marks the line dirty and
        /// locks the tree and both other groups, so only communication edits can be pending
        /// together. It also shows the panel for the checked transport; switching a radio raises
        /// CheckedChanged on both the old and the new radio, and both calls end with the same
        /// visibility.
        /// </summary>
        private void CommDataChanged(object sender, EventArgs e) {
            if (CurrentEditorState == EditorState.Ready) {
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
        /// Hooked to KeyUp on the address field: keys that leave the shown value equal to the
        /// loaded address do not mark the controller dirty. Value changes by other means reach
        /// ctrlData_Changed through ValueChanged.
        /// </summary>
        private void nudControlerAddress_Changed(object sender, EventArgs e) {
            if (oldControllerAddress != nudControlerAddress.Value) {
                ctrlData_Changed(sender, e);
            }
        }

        /// <summary>
        /// Marks controller data dirty and locks the tree, the communication panel and the reader
        /// group, leaving the controller group editable. It sets UpdateController, the only state
        /// in which setHardwareTabButtons enables the address Change button.
        /// </summary>
        private void ctrlData_Changed(object sender, EventArgs e) {
            if (CurrentEditorState == EditorState.Ready) {
                IsCtrlDataChanged = true;
                LastAdminAction = AdminActions.UpdateController;
                pnlHwControllerTree.Enabled = false;
                pnlHwCommData.Enabled = false;
                grbReaderData.Enabled = false;
                setHardwareTabButtons();
            }
        }

        /// <summary>
        /// Marks reader data dirty and locks the tree, the communication panel and the controller
        /// group, so a reader save never writes controller fields in the same pass.
        /// </summary>
        private void readerData_Changed(object sender, EventArgs e) {
            if (CurrentEditorState == EditorState.Ready) {
                IsRdrDataChanged = true;
                LastAdminAction = AdminActions.UpdateReader;
                pnlHwControllerTree.Enabled = false;
                pnlHwCommData.Enabled = false;
                grbControllerData.Enabled = false;
                setHardwareTabButtons();
            }
        }

        /// <summary>
        /// Shows the edit groups that fit the selected node's Tag and fills them while the state is
        /// UpdatingEdits. A reader node shows both groups, filling the controller group from its
        /// parent node; the root shows neither. Only a controller selection clears
        /// IsCtrlDataChanged here. Every node must carry a Tag, since GetType is called on it.
        /// </summary>
        private void treeHardware_AfterSelect(object sender, TreeViewEventArgs e) {
            CurrentEditorState = EditorState.UpdatingEdits;
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Domain.Controller)) {
                grbControllerData.Visible = true;
                grbReaderData.Visible = false;
                RefreshControllerEdits((Domain.Controller)treeHardware.SelectedNode.Tag);
                IsCtrlDataChanged = false;
            }
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Domain.Reader)) {
                grbControllerData.Visible = true;
                grbReaderData.Visible = true;
                RefreshReaderEdits((Domain.Reader)treeHardware.SelectedNode.Tag);
                RefreshControllerEdits((Domain.Controller)treeHardware.SelectedNode.Parent.Tag);
            }
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Communication)) {
                grbControllerData.Visible = false;
                grbReaderData.Visible = false;
            }
            CurrentEditorState = EditorState.Ready;
            setHardwareTabButtons();
        }

        /// <summary>
        /// Only acts when a controller node is selected and the user confirms. Each reader's
        /// connected place and its child places are deleted first, then the controller, and after
        /// that the tree is reloaded and the manager re-initialised so it drops the removed device.
        /// </summary>
        private async void btnRemoveController_Click(object sender, EventArgs e) {
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Domain.Controller)) {
                if (MessageBox.Show("Do you realy want to delete controller " + treeHardware.SelectedNode.Text + "? \n This will also delete all its readers and access permissions.", "Controller delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    UpdateStatusText("Deleting controller...");
                    Application.DoEvents();
                    Domain.Controller ctrl = (Domain.Controller)treeHardware.SelectedNode.Tag;
                    foreach (Reader r in ctrl.Readers) {
                        Place plc = PlacesRepository.GetPlace(r.ConnectedPlaceId);
                        if (plc != null) {
                            PlacesRepository.DeletePlaceAndChildren(plc);
                        }
                    }
                    HardwareRepository.DeleteController(ctrl.Id);
                    LoadHardware();
                    await hm.Init();
                    treeHardware.SelectedNode = treeHardware.Nodes[0];
                    LastAdminAction = AdminActions.None;
                    setHardwareTabButtons();
                    UpdateStatusText("Controller successfuly deleted.");
                }
            }
        }

        /// <summary>
        /// Adds an unsaved reader node with Id -1 under the selected controller. It takes reader
        /// number 1 and the reader type that FentevoDevices maps to the controller's type.
        /// Selecting it raises AfterSelect, which shows both groups, and focus then moves to the
        /// place name field. With any other node selected nothing happens.
        /// </summary>
        private void btnAddReader_Click(object sender, EventArgs e) {
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Domain.Controller)) {
                UpdateStatusText("Adding rader. Enter new reader data and click Save");
                LastAdminAction = AdminActions.AddReader;
                pnlHwControllerTree.Enabled = false;
                Domain.Controller ctrl = (Domain.Controller)treeHardware.SelectedNode.Tag;
                Reader rdr = new Reader();
                rdr.Id = -1;
                rdr.Name = "New reader";
                rdr.Parent = ctrl.Id;
                rdr.ReaderNumber = 1;
                rdr.Type = FentevoDevices.GetByControllerType(ctrl.Type).readerType;
                TreeNode rdrNode = new TreeNode(rdr.Name);
                rdrNode.Tag = rdr;
                treeHardware.SelectedNode.Nodes.Add(rdrNode);
                treeHardware.SelectedNode = rdrNode;

                txtReaderPlace.Text = rdr.Name;
                ddlReaderType.SelectedItem = rdr.Type;
                ActiveControl = txtReaderPlace;
            } else {
                //ignore: can't add reader to a non controller
            }
        }

        /// <summary>
        /// After confirmation it deletes the reader and its place in one transaction. The place is
        /// looked up before the delete, while the reader still holds its ConnectedPlaceId. The tree
        /// node is removed directly rather than reloading everything, and only this reader is
        /// re-initialised in the manager.
        /// </summary>
        private async void btnRemoveReader_Click(object sender, EventArgs e) {
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Reader)) {
                if (MessageBox.Show("Do you realy want to delete reader " + treeHardware.SelectedNode.Text + "? \n This will also delete access permissions.", "Reader delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    UpdateStatusText("Deleting reader...");
                    Application.DoEvents();
                    TreeNode ctrlNode = treeHardware.SelectedNode.Parent;
                    Reader rdr = (Reader)treeHardware.SelectedNode.Tag;
                    Place plc = PlacesRepository.GetPlace(rdr.ConnectedPlaceId);
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction()) {
                        try {
                            HardwareRepository.DeleteReader(rdr.Id);
                            if (plc != null) {
                                PlacesRepository.DeletePlaceAndChildren(plc);
                            }
                            transaction.Commit();
                        }
                        catch (Exception ex) {
                            transaction.Rollback();
                            log.Error($"Failed to delete reader", ex);
                        }
                    }
                    LastAdminAction = AdminActions.None;
                    treeHardware.Nodes.Remove(treeHardware.SelectedNode);
                    setHardwareTabButtons();
                    await hm.InitReader(rdr.Id);
                    UpdateStatusText("Reader successfuly deleted.");
                }
            }
        }

        #region void setHardwareTabButtons
        /// <summary>
        /// Maps LastAdminAction to button states. While an update is pending, only Save and Cancel
        /// stay enabled, plus the address Change button for controller updates. After Add
        /// controller or Add reader the two find buttons stay enabled as well. With no pending
        /// action, the remove and add-reader buttons follow the selected node: a controller enables
        /// Remove controller and Add reader, and a reader enables Remove reader.
        /// </summary>
        private void setHardwareTabButtons() {
            switch (LastAdminAction) {
                case AdminActions.UpdateController:
                    btnFindControlelrs.Enabled = false;
                    btnFindCommunication.Enabled = false;
                    btnAddController.Enabled = false;
                    btnAddReader.Enabled = false;
                    btnRemoveController.Enabled = false;
                    btnRemoveReader.Enabled = false;

                    btnChangeControllerAddress.Enabled = true;

                    btnHwSave.Enabled = true;
                    btnHwCancel.Enabled = true;
                    break;
                case AdminActions.UpdateCommunication:
                case AdminActions.UpdateReader:
                    btnFindControlelrs.Enabled = false;
                    btnFindCommunication.Enabled = false;
                    btnAddController.Enabled = false;
                    btnAddReader.Enabled = false;
                    btnRemoveController.Enabled = false;
                    btnRemoveReader.Enabled = false;

                    btnChangeControllerAddress.Enabled = false;

                    btnHwSave.Enabled = true;
                    btnHwCancel.Enabled = true;

                    break;
                case AdminActions.AddController:
                    btnFindControlelrs.Enabled = true;
                    btnFindCommunication.Enabled = true;
                    btnAddController.Enabled = false;
                    btnAddReader.Enabled = false;
                    btnRemoveController.Enabled = false;
                    btnRemoveReader.Enabled = false;

                    btnChangeControllerAddress.Enabled = false;

                    btnHwSave.Enabled = true;
                    btnHwCancel.Enabled = true;
                    break;
                case AdminActions.AddReader:
                    btnFindControlelrs.Enabled = true;
                    btnFindCommunication.Enabled = true;
                    btnAddController.Enabled = false;
                    btnAddReader.Enabled = false;
                    btnRemoveController.Enabled = false;
                    btnRemoveReader.Enabled = false;
                
                    btnChangeControllerAddress.Enabled = false;

                    btnHwSave.Enabled = true;
                    btnHwCancel.Enabled = true;
                    break;

                case AdminActions.None:
                default:
                    btnFindControlelrs.Enabled = true;
                    btnFindCommunication.Enabled = true;

                    btnAddController.Enabled = true;
                    btnChangeControllerAddress.Enabled = false;

                    if (treeHardware.SelectedNode != null) {
                        if (treeHardware.SelectedNode.Tag.GetType() == typeof(Domain.Controller)) {
                            btnRemoveController.Enabled = true;
                            btnAddReader.Enabled = true;
                        } else {
                            btnRemoveController.Enabled = false;
                            btnAddReader.Enabled = false;
                        }

                        if (treeHardware.SelectedNode.Tag.GetType() == typeof(Domain.Reader)) {
                            btnRemoveReader.Enabled = true;
                        } else {
                            btnRemoveReader.Enabled = false;
                        }
                    } else {
                        btnAddReader.Enabled = false;
                        btnRemoveController.Enabled = false;
                        btnRemoveReader.Enabled = false;
                    }
                    btnHwSave.Enabled = false;
                    btnHwCancel.Enabled = false;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Sends a change-address operation carrying the address now shown to the controller of the
        /// selected node, or to its parent controller when a reader is selected. The status timer
        /// is stopped so it does not poll while the operation is running. The button is enabled
        /// only in the UpdateController state, so IsCtrlDataChanged is already set and the
        /// following save also writes the new Address parameter.
        /// </summary>
        private async void btnChangeControllerAddress_Click(object sender, EventArgs e) {
            var ctrlr = new Fentevo.Domain.Controller();
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Controller)) {
                ctrlr = (Fentevo.Domain.Controller)treeHardware.SelectedNode.Tag;
            }
            if (treeHardware.SelectedNode.Tag.GetType() == typeof(Fentevo.Domain.Reader)) {
                Fentevo.Domain.Reader r = (Fentevo.Domain.Reader)treeHardware.SelectedNode.Tag;
                ctrlr = (Fentevo.Domain.Controller)treeHardware.SelectedNode.Parent.Tag;
            }
            timerHardwareStatus.Stop();
            var op = new FentevoOperationChangeAddress(Convert.ToInt32(nudControlerAddress.Value));
            await Fentevo.Application.Managers.HardwareManager.Instance.FENVIRO.ExecuteOperation(ctrlr.Id, op, 10000);
            btnHwSave_Click(null, null);
            timerHardwareStatus.Start();
        }

        /// <summary>
        /// Stops polling and shuts down the hardware manager; setting the field to null makes any
        /// later timer tick skip its work.
        /// </summary>
        private void SimpleHardwareEditorForm_FormClosing(object sender, FormClosingEventArgs e) {
            timerHardwareStatus.Stop();
            if (hm != null) {
                hm.Shutdown();
                hm = null;
            }
        }

        /// <summary>
        /// In first-run mode the form serves only as a host for discovery. It sets the default
        /// timetable, runs communication discovery, whose modal dialogs and chained saves run
        /// before the first awaited call, and then closes the window.
        /// </summary>
        private void SimpleHardwareEditorForm_Shown(object sender, EventArgs e) {
            if (isFirstRun) {
                defaultTimetableId = 1;
                btnFindCommunication_Click(null, null);
                Close();
            }
        }

    }
}

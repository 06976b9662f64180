/*
 * Runs a Windows Forms administration window for card readers and their controllers. The
 * constructor prepares a per-user data folder with logging and database config files copied from
 * templates. It then sets up logging, the domain layer, translations and the hardware manager,
 * loads hardware, timetable, groups and users, logs in a session and prepares the events grid. The
 * hardware tab is a tree whose root holds the communication line and whose children hold
 * controllers and their readers; the discovery dialogs save what the user picks to the
 * repositories and then reload that tree. A timer recolours controller nodes from the manager's
 * device statuses, and the shared hm field is re-initialized after hardware changes and set to
 * null on close, which the timer tick and UpdateHardwareManager check before using it.
 */
using log4net.Config;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

using PelmeRia;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using GemBox.Spreadsheet;

using Fentevo.CustomComponents;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

using Castle.ActiveRecord;
using Castle.ActiveRecord.Framework;
using Castle.ActiveRecord.Framework.Config;

using Fentevo.Application.Managers;
using PelmeRia.Manager;


namespace DrameLio
{
	public partial class Blocker : Form
	{
		/// <summary>
		/// Set to AdminActions.None once startup has loaded all data.
		/// </summary>
		private AdminActions LastAdminAction;
		/// <summary>
		/// Initializing during the constructor, UpdatingEdits while LoadHardware refills the
		/// communication edits and the tree, and Ready after each of these finishes.
		/// </summary>
		private EditorState CurrentBlockerState;
		private bool isFirstRun = false;
		/// <summary>
		/// Starts as "en", can be replaced by a -language argument, and is then replaced by the
		/// DefaultLanguage setting once the database is up; every Translate call in this form
		/// passes it.
		/// </summary>
		private string language = "en";

		//All tabs data
		private List<Access> Accesses;
		private List<Controller> Controllers;
		private List<User> Users;
		private List<Communication> Communications;
		public static List<Place> Passages;
		private List<AccessesCollection> Groups;
		/// <summary>
		/// Taken from the HardwareManager singleton during startup, re-initialized after hardware
		/// changes, and shut down and set to null when the form closes.
		/// </summary>
		public HardwareManager hm;
		/// <summary>
		/// Holds the admin login made near the end of startup; being static, it is reachable
		/// without the form instance.
		/// </summary>
		public static Session blockerSession;

		//Hardware tab data
		private bool IsCommDataChanged = false;
		private bool IsCtrlDataChanged = false;
		private bool IsRdrDataChanged = false;
		/// <summary>
		/// LoadHardware sets it either to a newly created line or to the first stored one, and puts
		/// it in the Tag of the tree's root node.
		/// </summary>
		private Communication CommLine;    //only first one is used now.
		/// <summary>
		/// Controller discovery and generateHardwareEvents read its Id, so it must be set before
		/// either runs.
		/// </summary>
		public Place RootPlace;

		//Users tab data
		private bool IsUserDataChanged = false;

		//Timetable data
		private Timetable BlockerTimetable;
		private const string TimetableName = "Blocker timetable";
		private const string IntervalName = "Blocker always open";

		/// <summary>
		/// The constructor fills it with the group name box only.
		/// </summary>
		private Control[] Editors;
		

		//Monitor tab data
		private List<HardwareEvent> EventsList;
		/// <summary>
		/// Follows the binding source's Position through hwEventsBindingSource_CurrentChanged.
		/// </summary>
		private int eventListPosition = 0;
		private int totalEventsCount = 0;
		private BindingSource hwEventsBindingSource;
		private ListSelectionWrapper<User> EventsFilterUserSelections;
		private IContainer components = null;

		//Form controls
		private TabControl tabContainer;
		private TabPage tabHardware;
		private TabPage tabUsers;
		private TabPage tabMonitor;
		private ImageList imagesTabMenu;
		private Panel pnlHardwarelButtons;
		private Panel pnlHardwareContainer;
		private Panel pnlHwControllerTree;
		private TreeView treeHardware;
		private GroupBox grbControllerData;
		private NumericUpDown nudAlarmIn;
		private Label lblAlarmIn;
		private NumericUpDown nudOpenFor;
		private Label lblOpenFor;
		private NumericUpDown nudOpenIn;
		private Label label1;
		private Label lblCtrlType;
		private ComboBox ddlCtrlType;
		private NumericUpDown nudControlerAddress;
		private Label lblControllerAddress;
		private GroupBox grbReaderData;
		private CheckBox chkNCNegSensor;
		private CheckBox chkNCDoorSwitch;
		private CheckBox chkNegateOutput;
		private GroupBox grbDirection;
		private RadioButton radDirectionExit;
		private RadioButton radDirectionEntry;
		private RadioButton radDirectionPass;
		private NumericUpDown nudDoorNumber;
		private Label lblDoorNo;
		private NumericUpDown nudReaderNumber;
		private Label lblReaderNo;
		private Label lblRdrType;
		private ComboBox ddlReaderType;
		private TextBox txtReaderPlace;
		private Label lblReaderPlace;
		private Button btnAddController;
		private ImageList imagesButtons;
		private Panel pnlUsersButtons;
		private Button btnAddUser;
		private GroupBox grbPlaces;
		private ListBox lstPlaces;
		private GroupBox grbUsers;
		private ListBox lstUsers;
		private GroupBox grbUserData;
		private TextBox txtUserLastName;
		private TextBox txtUserFirstName;
		private Label lblUserCard;
		private Label lblUserLastName;
		private Label lblUserFirstName;
		private GroupBox grbGroups;
		private StatusStrip statusStrip1;
		private ToolStripStatusLabel tssStatusLine;
		private Label lblControllerName;
		private Button btnRemoveController;
		private Button btnRemoveReader;
		private Button btnAddReader;
		private Panel pnlHwCommData;
		private Panel pnlCommNetParams;
		private NumericUpDown nudTCPPort;
		private Label lblTCPPort;
		private TextBox txtIPAddress;
		private Label lblIPAddress;
		private Panel pnlCommSerialParams;
		private Label lblSerialPort;
		private Panel pnlCommTypeSelect;
		private Label lblCommParams;
		private RadioButton rdoTcpIP;
		private RadioButton rdoSerial;
		private Label lblSeconds3;
		private Label lblSeconds2;
		private Label lblSeconds1;
		private MaskedTextBox mtxtUserCard;
		private Panel pnlUsersButtonsRight;
		private Button btnUsrSave;
		private Button btnUsrCancel;
		private Button btnUsrRemove;
		private Button btnGroupRemove;
		private Button btnGroupAdd;
		private ListViewEx lstGroups;
		private TextBox txtGroupName;
		private ComboBox ddlInGroup;
		private Label lblInGroup;
		private ContextMenuStrip contextMenuGroups;
		private Panel pnlHwButtonsRight;
		private Button btnHwSave;
		private Button btnHwCancel;
		private Button btnSendTables;
		private ComboBox ddlSerialPort;
		private Button btnFindControlelrs;
		private TextBox txtControllerName;
		private Button btnImport;
		private Panel pnlButtons;
		private Panel pnlFilters;
		private DataGridView dataGridHardwareEvents;
		private ComboBox ddlEventsPeriod;
		private Label lblFilterData;
		private DateTimePicker datePickerTo;
		private DateTimePicker datePickerFrom;
		private Button btnPreviousEventsPeriod;
		private Button btnNextEventsPeriod;
		private Button btnReadCards;
		private Label lblUsersFilter;
		private CheckBoxComboBox cmbSelectedUsers;
		private Timer timerShowLiveEvents;
		private CheckBox chkLiveEvents;
		private DataGridViewTextBoxColumn dgvColumnTime;
		private DataGridViewTextBoxColumn dgvColumnUser;
		private DataGridViewTextBoxColumn dgvColumnCard;
		private DataGridViewTextBoxColumn dgvColumnPlace;
		private DataGridViewTextBoxColumn dgvColumnEventName;
		private Button btnPrintReport;
		private Button btnFindCommunication;
		private Panel pnlCommUSBParams;
		private Label lblUSBId;
		private RadioButton rdoUSB;
		private Timer timerHardwareStatus;
		private Button btnChangeControllerAddress;
		private ToolTip toolTipHardware;
		private MenuStrip mainMenu;
		private ToolStripMenuItem aboutToolStripMenuItem;
		private ToolStripMenuItem helpToolStripMenuItem;
		private GroupBox groupBoxCommunicationType;
		private Button btnNet;
		private ComboBox ddlUSBId;
		private ComboBox ddlCommProtocol;
		private Label lblCommProtocol;
		private CheckBox ckbKeypadCode;
		private CheckBoxProperties checkBoxProperties1;
		private TreeNode treeNode1;
		private ComponentResourceManager resources;
		private DataGridViewCellStyle dataGridViewCellStyle1;
		private DataGridViewCellStyle dataGridViewCellStyle2;
		private DataGridViewCellStyle dataGridViewCellStyle3;
		private CheckBoxProperties checkBoxProperties2;

		/// <summary>
		/// Builds the form, runs the whole startup sequence behind a splash window, and starts the
		/// hardware status timer once the splash window is gone.
		/// </summary>
		public Blocker(string[] args)
		{
			// Arguments are matched exactly or by prefix; unknown ones are ignored.
			foreach (string s in args)
			{
				if (s == "-firstrun") { isFirstRun = true; }
				// Takes the two characters after the ten-character "-language=" prefix, so
				// "-language=pl" gives "pl"; the argument must be at least twelve characters long.
				if (s.StartsWith("-language")) { language = s.Substring(10, 2); }
			}

			// The splash reports progress as a percentage with a message at each startup stage.
			BlockerSplashForm Blocker = new BlockerSplashForm();
			Blocker.Show();
			Blocker.SetProgressInfo(2, "Initializing...");

			// Creates the controls, so it must run before any code below touches them.
			InitializeComponent();

			this.StartPosition = FormStartPosition.CenterScreen;

			try
			{
				// Marks the form as loading until the end of the try block sets Ready.
				CurrentBlockerState = EditorState.Initializing;

				/***** Checking system options *****/
				Blocker.SetProgressInfo(10, "Checking system...");

				Process currentExe = Process.GetCurrentProcess();
				// Makes the working directory the executable's folder, so relative paths used by
				// later libraries resolve next to the program and not where it was launched from. The
				// folder is the program's assembly's: under Mono the process's main module is the runtime.
				Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
				// Per-user folder under LocalApplicationData that holds the logger and database
				// config files.
				String dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Fentevo", "Blocker");
				if (!Directory.Exists(dataPath))
				{
					log.Debug("Creating Data directory: " + dataPath);
					Directory.CreateDirectory(dataPath);
				}
				String logConfigFileName = Path.Combine(dataPath, "BlockerLogger.config");
				// The template is copied only when no config exists yet, so an edited config
				// survives restarts; the {localappdata} placeholder is then filled with the real
				// folder.
				if (!File.Exists(logConfigFileName))
				{
					String logConfigTemplatePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "BlockerLogger.config.template");
					File.Copy(logConfigTemplatePath, logConfigFileName);
					TextUtils.ReplaceTextInFile(logConfigFileName, "{localappdata}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
				}
				FileInfo fiLogConfigFile = new FileInfo(logConfigFileName);
				// log4net reads its settings from the per-user copy, not from the template.
				log4net.Config.XmlConfigurator.Configure(fiLogConfigFile);
				log.Debug("Log configured. Program start.");

				String dbConfigFileName = Path.Combine(dataPath, "BlockerDatabase.config");
				// Same first-run copy as the logger config; this file then drives the domain and
				// database setup below.
				if (!File.Exists(dbConfigFileName))
				{
					String dbConfigTemplatePath = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "BlockerDatabase.config.template");
					File.Copy(dbConfigTemplatePath, dbConfigFileName);
					TextUtils.ReplaceTextInFile(dbConfigFileName, "{localappdata}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
				}
				
				//Prepare Groups listview
				lstGroups.Columns.Add("Groups", -2, HorizontalAlignment.Left);

				// Only the group name box is registered as an editor.
				this.Editors = new Control[] { txtGroupName }; 

				//Set GemBox license
				SpreadsheetInfo.SetLicense("YOUR-GEMBOX-LICENSE-KEY");

				//Load translations
				string translationsFile = Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "WebRoot", "jantartranslations.xml");
				// Must run before any Translate call, including the splash messages from here on.
				Fentevo.FentevoLib.Translations.TranslationManager.Init(translationsFile);

				//Fill combos for controller list
				ddlSerialPort.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
				// Both port lists are read once at startup; the serial list is read again when
				// communication discovery picks a serial line.
				ddlUSBId.Items.AddRange(PelmeRia.FentevoUSBCommunicationStream.GetPortNames().ToArray());

				//Initializing data for database...
				Blocker.SetProgressInfo(20, "Initializing database...");
				log.Debug("Domain init...");
				// Configure AR

                IConfigurationSource source = null;
                source = new XmlConfigurationSource(dbConfigFileName);

				Fentevo.Domain.DomainConfig.SetDatabaseConfigFileName(dbConfigFileName);
				// Receives the language from the arguments, because the stored default language
				// can only be read after this point.
				DomainInitializer domainInit = new DomainInitializer(dbConfigFileName, null, language, false, null);
				log.Debug("Domain init complete.");
				// The settings the repositories read (the system GUID the admin login hashes with, ...).
				CodeksConfigManager.Configure(false);

				// From here on the stored setting replaces any -language argument.
				language = SettingsRepository.GetValue("DefaultLanguage");
				this.TranslateForm(language);

				/***** Setting user LCD communication control *****/
				Blocker.SetProgressInfo(50, TranslationManager.Translate("blk_setting_user_control", "Setting user controls...", language));
				// Both lists hold enum values, so a selected item casts straight back to
				// ControllerType or ReaderType.
				FillControllerTypeDdList();
				FillReaderTypeDdList();

				/***** Starting hardware manager *****/
				Blocker.SetProgressInfo(60, TranslationManager.Translate("blk_starting_hardware_manager", "Starting hardware manager...", language));

				log.Debug("Start hardware manager...");
				hm = HardwareManager.Instance;
				// The manager is initialized here, before LoadData; LoadHardware initializes it
				// again once the stored hardware is loaded.
				hm.Init(null, null, null, true);
				log.Debug("Loading data...");
				Blocker.SetProgressInfo(80, TranslationManager.Translate("blk_loading_data_from_database", "Loading data from database...", language));
				// Prepares the interval list before LoadData, which loads the timetable.
				IntervalTypesCollection.Instance.PrepareIntervalsList();
				LoadData();
				log.Debug("Loading data complete.");
				// Relies on LoadHardware having rebuilt the tree with its single root node.
				treeHardware.SelectedNode = treeHardware.Nodes[0];
				// Cleared after the root is selected, so the form starts with no pending
				// communication changes.
				IsCommDataChanged = false;

				LastAdminAction = AdminActions.None;

				log.Debug("Blocker started");
				// Logs in with fixed admin credentials and keeps the session in the static
				// blockerSession.
				blockerSession = SessionManager.Login("admin", "admin", null, null);

				Blocker.SetProgressInfo(90, "Setting events list...");

				//Set columns selector
				this.dgvColumnTime.DataPropertyName = "EventTime";
				this.dgvColumnUser.DataPropertyName = "Username";
				this.dgvColumnCard.DataPropertyName = "UserToken";
				this.dgvColumnPlace.DataPropertyName = "PlaceName";
				this.dgvColumnEventName.DataPropertyName = "EventName";

				//Prepare event list grid
				this.dataGridHardwareEvents.AutoGenerateColumns = false;
				this.dgvColumnTime.HeaderText = TranslationManager.Translate("mm_time", "Time", language);
				this.dgvColumnUser.HeaderText = TranslationManager.Translate("mm_user", "User", language);
				this.dgvColumnCard.HeaderText = TranslationManager.Translate("mm_card", "Card", language);
				this.dgvColumnPlace.HeaderText = TranslationManager.Translate("mm_place", "Place", language);
				this.dgvColumnEventName.HeaderText = TranslationManager.Translate("mm_event", "Event", language);

				//Find last event date;
				this.EventsList = HardwareEventsRepository.GetLastXEvents(1, null, null);
				this.hwEventsBindingSource = new BindingSource();
				this.hwEventsBindingSource.DataSource = this.EventsList;
				this.dataGridHardwareEvents.DataSource = this.hwEventsBindingSource;
				// Setting a DateTimePicker outside MinDate and MaxDate throws, so the date is
				// applied only when it lies strictly inside that range.
				if (this.EventsList.Count > 0 && this.EventsList[0].EventTime.Date > this.datePickerFrom.MinDate && this.EventsList[0].EventTime.Date < this.datePickerFrom.MaxDate)
				{
					this.datePickerFrom.Value = this.EventsList[0].EventTime.Date;
				}
				// Picks the third entry of the events period list.
				this.ddlEventsPeriod.SelectedIndex = 2;
				// Called directly so the buttons match the tab shown at startup; the handler
				// ignores its arguments.
				this.tabContainer_SelectedIndexChanged(null, null);

				CurrentBlockerState = EditorState.Ready;

				Blocker.SetProgressInfo(100, "Ready!");
			}
			catch (Exception ex)
			{
				// Any startup failure is logged and the form is asked to close.
				log.Error("Unexpected error starting Blocker: ", ex);
				this.Close();
			}

			// Reached on both success and failure, so the splash never stays open.
			Blocker.Close();
			Blocker.Dispose();
			// Started only after the splash is gone, so status ticks begin once the form is
			// running.
			this.timerHardwareStatus.Start();
		}

		/// <summary>
		/// Wczytaj wszystkie dane
		/// </summary>
		private void LoadData()
		{
			// Hardware is loaded first because it rebuilds the tree and re-initializes the
			// hardware manager before timetable, groups and users are loaded.
			LoadHardware();
			LoadTimetable();
			LoadGroups();
			LoadUsers();
		}

		/// <summary>
		/// Ładuj informacje o sprzęcie
		/// </summary>
		private void LoadHardware()
		{
			log.Debug("Loading hardware...");
			UpdateStatusText(TranslationManager.Translate("blk_loading_hardware_data", "Loading hardware data...", language));
			// Reads every stored communication line, but only one is shown and edited.
			Communications = HardwareRepository.GetHardware();

			// With no stored line, a TCP/IP line with default parameters is created.
			if (Communications.Count() < 1)
			{
				// Creates a TCP/IP line and then stores its parameters one by one; Communications
				// stays empty in this branch.
				CommLine = HardwareRepository.AddCommunicationLine("Fentevo Blocker Communication", CommType.TCP_IP, null);
				// The host comes from the program's ControllerHost setting (DrameLio.exe.config) where it has one.
				HardwareRepository.AddCommunicationParameter(CommLine.Id, "Host", System.Configuration.ConfigurationManager.AppSettings["ControllerHost"] ?? "192.168.110.103");
				HardwareRepository.AddCommunicationParameter(CommLine.Id, "Port", "100");
				HardwareRepository.AddCommunicationParameter(CommLine.Id, "Place", "-1");
				HardwareRepository.AddCommunicationParameter(CommLine.Id, "ComCommunicationTimeout", "2000");
				HardwareRepository.AddCommunicationParameter(CommLine.Id, "ComDelay", "150");
				HardwareRepository.AddCommunicationParameter(CommLine.Id, "EventsFetchDelay", "200");
				HardwareRepository.AddCommunicationParameter(CommLine.Id, "SecureTransfer", "true");
				HardwareRepository.AddCommunicationParameter(CommLine.Id, "EncryptCommunication", "false");
				HardwareRepository.AddCommunicationParameter(CommLine.Id, "Protocol", "V7");
			}
			else
			{
				// With several stored lines, only the first is used.
				CommLine = Communications.First();
				// Adds defaults for parameters the stored line lacks, so later lookups by keyword
				// find a value.
				CheckCommParameters();
			}

			// Covers the refill of the communication edits and the tree rebuild until Ready is set
			// at the end.
			CurrentBlockerState = EditorState.UpdatingEdits;
			
			RefreshCommEdits();

			// The tree is rebuilt from scratch on each load, so it never keeps stale controller
			// nodes.
			treeHardware.Nodes.Clear();
			treeHardware.Nodes.Add(new TreeNode(TranslationManager.Translate("blk_hardware_list", "Hardware List", language)));
			treeHardware.TopNode = treeHardware.Nodes[0];
			// The root node carries the line, while controller and reader nodes carry their own
			// objects in Tag.
			treeHardware.Nodes[0].Tag = CommLine;
			// Must follow the root node's creation, because controllers are added under Nodes[0].
			LoadControllers();
			LoadPlaces();

			treeHardware.ExpandAll();
			// Re-initializes the manager so it runs against the hardware just loaded.
			UpdateHardwareManager();

			CurrentBlockerState = EditorState.Ready;
			UpdateStatusText(TranslationManager.Translate("blk_hardware_data_successfully_loaded", "Hardware data successfully loaded.", language));
		}

		/// <summary>
		/// Sprawdz czy wszystkie parametry komunikacji są ustawione. Jeżeli czegos brakuje to ustaw domyślną      
		/// wartość. Dzięki temu nie wystąpią wyjątki przy wyszukiwaniu parametrów komunikacji
		/// </summary>
		private void CheckCommParameters()
		{

			// Default parameters depend on the line's type, so a TCP/IP line and a serial line get
			// different sets.
			List<CommunicationParameter> defaultParams = HardwareDefaultsRepository.GetDefaultCommunicationParametersList(CommLine.Type);
			foreach (CommunicationParameter cp in defaultParams)
			{
				// Matches by exact keyword; a parameter already present keeps its stored value and
				// is never overwritten.
				if (!CommLine.Parameters.Exists(x => x.Keyword == cp.Keyword))
				{
					HardwareRepository.AddCommunicationParameter(CommLine.Id, cp.Keyword, cp.Value);
				}
			}
		}

		/// <summary>
		/// Wczytaj informacje o kontrolerach
		/// </summary>
		private void LoadControllers()
		{
			log.Debug("Loading controllers...");
			UpdateStatusText(TranslationManager.Translate("blk_loading_controllers", "Loading controllers...", language));
			// Lets the status text repaint before the loop runs on the UI thread.
			Application.DoEvents();
			// Replaced on each load, so it matches the tree built below.
			Controllers = new List<Controller>();
			foreach (Controller c in CommLine.ControllersList)
			{
				TreeNode ctrlNode = new TreeNode(c.Name);
				ctrlNode.Tag = c;
				Controllers.Add(c);
				// Each reader becomes a child of its controller's node, with the Reader in Tag.
				foreach (Reader r in c.Readers)
				{
					TreeNode rdrNode = new TreeNode(r.Name);
					rdrNode.Tag = r;
					ctrlNode.Nodes.Add(rdrNode);
				}
				// Controllers go directly under the root, which the status timer relies on when it
				// scans Nodes[0].Nodes.
				treeHardware.Nodes[0].Nodes.Add(ctrlNode);
			}


		}

		/// <summary>
		/// Aktualizuj pasek statusu
		/// </summary>
		private void UpdateStatusText(string text)
		{
			tssStatusLine.Text = text;
			// Loading runs on the UI thread, so pumping messages here lets the new text show
			// before the next slow step.
			Application.DoEvents();
		}

		/// <summary>
		/// Zapamiętaj pozycję na liście zdarzeń
		/// </summary>
		private void hwEventsBindingSource_CurrentChanged(object sender, EventArgs e)
		{
			// Keeps the selected row's index so the event list position can be used after the list
			// changes.
			eventListPosition = hwEventsBindingSource.Position;
		}

		/// <summary>
		/// Przy zamykaniu okna programu wylacz menedżera sprzętu
		/// </summary>
		private void Blocker_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (hm != null)
			{
				// Shuts the manager down before the form goes away; setting the field to null
				// makes the status timer and UpdateHardwareManager skip it.
				hm.Shutdown();
				hm = null;
			}
		}
				
		/// <summary>
		/// Aktualizuj przyciski zakladek users i hardware
		/// </summary>
		private void tabContainer_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The two checks are independent; any other tab, such as the monitor, changes no
			// buttons.
			if (this.tabContainer.SelectedTab == this.tabUsers)
			{
				SetUsersTabButtons();
			}
			if (this.tabContainer.SelectedTab == this.tabHardware)
			{
				setHardwareTabButtons();
			}
		}

		/// <summary>
		/// Debug - generuje rekorda zdarzeń
		/// </summary>
		private void generateHardwareEvents()
		{
			// Debug helper that writes 99,999 sample events in one session scope, with i running
			// from 1 to 99,999.
			string lang = "en";
			using (new SessionScope())
			{
				lang = SettingsRepository.GetSetting("DefaultLanguage", "en").Value;
				for (int i = 1; i < 100000; i++)
				{
					HardwareEvent ev = new HardwareEvent();
					// Each event lies one minute after the previous one, starting one minute from
					// now.
					ev.EventTime = DateTime.Now.AddMinutes(i);
					// Uses RootPlace, so it must be set before this runs.
					ev.PlaceId = RootPlace.Id;
					ev.PlaceName = "Place name " + i;
					ev.UserId = 1;
					ev.Button = 0;
					ev.Reader = 1;
					ev.ControllerId = 10;
					ev.EventId = 16;
					ev.UserToken = "13872756";
					ev.Username = "Generated";
					ActiveRecordMediator<HardwareEvent>.Create(ev);
				}
			}
		}

		/// <summary>
		/// Przeładuj menedżera sprzętu
		/// </summary>
		private void UpdateHardwareManager()
		{
			if (hm != null)
			{
				// Uses the same arguments as the constructor's first Init; nothing happens after
				// the form has closed.
				hm.Init(null, null, null, true);
			}
		}

		/// <summary>
		/// Aktualizuj status kontrolerów
		/// </summary>
		private void timerHardwareStatus_Tick(object sender, EventArgs e)
		{
			if (hm != null)
			{
				// Asks the manager's device layer for the current status of each device.
				List<FentevoDeviceStatus> statuses = hm.FENVIRO.GetDeviceStatuses();
				foreach (FentevoDeviceStatus s in statuses)
				{
					// Reloads the controller by the status's id, and its Id is then compared with
					// the controller in each tree node.
					Controller c = HardwareRepository.GetController(s.ControllerId);
					// Scans only the root's direct children, where LoadControllers put the
					// controller nodes.
					foreach (TreeNode node in this.treeHardware.Nodes[0].Nodes)
					{
						// Exact type match, so only nodes whose Tag is a Controller are checked.
						if (node.Tag.GetType() == typeof(Controller))
						{
							Controller c1 = (Controller)node.Tag;
							if (c1.Id == c.Id)
							{
								// Busy paints the node light green; any other status paints it
								// red.
								if (s.Status == FentevoDeviceStatus.Statuses.Busy)
								{
									node.BackColor = System.Drawing.Color.LightGreen;
								}
								else
								{
									node.BackColor = System.Drawing.Color.Red;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Podpowiadanie konwetera linii
		/// </summary>
		private void bFindCommunication_Click(object sender, EventArgs e)
		{
			// Stops status polling and the device layer so discovery can use the communication
			// line alone.
			timerHardwareStatus.Stop();
			this.hm.FENVIRO.Stop();

			// hm is passed by reference, so the dialog can replace the manager.
			FindCommunicationLinesForm fcl = new FindCommunicationLinesForm(ref hm, language);
			fcl.ShowDialog();
			if (fcl.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				//save changes
				PelmeRiaDiscoveryCommunicationLine scl = fcl.selectedLine;
				// Fills only the edits of the chosen transport and selects its radio button; a
				// transport not listed changes nothing and is still saved below.
				switch (scl.Transport)
				{
					case CommType.USB:
						rdoUSB.Checked = true;
						ddlUSBId.Text = scl.UsbSerial;
						break;
					case CommType.Socket:
						rdoTcpIP.Checked = true;
						txtIPAddress.Text = scl.IP;
						// The control's range can reject the value.
						nudTCPPort.Value = Convert.ToInt32(scl.Port);
						break;
					case CommType.Serial:
						// Reloads the port list first, so a port attached since startup can be
						// selected.
						ddlSerialPort.Items.Clear();
						ddlSerialPort.Items.AddRange(System.IO.Ports.SerialPort.GetPortNames());
						rdoSerial.Checked = true;
						ddlSerialPort.Text = scl.ComPort;
						break;
				}
				// Saves through the same handler as the Save button, with null arguments.
				this.btnHwSave_Click(null, null);
			}
			// Runs whether or not the dialog was confirmed, so the manager is re-initialized and
			// polling resumes in both cases.
			this.UpdateHardwareManager();
			timerHardwareStatus.Start();
		}

		/// <summary>
		/// Podpowiadanie kontrolerów
		/// </summary>
		private void btnFindControllers_Click(object sender, EventArgs e)
		{
			// Stops the device layer while the discovery dialog probes controllers on the current
			// line.
			this.hm.FENVIRO.Stop();

			FindControllersForm fcf = new FindControllersForm(CommLine, ref hm, language);
			fcf.ShowDialog();
			if (fcf.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				foreach (PelmeRiaDiscoveryController contr in fcf.controllersToAdd)
				{
					// Maps the reported model to a controller type, whose device entry gives the
					// number of readers it supports.
					ControllerType type = HardwareRepository.GetControllerTypeFromModel(contr.Model);

					int maxReaders = FentevoDevices.GetByControllerType(type).maxReaders;

					// Convert.ToInt16 throws OverflowException for an address beyond the Int16
					// range.
					int addr = Convert.ToInt16(contr.Address);
					// A controller counts as a duplicate when its line, type and address match a
					// stored one; duplicates are reported and skipped.
					bool controllerExistsInDb = (HardwareRepository.FindControllerById(CommLine.Id, type, addr) != null);
					if (!controllerExistsInDb)
					{
						// The name is the model followed by the address in brackets, so model M at
						// address 3 becomes "M [3]".
						string controllerName = contr.Model + " [" + contr.Address + "]";
						string passName = null;

						// Only single-reader controllers ask for a passage name; cancelling leaves
						// it null.
						if (maxReaders == 1)
						{
							Fentevo.CustomComponents.InputMessageBox.InputMessageBoxForm pass =
								new Fentevo.CustomComponents.InputMessageBox.InputMessageBoxForm(
									TranslationManager.Translate("blk_controller", "Controller", language) + ' ' + controllerName +
									' ' + TranslationManager.Translate("blk_details", "details", language),
									TranslationManager.Translate("blk_enter_the_name_of_the_passage", "Enter the name of the passage:", language)
									);
							pass.ShowDialog();
							if (pass.DialogResult == DialogResult.OK)
							{
								passName = pass.inputText;
							}
							pass.Dispose();
						}

						// Stores the controller together with its reader under the current line
						// and the root place.
						Controller c = BlockerRepository.AddControllerAndReader(contr.Address.ToString(), contr.Model, contr.VersionString, controllerName, CommLine.Id, RootPlace.Id, passName);
					}
					else
					{
						MessageBox.Show(TranslationManager.Translate("blk_controller", "Controller", language) + ' ' + contr.Model + ' ' + TranslationManager.Translate("blk_with_address", "with address ", language) + contr.Address + ' ' + TranslationManager.Translate("blk_is_already_in_database", "is already in database", language),
							TranslationManager.Translate("blk_cant_add_a_controller", "Can't add a controller", language),
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);

					}
				}
			}
			// Runs whether or not the dialog was confirmed, rebuilding the tree and
			// re-initializing the manager.
			LoadHardware();
		}

		/// <summary>
		/// Wypełnij listę poziomową typów kontrolerów
		/// </summary>
		private void FillControllerTypeDdList()
		{
			// Adds twelve controller types in a fixed order, so each one's index in the list
			// follows from this order.
			ddlCtrlType.Items.Clear();
			ddlCtrlType.Items.Add(ControllerType.CNT1_FAMILY);
			ddlCtrlType.Items.Add(ControllerType.CNT2_FAMILY);
			ddlCtrlType.Items.Add(ControllerType.CNT4_FAMILY);
			ddlCtrlType.Items.Add(ControllerType.INTELIGENTIS1);
			ddlCtrlType.Items.Add(ControllerType.FEMAS3000);
			ddlCtrlType.Items.Add(ControllerType.FEMAS4500);
			ddlCtrlType.Items.Add(ControllerType.C1000);
			ddlCtrlType.Items.Add(ControllerType.FEMAS300);
			ddlCtrlType.Items.Add(ControllerType.FEMAS300_2);
			ddlCtrlType.Items.Add(ControllerType.CNT23_2);
			ddlCtrlType.Items.Add(ControllerType.ELBOR2);
			ddlCtrlType.Items.Add(ControllerType.CNT6_FAMILY);
		}

		/// <summary>
		/// Wypełnij listę poziomową rodzajów czytników zamontowanych do kontrolera
		/// </summary>
		private void FillReaderTypeDdList()
		{
			ddlReaderType.Items.Clear();
			// Shows each reader type by its DeclaredName while the list still holds the enum
			// values themselves.
			ddlReaderType.Format += (sender, e) => e.Value = ((ReaderType)e.ListItem).DeclaredName();
			ddlReaderType.Items.Add(ReaderType.Wiegand);
			ddlReaderType.Items.Add(ReaderType.Magnetic);
			ddlReaderType.Items.Add(ReaderType.Proximity);
		}




	}
}

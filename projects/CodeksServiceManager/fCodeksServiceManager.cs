/*
 * Runs a borderless WinForms control panel for one Windows service. The constructor reads
 * command-line flags and the service's start mode through WMI. The Load handler then either starts
 * a one-second polling timer that repaints status through CheckServiceStatus, or, on a first run,
 * a one-shot timer that shows the licence dialog, seeds the database from language-specific XML
 * files, starts the service, records the outcome in FirstRun.ini and closes the form. Buttons
 * control the service, rewrite the endpoint port in appsettings.json, set the log level and open
 * dialogs. Several of those handlers first call InitializeActiveRecord, which builds a static
 * domain initializer once per process. Closing the form writes FirstRun.js.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.ServiceProcess;
using System.Management;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Configuration;
using System.Threading;
using System.Linq;
using System.Runtime.CompilerServices;
using Fentevo.Application.Managers;
using System.Net.NetworkInformation;

using Apps = System.Windows.Forms.Application;
using Exception = System.Exception;
using System.Text.Json.Nodes;
using System.Text.Json;
using Fentevo.DAL;
using Fentevo.DomainMaps;
using Fentevo.Listeners;
using System.IO.Pipes;

namespace CodeksServiceManager
{
	public partial class fCodeksServiceManager : System.Windows.Forms.Form
    {
		/// <summary>
		/// The WMI paths in the constructor and in comboBoxStartMode_SelectedIndexChanged spell
		/// this same name as a literal, so renaming the service means changing those strings too.
		/// </summary>
		public const string CodeksServiceName = "CodeksService";
		/// <summary>
		/// When the service reports Stopped but a process with this name still runs, the status
		/// label shows that the server port is still being released and the control button stays
		/// disabled.
		/// </summary>
		public const string CodeksProcessName = "CodeksConsoleWorkerService";
		/// <summary>
		/// Total time budget for RestartService, shared between waiting for Stopped and waiting for
		/// Running.
		/// </summary>
		private const int timeoutMilliseconds = 100000;
		private string startMode;
		/// <summary>
		/// Static and set only by the "-firstrun" flag. It decides whether Load runs the one-shot
		/// setup timer or the polling timer. It also changes what the licence handler, the hardware
		/// editor and FormClosed do.
		/// </summary>
		private static bool isFirstRun;
		/// <summary>
		/// Left null unless ImportInitialTAKitData runs; it is handed to the hardware editor.
		/// </summary>
		private Fentevo.Domain.AccessesCollection defaultGroup;
		private static Fentevo.FentevoLib.Logger.IMessageLog log;
		/// <summary>
		/// A non-null value means the database layer is already initialized, so
		/// InitializeActiveRecord returns at once on every later call.
		/// </summary>
		private static Fentevo.Domain.DomainInitializer domainInitializer;
		/// <summary>
		/// SendMessage and ReleaseCapture let the MouseDown handler drag the window, which has no
		/// title bar.
		/// </summary>
		[DllImport("user32.DLL")]
		public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
		[DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
		public static extern bool ReleaseCapture();
		/// <summary>
		/// Sending WM_NCLBUTTONDOWN with HT_CAPTION makes Windows treat the click as a press on the
		/// caption, so Windows itself carries out the window move.
		/// </summary>
		public const int WM_NCLBUTTONDOWN = 0xA1;
		public const int HT_CAPTION = 0x2;
		/// <summary>
		/// Two-letter code. It comes from "-language" and, outside a first run, is replaced in Load
		/// from the first-run data. It picks the XML seed files, translations and the client URL,
		/// and it is written to FirstRun.js.
		/// </summary>
		private string language = "en";
		/// <summary>
		/// Stays -1 until a timetable import returns an id; the value is passed to the hardware
		/// editor.
		/// </summary>
		private int defaultTimetableId = -1;
		/// <summary>
		/// Module number parsed from "-application" and compared with the Modules values in the
		/// first-run tick; it is 0 if parsing fails.
		/// </summary>
		private int application = -1;
		private bool IsTAKIT = false;
		/// <summary>
		/// Read once in the constructor. The start/stop, restart, reload and local-login paths do
		/// nothing, or report an error, when it is false.
		/// </summary>
		bool isCodeksServiceInstalled = false;
		/// <summary>
		/// Relative path, resolved against the current directory. InitializeActiveRecord sets that
		/// directory to the executable's folder.
		/// </summary>
		string appsettingsJsonFilePath = "appsettings.json";
		/// <summary>
		/// Last known endpoint port. It is 9090 until DisplayServicePort parses the configuration,
		/// and it is passed to the certificate dialog.
		/// </summary>
		int port = 9090;
		readonly Random _random = new Random();

		/// <summary>
		/// The values match the module numbers passed to haveLicense (6, 5, 4) and written as "var
		/// modul" in FirstRun.js.
		/// </summary>
		private enum Modules
		{
			Events = 4,
			TA = 5,
			Takit = 6
		}

		/// <summary>
		/// Flags are matched by fixed offsets. For example, "-language=de" is 9 characters of flag
		/// plus one separator, so Substring(10, 2) gives "de". "-application=06" gives
		/// Substring(13, 2) = "06", which parses to 6. A shorter argument makes Substring throw.
		/// </summary>
		public fCodeksServiceManager(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "-firstrun")
				{
					isFirstRun = true;
				}
				if (args[i].StartsWith("-language"))
				{
					language = args[i].Substring(10, 2);
				}
				if (args[i].StartsWith("-application"))
				{
					int.TryParse(args[i].Substring(13, 2), out application);
				}
				if (args[i].Equals("-takit"))
				{
					IsTAKIT = true;
				}
			}
			// Controls exist only after InitializeComponent, so every control access must come
			// after this call.
			InitializeComponent();
			log = Fentevo.FentevoLib.Logger.MessageLogFactory.GetMessageLogger();
			lblVersion.Text = "V " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

			// TAKIT mode hides the protocol display and the comm-keys button; every other mode
			// hides the hardware button instead.
			if (IsTAKIT)
			{
				lProtocol.Visible = false;
				lProtocol.Enabled = false;
				label5.Visible = false;
				label5.Enabled = false;
				btnCommCryptoKeys.Visible = false;
				btnCommCryptoKeys.Enabled = false;
			}
			else
			{
				// Hardware settings visible only in takit mode
				btnHardware.Visible = false;
				btnHardware.Enabled = false;
			}

			isCodeksServiceInstalled = DoesServiceExist(CodeksServiceName);
			int selectedIndex = 2;
			// WMI reports "Auto" while the combo lists "Automatic". Unknown values, and any
			// failure such as the service being absent, fall back to Automatic at index 0.
			try
			{
				ManagementPath path = new ManagementPath("Win32_Service.Name='CodeksService'");
				ManagementObject obj = new ManagementObject(path);
				string startmode = obj["StartMode"].ToString();
				switch (startmode)
				{
					case "Manual":
					startMode = "Manual";
					selectedIndex = 1;
					break; 
					case "Disabled":
					startMode = "Disabled";
					selectedIndex = 2;
					break;
					case "Auto":
					startMode = "Automatic";
					selectedIndex = 0;
					break;
					default:
					startMode = "Automatic";
					selectedIndex = 0;
					break;
				}
			}
			catch
			{
				startMode = "Automatic";
				selectedIndex = 0;
			}
			// The item order must match the indices chosen above. The item text is sent unchanged
			// to WMI ChangeStartMode.
			comboBoxStartMode.Items.Add("Automatic");
			comboBoxStartMode.Items.Add("Manual");
			comboBoxStartMode.Items.Add("Disabled");
			// SelectedIndexChanged is already wired at this point, so this assignment also writes
			// the start mode back through WMI once.
			comboBoxStartMode.SelectedIndex = selectedIndex;
			// Placeholders until CheckServiceStatus runs in Load.
			labelStatus.Text = "Unknown";
			buttonServiceControl.Text = "disabled";
			buttonServiceControl.Enabled = false;
			// DEBUG_1 through DEBUG_10 must stay contiguous and in order, because the change
			// handler derives the debug depth from the index offset to DEBUG_1.
			ddlLogLevel.Items.Clear();
			ddlLogLevel.Items.Add("FATAL");
			ddlLogLevel.Items.Add("ERROR");
			ddlLogLevel.Items.Add("WARN");
			ddlLogLevel.Items.Add("INFO");
			ddlLogLevel.Items.Add("DEBUG_1");
			ddlLogLevel.Items.Add("DEBUG_2");
			ddlLogLevel.Items.Add("DEBUG_3");
			ddlLogLevel.Items.Add("DEBUG_4");
			ddlLogLevel.Items.Add("DEBUG_5");
			ddlLogLevel.Items.Add("DEBUG_6");
			ddlLogLevel.Items.Add("DEBUG_7");
			ddlLogLevel.Items.Add("DEBUG_8");
			ddlLogLevel.Items.Add("DEBUG_9");
			ddlLogLevel.Items.Add("DEBUG_10");
		}

		/// <summary>
		/// Returns true only for Stopped. Any other status shows an error box and returns false, so
		/// callers can simply return.
		/// </summary>
		public static bool CheckServiceStopped()
		{
			using (ServiceController service = new ServiceController(CodeksServiceName))
			{
				switch (service.Status)
				{
					case ServiceControllerStatus.Stopped:
						return true;
					default:
						MessageBox.Show("Service needs to be stopped!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
				}
			}
		}

		/// <summary>
		/// Called by the one-second timer, at Load and during RestartService. It maps the service
		/// status to the label text and colour and to the control button's caption and enabled
		/// state.
		/// </summary>
		private void CheckServiceStatus()
		{
			Color StatusColorRed = Color.FromName("Red");
			Color StatusColorOrange = Color.FromName("Orange");
			Color StatusColorLime = Color.FromName("Lime");
			
			try
			{
				ServiceController controller = new ServiceController(CodeksServiceName);
				bool isClosingPortProcessFound = doesProcessExist(CodeksProcessName);

				switch (controller.Status)
				{
					// The certificate and system-manager buttons are enabled only here and
					// disabled only in StopPending. Other states leave them as they were.
					case ServiceControllerStatus.Stopped:
						if (isClosingPortProcessFound)
						{
							//set status control
							this.labelStatus.Text = "Releasing server port...";
							this.labelStatus.ForeColor = StatusColorOrange;
							// set button status
							this.buttonServiceControl.Text = "disabled";
							this.buttonServiceControl.Enabled = false;
						}
						else
						{
							//set status control
							this.labelStatus.Text = "Stopped";
							this.labelStatus.ForeColor = StatusColorRed;
							// set button status
							this.buttonServiceControl.Text = "Start";
							this.buttonServiceControl.Enabled = true;
						}

						Cursor = Cursors.Default;
						btnCertificates.Enabled = true;
						btnCertificates.Text = "SSL certificates";

						btnManageSystem.Enabled = true;
						btnManageSystem.Text = "Manage system";
						break;

					case ServiceControllerStatus.StopPending:
						//set status control
						this.labelStatus.Text = "Stopping...";
						this.labelStatus.ForeColor = StatusColorOrange;
						// set button status
						this.buttonServiceControl.Text = "disabled";
						this.Cursor = Cursors.WaitCursor;
						this.buttonServiceControl.Enabled = false;

						btnCertificates.Enabled = false;
						btnCertificates.Text = "disabled";

						btnManageSystem.Enabled = false;
						btnManageSystem.Text = "disabled";

						break;

					case ServiceControllerStatus.Running:
						//set status control
						this.labelStatus.Text = "Running";
						this.labelStatus.ForeColor = StatusColorLime;
						// set button status
						this.buttonServiceControl.Text = "Stop";
						this.Cursor = Cursors.Default;
						this.buttonServiceControl.Enabled = true;

						break;

					case ServiceControllerStatus.StartPending:
						//set status control
						this.labelStatus.Text = "Starting...";
						this.labelStatus.ForeColor = StatusColorOrange;
						// set button status
						this.buttonServiceControl.Text = "disabled";
						this.Cursor = Cursors.WaitCursor;
						this.buttonServiceControl.Enabled = false;

						break;

					case ServiceControllerStatus.Paused:
						//set status control
						this.labelStatus.Text = "Paused";
						this.labelStatus.ForeColor = StatusColorOrange;
						// set button status
						this.buttonServiceControl.Text = "Continue";
						this.buttonServiceControl.Enabled = true;

						break;

					case ServiceControllerStatus.PausePending:
						//set status control
						this.labelStatus.Text = "Pausing...";
						this.labelStatus.ForeColor = StatusColorOrange;
						// set button status
						this.buttonServiceControl.Text = "disabled";
						this.buttonServiceControl.Enabled = false;

						break;
					default:
						//set status control
						this.labelStatus.Text = "Unknown";
						this.labelStatus.ForeColor = StatusColorRed;
						// set button status
						this.buttonServiceControl.Text = "disabled";
						this.buttonServiceControl.Enabled = false;
						break;
				}
			}
			catch (Exception ex)
			{
				this.labelStatus.Text = "Unknown";
				this.labelStatus.ForeColor = StatusColorRed;
				this.buttonServiceControl.Text = "disabled";
				this.buttonServiceControl.Enabled = false;
				timerStatusChecker.Stop();
				MessageBox.Show(ex.Message, "Failed to check service status.\nStopped checking timer.", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Forces a repaint, because RestartService calls this method while it blocks the UI
			// thread.
			this.Update();
		}

		/// <summary>
		/// The action follows the current status, so it matches the caption that CheckServiceStatus
		/// set. Pending states do nothing, and failures are swallowed; the next tick shows the
		/// result.
		/// </summary>
		private void buttonServiceControl_Click(object sender, EventArgs e)
		{
			if (!isCodeksServiceInstalled)
				return;
			ServiceController controller = new ServiceController(CodeksServiceName);
			try
			{
				switch (controller.Status)
				{
					case ServiceControllerStatus.Stopped:
						controller.Start();
						break;
					case ServiceControllerStatus.Running:
						controller.Stop();
						break;
					case ServiceControllerStatus.Paused:
						controller.Continue();
						break;
				}
			}
			catch { }
		}

		/// <summary>
		/// Stops the service, waits up to the full budget, pauses 1.3 s, then gives the start wait
		/// only what remains. For example, 4000 ms stopping plus the 1300 ms sleep gives 100000 -
		/// 5300 = 94700 ms. A WaitForStatus timeout throws and is swallowed here.
		/// </summary>
		public void RestartService()
		{
			if (!isCodeksServiceInstalled)
				return;

			ServiceController controller = new ServiceController(CodeksServiceName);
			try
			{
				int tickCount1 = Environment.TickCount;
				TimeSpan timeout1 = TimeSpan.FromMilliseconds(100000);
				controller.Stop();
				controller.Refresh();
				this.CheckServiceStatus();
				controller.WaitForStatus(ServiceControllerStatus.Stopped, timeout1);
				controller.Refresh();
				this.CheckServiceStatus();
				Thread.Sleep(1300);
				int tickCount2 = Environment.TickCount;
				timeout1 = TimeSpan.FromMilliseconds((double)(timeoutMilliseconds - (tickCount2 - tickCount1)));
				controller.Start();
				controller.Refresh();
				this.CheckServiceStatus();
				controller.WaitForStatus(ServiceControllerStatus.Running, timeout1);
				controller.Refresh();
				this.CheckServiceStatus();
			}
			catch { }
		}

		/// <summary>
		/// Sends custom command 128, which falls in the 128–255 range Windows reserves for
		/// service-defined commands. It is sent only when the service is Running; otherwise nothing
		/// happens.
		/// </summary>
		public void ReloadServiceConfiguration()
		{
			using ServiceController controller = new ServiceController(CodeksServiceName);
			if (!isCodeksServiceInstalled)
				return;
			
			if (controller.Status == ServiceControllerStatus.Running)
			{
				//Send a custom command.
				controller.ExecuteCommand(128);
			}
        }

		/// <summary>
		/// Shows the endpoint scheme in upper case: http in forest green, https in lime green, any
		/// other scheme in red. An empty or unparsable URL shows "unknown" in red.
		/// </summary>
		private void DisplayServiceProtocol() 
		{
			string baseURL = CodeksConfigManager.GetEndpointConfigUrl();

			if (!string.IsNullOrEmpty(baseURL))
			{
				try
				{
					Uri uri = new Uri(baseURL);
					lProtocol.Text = uri.Scheme.ToUpper();

					if (uri.Scheme == "http")
						lProtocol.ForeColor = Color.ForestGreen;
					else if (uri.Scheme == "https")
						lProtocol.ForeColor = Color.LimeGreen;
					else
						lProtocol.ForeColor = Color.Red;

				}
				catch (UriFormatException ex)
				{
					MessageBox.Show("Invalid URL format in configuration: " + baseURL + "\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					lProtocol.Text = "unknown";
					lProtocol.ForeColor = Color.Red;
				}
			}
			else
			{
				lProtocol.Text = "unknown";
				lProtocol.ForeColor = Color.Red;
			}
		}

		private void DisplayServicePort()
		{
			string hostUrl = CodeksConfigManager.GetEndpointConfigUrl();

			if (!string.IsNullOrEmpty(hostUrl))
			{
				try
				{
					Uri uri = new Uri(hostUrl);
					port = uri.Port;
					textBoxServerPort.Text = uri.Port.ToString();
				}
				catch (UriFormatException ex)
				{
					MessageBox.Show("Invalid URL format in configuration: " + hostUrl + "\n" + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					textBoxServerPort.Text = string.Empty;
				}
			}
			else
			{
				MessageBox.Show("Failed to retrieve the client URL from configuration.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				textBoxServerPort.Text = string.Empty;
			}
		}

		/// <summary>
		/// For example, level "DEBUG" with depth 3 becomes "DEBUG_3" at index 6. The handler is
		/// detached so this selection does not write back to the configuration. A level not in the
		/// list gives IndexOf -1, which clears the selection.
		/// </summary>
		private void DisplayLogLevel()
		{
			string logLevel = "INFO";
			int logLevels = 3;

			CodeksConfigManager.GetLogLevel(ref logLevel, ref logLevels);

			if (logLevel.StartsWith("DEBUG")) logLevel = logLevel + "_" + logLevels;

			ddlLogLevel.SelectedIndexChanged -= ddlLogLevel_SelectedIndexChanged;
			ddlLogLevel.SelectedIndex = ddlLogLevel.Items.IndexOf(logLevel);
			ddlLogLevel.SelectedIndexChanged += ddlLogLevel_SelectedIndexChanged;
		}

		/// <summary>
		/// For example, choosing DEBUG_4 at index 7 gives 7 - 4 + 1 = 4 with level "DEBUG".
		/// Non-debug levels pass the default depth of 3. The list is then reselected from the saved
		/// values, and the running service is told to reload.
		/// </summary>
		private void ddlLogLevel_SelectedIndexChanged(object sender, EventArgs e)
		{
			int logLevels = 3;
			string logLevel = ddlLogLevel.Text;

			if (string.IsNullOrWhiteSpace(logLevel))
				return;

			if (logLevel.StartsWith("DEBUG"))
			{
				logLevels = ddlLogLevel.SelectedIndex - ddlLogLevel.Items.IndexOf("DEBUG_1") + 1;
				logLevel = "DEBUG";
			}

			CodeksConfigManager.SetLogLevel(logLevel, logLevels);
			DisplayLogLevel();
			this.ReloadServiceConfiguration();
		}

		/// <summary>
		/// Status is painted once before any timer starts. On a first run the polling timer is not
		/// started; the setup timer takes over.
		/// </summary>
		private void fCodeksServiceManager_Load(object sender, EventArgs e)
		{
			CheckServiceStatus();
			if (isFirstRun)
			{
				this.timerFirstRunStartService.Start();
			}
			else
			{
				language = Fentevo.FentevoLib.Utils.JUtils.LoadLanguageFromFirstRun();
				timerStatusChecker.Start();
			}
			DisplayServicePort();
			DisplayLogLevel();
			DisplayServiceProtocol();
		}

		private void timerStatusChecker_Tick(object sender, EventArgs e)
		{
			CheckServiceStatus();
		}

        private void buttonClose_Click(object sender, EventArgs e)
        {
			this.Close();
        }

		/// <summary>
		/// Left-button presses anywhere on the form's background drag the window.
		/// </summary>
		private void fCodeksServiceManager_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				this.Cursor = Cursors.SizeAll;
				ReleaseCapture();
				SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
			}

		}

		/// <summary>
		/// The base URL is expected to end with a slash, giving for example base +
		/// "CodeksClient.html?defaultLang=en". Shell execution opens it in the default browser.
		/// </summary>
		private void buttonStartApplication_Click(object sender, EventArgs e)
		{
			string url = CodeksConfigManager.GetServiceBaseURL();
			url = url + "CodeksClient.html?defaultLang=" +language;
			Process p = Process.Start(new ProcessStartInfo(url){UseShellExecute = true});
		}

		/// <summary>
		/// The accepted range is 0 to 65535, so 0 passes validation. For https the single
		/// certificate binding is moved first. If binding the new port fails, the old binding is
		/// restored when the unbind succeeded; otherwise the unbind error is shown. Zero or several
		/// bindings abort without changing the configuration.
		/// </summary>
		private void buttonChangePort_Click(object sender, EventArgs e)
		{
			try
			{
                if (!int.TryParse(textBoxServerPort.Text, out int newPort) || newPort < 0 || newPort > 65535)
				{
					MessageBox.Show("Incorrect port!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				string hostUrl = CodeksConfigManager.GetEndpointConfigUrl();
				Uri uri = new Uri(hostUrl);

				if (uri.Scheme == "https")
				{
					List<string> thumbPrints = frmCertificates.GetBindedCertificateHashes(uri.Port, out _);
					if (thumbPrints.Count == 1)
					{
						bool unbindStatus = frmCertificates.UnbindFromPort(uri.Port, out string unbindMessage);

						bool bindStatus = frmCertificates.BindToPort(newPort, thumbPrints[0], out string bindMessage);
						if (!bindStatus)
						{
							if (!unbindStatus)
								MessageBox.Show(unbindMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
							else
								frmCertificates.BindToPort(uri.Port, thumbPrints[0], out _);

							MessageBox.Show(bindMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
							textBoxServerPort.Text = uri.Port.ToString();
							return;
						}
					}
					else if (thumbPrints.Count == 0)
					{
						MessageBox.Show("Certificate thumbprint from previous bind not found!\nSet SSL certificate");
						textBoxServerPort.Text = uri.Port.ToString();
						return;
					}
					else
					{
						MessageBox.Show("Found too many thumbprints from previous bind!");
						textBoxServerPort.Text = uri.Port.ToString();
						return;
					}
				}

				// UriBuilder keeps the scheme, host and path and replaces only the port.
				UriBuilder builder = new UriBuilder(uri);
				builder.Port = newPort;
				string url = builder.Uri.ToString();

				var jsonString = File.ReadAllText(appsettingsJsonFilePath);
				var json = JsonDocument.Parse(jsonString);

				// JsonNode gives a mutable tree. The Http endpoint takes precedence, and
				// HttpsInlineCertStore is updated only when there is no Http object. If neither
				// exists, the file is written back with the same values, only re-indented.
				var jsonObj = JsonNode.Parse(jsonString);
				if (jsonObj?["Kestrel"] is JsonObject kestrel && kestrel["Endpoints"] is JsonObject endpoints)
				{
					if (endpoints["Http"] is JsonObject http)
					{
						http["Url"] = builder.Uri.ToString();
					}
					else if (endpoints["HttpsInlineCertStore"] is JsonObject https) 
					{
                        https["Url"] = builder.Uri.ToString();
                    }
				}

				File.WriteAllText(appsettingsJsonFilePath, jsonObj.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
				// The field is updated as soon as the file is written, before the service restart
				// is attempted.
				port = newPort;
				buttonChangePort.Text = "Changing...";
				buttonChangePort.Enabled = false;

				// The service is restarted only if it was active. The 12-second sleep blocks the
				// UI thread. If the service has not reached Stopped by then, Start throws and the
				// catch block reports the failure and re-reads the port.
				var ctr = new ServiceController(CodeksServiceName);
				if (ctr.Status != ServiceControllerStatus.Stopped && ctr.Status != ServiceControllerStatus.StopPending)
				{
					ctr.Stop(); 
					Thread.Sleep(12000);
					ctr.Start();
				}

				buttonChangePort.Text = "Change port";
				buttonChangePort.Enabled = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Failed to update configuration", MessageBoxButtons.OK, MessageBoxIcon.Error);
				buttonChangePort.Text = "Change port";
				buttonChangePort.Enabled = true;
				DisplayServicePort();
			}
		}

		/// <summary>
		/// Also runs when the constructor sets SelectedIndex. The item text ("Automatic", "Manual",
		/// "Disabled") is passed to Win32_Service.ChangeStartMode. Every failure is swallowed, so
		/// the combo can differ from the real start mode.
		/// </summary>
		private void comboBoxStartMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			ServiceController controller = new ServiceController(CodeksServiceName);
			int selectedIndex = comboBoxStartMode.SelectedIndex;
			startMode = comboBoxStartMode.SelectedItem.ToString();
			try
			{
				ManagementPath path = new ManagementPath("Win32_Service.Name='CodeksService'");
				ManagementObject obj = new ManagementObject(path);
				String oldStartmode;
				ManagementBaseObject inParams = obj.GetMethodParameters("ChangeStartMode");
				oldStartmode = inParams["startmode"]?.ToString();
				inParams["startmode"] = startMode;
				ManagementBaseObject result = obj.InvokeMethod("ChangeStartMode", inParams, null);
				UInt16 result1 = System.Convert.ToUInt16(result.Properties["ReturnValue"].Value);
			}
			catch { }
		}

		/// <summary>
		/// Overwrites FirstRun.js in the current directory with JavaScript variable lines: log path
		/// with forward slashes, language, service URL, and start URL. On a first run licences are
		/// checked in the order 6, 5, 4 and the first match wins. For example, licence 5 alone
		/// writes modul 5 and the "ta/adminuserslogin.html" start URL.
		/// </summary>
		private void fCodeksServiceManager_FormClosed(object sender, FormClosedEventArgs e)
			{
				string path = Fentevo.FentevoLib.Utils.JDirectory.GetExecutingAssemblyLocation("Logs", "CodeksServiceManager.log");
				TextWriter tw = new StreamWriter("FirstRun.js");
				path = path.Replace("\\", "/");
				string s = "var logfile = \"" + path + "\"; ";
				tw.WriteLine(s);
				tw.WriteLine("var lang = '"+language+"';");
				tw.WriteLine("var serviceurl = '" + CodeksConfigManager.GetServiceBaseURL() + "';");
				string urlpath = string.Empty;
				if (IsTAKIT)
				{
					urlpath = CodeksConfigManager.GetServiceBaseURL() + "takit/adminuserslogin.html";
				}


				if (isFirstRun)
				{
					if (CodeksConfigManager.haveLicense(6,0))
					{
						tw.WriteLine("var modul = "+((int)Modules.Takit).ToString() + "; ");
					}
					else if (CodeksConfigManager.haveLicense(5, 0))
					{
						tw.WriteLine("var modul = " + ((int)Modules.TA).ToString() + "; ");
						urlpath = CodeksConfigManager.GetServiceBaseURL() + "ta/adminuserslogin.html";
					}
					else if (CodeksConfigManager.haveLicense(4, 0))
					{
						tw.WriteLine("var modul = " + ((int)Modules.Events).ToString() + "; ");
						urlpath = CodeksConfigManager.GetServiceBaseURL() + "ac/adminuserslogin.html";
					}

					
				}
				tw.WriteLine("var starturl = \""+ urlpath + "\"; ");
				tw.Close();
			}

		/// <summary>
		/// Stopping the timer first makes this a one-shot. The licence dialog initializes the
		/// database before the imports need it. The remaining steps are: seed holidays, seed module
		/// data, open the hardware editor when TAKIT has no controllers, start the service and poll
		/// up to 30 s, then write FirstRun.ini and close, which triggers FormClosed.
		/// </summary>
		private void timerFirstRunStartService_Tick(object sender, EventArgs e)
		{
			timerFirstRunStartService.Stop();
			btnLicenses_Click(null, null);
			// insert datas for first setup
			ImportInitialData();
			if (application == (int)Modules.Takit ||application == (int)Modules.TA) ImportInitialTAKitData();
			if (application == (int)Modules.Events) ImportInitialACData();
			if (IsTAKIT)
            {
				// initial hardware if not exists
				int cnt = ControllerMap.Count("", null);
				if (cnt == 0)
				{
					btnHardware_Click(null, null);
				}
			}

			//start service
			ServiceController controller = new ServiceController(CodeksServiceName);
			bool serviceStarted = false;
			try
			{
				if (isFirstRun)
				{
					if (controller.Status != ServiceControllerStatus.Running && controller.Status != ServiceControllerStatus.StartPending)
					{
						controller.Start();
					}
				}
				int timeoutInSeconds = 30;
				var endTimeout = DateTime.Now.AddSeconds(timeoutInSeconds);
				// DoEvents keeps the window responsive while the 200 ms polling blocks the UI
				// thread. Refresh is needed because Status is cached between reads.
				while (DateTime.Now < endTimeout && controller.Status != ServiceControllerStatus.Running)
				{
					Apps.DoEvents();
					Thread.Sleep(200);
					controller.Refresh();
				}
				if (controller.Status == ServiceControllerStatus.Running)
				{
					serviceStarted = true;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Failed to start service", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// now write status for servie manager
			if (!serviceStarted)
			{
				TextWriter tw = new StreamWriter("FirstRun.ini");
				tw.WriteLine("[FirstRun]");
				tw.WriteLine("status=failed");
				tw.Close();
			}
			else
			{
				TextWriter tw = new StreamWriter("FirstRun.ini");
				tw.WriteLine("[FirstRun]");
				tw.WriteLine("status=success");
				tw.Close();
			}
			this.Close();
		}

		/// <summary>
		/// A running service is stopped before the editor opens; if it does not reach Stopped
		/// within 30 s, the handler returns without opening it. The flag is set before Stop, so a
		/// restart after the editor is attempted even if Stop threw. A service that was already
		/// stopped is left stopped.
		/// </summary>
		private void btnHardware_Click(object sender, EventArgs e)
		{
			ServiceController controller = new ServiceController(CodeksServiceName);
			bool serviceStopped = false;
			try
			{
				if (controller.Status != ServiceControllerStatus.Stopped && controller.Status != ServiceControllerStatus.StopPending)
				{
					serviceStopped = true;
					controller.Stop();
					int timeoutInSeconds = 30;
					var endTimeout = DateTime.Now.AddSeconds(timeoutInSeconds);
					while (DateTime.Now < endTimeout && controller.Status != ServiceControllerStatus.Stopped)
					{
						Apps.DoEvents();
						Thread.Sleep(200);
						controller.Refresh();
					}
					if (controller.Status != ServiceControllerStatus.Stopped) // gasenje ne uspje
					{
						return;
					}
				}
			}
			catch { }
			// Polling is paused while the modal editor is open and resumed when it closes.
			this.timerStatusChecker.Stop();

			var frmHardware = new CodeksServiceManager.SimpleHardwareEditor.SimpleHardwareEditorForm(isFirstRun, this.language);
			frmHardware.defaultGroup = this.defaultGroup;
			frmHardware.defaultTimetableId = this.defaultTimetableId;
			frmHardware.ShowDialog();
			frmHardware.Dispose();

			this.timerStatusChecker.Start();

			try
			{
				if (serviceStopped && controller.Status != ServiceControllerStatus.Running && controller.Status != ServiceControllerStatus.StartPending)
				{
					controller.Start();
				}
			}
			catch { }
		}

		/// <summary>
		/// On a first run the polling timer is not running, so it is left untouched. The orange
		/// waiting text stays until the next status tick. After the dialog closes, the service is
		/// told to reload its configuration.
		/// </summary>
		private void btnLicenses_Click(object sender, EventArgs e)
		{
			if (!isFirstRun)
			{
				timerStatusChecker.Stop(); // must be stopped due to locks when receiving license numbers from all modules!
			}
			Color StatusColorOrange = Color.FromName("Orange");
			labelStatus.ForeColor = StatusColorOrange;
			labelStatus.Text = Fentevo.FentevoLib.Translations.TranslationManager.Translate("wait_db_check", "Wait, checking database...", this.language);
			InitializeActiveRecord(this.language);
			if (!isFirstRun)
			{
				timerStatusChecker.Start();
			}
			LicensesListForm licForm = new LicensesListForm(this.language, isFirstRun);
			licForm.ShowDialog();
			licForm.Dispose();
			this.ReloadServiceConfiguration();
		}

		/// <summary>
		/// Runs only with licence 6 or 5. It uses an existing access group, or creates one when the
		/// table is empty. Each import block checks its own table, so a partly seeded database gets
		/// only the missing parts. The night-work settings are written, under the write lock, only
		/// when absent.
		/// </summary>
		private void ImportInitialTAKitData()
		{

			if (CodeksConfigManager.haveLicense(6) || CodeksConfigManager.haveLicense(5))
			{
				int acCount = AccessesCollectionMap.Count("", null);
				if (acCount == 0)
				{
					defaultGroup = Fentevo.Application.Repositories.AccessGroupsRepository.Add(Fentevo.FentevoLib.Translations.TranslationManager.Translate("blk_group_of_users", "Group of users",language), Fentevo.Domain.AccessCollectionType.Access, 0, 0);
				}
				else
				{
					var allList = AccessesCollectionMap.SelectAll(false);
					defaultGroup = allList[0];
				}
				//create initial data structures from file
				string filename = "CodeksTAInitialData_" + language +".xml";
				if (!File.Exists(filename))
				{
					filename = "CodeksTAInitialData_en.xml";
				}
				// Setting XmlResolver to null stops resolution of external DTDs and entities; Read
				// positions the reader before the document is loaded.
				XmlTextReader reader = new XmlTextReader(filename);
				reader.XmlResolver = null;
				reader.Read();
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);

				Fentevo.Import.ImportFunctions import = new Fentevo.Import.ImportFunctions();
				// Counts statistics whose Alias equals 0 through a named parameter prefixed with
				// the database's parameter character.
				int cnt = StatisticMap.Count("WHERE Alias = " + DBManager.DbParamChar + "alias", new System.Collections.Generic.List<DbMapParameter>() { new DbMapParameter { Name = "alias", ParamType = System.Data.DbType.Int32, Value = 0 } });
				if (cnt == 0)
				{
					import.ImportStatisticsFromXML(doc, false, true);
				}
				cnt = TimetableMap.Count("", null);
				if (cnt == 0)
				{
					defaultTimetableId = import.ImportTimeTablesFromXML(doc, false);
					import.ImportIntervalsFromXML(doc, false);
					import.BuildLinksForElements(doc);
					import.ImportTADailySumSettingsFromXML(doc, false);
					import.ImportTimetableTADailySumSettingsFromXML(doc, false);
				}
				cnt = CustomReportMap.Count("", null);
				if (cnt == 0)
				{
					import.ImportCustomReports(doc, false);
				}
				reader.Close();

				using (LockManager.Locker.WriteLock())
				{
					Fentevo.Domain.Setting setting = Fentevo.Application.Repositories.SettingsRepository.GetSetting("NightWork");
					if (setting == null)
					{
						// TotalMinutes formatted with "F0" stores whole minutes; for example, a
						// six-hour span is stored as "360".
						Fentevo.Application.Repositories.SettingsRepository.SetValue("NightWork", Fentevo.Application.Repositories.TA.TASettings.NightWork.TotalMinutes.ToString("F0"));
					}
					setting = Fentevo.Application.Repositories.SettingsRepository.GetSetting("NightWorkNewDay");
					if (setting == null)
					{
						Fentevo.Application.Repositories.SettingsRepository.SetValue("NightWorkNewDay", Fentevo.Application.Repositories.TA.TASettings.NightWorkNewDay.TotalMinutes.ToString("F0"));
					}
				}
			}
		}

		/// <summary>
		/// The language-specific file falls back to the English one when missing. Holidays are
		/// imported only into an empty table.
		/// </summary>
		private void ImportInitialData()
		{
			string filename = "CodeksInitialData_"+language+".xml";
			if (!File.Exists(filename))
			{
				filename = "CodeksInitialData_en.xml";
			}
			XmlTextReader reader = new XmlTextReader(filename);
			reader.XmlResolver = null;
			reader.Read();
			XmlDocument doc = new XmlDocument();
			doc.Load(reader);

			Fentevo.Import.ImportFunctions import = new Fentevo.Import.ImportFunctions();
			int cnt  = HolidayMap.Count("", null);
			if (cnt == 0)
			{
				import.ImportHolidaysFromXML(doc, false);
			}
			reader.Close();
		}

		/// <summary>
		/// Same file fallback as the other imports; only timetables are seeded from the AC file.
		/// </summary>
		private void ImportInitialACData()
		{
			//create initial data structures from file
			string filename = "CodeksACInitialData_" + language + ".xml";
			if (!File.Exists(filename))
			{
				filename = "CodeksACInitialData_en.xml";
			}
			XmlTextReader reader = new XmlTextReader(filename);
			reader.XmlResolver = null;
			reader.Read();
			XmlDocument doc = new XmlDocument();
			doc.Load(reader);

			Fentevo.Import.ImportFunctions import = new Fentevo.Import.ImportFunctions();
			importTimetables(import, doc);
			reader.Close();
		}

		/// <summary>
		/// Import time tables from XML
		/// </summary>
		/// <param name="import">Import object</param>
		/// <param name="doc">XML document</param>
		private void importTimetables(Fentevo.Import.ImportFunctions import, XmlDocument doc)
		{
           
            // Seeds timetables, intervals, links and daily-sum settings only into an empty
            // timetable table, and records the new default timetable id.
            int cnt = TimetableMap.Count("", null);
            if (cnt == 0)
            {
                defaultTimetableId = import.ImportTimeTablesFromXML(doc, false);
                import.ImportIntervalsFromXML(doc, false);
                import.BuildLinksForElements(doc);
                import.ImportTADailySumSettingsFromXML(doc, false);
                import.ImportTimetableTADailySumSettingsFromXML(doc, false);
            }
		}

		/// <summary>
		/// Import cutom reports from XML
		/// </summary>
		/// <param name="import">Import object</param>
		/// <param name="doc">XML document</param>
		private void importCustomReports(Fentevo.Import.ImportFunctions import, XmlDocument doc)
        {
			// Reports are imported only when none exist.
			int cnt = CustomReportMap.Count("", null);
			if (cnt == 0)
			{
				import.ImportCustomReports(doc, false);
			}
		}

		/// <summary>
		/// The database layer must be initialized before the update dialog opens.
		/// </summary>
		private void btnCheckUpdates_Click(object sender, EventArgs e)
		{
			InitializeActiveRecord(this.language);
			frmCheckUpdates frmUpdates = new frmCheckUpdates();
			frmUpdates.ShowDialog();
		}

		/// <summary>
		/// Does nothing after the first success. It sets the current directory to the executable's
		/// folder, which the relative file paths in this class rely on. It creates the Data
		/// directory if needed, builds the domain initializer behind a splash screen, then
		/// configures the config manager.
		/// </summary>
		private static void InitializeActiveRecord(string language)
		{
			if (domainInitializer != null)
			{
				return;
			}
			using (CodeksServiceManager.SimpleHardwareEditor.SplashScreenForm splashScreen = new CodeksServiceManager.SimpleHardwareEditor.SplashScreenForm("Codeks service manager"))
			{
				Apps.DoEvents();
				Process currentProcess = Process.GetCurrentProcess();
				Directory.SetCurrentDirectory(Path.GetDirectoryName(Apps.ExecutablePath));
				string dataDir = Fentevo.FentevoLib.Utils.JDirectory.GetExecutingAssemblyLocation("Data");
				if (!Directory.Exists(dataDir))
				{
					log.LogMessage(Fentevo.FentevoLib.Logger.Message.Info, "Creating Data directory: " + dataDir);
					Directory.CreateDirectory(dataDir);
				}
				splashScreen.SetProgressInfo(20, "Initializing database...");
				Apps.DoEvents();
				log.LogMessage(Fentevo.FentevoLib.Logger.Message.Debug, "Domain init...", "");
				var databaseType = Fentevo.Domain.DomainConfig.GetConfiguredDatabase();

				domainInitializer = new Fentevo.Domain.DomainInitializer(null, CodeksConfigManager.GetCryptoKeyFileLocation(), language, false, Fentevo.Application.TA.TAUtils.RecalculateDailySums);
				log.LogMessage(Fentevo.FentevoLib.Logger.Message.Debug, "Domain init complete", "");
				splashScreen.SetProgressInfo(100, "Ready!");
				Apps.DoEvents();
				splashScreen.Close();
			}
			CodeksConfigManager.Configure(false);
		}

		/// <summary>
		/// A No answer, or closing the warning, cancels. A null admin from the login dialog also
		/// ends the handler.
		/// </summary>
		private void btnCommCryptoKeys_Click(object sender, EventArgs e)
		{
			var warnResult = MessageBox.Show("Changes to the Comm security settings can severely impact or even impair the operation of your Codeks system.\nDo you want to proceed?", "Comm security", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (warnResult == DialogResult.No)
				return;

			InitializeActiveRecord(this.language);
			var admin = frmLogin.Login(this.language);
			if (admin == null)
			{
				return;
			}

			frmCustomV9CommKeys frmCustomV9CommKeys = new frmCustomV9CommKeys(admin, this.language);
			frmCustomV9CommKeys.ShowDialog();

		}

		/// <summary>
		/// The certificate binding may switch the endpoint between http and https, so the protocol
		/// label is refreshed after the dialog closes.
		/// </summary>
		private void btnCertificates_Click(object sender, EventArgs e)
		{
			using (var frmCertificate = new frmCertificates(CertificateUsage.CodeksService))
			{
				frmCertificate.Port = this.port;
				frmCertificate.ShowDialog();
			}
			DisplayServiceProtocol();
		}

		/// <summary>
		/// Requires the service to be installed and Running. Random.Next(1, 64) yields 1 to 63.
		/// That code is stored through EnableLocalAdmin, then sent over a local outbound named pipe
		/// as a "!CmdStart!" line followed by 192 + code as decimal text with no newline; code 5
		/// sends "197", and the range is 193 to 255. Connect has no timeout, so it waits until the
		/// server accepts.
		/// </summary>
		private void btnEnableLocalLogin_Click(object sender, EventArgs e)
		{
			if (!isCodeksServiceInstalled)
			{
				MessageBox.Show("Codeks service is not instelled", "Service not installed", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			ServiceController controller = new ServiceController(CodeksServiceName);
			if (controller != null && controller.Status == ServiceControllerStatus.Running)
			{
				int code = _random.Next(1, 64) ;
				// The password is made from the system GUID, which is read when the database is opened.
				InitializeActiveRecord(this.language);
				CodeksConfigManager.EnableLocalAdmin(code);

				using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".",NamedPipesListener._pipeName, PipeDirection.Out))
				{
					using (StreamWriter sw = new StreamWriter(pipeClient))
					{
						pipeClient.Connect();
						sw.AutoFlush = true;
						var cmdi = "!CmdStart!";
						sw.WriteLine(cmdi);
						var ccmd = 192 + code;
						sw.Write(ccmd);
					} 
				}
				MessageBox.Show($"Local admin login is enabled for 1 hour. \n Username: localadmin \n Password: {CodeksConfigManager.LocalAdminPass}", "Temporary login password", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				MessageBox.Show("Codeks service is not running, can't enable local admin", "Service not running", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// The order matters: the service must be Stopped, the warning accepted and an admin logged
		/// in before the system manager opens.
		/// </summary>
		private void btnManageSystem_Click(object sender, EventArgs e)
		{
			if (!CheckServiceStopped())
			{
				return;
			}

			var warnResult = MessageBox.Show("System manager can severely impact or even impair the operation of your Codeks system.\nDo you want to proceed?", "System manager", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

			if (warnResult == DialogResult.No)
			{
				return;
			}
			
			InitializeActiveRecord(this.language);
			var admin = frmLogin.Login(this.language);

			if (admin == null)
			{
				return;
			}

			using (frmSystemManager frmSystemManager = new frmSystemManager(admin))
			{
				frmSystemManager.ShowDialog();
			}
		}

		bool DoesServiceExist(string serviceName)
		{
			// ServiceController doesn't throw exception if service doesn't exist..
			ServiceController[] services = ServiceController.GetServices();
			// The name comparison is exact and case-sensitive against the service name, not the
			// display name.
			var service = services.FirstOrDefault(s => s.ServiceName == serviceName);
			return service != null;
		}

		/// <summary>
		/// Takes the name without ".exe"; any matching process counts, whoever owns it.
		/// </summary>
		static bool doesProcessExist(string processName)
		{
			Process[] existingProcesses = Process.GetProcessesByName(processName);
			return existingProcesses.Length > 0;
		}
	}
}

/*
 * A Windows Forms tool that reads an XML export, a CSV file or an Excel sheet and writes its
 * contents to the database through ImportFunctions. Opening a file sets the import mode from the
 * extension, reads the rows into csvData and draws them in a list view. Above the list sits one
 * combo per column, named cb0, cb1 and so on, which maps that column to an import field. The
 * import button then either runs the XML steps chosen by the checkboxes, most groups in their own
 * transaction, or builds one dictionary per list row from the mapped columns and passes them with
 * a TAImportOptions to the user import or update. The constructor creates the combos before any
 * file can be opened, and enableDisableButtons brackets each import so that reopening, reimporting
 * and closing are blocked while it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Fentevo.FentevoLib.Logger;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Translations;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using System.IO;
using System.Timers;
using Message = Fentevo.FentevoLib.Logger.Message;

namespace Fentevo.Import
{
	/// <summary>
	/// Holds the state of one import session: the file path, its rows and the mapping combos; the
	/// import button acts on whatever was loaded last.
	/// </summary>
	public class fFentevoImport : System.Windows.Forms.Form
	{
		/// <summary>
		/// Chosen from the file extension when a file is opened; it decides which settings panel is
		/// shown and which branch the import button takes.
		/// </summary>
		private enum ImportModes
		{
			xml,
			csv,
			excel
		}

		/// <summary>
		/// These lookup tables are public fields of the form and are replaced with new empty
		/// Hashtables at the start of each XML import, before any step runs.
		/// </summary>
		public Hashtable	UserCode2Id;
		public Hashtable	Place2Id;
		public Hashtable	Controller2Id;
		public Hashtable	Reader2Id;
		public Hashtable	TimeTables2Id;
		public Hashtable	Intervals2Id;
		public Hashtable	AccessCollection2Id;
		public Hashtable	Accesses2Id;
		/// <summary>
		/// One logger for the class, shared by all instances; import failures and the start of an
		/// XML import are sent to it.
		/// </summary>
		protected static readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(fFentevoImport),"");

		/// <summary>
		/// Translation language for every caption and status message; the constructor replaces this
		/// default with the configured default language.
		/// </summary>
		private string language = "en";
		/// <summary>
		/// True between the two enableDisableButtons calls that bracket an import; the FormClosing
		/// handler reads it.
		/// </summary>
		private bool isRunning = false;
		/// <summary>
		/// Starts as xml, so the XML settings panel shows before any file is opened; only the
		/// open-file handler changes it.
		/// </summary>
		private ImportModes mode = ImportModes.xml;
		/// <summary>
		/// Remembers whether access rights should be imported, so that choice survives users being
		/// switched off and on.
		/// </summary>
		private bool importAccesses = true;
		/// <summary>
		/// Number of pixels by which a column combo is narrower than its list column, used both
		/// when the combos are built and when a column is resized.
		/// </summary>
		const int cbSizeDiff = 6;
		/// <summary>
		/// Path of the last chosen file; the XML import loads the document from this path.
		/// </summary>
		private string FileName = "";
		/// <summary>
		/// One dictionary per data row, keyed by the column name the reader gives; null until a
		/// file is read, and null again after a CSV read fails with a FormatException.
		/// </summary>
		private Dictionary<string, string>[] csvData = null;
		/// <summary>
		/// Maps each data key to the list column it is drawn in; displayData rebuilds it on every
		/// redraw, and the order in which keys first appear decides the column.
		/// </summary>
		private Dictionary<string, int> dataColumnPositions = new Dictionary<string, int>();

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button button_importXML;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ListView listViewCsvData;
		private System.Windows.Forms.Panel panelCSVSetting;
		private System.Windows.Forms.Label labelSeparator;
		private System.Windows.Forms.ComboBox ddlNamesStyle;
		private System.Windows.Forms.Panel panelSettings;
		private System.Windows.Forms.FlowLayoutPanel panelXMLSettings;
		private System.Windows.Forms.CheckBox checkBoxMacros;
		private System.Windows.Forms.CheckBox checkBoxAllAccess;
		private System.Windows.Forms.CheckBox checkBoxTimetable;
		private System.Windows.Forms.CheckBox chbPlaces;
		private System.Windows.Forms.CheckBox checkBoxUsers;
		private System.Windows.Forms.CheckBox checkBoxStatistics;
		private System.Windows.Forms.CheckBox checkBoxHolidays;
		private System.Windows.Forms.Label lblNamesStyle;
		private System.Windows.Forms.ComboBox ddlSeparator;
		private System.Windows.Forms.ToolStripMenuItem openFileToolStripMenuItem;
		private System.Windows.Forms.Panel gbxImportData;
		private System.Windows.Forms.Panel panelTAStartDate;
		private System.Windows.Forms.DateTimePicker dtpTAStartDate;
		private System.Windows.Forms.CheckBox checkBoxUseTAStartDate;
		private System.Windows.Forms.CheckBox chbClearTables;
		private System.Windows.Forms.CheckBox chbIgnoreFirstRow;
		private System.Windows.Forms.CheckBox cbUpdateFieldsById;
		private System.Windows.Forms.ComboBox ddIdentifier;
		private System.Windows.Forms.CheckBox cbUpdateTaStartDate;
		private System.Windows.Forms.CheckBox checkBoxCodeToExternalId;
		private System.Windows.Forms.TextBox tbxSetMaxTransfer;
		private System.Windows.Forms.CheckBox chbSetMaxTransfer;
		private System.Windows.Forms.CheckBox chbAllowNegativeTransfer;
		private System.Windows.Forms.CheckBox chbImportSubunitToCustom;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private System.Windows.Forms.TextBox txtTAUsersGroupName;
		private System.Windows.Forms.CheckBox chbCreateTAGroup;
		private System.Windows.Forms.CheckBox chbCreateGroup;
		private System.Windows.Forms.CheckBox chbLeaveInMinutes;
		private System.Windows.Forms.CheckBox chbHardware;
		private System.Windows.Forms.FlowLayoutPanel pnlColumnDataComboSelectors;

		/// <summary>
		/// Builds the form in a fixed order: domain and configuration, designer layout, translated
		/// captions and combo items, the default TA start date, the column combos, and finally the
		/// XML mode panels.
		/// </summary>
		public fFentevoImport()
		{
			// The domain has to be initialised before configuration and translations are read, and
			// before InitializeComponent; when it fails, the form still opens after the message
			// box.
			DomainInitializer initializer = new DomainInitializer("Database.config", CodeksConfigManager.GetCryptoKeyFileLocation(), null, false, TAUtils.RecalculateDailySums);
			CodeksConfigManager.Configure();
			if (!DBManager.InitDone) MessageBox.Show("Database not initalized");
			this.language = CodeksConfigManager.codeksDefaultLanguage;
			InitializeComponent();
			// The selector strip is sized to the list width so that each combo sits above its own
			// data column.
			pnlColumnDataComboSelectors.Width = listViewCsvData.Width;
			panelCSVSetting.Location = new System.Drawing.Point(0, 0);
			panelCSVSetting.Dock = DockStyle.Fill;
			panelXMLSettings.Location = new System.Drawing.Point(0, 0);
			panelXMLSettings.Dock = DockStyle.Fill;
			// Import stays off until a file is opened, because only the open handler enables it.
			button_importXML.Enabled = false;

			
			// Filling the two combos here sets their SelectedIndex, which raises the names and
			// separator handlers; with mode still xml and csvData still null, those handlers read
			// nothing.
			prepareGUITranslations();
			// This is the first day of the current month; going back one day gives the last day of
			// the previous month, for example 1 March becomes 28 or 29 February.
			DateTime PreviousMonthLastDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
			PreviousMonthLastDay = PreviousMonthLastDay.AddDays(-1);
			dtpTAStartDate.Value = PreviousMonthLastDay;
			// The column combos are created before any file can be opened, because displayData and
			// the import look each combo up by its name.
			prepareHeaders();
			modeChanged();
		}

		/// <summary>
		/// Shows only the latest message in the status bar, replacing the one before; it does not
		/// write to the message log, so steps that need a record also call log.LogMessage.
		/// </summary>
		private void AddLog(string Besedilo)
		{
			toolStripStatusLabel1.Text = Besedilo;
		}

		

		private void button_importXML_Click(object sender, EventArgs e)
		{
			// This is the first of the paired toggles: with the button enabled, it disables the
			// button and Open file and sets isRunning. Each return below and the end of the method
			// call it again.
			enableDisableButtons();
			Cursor = Cursors.WaitCursor;

			#region getting UI variables
			bool	clearTables = this.chbClearTables.Checked;
			// The preview list stays hidden and disabled for the whole import and is shown again
			// on each exit path that restores the buttons.
			listViewEnabled(false);
			// A single ImportFunctions instance serves every step of this import, whether XML or
			// CSV.
			ImportFunctions iImporter = new ImportFunctions();
			#endregion

			if (mode == ImportModes.xml)
			{
				// The status text uses the dialog's file name while the document is loaded from
				// FileName; the open handler sets both to the same path.
				AddLog(TranslationManager.Translate("csm_import_data_from", "Import data from", this.language) + " " + openFileDialog1.FileName);
				log.LogMessage(Message.MESS_INFO, "Import data from " + openFileDialog1.FileName);

				// This try covers the whole XML import, so a load or parse failure skips every
				// step.
				try
				{
				// XmlResolver is set to null so that external entities and DTD references in the
				// file are not resolved while the document loads.
				XmlTextReader reader = new XmlTextReader(FileName);
				reader.XmlResolver = null;
				reader.Read();
				XmlDocument doc = new XmlDocument();
				doc.Load(reader);


				XmlNode mainNode = doc.SelectSingleNode("/FentevoImport");
				// An export without a root element or without the exportVersion attribute is
				// rejected before anything is written, and the UI is restored the same way as
				// after a finished import.
				if (mainNode == null || mainNode.Attributes["exportVersion"] == null)
				{
					Cursor = Cursors.Default;
					MessageBox.Show("deprecated import XML file version!! Re-create XML with latest IzvozV7.exe!");
					listViewEnabled(true);
					Cursor = Cursors.Default;
					enableDisableButtons();
					return;
				}
				// A version string that Version cannot parse throws here; the outer catch logs it,
				// and the tail after the branch still re-saves department 1 and restores the UI.
				// The two early returns, by contrast, skip that re-save.
				Version V7ExportVersion = new Version(mainNode.Attributes["exportVersion"].InnerText);
				// CompareTo > 0 means the required version is newer than the file's, so the file
				// is rejected; an equal or newer file is accepted.
				if (CodeksConfigManager.RequiredV7ExportVersion.CompareTo(V7ExportVersion) > 0)
				{
					Cursor = Cursors.Default;
					MessageBox.Show("deprecated import XML file version!!\n Re-create XML with latest IzvozV7.exe!");
					listViewEnabled(true);
					Cursor = Cursors.Default;
					enableDisableButtons();
					return;
				}

				// conversion tables for placement in database
				Reader2Id = new Hashtable();
				UserCode2Id = new Hashtable();
				Place2Id = new Hashtable();
				Controller2Id = new Hashtable();
				TimeTables2Id = new Hashtable();
				Intervals2Id = new Hashtable();
				AccessCollection2Id = new Hashtable();
				Accesses2Id = new Hashtable();
				int Ix;

				// Holidays, statistics and calendars share one transaction: a failure in any of
				// them rolls back all three, and the catch only logs, so the later steps still
				// run.
				using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
				{
					try
					{
						if (checkBoxHolidays.Checked)
						{
							AddLog(TranslationManager.Translate("csm_importing_holidays", "Importing holidays", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
							Ix = iImporter.ImportHolidaysFromXML(doc, clearTables);
						}
						if (checkBoxStatistics.Checked)
						{
							AddLog(TranslationManager.Translate("csm_importing_statstics", "Importing statistics", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
							iImporter.ImportStatisticsFromXML(doc, clearTables);     
						}
						// Calendars are imported when either users or timetables are chosen,
						// because both of those later steps run after this block.
						if (checkBoxUsers.Checked || checkBoxTimetable.Checked)
						{
							AddLog("Import calendars " + TranslationManager.Translate("csm_started", "started", this.language));
							iImporter.ImportWOCalendarsFromXML(doc, clearTables);
						}
						transaction.Commit();
					}
					catch (Exception exp)
					{
						transaction.Rollback();
						AddLog("Failed to import Holidays, Statistics and Calendars");
						log.LogMessage(Message.MESS_ERROR_QUEUE_DATA, "Failed to import Holidays, Statistics and Calendars", "", "button_importXML_Click", exp);
					}
				}
				// Users, places and hardware run outside any transaction here, so a failure part
				// way through leaves the rows already written, and an exception from them is caught
				// only by the handler around the whole XML import.
				if (checkBoxUsers.Checked)
				{
					AddLog(TranslationManager.Translate("csm_importing_users", "Importing users", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
					// The users step takes the TA start date settings and the transfer options
					// straight from the controls, including the max-transfer text as typed, along
					// with the subunit option that checkBoxUsersCheckedChanged clears when users
					// are off.
					iImporter.ImportUsersFromXML(doc, clearTables, checkBoxUseTAStartDate.Checked, dtpTAStartDate.Value, checkBoxCodeToExternalId.Checked, 
						chbAllowNegativeTransfer.Checked, chbSetMaxTransfer.Checked, this.tbxSetMaxTransfer.Text, chbImportSubunitToCustom.Checked);
				}
				if (chbPlaces.Checked)
				{
					AddLog(TranslationManager.Translate("csm_importing_places", "Importing places", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
					iImporter.ImportPlacesFromXML(doc, clearTables);
				}
				if (chbHardware.Checked)
				{
					AddLog(TranslationManager.Translate("csm_importing_communications", "Importing Communications", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
					iImporter.ImportComunicationsFromXML(doc, clearTables);
				}
				if (checkBoxTimetable.Checked) 
				{
					// Intervals are imported before timetables, and links are built after both, so
					// every later step in this block can look up rows created earlier in the same
					// transaction.
					using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
					{
						try
						{
						AddLog(TranslationManager.Translate("csm_importing_intervals", "Importing intervals", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
						iImporter.ImportIntervalsFromXML(doc, clearTables);
						AddLog(TranslationManager.Translate("csm_importing_timetables", "Importing timetables", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
						iImporter.ImportTimeTablesFromXML(doc, clearTables);
						AddLog(TranslationManager.Translate("csm_importing_timetableintervals", "Importing TimetableIntervals", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
						// BuildLinksForElements is the only step in this group that takes no
						// clearTables flag.
						iImporter.BuildLinksForElements(doc);
						AddLog(TranslationManager.Translate("csm_importing_tadailysumsettings", "Importing TADailySumSettings", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
						iImporter.ImportTADailySumSettingsFromXML(doc, clearTables);
						AddLog(TranslationManager.Translate("csm_importing_timetabletadailysumsettings", "Importing TimetableTADailySumSettings", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
						iImporter.ImportTimetableTADailySumSettingsFromXML(doc, clearTables);
							transaction.Commit();
						}
						catch (Exception exp)
						{
							transaction.Rollback();
							AddLog("Failed to import Intervals, Timetables, TimetableIntervals, TADailySumSettings and TimetableTADailySumSettings");
							log.LogMessage(Message.MESS_ERROR_QUEUE_DATA, "Failed to import Intervals, Timetables or TimetableIntervals", "", "button_importXML_Click", exp);
						}
					}
				}
				// Access rights are imported only when users are imported too; the Enabled test
				// matters because checkBoxUsersCheckedChanged disables and clears this box when
				// users are off.
				if (checkBoxAllAccess.Checked && checkBoxAllAccess.Enabled && checkBoxUsers.Checked)
				{
					using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
					{
						try
						{
						AddLog(TranslationManager.Translate("csm_importing_accesscollections", "Importing AccessCollections", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
						iImporter.ImportAccessCollectionFromXML(doc, clearTables);
						AddLog(TranslationManager.Translate("csm_importing_assesses", "Importing accesses", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
						iImporter.ImportAccessesFromXML(doc, clearTables);
						AddLog(TranslationManager.Translate("csm_importing_useraccessgroups", "Importing UserAccessGroups", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
						// The user access groups step receives the same TA start date settings as
						// the users step.
						iImporter.ImportUserAccessGroupsFromXML(doc, clearTables, checkBoxUseTAStartDate.Checked, dtpTAStartDate.Value);
							transaction.Commit();
						}
						catch (Exception exp)
						{
							transaction.Rollback();
							AddLog("Failed to import AccessCollections, Accesses or UserAccessGroups");
							log.LogMessage(Message.MESS_ERROR_QUEUE_DATA, "Failed to import AccessCollections, Accesses or UserAccessGroups", "", "button_importXML_Click", exp);
						}
					}
				}
				// Adding users to the group is skipped when the name is empty; the name is trimmed
				// before use, but the emptiness test is made on the untrimmed text.
				if(chbCreateTAGroup.Checked && !string.IsNullOrEmpty(txtTAUsersGroupName.Text))
				{
					using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
					{
						try
						{
							AddLog(TranslationManager.Translate("csm_imp_grp_add", "Adding users to group", this.language) + " " + TranslationManager.Translate("csm_started", "started", this.language));
							iImporter.AddUsersToTAGroup(this.txtTAUsersGroupName.Text.Trim());
							transaction.Commit();
						}
						catch (Exception exp)
						{
							transaction.Rollback();
							AddLog("Failed to add users to group");
							log.LogMessage(Message.MESS_ERROR_QUEUE_DATA, "Failed to add users to groups", "", "button_importXML_Click", exp);
						}
					}
				}
				// The macros group depends on no other checkbox.
				if (checkBoxMacros.Checked)
				{
					using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
					{
						try
						{
						AddLog(TranslationManager.Translate("csm_importing_macros", "Importing macros", this.language));
						iImporter.ImportMacroFromXML(doc, clearTables);
							transaction.Commit();
						}
						catch (Exception exp)
						{
							transaction.Rollback();
							AddLog("Failed to import Macros");
							log.LogMessage(Message.MESS_ERROR_QUEUE_DATA, "Failed to import macros", "", "button_importXML_Click", exp);
						}
					}
				}
				//update user department wide groups if they exist
				if (checkBoxAllAccess.Checked && checkBoxAllAccess.Enabled && checkBoxUsers.Checked)
				{
					// This runs on the same condition as the access block but outside any
					// transaction, and whether or not that block committed; access revisions are
					// stamped with the current time.
					DomainInitializer.SplitSingleGroupToMultiple(DBManager.dbHelper.GetDbIsolationLevel());
					DomainInitializer.CreateAccessRevisions(DateTime.Now);
				}
				
				iImporter = null;
				// The reader is closed once every step has finished with doc.
				reader.Close();
				doc = null;
                reader = null;
				AddLog(TranslationManager.Translate("csm_importing_finished", "Importing finished!", this.language));
				}
				catch (Exception xmlExp)
				{
					AddLog(TranslationManager.Translate("mm_error", "Error", this.language) + ": " + xmlExp.Message);
					log.LogMessage(Message.MESS_ERROR_QUEUE_DATA, "Failed to import data from XML", "", "button_importXML_Click", xmlExp);
				}

			}
			else if (csvData != null && (mode == ImportModes.csv || mode == ImportModes.excel))
			{
				int firstRow;
				if (chbIgnoreFirstRow.Checked)
				{
					firstRow = 1;
				}
				else
				{
					firstRow = 0;
				}
				bool isSelectedAny = false;
				Dictionary<string, string>[] importData;
				// When the first row is skipped, the array is one shorter than the list, so
				// tmpCount runs one behind i and ends exactly at the array length.
				if (firstRow == 0)
				{
					importData = new Dictionary<string, string>[listViewCsvData.Items.Count];
				}
				else
				{
					importData = new Dictionary<string, string>[listViewCsvData.Items.Count - 1];
				}
				int tmpCount;
				
				// Combo index 0 is "Ignore column", so only a selection above 0 counts as a chosen
				// field.
				for (int j = 0; j < ImportFunctions.importColumnNames.Count; j++)
				{
					ComboBox comboBox = (ComboBox)pnlColumnDataComboSelectors.Controls["cb" + j];
					if (comboBox.SelectedIndex > 0)
					{
						isSelectedAny = true;
					}
				}
				// With nothing mapped, the import stops before building any rows, and it restores
				// the UI itself because this return skips the shared tail.
				if (!isSelectedAny)
				{
					MessageBox.Show(this, "No columns are selected to import.", "Unable to import", MessageBoxButtons.OK, MessageBoxIcon.Error);
					listViewEnabled(true);
					this.Cursor = Cursors.Default;
					enableDisableButtons();
					return;
				}
				tmpCount = 0;
				// For example, with 5 list rows and the first row ignored, i runs from 1 to 4
				// while tmpCount fills slots 0 to 3 of a 4-slot array.
				for (int i = firstRow;i < listViewCsvData.Items.Count; i++)
				{
					// Each row starts from the defaults of CreateSingleUserData, and only mapped
					// cells that are present overwrite them.
					Dictionary<string, string> tmpDict = ImportFunctions.CreateSingleUserData();
					// List column j is read through combo cbj, so list columns past the number of
					// combos are never imported.
					for (int j = 0; j < ImportFunctions.importColumnNames.Count; j++)
					{
						ComboBox comboBox = (ComboBox)pnlColumnDataComboSelectors.Controls["cb" + j];
						if (comboBox.SelectedIndex > 0)
						{
							// A short row may have fewer sub-items than there are combos; missing
							// cells are skipped and keep the default from CreateSingleUserData.
							if (listViewCsvData.Items[i].SubItems.Count > j)
							{
								// A department level cell holding "0" is not written, so that
								// level keeps its default instead of being set to "0".
								if (!comboBox.Text.StartsWith("Department_lvl_") || (listViewCsvData.Items[i].SubItems[j].Text.Trim() != "0"))
								{
									// The dictionary key is the combo text, which is the field
									// name taken from importColumnNames.
									tmpDict[comboBox.Text] = listViewCsvData.Items[i].SubItems[j].Text.Trim();
								}
							}
						}
					}
					importData[tmpCount] = tmpDict;
					tmpCount++;
				}
				// The Visible tests limit some options to the current mode: the update checkbox
				// shows only when updating by identifier, and the transfer options show only when
				// the TA start date is used.
				TAImportOptions iOptions = new TAImportOptions()
				{
					ImportStartDate = this.checkBoxUseTAStartDate.Checked,
					ImportDateValue = dtpTAStartDate.Value, 
					UpdateTAStartDate = cbUpdateTaStartDate.Visible && cbUpdateTaStartDate.Checked,
					SetAllowNegativeTransfer = chbAllowNegativeTransfer.Visible,
					AllowNegativeTransferValue = chbAllowNegativeTransfer.Checked,
					UseSetMaxTransfer = chbSetMaxTransfer.Visible,
					SetMaxTransfer = chbSetMaxTransfer.Checked,
					MaxTransferValue = tbxSetMaxTransfer.Text,
					CreateGroups = this.chbCreateGroup.Checked,
					CreateGroupsForTAUsers = this.chbCreateTAGroup.Checked && this.chbCreateGroup.Visible,
					TAUsersGroupName = this.txtTAUsersGroupName.Text,
					LeaveSpecifiedInMinutes = this.chbLeaveInMinutes.Checked,
					ClearBeforeImport = clearTables,
					NamesStyle = (TAImportOptions.NameOrderStyles)ddlNamesStyle.SelectedIndex,
					UpdateFieldIdentifier = this.ddIdentifier.Text,
				};
				// SelectedColumns lists the mapped fields in combo order.
				for (int j = 0; j < ImportFunctions.importColumnNames.Count; j++)
				{
					ComboBox comboBox = (ComboBox)pnlColumnDataComboSelectors.Controls["cb" + j];
					if (comboBox.SelectedIndex > 0)
					{
						// The combo text has to match an ImportColumns member name, ignoring case;
						// Enum.Parse throws if an entry in importColumnNames has no matching
						// member.
						iOptions.SelectedColumns.Add((ImportFunctions.ImportColumns)Enum.Parse(typeof(ImportFunctions.ImportColumns), comboBox.Text, true));
					} 
				}
				AddLog(TranslationManager.Translate("csm_importing_users", "Importing users", this.language));
				// With cbUpdateFieldsById checked, the rows go to UpdateUsersFromData, which gets
				// the identifier from ddIdentifier (PersonalId, Card or ExternalId); otherwise
				// they go to ImportUsersFromData.
				if (cbUpdateFieldsById.Checked)
				{
					iImporter.UpdateUsersFromData(importData, iOptions);
				} else{ 
					iImporter.ImportUsersFromData(importData, iOptions);
				}	
			}
			// Department 1 is re-saved after every import, whether from XML, CSV or Excel, when it
			// exists.
			Department tmpDept = DepartmentsRepository.Get(1);
			if (tmpDept != null)
				DepartmentsRepository.Update(tmpDept);
			// The UI restore runs after both branches, so the buttons toggle back and the list
			// reappears whether the import used XML, CSV or Excel.
			listViewEnabled(true);
			this.Cursor = Cursors.Default;
			enableDisableButtons();
		}

		private void fFentevoImportFormClosing(object sender, FormClosingEventArgs e)
		{
			// Closing is refused while an import runs, because isRunning is set by
			// enableDisableButtons at the start and cleared at the end.
			if (isRunning)
			{
				e.Cancel = true;
			}
		} 

		/// <summary>
		/// Rereads the CSV file with the selected separator and the current names style, then
		/// redraws the list. It acts only in csv mode, because an Excel sheet is not split by a
		/// separator. The path comes from the dialog, not from FileName, and a FormatException
		/// leaves csvData null, so displayData just clears the list.
		/// </summary>
		private void textBoxSeparatorTextChanged(object sender, EventArgs e)
		{
			if (mode == ImportModes.csv)
			{
				ImportFunctions import = new ImportFunctions();
				string separator = getSeparator(ddlSeparator.SelectedIndex);
				// getSeparator never returns an empty string, so this fallback to a space is never
				// taken with the current indexes.
				if (separator == "")
				{
					separator = " ";
				}
				if (openFileDialog1 != null)
				{
					if (File.Exists(openFileDialog1.FileName))
					{
						bool nameIn2Columns = false;
						if (ddlNamesStyle.SelectedIndex == 2)
							nameIn2Columns = true;

						csvData = LoadReadCSVFile(
						  import,
							openFileDialog1.FileName,
							separator,
							nameIn2Columns
						  );
						displayData();
					}
				}
			}
		}

		/// <summary>
		/// Unlike the separator handler, this runs in every mode and picks the reader from the
		/// file's extension. Indexes 0 and 1 both give one name column, so moving between them
		/// rereads nothing; only a move into or out of index 2 changes the shape of the data.
		/// </summary>
		private void comboBoxNames_SelectedIndexChanged(object sender, EventArgs e)
		{
			ImportFunctions import = new ImportFunctions();
			string separator = getSeparator(ddlSeparator.SelectedIndex);
			if (separator == "")
			{
				separator = " ";
			}
			// Index 2 is "Two columns"; choosing it rereads the file so that first and last names
			// come in separate columns.
			if (ddlNamesStyle.SelectedIndex == 2)
			{
				if (openFileDialog1 != null)
				{
					if (File.Exists(openFileDialog1.FileName))
					{
						string extension = Path.GetExtension(openFileDialog1.FileName).Replace(".","").ToLower();
						switch (extension)
						{
							case "csv":
								csvData = LoadReadCSVFile(
									import,
									openFileDialog1.FileName,
									separator,
									true
								  );
								break;
							case "xls":
							case "xlsx":
								// ReadExcelFile takes no names flag, so choosing Two columns
								// rereads the sheet in the same shape.
								csvData = import.ReadExcelFile(openFileDialog1.FileName);
								break;
							// An XML file is not reread; displayData just redraws the data already
							// held.
							default:
								break;
						}
						displayData();
					}
				}
			}
			else
			{
				// Leaving two-column mode rereads the CSV only if the current data has a Lastname
				// key, which is there only when it was read with names in two columns.
				if (csvData != null && csvData.Length != 0)
				{
					if (csvData[0].ContainsKey("Lastname"))
					{
						if (openFileDialog1 != null)
						{
							if (File.Exists(openFileDialog1.FileName))
							{
								csvData = LoadReadCSVFile( 
									import,
									openFileDialog1.FileName,
									separator,
									false
								  );
								displayData();
							}
						}
					}
				}
			} 
		}

		/// <summary>
		/// Access rights and the subunit option are enabled only while users are checked;
		/// unchecking users disables both and clears them, and the import's Enabled and Checked
		/// tests rely on that.
		/// </summary>
		private void checkBoxUsersCheckedChanged(object sender, EventArgs e)
		{
            if (checkBoxUsers.Checked)
			{
				checkBoxAllAccess.Enabled = true;
				chbImportSubunitToCustom.Enabled = true;
				// importAccesses remembers the user's last choice, so re-enabling users restores
				// the access checkbox to that choice.
				if (importAccesses)
					checkBoxAllAccess.Checked = true;
			} else {
				checkBoxAllAccess.Enabled = false;
				checkBoxAllAccess.Checked = false;
				chbImportSubunitToCustom.Enabled = false;
				// The subunit choice is not remembered, so re-enabling users leaves it unchecked.
				chbImportSubunitToCustom.Checked = false;
			}
		}

		private void checkBoxAllAccessesCheckedChanged(object sender, EventArgs e)
		{
            // While users are off, the box is cleared by code, and that forced change must not
            // overwrite the remembered choice.
            if (checkBoxAllAccess.Enabled && checkBoxUsers.Checked)
			{
				importAccesses = checkBoxAllAccess.Checked;
			}
		}

		/// <summary>
		/// The extension picks the mode, the reader and whether import becomes available, and the
		/// data is drawn right away.
		/// </summary>
		private void openFileToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// RestoreDirectory makes the dialog put the current directory back after it closes.
			openFileDialog1.RestoreDirectory = true;
			// This filter replaces the one set in the designer, so .xls and .xlsx files can be
			// chosen as well.
			openFileDialog1.Filter = "All import data files|*.csv;*.xml;*.xlsx;*.xls|Excel files|*.xlsx;*.xls";

			if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
			{
				this.FileName = openFileDialog1.FileName;
				// The extension is compared without its dot and in lower case, so FILE.CSV and
				// file.csv both take the csv branch.
				string extension = Path.GetExtension(openFileDialog1.FileName).Replace(".","").ToLower();
				ImportFunctions import = new ImportFunctions();
				switch (extension)
				{
					case "csv":
						bool nameIn2Columns = false;
						// The names style decides whether the CSV reader splits names into two
						// columns.
						this.mode = ImportModes.csv;
						if (ddlNamesStyle.SelectedIndex == 2)
							nameIn2Columns = true;

						csvData = LoadReadCSVFile( 
								import,
								openFileDialog1.FileName,
							getSeparator(ddlSeparator.SelectedIndex),
							nameIn2Columns
							  );
						displayData();
						// A failed CSV read leaves csvData null, and import is not enabled here.
						if (csvData != null)
						{
							this.button_importXML.Enabled = true;
						}
						break;
					case "xml":
						this.mode = ImportModes.xml;
						csvData = import.ReadXmlFile(openFileDialog1.FileName);
						displayData();
						// XML mode always enables import, even when ReadXmlFile returns null,
						// because the XML import reloads the file from FileName.
						this.button_importXML.Enabled = true;
						break;
					case "xls":case "xlsx":
						this.mode = ImportModes.excel;
						csvData = import.ReadExcelFile(openFileDialog1.FileName);
						displayData();
						if (csvData != null)
						{
							this.button_importXML.Enabled = true;
						}
						break;
					default:
						// An unknown extension changes neither the mode nor csvData.
						MessageBox.Show("Unknown file format: " + extension);
						break;
				}
				// modeChanged runs after every accepted dialog and unchecks chbCreateTAGroup,
				// which clears any group name typed for an earlier file.
				modeChanged();
			}
		}

		/// <summary>
		/// In csv mode the separator change is passed to textBoxSeparatorTextChanged, which rereads
		/// the file. The designer also attaches this handler to gbxImportData.Resize, so in csv
		/// mode resizing that panel rereads the file as well.
		/// </summary>
		private void comboBoxSeparator_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (mode == ImportModes.csv)
			{
				string separator = getSeparator(ddlSeparator.SelectedIndex);
				textBoxSeparatorTextChanged(sender, e);
			}
		}

		/// <summary>
		/// Combos are compared by Name, and the message gives the other combo's zero-based column.
		/// For example, choosing Email in cb3 while cb1 already holds Email resets cb3 to Ignore
		/// column and reports column 1.
		/// </summary>
		private void gbxImportDataComboBoxesChengedSelectedIndex(object sender, EventArgs e)
		{
			String name = ((ComboBox)sender).Name;
			int selectedIndex = ((ComboBox)sender).SelectedIndex;
			string text = ((ComboBox)sender).Text;
			for (int comboIndex = 0; comboIndex < ImportFunctions.importColumnNames.Count; comboIndex++)
			{
				ComboBox comboBox = (ComboBox)pnlColumnDataComboSelectors.Controls["cb" + comboIndex];
				// Skipping the sender keeps a combo from clashing with its own selection.
				if (comboBox.Name == name)
					continue;
				// Each field may be chosen in only one column; a duplicate resets this combo to
				// "Ignore column". Setting SelectedIndex raises this handler again, with index 0,
				// which matches nothing.
				if ((comboBox.SelectedIndex > 0) && (comboBox.SelectedIndex == selectedIndex))
				{
					((ComboBox)sender).SelectedIndex = 0;
					MessageBox.Show(text + " is already selected in column " + comboIndex);
				}
			}
		}

		/// <summary>
		/// Item order here is a contract: the reload handlers test ddlNamesStyle index 2 as Two
		/// columns and the import casts that index straight to NameOrderStyles, while the four
		/// ddlSeparator items line up with getSeparator's cases 0 to 3.
		/// </summary>
		private void prepareGUITranslations()
		{
			this.labelSeparator.Text = TranslationManager.Translate("csm_separator", "Separator", this.language);
			this.lblNamesStyle.Text = TranslationManager.Translate("csm_name_order", "Name order", this.language);
			this.ddlNamesStyle.Items.Add(TranslationManager.Translate("csm_firstname_lastnames", "Firstname Lastname", this.language));
			this.ddlNamesStyle.Items.Add(TranslationManager.Translate("csm_lastnames_firstname", "Lastname Firstname", this.language));
			this.ddlNamesStyle.Items.Add(TranslationManager.Translate("csm_2_columns", "Two columns", this.language));
			this.ddlNamesStyle.SelectedIndex = 0;
			this.ddlSeparator.Items.Add(";");
			this.ddlSeparator.Items.Add(",");
			this.ddlSeparator.Items.Add(TranslationManager.Translate("csm_space", "<SPACE>", this.language));
			this.ddlSeparator.Items.Add(TranslationManager.Translate("csm_tabulator", "<TAB>", this.language));
			this.ddlSeparator.SelectedIndex = 0;
			this.openFileToolStripMenuItem.Text = TranslationManager.Translate("csm_open_xml_file", "Open file", this.language);
			this.checkBoxHolidays.Text = TranslationManager.Translate("csm_importing_holidays", "Importing holidays", this.language);
			this.checkBoxStatistics.Text = TranslationManager.Translate("csm_importing_statstics", "Importing statistics", this.language);
			this.checkBoxUsers.Text = TranslationManager.Translate("csm_importing_users", "Importing users", this.language);
			this.chbPlaces.Text = TranslationManager.Translate("csm_importing_places", "Importing places", this.language);
			this.checkBoxTimetable.Text = TranslationManager.Translate("csm_importing_timetables", "Importing timetables", this.language);
			this.checkBoxAllAccess.Text = TranslationManager.Translate("csm_importing_accesscollections", "Importing AccessCollections", this.language);
			this.checkBoxMacros.Text = TranslationManager.Translate("csm_importing_macros", "Importing macros", this.language);
			this.checkBoxCodeToExternalId.Text = TranslationManager.Translate("csm_import_code_as_external_id", "Import V7 code as external ID", this.language);
			this.chbClearTables.Text = TranslationManager.Translate("csm_clear_table_before_import", "Clear table before import", this.language);
			this.chbIgnoreFirstRow.Text = TranslationManager.Translate("csm_ignore_first_row", "Ignore first row", this.language);
			this.chbAllowNegativeTransfer.Text = TranslationManager.Translate("mm_can_negative_plus", "Allow negative transfer", this.language);
			this.chbSetMaxTransfer.Text = TranslationManager.Translate("am_stat_set_maxtransfer_hours", "Set max. transfer (hours)", this.language);
			this.chbImportSubunitToCustom.Text = TranslationManager.Translate("am_imp_subu_to_custf1", "Import Subunit to Custom Field 1", this.language);
			this.toolStripStatusLabel1.Text = string.Empty;

			checkBoxHolidays.Checked = true;
			checkBoxStatistics.Checked = true;
			// Checking users raises checkBoxUsersCheckedChanged, which enables the access box and,
			// because importAccesses is true, checks it; the access line below then finds it
			// already checked.
			checkBoxUsers.Checked = true;
			chbPlaces.Checked = true;
			chbHardware.Checked = true;
			checkBoxTimetable.Checked = true;
			checkBoxAllAccess.Checked = true;
			checkBoxMacros.Checked = true;
			checkBoxCodeToExternalId.Checked = true;

			checkBoxHolidays.Checked = true;
			checkBoxHolidays.Checked = true;

			chbImportSubunitToCustom.Checked = false;
			chbCreateTAGroup.Checked = false;
			// Checked is already false from the designer, so setting it raises no event; the
			// direct call applies the handler's effect and disables the group name box.
			chbCreateTAGroup_CheckedChanged(null, null);
		}

		/// <summary>
		/// This toggles rather than sets, so calls must come in pairs: one at the start of an
		/// import and one on every exit path, or the button and the isRunning flag end up inverted.
		/// </summary>
		private void enableDisableButtons()
		{
			if (button_importXML.Enabled == true)
			{
				button_importXML.Enabled = false;
				openFileToolStripMenuItem.Enabled = false;
				isRunning = true;
			}
			else
			{
				button_importXML.Enabled = true;
				openFileToolStripMenuItem.Enabled = true;
				isRunning = false;
			}
		}

		/// <summary>
		/// Builds one list column and one combo per import field, both in the order of
		/// importColumnNames.
		/// </summary>
		private void prepareHeaders()
		{
			// Width is shared evenly, keeping 20 px for the border; for example a width of 1385
			// with 20 names gives (1385-20)/20 = 68 px per column and 62 px per combo.
			int colWidth = (listViewCsvData.Width - 20) / ImportFunctions.importColumnNames.Count;
			int comboBoxWidth = colWidth - cbSizeDiff;
			int position = 0;
			clearComboBoxes();
			List<string> names = new List<string>();
			// Index 0 of every combo is Ignore column, so a SelectedIndex k above 0 stands for
			// importColumnNames[k - 1].
			names.Add("Ignore column");
			names.AddRange(ImportFunctions.importColumnNames);

			foreach (string columnName in ImportFunctions.importColumnNames)
			{
				ColumnHeader clmHeader = new ColumnHeader();
				// Headers are left empty, and the combos above the list label the columns instead.
				clmHeader.Text = "";
				clmHeader.Width = colWidth;
				listViewCsvData.Columns.Add(clmHeader);

				ComboBox cb = new ComboBox();
				// A control has only one parent, so adding the combo to the selector panel below
				// makes that panel its final parent.
				cb.Parent = gbxImportData;
				cb.Location = new System.Drawing.Point(position * comboBoxWidth, 0);
				cb.Width = comboBoxWidth;
				// The name "cb" plus the position is how the rest of the form finds each combo, so
				// position has to match the list column index.
				cb.Name = "cb" + position;
				cb.DropDownStyle = ComboBoxStyle.DropDownList;
				cb.DropDownWidth = colWidth * 3;
				cb.Items.AddRange(names.ToArray());
				cb.SelectedIndexChanged += new EventHandler(this.gbxImportDataComboBoxesChengedSelectedIndex);
				// The flow panel places combos in the order they are added, in one row because
				// WrapContents is false, so the order of adding is what lines each combo up with
				// its column.
				this.pnlColumnDataComboSelectors.Controls.Add(cb);
				position++;
			}
		}

		private void clearComboBoxes()
		{
			// Controls are collected first and removed afterwards, because removing them while
			// enumerating Controls would change the collection during the loop.
			List<Control> LstremoveComboBox = new List<Control>();
			foreach (Control con1 in gbxImportData.Controls)
			{
				// Only exact ComboBox instances are collected; the GetType comparison leaves out
				// derived types.
				if (con1.GetType() == typeof(ComboBox))
				{
					LstremoveComboBox.Add(con1);
				}
			}
			int cnt = LstremoveComboBox.Count;
			for (int i = 0; i < cnt; i++)
			{
				gbxImportData.Controls.Remove(LstremoveComboBox[i]);
			}
		}

		/// <summary>
		/// This preselects the field whose name equals the data key, when such a combo exists. The
		/// position is recorded and advanced whether or not that combo exists, so the next key
		/// takes the next column.
		/// </summary>
		private int AddDataColumnWithHeader(string key, int pos)
		{
			string controlKey = "cb" + pos;
			if (pnlColumnDataComboSelectors.Controls.ContainsKey(controlKey))
			{
				ComboBox cb = (ComboBox)pnlColumnDataComboSelectors.Controls[controlKey];
				cb.SelectedItem = key;
			}
			// Dictionary.Add throws on a repeated key; displayData checks Contains before
			// calling this for rows after the first.
			dataColumnPositions.Add(key, pos);
			pos++;
			return pos;
		}

		/// <summary>
		/// Redraws the whole list from csvData and rebuilds dataColumnPositions from the first
		/// row's keys; with csvData null or empty, the list is only cleared.
		/// </summary>
		private void displayData()
		{
			listViewCsvData.Items.Clear();
			int i;
			int startLine = 0;
			Stopwatch watch = new Stopwatch();
			if (csvData != null && csvData.Length > startLine)
			{
				int position = 0;
				// Positions restart from 0 on every redraw, so the first key of a new file takes
				// column 0 again.
				dataColumnPositions = new Dictionary<string, int>();
				// The header keys come from the first row; keys found only in later rows get new
				// columns as they appear.
				foreach (string key in this.csvData[0].Keys)
				{
					position = AddDataColumnWithHeader(key, position);
				}
				watch.Start();
				for (i = startLine; i < csvData.Length; i++)
				{
					if (csvData[i].Count != csvData[0].Count)
					{
						log.LogMessage(Message.MESS_ERROR_QUEUE_DATA, "Line " + i +" has "+ csvData[i].Count + " columns, while header line has "+ csvData[0].Count);
					}
					// A new ListViewItem already holds one sub-item for its own text, so added
					// sub-items take indexes 1 onward, lining up with combos cb1 onward.
					ListViewItem item = new ListViewItem();
					foreach (string key in this.csvData[i].Keys)
					{
						// A key first seen in a later row is appended at the next free position,
						// and the combo there, if any, is preselected with it.
						if (!dataColumnPositions.Keys.Contains(key))
							position = AddDataColumnWithHeader(key, position);
						// Position 0 fills the item's own text, and every other key becomes a
						// sub-item in enumeration order, so a row with keys in a different order
						// lines up with the wrong columns.
						if (dataColumnPositions[key] == 0)
							item.Text = csvData[i][key];
						else
							item.SubItems.Add(csvData[i][key]);
					}
					listViewCsvData.Items.Add(item);
					// Every 100 ms DoEvents lets the window repaint while large files load; other
					// handlers can run during that time.
					if (watch.ElapsedMilliseconds >= 100)
					{
						System.Windows.Forms.Application.DoEvents();
						watch.Restart();
					}
				}
			}
			listViewCsvData.Refresh();
			listViewCsvData.Focus();
		}

		/// <summary>
		/// Position -1 stands for Lastname, used when names are split into two columns; any
		/// position not listed returns its number as text.
		/// </summary>
		private string getHeaderNameFromPosition(int position, bool use2ColumnsForNames = false)
		{
			string returnValue = "";
			// For example, 5 gives the translated Card number, and 25 gives the text 25.
			switch (position)
			{
				case -1:
					returnValue = TranslationManager.Translate("mm_lastname", "Lastname", language);
					break;
				case 0:
					if (!use2ColumnsForNames)
						returnValue = TranslationManager.Translate("csm_full_name", "Full name", language);
					else
						returnValue = TranslationManager.Translate("mm_first_name", "First name", language);
					break;
				case 1:
					returnValue = TranslationManager.Translate("mm_personal_ID", "Personal ID", language);
					break;
				case 2:
					returnValue = TranslationManager.Translate("mm_department", "Department", language);
					break;
				case 3:
					returnValue = TranslationManager.Translate("mm_access_group", "Access group", language);
					break;
				case 4:
					returnValue = TranslationManager.Translate("takit_externalid", "External ID", language);
					break;
				case 5:
					returnValue = TranslationManager.Translate("mm_card_number", "Card number", language);
					break;
				case 6:
					returnValue = TranslationManager.Translate("mm_leave", "Leave", language);
					break;
				case 7:
					returnValue = TranslationManager.Translate("mm_old_leave", "Old leave", language);
					break;
				case 8:
					returnValue = TranslationManager.Translate("mm_previous_leave", "Previous leave", language);
					break;
				case 9:
					returnValue = TranslationManager.Translate("am_stat_periodPlus", "Period plus", language);
					break;
				case 10:
					returnValue = TranslationManager.Translate("mm_subunit", "Subunit", language);
					break;
				case 11:
					returnValue = TranslationManager.Translate("mm_subunit_code", "Subunit code", language);
					break;
				case 12:
					returnValue = TranslationManager.Translate("mm_email", "Email", language);
					break;
				case 13:
					returnValue = TranslationManager.Translate("am_stat_total_first_year_leave", "TotalLeave", language);
					break;
				case 14:
					returnValue = TranslationManager.Translate("mm_username", "Username", language);
					break;
				case 15:
					returnValue = TranslationManager.Translate("takit_exportid", "Export ID", language);
					break;
				case 16:
					returnValue = TranslationManager.Translate("ta_custom_field_1", "Custom Field 1", language);
					break;
				case 17:
					returnValue = TranslationManager.Translate("takit_company_taxid", "VAT ID", language);
					break;
				case 18:
					returnValue = TranslationManager.Translate("mm_company_registration_number", "Registration number", language);
					break;
				case 19:
					returnValue = TranslationManager.Translate("mm_social_security_number", "Social security number", language);
					break;
				default:
					returnValue = position.ToString();
					break;
			}
			return returnValue;
		}

		/// <summary>
		/// Enabled and Visible change together; the Details view is set each time because only that
		/// view shows columns and sub-items.
		/// </summary>
		private void listViewEnabled(bool settingsEnabled)
		{
			listViewCsvData.Enabled = settingsEnabled;
			listViewCsvData.Visible = settingsEnabled;
			listViewCsvData.View = System.Windows.Forms.View.Details;
		}

		/// <summary>
		/// CSV and Excel share the CSV settings panel, and the TA group controls are hidden only
		/// for CSV. Every mode unchecks chbCreateTAGroup and sets the same button text.
		/// </summary>
		private void modeChanged()
		{
			switch (mode)
			{
				case ImportModes.xml:
					panelCSVSetting.Enabled = false;
					panelCSVSetting.Visible = false;
					panelXMLSettings.Enabled = true;
					panelXMLSettings.Visible = true;
					chbCreateTAGroup.Visible = true;
					chbCreateTAGroup.Checked = false;
					txtTAUsersGroupName.Visible = true;
					button_importXML.Text = TranslationManager.Translate("csm_import_from_data", "Import from data", this.language);
					listViewEnabled(true);
					break;
				case ImportModes.csv:
					panelCSVSetting.Enabled = true;
					panelCSVSetting.Visible = true;
					panelXMLSettings.Enabled = false;
					panelXMLSettings.Visible = false;
					chbCreateTAGroup.Visible = false;
					chbCreateTAGroup.Checked = false;
					txtTAUsersGroupName.Visible = false;
					button_importXML.Text = TranslationManager.Translate("csm_import_from_data", "Import from data", this.language);
					listViewEnabled(true);
					break;
				case ImportModes.excel:
					panelCSVSetting.Enabled = true;
					panelCSVSetting.Visible = true;
					panelXMLSettings.Enabled = false;
					panelXMLSettings.Visible = false;
					chbCreateTAGroup.Visible = true;
					chbCreateTAGroup.Checked = false;
					txtTAUsersGroupName.Visible = true;
					button_importXML.Text = TranslationManager.Translate("csm_import_from_data", "Import from data", this.language);
					listViewEnabled(true);
					break;
				default:
					break;
			}
		}

		private string getSeparator(int index)
		{
			// An unknown index falls back to a comma.
			string returnValue = ",";
			// The cases follow the ddlSeparator items; for example, index 3, <TAB>, gives a tab
			// character.
			switch (index)
			{
				case 0:
					returnValue = ";";
					break;
				case 1:
					returnValue = ",";
					break;
				case 2:
					returnValue = " ";
					break;
				case 3:
					returnValue = "\t";
					break;
				default:
					break;
			}
			return returnValue;
		}

		private void readXmlData(string fileName)
		{
			ImportFunctions import = new ImportFunctions();
			import.ReadXmlFile(fileName);
		}

		/// <summary>
		/// Blanks the value under key in each row that has it and leaves the other rows untouched;
		/// csvData must not be null, since a foreach over a null array throws.
		/// </summary>
		private void eraseColumn(string key)
		{
			foreach (Dictionary<string, string> dictRow in csvData)
			{
				if (dictRow.ContainsKey(key))
					dictRow[key] = "";
			}
		}

		/// <summary>
		/// The list takes the panel's full width and its height less 24 px; the strip of combos
		/// above it is 23 px high in the designer.
		/// </summary>
		private void gbxImportData_Resize(object sender, EventArgs e)
		{
			Size csvTableSize = new Size(this.gbxImportData.Size.Width, gbxImportData.Size.Height - 24);
			listViewCsvData.Size = csvTableSize;
		}

		/// <summary>
		/// Update mode shows the identifier choice and its two related options, and checking it
		/// always resets the identifier to PersonalId, the first item. Unchecking hides
		/// cbUpdateTaStartDate without clearing it, and the import ignores a hidden tick because it
		/// tests Visible as well as Checked.
		/// </summary>
		private void cbUpdateFieldsById_CheckedChanged(object sender, EventArgs e)
		{
			if (cbUpdateFieldsById.Checked)
			{
				ddIdentifier.Enabled = true;
				ddIdentifier.Visible = true;
				cbUpdateTaStartDate.Enabled = true;
				cbUpdateTaStartDate.Visible = true;
				chbLeaveInMinutes.Enabled = true;
				chbLeaveInMinutes.Visible = true;
				ddIdentifier.SelectedIndex = 0;
			}
			else
			{
				ddIdentifier.Enabled = false;
				ddIdentifier.Visible = false;
				chbLeaveInMinutes.Enabled = false;
				chbLeaveInMinutes.Visible = false;
				cbUpdateTaStartDate.Enabled = false;
				cbUpdateTaStartDate.Visible = false;
			}
		}

		/// <summary>
		/// A FormatException from the reader is shown to the user and turned into null; callers
		/// must treat null as no data, and any other exception propagates.
		/// </summary>
		private Dictionary<string, string>[] LoadReadCSVFile(ImportFunctions import, string FileName, string separator, bool namesIn2Columns)
		{
			Dictionary<string, string>[] retVal;
			try
			{
				retVal = import.ReadCsvFile(FileName, separator, namesIn2Columns);
			}
			catch (FormatException formatExcept)
			{
				MessageBox.Show(formatExcept.Message, TranslationManager.Translate("mm_error", "Error", this.language), MessageBoxButtons.OK);
				retVal = null;
			}
			return retVal;
		}

		/// <summary>
		/// These controls feed the transfer options, which the import counts only while they are
		/// visible. Each check resets the max transfer text to 0, and unchecking hides the controls
		/// but keeps their checked state.
		/// </summary>
		private void checkBoxUseTAStartDate_CheckedChanged(object sender, EventArgs e)
		{
			if (this.checkBoxUseTAStartDate.Checked)
			{
				chbSetMaxTransfer.Enabled = true;
				chbSetMaxTransfer.Visible = true;
				chbAllowNegativeTransfer.Enabled = true;
				chbAllowNegativeTransfer.Visible = true;
				tbxSetMaxTransfer.Enabled = true;
				tbxSetMaxTransfer.Visible = true;
				tbxSetMaxTransfer.Text = "0";
			}
			else
			{
				chbSetMaxTransfer.Enabled = false;
				chbSetMaxTransfer.Visible = false;
				chbAllowNegativeTransfer.Enabled = false;
				chbAllowNegativeTransfer.Visible = false;
				tbxSetMaxTransfer.Enabled = false;
				tbxSetMaxTransfer.Visible = false;
			}
		}

		private void chbCreateTAGroup_CheckedChanged(object sender, EventArgs e)
		{
			// The group name can be typed only while the box is checked.
			this.txtTAUsersGroupName.Enabled = chbCreateTAGroup.Checked;
			// Unchecking clears the group name, so the XML import step for the TA group is
			// skipped.
			if (!chbCreateTAGroup.Checked)
				this.txtTAUsersGroupName.Text = String.Empty;
		}

		private void listViewCsvData_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			// Combo n follows list column n: the panel width is reduced by the old combo width and
			// increased by the new one, so the total tracks the sum of the combos.
			string controlKey = "cb" + e.ColumnIndex;
			if (pnlColumnDataComboSelectors.Controls.ContainsKey(controlKey))
			{
				ComboBox cb = (ComboBox)pnlColumnDataComboSelectors.Controls[controlKey];
				// For example, widening column 2 to 100 px turns a 62 px combo into a 94 px one
				// and grows the panel by 32 px.
				this.pnlColumnDataComboSelectors.Width = this.pnlColumnDataComboSelectors.Width - cb.Width;
				cb.Width = listViewCsvData.Columns[e.ColumnIndex].Width - cbSizeDiff;
				this.pnlColumnDataComboSelectors.Width = this.pnlColumnDataComboSelectors.Width + cb.Width;
			}
		}

		/// <summary>
		/// Releases the designer components only when called from Dispose rather than from a
		/// finalizer, then lets the base form dispose its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout: a horizontal split with the preview above and the settings below, fixed
		/// at 1401 by 700 because the minimum and maximum sizes are equal. Several texts set here,
		/// such as labels, checkbox captions, the button text and the dialog filter, are replaced
		/// at runtime by prepareGUITranslations, modeChanged and the open handler. It also wires
		/// gbxImportData.Resize to the separator handler and checks chbIgnoreFirstRow by default.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fFentevoImport));
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.gbxImportData = new System.Windows.Forms.Panel();
			this.pnlColumnDataComboSelectors = new System.Windows.Forms.FlowLayoutPanel();
			this.listViewCsvData = new System.Windows.Forms.ListView();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.openFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.button_importXML = new System.Windows.Forms.Button();
			this.chbClearTables = new System.Windows.Forms.CheckBox();
			this.panelSettings = new System.Windows.Forms.Panel();
			this.panelCSVSetting = new System.Windows.Forms.Panel();
			this.ddIdentifier = new System.Windows.Forms.ComboBox();
			this.cbUpdateFieldsById = new System.Windows.Forms.CheckBox();
			this.chbIgnoreFirstRow = new System.Windows.Forms.CheckBox();
			this.ddlSeparator = new System.Windows.Forms.ComboBox();
			this.lblNamesStyle = new System.Windows.Forms.Label();
			this.ddlNamesStyle = new System.Windows.Forms.ComboBox();
			this.labelSeparator = new System.Windows.Forms.Label();
			this.panelXMLSettings = new System.Windows.Forms.FlowLayoutPanel();
			this.checkBoxMacros = new System.Windows.Forms.CheckBox();
			this.checkBoxUsers = new System.Windows.Forms.CheckBox();
			this.checkBoxAllAccess = new System.Windows.Forms.CheckBox();
			this.checkBoxTimetable = new System.Windows.Forms.CheckBox();
			this.chbPlaces = new System.Windows.Forms.CheckBox();
			this.chbHardware = new System.Windows.Forms.CheckBox();
			this.checkBoxStatistics = new System.Windows.Forms.CheckBox();
			this.checkBoxHolidays = new System.Windows.Forms.CheckBox();
			this.checkBoxCodeToExternalId = new System.Windows.Forms.CheckBox();
			this.chbImportSubunitToCustom = new System.Windows.Forms.CheckBox();
			this.panelTAStartDate = new System.Windows.Forms.Panel();
			this.chbLeaveInMinutes = new System.Windows.Forms.CheckBox();
			this.chbCreateGroup = new System.Windows.Forms.CheckBox();
			this.txtTAUsersGroupName = new System.Windows.Forms.TextBox();
			this.chbCreateTAGroup = new System.Windows.Forms.CheckBox();
			this.tbxSetMaxTransfer = new System.Windows.Forms.TextBox();
			this.chbSetMaxTransfer = new System.Windows.Forms.CheckBox();
			this.chbAllowNegativeTransfer = new System.Windows.Forms.CheckBox();
			this.cbUpdateTaStartDate = new System.Windows.Forms.CheckBox();
			this.checkBoxUseTAStartDate = new System.Windows.Forms.CheckBox();
			this.dtpTAStartDate = new System.Windows.Forms.DateTimePicker();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.statusStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.gbxImportData.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.panelSettings.SuspendLayout();
			this.panelCSVSetting.SuspendLayout();
			this.panelXMLSettings.SuspendLayout();
			this.panelTAStartDate.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripStatusLabel1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 639);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(1385, 22);
			this.statusStrip1.TabIndex = 1;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
			this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.gbxImportData);
			this.splitContainer1.Panel1.Controls.Add(this.menuStrip1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.flowLayoutPanel1);
			this.splitContainer1.Size = new System.Drawing.Size(1385, 639);
			this.splitContainer1.SplitterDistance = 483;
			this.splitContainer1.TabIndex = 2;
			// 
			// gbxImportData
			// 
			this.gbxImportData.AutoScroll = true;
			this.gbxImportData.Controls.Add(this.pnlColumnDataComboSelectors);
			this.gbxImportData.Controls.Add(this.listViewCsvData);
			this.gbxImportData.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbxImportData.Location = new System.Drawing.Point(0, 24);
			this.gbxImportData.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
			this.gbxImportData.Name = "gbxImportData";
			this.gbxImportData.Size = new System.Drawing.Size(1385, 459);
			this.gbxImportData.TabIndex = 3;
			this.gbxImportData.Resize += new System.EventHandler(this.comboBoxSeparator_SelectedIndexChanged);
			// 
			// pnlColumnDataComboSelectors
			// 
			this.pnlColumnDataComboSelectors.Location = new System.Drawing.Point(0, 0);
			this.pnlColumnDataComboSelectors.Name = "pnlColumnDataComboSelectors";
			this.pnlColumnDataComboSelectors.Size = new System.Drawing.Size(1382, 23);
			this.pnlColumnDataComboSelectors.TabIndex = 3;
			this.pnlColumnDataComboSelectors.WrapContents = false;
			// 
			// listViewCsvData
			// 
			this.listViewCsvData.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.listViewCsvData.FullRowSelect = true;
			this.listViewCsvData.GridLines = true;
			this.listViewCsvData.Location = new System.Drawing.Point(0, 25);
			this.listViewCsvData.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.listViewCsvData.Name = "listViewCsvData";
			this.listViewCsvData.Scrollable = false;
			this.listViewCsvData.Size = new System.Drawing.Size(1385, 434);
			this.listViewCsvData.TabIndex = 2;
			this.listViewCsvData.UseCompatibleStateImageBehavior = false;
			this.listViewCsvData.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listViewCsvData_ColumnWidthChanged);
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.openFileToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(1385, 24);
			this.menuStrip1.TabIndex = 1;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// openFileToolStripMenuItem
			// 
			this.openFileToolStripMenuItem.Name = "openFileToolStripMenuItem";
			this.openFileToolStripMenuItem.Size = new System.Drawing.Size(67, 20);
			this.openFileToolStripMenuItem.Text = "Open file";
			this.openFileToolStripMenuItem.Click += new System.EventHandler(this.openFileToolStripMenuItem_Click);
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.flowLayoutPanel1.Controls.Add(this.button_importXML);
			this.flowLayoutPanel1.Controls.Add(this.chbClearTables);
			this.flowLayoutPanel1.Controls.Add(this.panelSettings);
			this.flowLayoutPanel1.Controls.Add(this.panelTAStartDate);
			this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(1385, 152);
			this.flowLayoutPanel1.TabIndex = 0;
			// 
			// button_importXML
			// 
			this.button_importXML.BackColor = System.Drawing.SystemColors.Control;
			this.button_importXML.Location = new System.Drawing.Point(3, 3);
			this.button_importXML.Name = "button_importXML";
			this.button_importXML.Size = new System.Drawing.Size(140, 21);
			this.button_importXML.TabIndex = 2;
			this.button_importXML.Text = "Uvozi iz XML";
			this.button_importXML.UseVisualStyleBackColor = false;
			this.button_importXML.Click += new System.EventHandler(this.button_importXML_Click);
			// 
			// chbClearTables
			// 
			this.chbClearTables.AutoSize = true;
			this.chbClearTables.Location = new System.Drawing.Point(3, 30);
			this.chbClearTables.Name = "chbClearTables";
			this.chbClearTables.Size = new System.Drawing.Size(140, 17);
			this.chbClearTables.TabIndex = 6;
			this.chbClearTables.Text = "Clear table before import";
			this.chbClearTables.UseVisualStyleBackColor = true;
			// 
			// panelSettings
			// 
			this.panelSettings.Controls.Add(this.panelCSVSetting);
			this.panelSettings.Controls.Add(this.panelXMLSettings);
			this.panelSettings.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelSettings.Location = new System.Drawing.Point(149, 3);
			this.panelSettings.Name = "panelSettings";
			this.panelSettings.Size = new System.Drawing.Size(900, 100);
			this.panelSettings.TabIndex = 3;
			// 
			// panelCSVSetting
			// 
			this.panelCSVSetting.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panelCSVSetting.Controls.Add(this.ddIdentifier);
			this.panelCSVSetting.Controls.Add(this.cbUpdateFieldsById);
			this.panelCSVSetting.Controls.Add(this.chbIgnoreFirstRow);
			this.panelCSVSetting.Controls.Add(this.ddlSeparator);
			this.panelCSVSetting.Controls.Add(this.lblNamesStyle);
			this.panelCSVSetting.Controls.Add(this.ddlNamesStyle);
			this.panelCSVSetting.Controls.Add(this.labelSeparator);
			this.panelCSVSetting.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelCSVSetting.Location = new System.Drawing.Point(0, 0);
			this.panelCSVSetting.Name = "panelCSVSetting";
			this.panelCSVSetting.Size = new System.Drawing.Size(900, 56);
			this.panelCSVSetting.TabIndex = 4;
			// 
			// ddIdentifier
			// 
			this.ddIdentifier.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddIdentifier.Enabled = false;
			this.ddIdentifier.FormattingEnabled = true;
			this.ddIdentifier.Items.AddRange(new object[] {
			"PersonalId",
			"Card",
			"ExternalId"});
			this.ddIdentifier.Location = new System.Drawing.Point(162, 27);
			this.ddIdentifier.Name = "ddIdentifier";
			this.ddIdentifier.Size = new System.Drawing.Size(93, 21);
			this.ddIdentifier.TabIndex = 16;
			this.ddIdentifier.Visible = false;
			// 
			// cbUpdateFieldsById
			// 
			this.cbUpdateFieldsById.AutoSize = true;
			this.cbUpdateFieldsById.Location = new System.Drawing.Point(11, 29);
			this.cbUpdateFieldsById.Name = "cbUpdateFieldsById";
			this.cbUpdateFieldsById.Size = new System.Drawing.Size(145, 17);
			this.cbUpdateFieldsById.TabIndex = 15;
			this.cbUpdateFieldsById.Text = "Update fields by Identifier";
			this.cbUpdateFieldsById.UseVisualStyleBackColor = true;
			this.cbUpdateFieldsById.CheckedChanged += new System.EventHandler(this.cbUpdateFieldsById_CheckedChanged);
			// 
			// chbIgnoreFirstRow
			// 
			this.chbIgnoreFirstRow.Checked = true;
			this.chbIgnoreFirstRow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chbIgnoreFirstRow.Location = new System.Drawing.Point(316, -1);
			this.chbIgnoreFirstRow.Name = "chbIgnoreFirstRow";
			this.chbIgnoreFirstRow.Size = new System.Drawing.Size(134, 23);
			this.chbIgnoreFirstRow.TabIndex = 14;
			this.chbIgnoreFirstRow.Text = "upoštevaj 1. vrstico";
			this.chbIgnoreFirstRow.UseVisualStyleBackColor = true;
			// 
			// ddlSeparator
			// 
			this.ddlSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlSeparator.FormattingEnabled = true;
			this.ddlSeparator.Location = new System.Drawing.Point(512, 0);
			this.ddlSeparator.Name = "ddlSeparator";
			this.ddlSeparator.Size = new System.Drawing.Size(85, 21);
			this.ddlSeparator.TabIndex = 10;
			this.ddlSeparator.SelectedIndexChanged += new System.EventHandler(this.comboBoxSeparator_SelectedIndexChanged);
			// 
			// lblNamesStyle
			// 
			this.lblNamesStyle.Location = new System.Drawing.Point(578, 4);
			this.lblNamesStyle.Name = "lblNamesStyle";
			this.lblNamesStyle.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.lblNamesStyle.Size = new System.Drawing.Size(90, 15);
			this.lblNamesStyle.TabIndex = 9;
			this.lblNamesStyle.Text = "Oblika imena";
			// 
			// ddlNamesStyle
			// 
			this.ddlNamesStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlNamesStyle.FormattingEnabled = true;
			this.ddlNamesStyle.Location = new System.Drawing.Point(674, 0);
			this.ddlNamesStyle.Name = "ddlNamesStyle";
			this.ddlNamesStyle.Size = new System.Drawing.Size(131, 21);
			this.ddlNamesStyle.TabIndex = 8;
			this.ddlNamesStyle.SelectedIndexChanged += new System.EventHandler(this.comboBoxNames_SelectedIndexChanged);
			// 
			// labelSeparator
			// 
			this.labelSeparator.Location = new System.Drawing.Point(445, 3);
			this.labelSeparator.Name = "labelSeparator";
			this.labelSeparator.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.labelSeparator.Size = new System.Drawing.Size(61, 15);
			this.labelSeparator.TabIndex = 7;
			this.labelSeparator.Text = "Separator";
			// 
			// panelXMLSettings
			// 
			this.panelXMLSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.panelXMLSettings.Controls.Add(this.checkBoxMacros);
			this.panelXMLSettings.Controls.Add(this.checkBoxUsers);
			this.panelXMLSettings.Controls.Add(this.checkBoxAllAccess);
			this.panelXMLSettings.Controls.Add(this.checkBoxTimetable);
			this.panelXMLSettings.Controls.Add(this.chbPlaces);
			this.panelXMLSettings.Controls.Add(this.chbHardware);
			this.panelXMLSettings.Controls.Add(this.checkBoxStatistics);
			this.panelXMLSettings.Controls.Add(this.checkBoxHolidays);
			this.panelXMLSettings.Controls.Add(this.checkBoxCodeToExternalId);
			this.panelXMLSettings.Controls.Add(this.chbImportSubunitToCustom);
			this.panelXMLSettings.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelXMLSettings.Location = new System.Drawing.Point(0, 54);
			this.panelXMLSettings.Name = "panelXMLSettings";
			this.panelXMLSettings.Size = new System.Drawing.Size(900, 46);
			this.panelXMLSettings.TabIndex = 0;
			// 
			// checkBoxMacros
			// 
			this.checkBoxMacros.AutoSize = true;
			this.checkBoxMacros.Location = new System.Drawing.Point(3, 3);
			this.checkBoxMacros.Name = "checkBoxMacros";
			this.checkBoxMacros.Size = new System.Drawing.Size(79, 17);
			this.checkBoxMacros.TabIndex = 9;
			this.checkBoxMacros.Text = "chbMacros";
			this.checkBoxMacros.UseVisualStyleBackColor = true;
			// 
			// checkBoxUsers
			// 
			this.checkBoxUsers.AutoSize = true;
			this.checkBoxUsers.Location = new System.Drawing.Point(88, 3);
			this.checkBoxUsers.Name = "checkBoxUsers";
			this.checkBoxUsers.Size = new System.Drawing.Size(71, 17);
			this.checkBoxUsers.TabIndex = 2;
			this.checkBoxUsers.Text = "chbUsers";
			this.checkBoxUsers.UseVisualStyleBackColor = true;
			this.checkBoxUsers.CheckedChanged += new System.EventHandler(this.checkBoxUsersCheckedChanged);
			// 
			// checkBoxAllAccess
			// 
			this.checkBoxAllAccess.AutoSize = true;
			this.checkBoxAllAccess.Location = new System.Drawing.Point(165, 3);
			this.checkBoxAllAccess.Name = "checkBoxAllAccess";
			this.checkBoxAllAccess.Size = new System.Drawing.Size(90, 17);
			this.checkBoxAllAccess.TabIndex = 6;
			this.checkBoxAllAccess.Text = "chbAllAccess";
			this.checkBoxAllAccess.UseVisualStyleBackColor = true;
			this.checkBoxAllAccess.CheckedChanged += new System.EventHandler(this.checkBoxAllAccessesCheckedChanged);
			// 
			// checkBoxTimetable
			// 
			this.checkBoxTimetable.AutoSize = true;
			this.checkBoxTimetable.Location = new System.Drawing.Point(261, 3);
			this.checkBoxTimetable.Name = "checkBoxTimetable";
			this.checkBoxTimetable.Size = new System.Drawing.Size(90, 17);
			this.checkBoxTimetable.TabIndex = 5;
			this.checkBoxTimetable.Text = "chbTimetable";
			this.checkBoxTimetable.UseVisualStyleBackColor = true;
			// 
			// chbPlaces
			// 
			this.chbPlaces.AutoSize = true;
			this.chbPlaces.Location = new System.Drawing.Point(357, 3);
			this.chbPlaces.Name = "chbPlaces";
			this.chbPlaces.Size = new System.Drawing.Size(76, 17);
			this.chbPlaces.TabIndex = 3;
			this.chbPlaces.Text = "chbPlaces";
			this.chbPlaces.UseVisualStyleBackColor = true;
			// 
			// chbHardware
			// 
			this.chbHardware.AutoSize = true;
			this.chbHardware.Location = new System.Drawing.Point(439, 3);
			this.chbHardware.Name = "chbHardware";
			this.chbHardware.Size = new System.Drawing.Size(72, 17);
			this.chbHardware.TabIndex = 13;
			this.chbHardware.Text = "Hardware";
			this.chbHardware.UseVisualStyleBackColor = true;
			// 
			// checkBoxStatistics
			// 
			this.checkBoxStatistics.AutoSize = true;
			this.checkBoxStatistics.Location = new System.Drawing.Point(517, 3);
			this.checkBoxStatistics.Name = "checkBoxStatistics";
			this.checkBoxStatistics.Size = new System.Drawing.Size(86, 17);
			this.checkBoxStatistics.TabIndex = 1;
			this.checkBoxStatistics.Text = "chbStatistics";
			this.checkBoxStatistics.UseVisualStyleBackColor = true;
			// 
			// checkBoxHolidays
			// 
			this.checkBoxHolidays.AutoSize = true;
			this.checkBoxHolidays.Location = new System.Drawing.Point(609, 3);
			this.checkBoxHolidays.Name = "checkBoxHolidays";
			this.checkBoxHolidays.Size = new System.Drawing.Size(84, 17);
			this.checkBoxHolidays.TabIndex = 0;
			this.checkBoxHolidays.Text = "chbHolidays";
			this.checkBoxHolidays.UseVisualStyleBackColor = true;
			// 
			// checkBoxCodeToExternalId
			// 
			this.checkBoxCodeToExternalId.AutoSize = true;
			this.checkBoxCodeToExternalId.Location = new System.Drawing.Point(699, 3);
			this.checkBoxCodeToExternalId.Name = "checkBoxCodeToExternalId";
			this.checkBoxCodeToExternalId.Size = new System.Drawing.Size(106, 17);
			this.checkBoxCodeToExternalId.TabIndex = 10;
			this.checkBoxCodeToExternalId.Text = "chbCodeToExtId";
			this.checkBoxCodeToExternalId.UseVisualStyleBackColor = true;
			// 
			// chbImportSubunitToCustom
			// 
			this.chbImportSubunitToCustom.AutoSize = true;
			this.chbImportSubunitToCustom.Location = new System.Drawing.Point(3, 26);
			this.chbImportSubunitToCustom.Name = "chbImportSubunitToCustom";
			this.chbImportSubunitToCustom.Size = new System.Drawing.Size(157, 17);
			this.chbImportSubunitToCustom.TabIndex = 12;
			this.chbImportSubunitToCustom.Text = "chbImportSubunitToCustom";
			this.chbImportSubunitToCustom.UseVisualStyleBackColor = true;
			// 
			// panelTAStartDate
			// 
			this.panelTAStartDate.Controls.Add(this.chbLeaveInMinutes);
			this.panelTAStartDate.Controls.Add(this.chbCreateGroup);
			this.panelTAStartDate.Controls.Add(this.txtTAUsersGroupName);
			this.panelTAStartDate.Controls.Add(this.chbCreateTAGroup);
			this.panelTAStartDate.Controls.Add(this.tbxSetMaxTransfer);
			this.panelTAStartDate.Controls.Add(this.chbSetMaxTransfer);
			this.panelTAStartDate.Controls.Add(this.chbAllowNegativeTransfer);
			this.panelTAStartDate.Controls.Add(this.cbUpdateTaStartDate);
			this.panelTAStartDate.Controls.Add(this.checkBoxUseTAStartDate);
			this.panelTAStartDate.Controls.Add(this.dtpTAStartDate);
			this.panelTAStartDate.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelTAStartDate.Location = new System.Drawing.Point(1055, 3);
			this.panelTAStartDate.Name = "panelTAStartDate";
			this.panelTAStartDate.Size = new System.Drawing.Size(305, 145);
			this.panelTAStartDate.TabIndex = 5;
			// 
			// chbLeaveInMinutes
			// 
			this.chbLeaveInMinutes.AutoSize = true;
			this.chbLeaveInMinutes.Enabled = false;
			this.chbLeaveInMinutes.Location = new System.Drawing.Point(4, 128);
			this.chbLeaveInMinutes.Name = "chbLeaveInMinutes";
			this.chbLeaveInMinutes.Size = new System.Drawing.Size(106, 17);
			this.chbLeaveInMinutes.TabIndex = 18;
			this.chbLeaveInMinutes.Text = "Leave in minutes";
			this.chbLeaveInMinutes.UseVisualStyleBackColor = true;
			this.chbLeaveInMinutes.Visible = false;
			// 
			// chbCreateGroup
			// 
			this.chbCreateGroup.AutoSize = true;
			this.chbCreateGroup.Location = new System.Drawing.Point(4, 88);
			this.chbCreateGroup.Name = "chbCreateGroup";
			this.chbCreateGroup.Size = new System.Drawing.Size(92, 17);
			this.chbCreateGroup.TabIndex = 17;
			this.chbCreateGroup.Text = "Create groups";
			this.chbCreateGroup.UseVisualStyleBackColor = true;
			// 
			// txtTAUsersGroupName
			// 
			this.txtTAUsersGroupName.Location = new System.Drawing.Point(161, 107);
			this.txtTAUsersGroupName.Name = "txtTAUsersGroupName";
			this.txtTAUsersGroupName.Size = new System.Drawing.Size(126, 20);
			this.txtTAUsersGroupName.TabIndex = 7;
			// 
			// chbCreateTAGroup
			// 
			this.chbCreateTAGroup.AutoSize = true;
			this.chbCreateTAGroup.Location = new System.Drawing.Point(4, 108);
			this.chbCreateTAGroup.Name = "chbCreateTAGroup";
			this.chbCreateTAGroup.Size = new System.Drawing.Size(147, 17);
			this.chbCreateTAGroup.TabIndex = 6;
			this.chbCreateTAGroup.Text = "Create group for TA users";
			this.chbCreateTAGroup.UseVisualStyleBackColor = true;
			this.chbCreateTAGroup.CheckedChanged += new System.EventHandler(this.chbCreateTAGroup_CheckedChanged);
			// 
			// tbxSetMaxTransfer
			// 
			this.tbxSetMaxTransfer.Enabled = false;
			this.tbxSetMaxTransfer.Location = new System.Drawing.Point(233, 65);
			this.tbxSetMaxTransfer.Name = "tbxSetMaxTransfer";
			this.tbxSetMaxTransfer.Size = new System.Drawing.Size(54, 20);
			this.tbxSetMaxTransfer.TabIndex = 5;
			this.tbxSetMaxTransfer.Text = "0";
			this.tbxSetMaxTransfer.Visible = false;
			// 
			// chbSetMaxTransfer
			// 
			this.chbSetMaxTransfer.AutoSize = true;
			this.chbSetMaxTransfer.Enabled = false;
			this.chbSetMaxTransfer.Location = new System.Drawing.Point(4, 67);
			this.chbSetMaxTransfer.Name = "chbSetMaxTransfer";
			this.chbSetMaxTransfer.Size = new System.Drawing.Size(119, 17);
			this.chbSetMaxTransfer.TabIndex = 4;
			this.chbSetMaxTransfer.Text = "chbSetMaxTransfer";
			this.chbSetMaxTransfer.UseVisualStyleBackColor = true;
			this.chbSetMaxTransfer.Visible = false;
			// 
			// chbAllowNegativeTransfer
			// 
			this.chbAllowNegativeTransfer.AutoSize = true;
			this.chbAllowNegativeTransfer.Enabled = false;
			this.chbAllowNegativeTransfer.Location = new System.Drawing.Point(4, 46);
			this.chbAllowNegativeTransfer.Name = "chbAllowNegativeTransfer";
			this.chbAllowNegativeTransfer.Size = new System.Drawing.Size(151, 17);
			this.chbAllowNegativeTransfer.TabIndex = 3;
			this.chbAllowNegativeTransfer.Text = "chbAllowNegativeTransfer";
			this.chbAllowNegativeTransfer.UseVisualStyleBackColor = true;
			this.chbAllowNegativeTransfer.Visible = false;
			// 
			// cbUpdateTaStartDate
			// 
			this.cbUpdateTaStartDate.AutoSize = true;
			this.cbUpdateTaStartDate.Enabled = false;
			this.cbUpdateTaStartDate.Location = new System.Drawing.Point(4, 23);
			this.cbUpdateTaStartDate.Name = "cbUpdateTaStartDate";
			this.cbUpdateTaStartDate.Size = new System.Drawing.Size(122, 17);
			this.cbUpdateTaStartDate.TabIndex = 2;
			this.cbUpdateTaStartDate.Text = "Update TaStartDate";
			this.cbUpdateTaStartDate.UseVisualStyleBackColor = true;
			this.cbUpdateTaStartDate.Visible = false;
			// 
			// checkBoxUseTAStartDate
			// 
			this.checkBoxUseTAStartDate.AutoSize = true;
			this.checkBoxUseTAStartDate.Location = new System.Drawing.Point(4, 3);
			this.checkBoxUseTAStartDate.Name = "checkBoxUseTAStartDate";
			this.checkBoxUseTAStartDate.Size = new System.Drawing.Size(116, 17);
			this.checkBoxUseTAStartDate.TabIndex = 1;
			this.checkBoxUseTAStartDate.Text = "Import TaStartDate";
			this.checkBoxUseTAStartDate.UseVisualStyleBackColor = true;
			this.checkBoxUseTAStartDate.CheckedChanged += new System.EventHandler(this.checkBoxUseTAStartDate_CheckedChanged);
			// 
			// dtpTAStartDate
			// 
			this.dtpTAStartDate.Location = new System.Drawing.Point(172, 4);
			this.dtpTAStartDate.Name = "dtpTAStartDate";
			this.dtpTAStartDate.Size = new System.Drawing.Size(115, 20);
			this.dtpTAStartDate.TabIndex = 0;
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.Filter = "CSV files (*.csv)|*.csv|XML files (*.xml)|*.xml";
			this.openFileDialog1.RestoreDirectory = true;
			this.openFileDialog1.Title = "Odpri xml Datoteko";
			// 
			// fFentevoImport
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1385, 661);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.statusStrip1);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.MaximumSize = new System.Drawing.Size(1401, 700);
			this.MinimumSize = new System.Drawing.Size(1401, 700);
			this.Name = "fFentevoImport";
			this.Text = "Import utility";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fFentevoImportFormClosing);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.gbxImportData.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.panelSettings.ResumeLayout(false);
			this.panelCSVSetting.ResumeLayout(false);
			this.panelCSVSetting.PerformLayout();
			this.panelXMLSettings.ResumeLayout(false);
			this.panelXMLSettings.PerformLayout();
			this.panelTAStartDate.ResumeLayout(false);
			this.panelTAStartDate.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}

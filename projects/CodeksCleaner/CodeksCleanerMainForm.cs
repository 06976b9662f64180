/*
 * Loads the cleaner's options from configuration into the designer's check boxes and day counters,
 * writes them back on Save, and on Clean saves first and then runs a CodeksCleaner pass. Most
 * options pair a boolean key that switches a task on with a matching "_after" key giving its age
 * limit in days; the stop-service, anonymize-deleted-users and remove-deleted-users options have a
 * flag only. The constructor must finish InitializeComponent before any control is touched, and
 * the language code it loads is what translateForm uses.
 */
using System;
using System.Windows.Forms;
using Fentevo.CodeksServiceManager.Utils;

namespace CodeksCleaner
{
  public partial class CodeksCleanerMainForm : Form
  {
	/// <summary>
	/// Shared by all instances; each handler writes one trace line here before it acts.
	/// </summary>
	private static Fentevo.FentevoLib.Logger.IMessageLog log = Fentevo.FentevoLib.Logger.MessageLogFactory.GetMessageLogger(typeof(CodeksCleanerMainForm), "");

	/// <summary>
	/// Used only until the constructor replaces it with the language chosen at first run.
	/// </summary>
	private string lang = "en";

    public CodeksCleanerMainForm()
    {
		log.LogMessage(Fentevo.FentevoLib.Logger.Message.ETrace, "Frontend starting.", "");

		InitializeComponent();
		MaximizeBox = false;
		MinimizeBox = false;

		lang = Fentevo.FentevoLib.Utils.JUtils.LoadLanguageFromFirstRun();

		// The designer sets each counter to a Maximum of 10000 and leaves Minimum at 0, so a
		// stored number outside 0..10000 makes the Value setter throw ArgumentOutOfRangeException.
		// The fallbacks here differ from the designer's 730: old events fall back to 730*4 = 2920
		// days and reports to 30.
		nudLogs.Value = Util.ReadConfigDecimalSetting("codekscleaner_clean_older_then", 730);
		nudEventPics.Value = Util.ReadConfigDecimalSetting("codekscleaner_clean_oldevents_pictures_after", 730);
		nudOldEvents.Value = Util.ReadConfigDecimalSetting("codekscleaner_clean_oldevents_after", 730*4);
		nudReports.Value = Util.ReadConfigDecimalSetting("codekscleaner_clean_old_reports_after", 30);
		nudCleanFdVisitors.Value = Util.ReadConfigDecimalSetting("codekscleaner_clean_Frontdesk_visitors_after", 730);
		nudAnonimiseFdVisitors.Value = Util.ReadConfigDecimalSetting("codekscleaner_anonimise_Frontdesk_visitors_after", 730);
		nudLunchData.Value = Util.ReadConfigDecimalSetting("codekscleaner_clean_Lunch_data_after", 730);
		nudCleanTraceMessagesAfter.Value = Util.ReadConfigDecimalSetting("codekscleaner_clean_tracemessages_after", 730);
		nudGeneratedExports.Value = Util.ReadConfigDecimalSetting("codekscleaner_clean_generated_exports_after", 730);
		nudCleanCrmMailContent.Value = Util.ReadConfigDecimalSetting("codekscleaner_clean_crm_mail_content_after", 730);

		chbCleanLogs.Checked = chbCleanOldEventsPictures.Checked = chbCleanOldReports.Checked = chbCleanFdVisitors.Checked = chbAnonimiseFdVisitors.Checked = false;

		// A missing flag reads as false, so with no stored settings every task starts switched
		// off.
		chbStopService.Checked = Util.ReadConfigBooleanSetting("codekscleaner_stop_service", false);
		chbCleanLogs.Checked = Util.ReadConfigBooleanSetting("codekscleaner_clean_logs", false);
		chbCleanOldEventsPictures.Checked = Util.ReadConfigBooleanSetting("codekscleaner_clean_oldevents_pictures", false);
		chbCleanOldEvents.Checked = Util.ReadConfigBooleanSetting("codekscleaner_clean_oldevents", false);
		chbCleanOldReports.Checked = Util.ReadConfigBooleanSetting("codekscleaner_clean_old_reports", false);
		chbCleanFdVisitors.Checked = Util.ReadConfigBooleanSetting("codekscleaner_clean_Frontdesk_visitors", false);
		chbAnonimiseFdVisitors.Checked = Util.ReadConfigBooleanSetting("codekscleaner_anonimise_Frontdesk_visitors", false);
		chbCleanLunchData.Checked = Util.ReadConfigBooleanSetting("codekscleaner_clean_Lunch_data", false);
		chbAnonymizeDeletedUsers.Checked = Util.ReadConfigBooleanSetting("codekscleaner_anonymize_deleted_users", false);
		chbRemoveDeletedUsers.Checked = Util.ReadConfigBooleanSetting("codekscleaner_remove_deleted_users", false);
		chbCleanTrceMessages.Checked = Util.ReadConfigBooleanSetting("codekscleaner_clean_tracemessages", false);
		chbCleanGeneratedExports.Checked = Util.ReadConfigBooleanSetting("codekscleaner_clean_generated_exports", false);
		chbCleanCrmMailContent.Checked = Util.ReadConfigBooleanSetting("codekscleaner_clean_crm_mail_content", false);
		
		// Runs after the check boxes are filled and uses the lang value loaded above.
		translateForm();
    }

    private void btnClean_Click(object sender, EventArgs e)
    {
	  log.LogMessage(Fentevo.FentevoLib.Logger.Message.ETrace, "Manual clean execute", "");

	  // Saving first writes what is on screen to config and reloads the settings before the
	  // cleaner is built, so a run uses the visible choices even if Save was never clicked.
	  btnSave_Click(sender, e);
      CodeksCleaner cleaner = new CodeksCleaner();
      cleaner.Clean();
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
	  log.LogMessage(Fentevo.FentevoLib.Logger.Message.ETrace, "Save settings", "");

	  // Only the log age goes through an int cast; it is stored under the clean_older_then key,
	  // which the constructor reads back into nudLogs.
	  int autocleanvalue = (int)nudLogs.Value;
	  
	  // Flags are stored as lower-case "true" or "false". Each key must match the one the
	  // constructor reads exactly, case included, or that option falls back to its default on the
	  // next start.
	  Util.SaveConfigSetting("codekscleaner_stop_service", chbStopService.Checked.ToString().ToLower());
	  Util.SaveConfigSetting("codekscleaner_clean_older_then", autocleanvalue.ToString());
	  Util.SaveConfigSetting("codekscleaner_clean_logs", chbCleanLogs.Checked.ToString().ToLower());
	  Util.SaveConfigSetting("codekscleaner_clean_oldevents_pictures", chbCleanOldEventsPictures.Checked.ToString().ToLower());
	  Util.SaveConfigSetting("codekscleaner_clean_oldevents_pictures_after", nudEventPics.Value.ToString());
	  Util.SaveConfigSetting("codekscleaner_clean_oldevents", chbCleanOldEvents.Checked.ToString().ToLower());
	  Util.SaveConfigSetting("codekscleaner_clean_oldevents_after", nudOldEvents.Value.ToString());
      Util.SaveConfigSetting("codekscleaner_clean_old_reports", chbCleanOldReports.Checked.ToString().ToLower());
      Util.SaveConfigSetting("codekscleaner_clean_old_reports_after", nudReports.Value.ToString());
      Util.SaveConfigSetting("codekscleaner_clean_Frontdesk_visitors", chbCleanFdVisitors.Checked.ToString().ToLower());
      Util.SaveConfigSetting("codekscleaner_clean_Frontdesk_visitors_after", nudCleanFdVisitors.Value.ToString());
      Util.SaveConfigSetting("codekscleaner_anonimise_Frontdesk_visitors", chbAnonimiseFdVisitors.Checked.ToString().ToLower());
      Util.SaveConfigSetting("codekscleaner_anonimise_Frontdesk_visitors_after", nudAnonimiseFdVisitors.Value.ToString());
      Util.SaveConfigSetting("codekscleaner_clean_Lunch_data", chbCleanLunchData.Checked.ToString().ToLower());
      Util.SaveConfigSetting("codekscleaner_clean_Lunch_data_after", nudLunchData.Value.ToString());
      Util.SaveConfigSetting("codekscleaner_anonymize_deleted_users", chbAnonymizeDeletedUsers.Checked.ToString().ToLower());
      Util.SaveConfigSetting("codekscleaner_remove_deleted_users", chbRemoveDeletedUsers.Checked.ToString().ToLower());
      Util.SaveConfigSetting("codekscleaner_clean_tracemessages", chbCleanTrceMessages.Checked.ToString().ToLower());
      Util.SaveConfigSetting("codekscleaner_clean_tracemessages_after", nudCleanTraceMessagesAfter.Value.ToString());
      Util.SaveConfigSetting("codekscleaner_clean_generated_exports", chbCleanGeneratedExports.Checked.ToString().ToLower());
      Util.SaveConfigSetting("codekscleaner_clean_generated_exports_after", nudGeneratedExports.Value.ToString());
      Util.SaveConfigSetting("codekscleaner_clean_crm_mail_content", chbCleanCrmMailContent.Checked.ToString().ToLower());
      Util.SaveConfigSetting("codekscleaner_clean_crm_mail_content_after", nudCleanCrmMailContent.Value.ToString());

      // SaveConfig is called once, after all keys are set; Reload then discards the in-memory
      // values of Properties.Settings.Default and reads them again.
      Util.SaveConfig();
      Properties.Settings.Default.Reload();
    }

	private void translateForm()
	{
		// Only the old-reports check box is relabelled, with English text passed alongside the
		// key; every other control keeps its designer text.
		chbCleanOldReports.Text = Fentevo.FentevoLib.Translations.TranslationManager.Translate("cc_clean_old_report", "Clean old report", lang);
	}
  }
}

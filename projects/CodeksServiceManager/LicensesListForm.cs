/*
 * Shows a Windows Forms dialog that lists the stored license codes and lets the user add, delete,
 * activate and deactivate them, online or manually, and print an encrypted V10 upgrade request.
 * License data is kept as key/value settings: each action reads all settings under a read lock,
 * turns them into pairs, lets Check change the pairs, turns them back into settings and saves them
 * under a write lock. It then calls LoadLicenses, which rebuilds the list and the haveValidLicense
 * and canActivate flags. Those flags drive which buttons are enabled and whether closing is
 * allowed. Company, contact and country fields are saved before adding, activating and closing,
 * and aNum 9 licenses also create or remove virtual mobile card records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using CodeksServiceManager.SimpleHardwareEditor;
using GemBox.Spreadsheet;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.CustomComponents.InputMessageBox;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

namespace CodeksServiceManager;

public class LicensesListForm : Form
{
  /// <summary>
  /// Set to true whenever an add, activation or deactivation changes stored license data; nothing
  /// in this form resets it to false.
  /// </summary>
  public bool needRestart;
  private static IMessageLog log = MessageLogFactory.GetMessageLogger();
  /// <summary>
  /// Recomputed by LoadLicenses; it decides whether closing asks for confirmation and whether a
  /// first run closes itself automatically.
  /// </summary>
  private bool haveValidLicense;
  /// <summary>
  /// True when at least one loaded license reports canActivate; LoadLicenses and enableButtons use
  /// it to enable the four activation and deactivation buttons.
  /// </summary>
  private bool canActivate;
  /// <summary>
  /// When true, the Shown handler either closes at once or opens the add-license dialog, depending
  /// on the licenses found.
  /// </summary>
  private bool isFirstRun;
  public string language = "en";
  /// <summary>
  /// Passed unchanged to the manual activation and deactivation dialogs.
  /// </summary>
  public string activationDeactivationURL = "http://csg.vendor.example:9091/addons/codeksserialgen/caf.html";
  private Panel plCompanyData;
  private Panel pnlButtons;
  private Panel pnlLicenses;
  private ListView lstLicenses;
  private ColumnHeader colLicense;
  private ColumnHeader colApplication;
  private ColumnHeader colDaysLeft;
  private ComboBox ddlCountry;
  private TextBox txtContact;
  private TextBox txtCompany;
  private Label lblCountry;
  private Label lblContact;
  private Label lblCompany;
  private Button btnManualDeactivate;
  private Button btnOnlineDeactivate;
  private Button btnManualActivation;
  private Button btnOnlineActivation;
  private Button btnDeleteLicense;
  private Button btnSave;
  private Button btnAddLicense;
  private ColumnHeader colVersion;
  private Button btnPrintUpgradeRequest;
  private LinkLabel lblTerms;
  private CheckBox ckbTerms;
  private Label lblUpdatesExpiryDate;
  private Label lblUpdatesExpiryDateValue;
  private ColumnHeader colActivated;
  private IContainer components;

  public LicensesListForm(string languageParam = null, bool isFirstRunParam = false)
  {
    // The splash screen stays up only for the constructor's work and is closed and disposed before
    // the form is shown.
    SplashScreenForm splashScreenForm = new SplashScreenForm("License manager");
    splashScreenForm.Show();
    splashScreenForm.SetProgressInfo(2, "Initializing...");
    this.language = languageParam ?? this.language;
    this.language = this.language.Trim();
    this.isFirstRun = isFirstRunParam;
    this.InitializeComponent();
    this.StartPosition = FormStartPosition.CenterScreen;
    // The country list must be filled before LoadLicenses, because LoadLicenses sets
    // ddlCountry.SelectedIndex from the stored index, and that index must fall inside the item
    // range.
    this.ddlCountry.Items.AddRange((object[]) CoutriesList.countryList);
    using (LockManager.Locker.ReadLock())
      this.language = SettingsRepository.GetValue("DefaultLanguage", "en");
    // LoadLicenses runs after the language is read from settings, so the list text and status
    // words are translated into that language.
    this.LoadLicenses();
    // Each Translate call passes the designer text or an English literal as the fallback, so
    // untranslated keys keep readable captions.
    this.lblCompany.Text = TranslationManager.Translate("mm_company", this.lblCompany.Text, this.language);
    this.lblContact.Text = TranslationManager.Translate("mm_contact_or_mail", this.lblContact.Text, this.language);
    this.lblCountry.Text = TranslationManager.Translate("mm_country", this.lblCountry.Text, this.language);
    this.ckbTerms.Text = TranslationManager.Translate("csm_data_usage_agree", "I agree to data usage", this.language);
    this.lblTerms.Text = TranslationManager.Translate("csm_data_usage", "Data usage", this.language);
    this.lblUpdatesExpiryDate.Text = TranslationManager.Translate("csm_updates_expiry_date", "Updates License expiry date", this.language);
    this.btnAddLicense.Text = TranslationManager.Translate("csm_add_license_code", this.btnAddLicense.Text, this.language);
    this.btnSave.Text = TranslationManager.Translate("mm_save", this.btnSave.Text, this.language);
    this.btnDeleteLicense.Text = TranslationManager.Translate("mm_delete_license_code", this.btnDeleteLicense.Text, this.language);
    this.btnManualActivation.Text = TranslationManager.Translate("mm_manual_registration", this.btnManualActivation.Text, this.language);
    this.btnOnlineActivation.Text = TranslationManager.Translate("mm_online_registration", this.btnOnlineActivation.Text, this.language);
    this.btnManualDeactivate.Text = TranslationManager.Translate("mm_manual_deactivation", this.btnManualDeactivate.Text, this.language);
    this.btnOnlineDeactivate.Text = TranslationManager.Translate("mm_online_deactivation", this.btnOnlineDeactivate.Text, this.language);
    this.colLicense.Text = TranslationManager.Translate("mm_license_code", this.colLicense.Text, this.language);
    this.colApplication.Text = TranslationManager.Translate("mm_aplication", this.colApplication.Text, this.language);
    this.colDaysLeft.Text = TranslationManager.Translate("mm_valid_till", this.colDaysLeft.Text, this.language);
    this.colVersion.Text = TranslationManager.Translate("version", this.colVersion.Text, this.language);
    splashScreenForm.SetProgressInfo(100, "Ready!");
    splashScreenForm.Close();
    splashScreenForm.Dispose();
  }

  /// <summary>
  /// Reloads licenses into CodeksConfigManager and rebuilds the whole list, the updates-expiry
  /// label, the stored company fields and the haveValidLicense and canActivate flags. Every handler
  /// that changes settings calls it afterwards, so the list and the button state never outlive a
  /// change.
  /// </summary>
  private void LoadLicenses()
  {
    CodeksConfigManager.LoadLicenses();
    bool hasV10Core = false;
    bool hasV9Core = false;
    this.lblUpdatesExpiryDateValue.Text = CodeksConfigManager.UpdatesExpiryDate.ToShortDateString();
    // The updates expiry date turns red once it is earlier than today; a date equal to today still
    // shows green.
    if (CodeksConfigManager.UpdatesExpiryDate < DateTime.Today)
      this.lblUpdatesExpiryDateValue.ForeColor = Color.Red;
    else
      this.lblUpdatesExpiryDateValue.ForeColor = Color.Green;
    this.lstLicenses.Items.Clear();
    foreach (LicenseData allLicense in CodeksConfigManager.allLicenses)
    {
      // The item text is the serial. The delete, activation and copy handlers read the serial back
      // from this text, and they test it for emptiness to tell real rows from padding rows.
      ListViewItem listViewItem = new ListViewItem(allLicense.serial);
      ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem((ListViewItem) listViewItem, TranslationManager.Translate(allLicense.appName, allLicense.appName, this.language));
      // Name keeps the untranslated application name; the activation and deactivation handlers
      // pass SubItems[1].Name to Check as the app name.
      subItem.Name = allLicense.appName;
      if (allLicense.aNum == 10 || allLicense.aNum == 9)
        subItem.Text = $"{subItem.Text} {allLicense.itemsLimit.ToString()}";
      else if (allLicense.aNum == 13)
      {
        // For aNum 13, limits of 1023 or more show the translated word unlimited instead of the
        // number; for example 50 shows as "name 50".
        if (allLicense.itemsLimit < 1023 /*0x03FF*/)
          subItem.Text = $"{subItem.Text} {allLicense.itemsLimit.ToString()}";
        else
          subItem.Text = $"{subItem.Text} {TranslationManager.Translate("mm_unlimited", "unlimited", this.language)}";
      }
      listViewItem.SubItems.Add(subItem);
      // The status column takes the first case that matches: hardware mismatch, then expired but
      // activatable, then a dated validity (for unactivated valid licenses and for activated aNum
      // 12), then unlimited for other activated licenses, and otherwise demo expired. So an
      // activated aNum 12 license shows its expiration date rather than unlimited.
      if (allLicense.activationDateDifferentHardware)
        listViewItem.SubItems.Add(TranslationManager.Translate("csm_bad_licence", "Bad licence", this.language));
      else if (!allLicense.isActivated && allLicense.canActivate && !allLicense.IsValid)
        listViewItem.SubItems.Add(TranslationManager.Translate("csm_expired_please_activete", "Expired - Please activate", this.language));
      else if (!allLicense.isActivated && allLicense.IsValid || allLicense.isActivated && allLicense.aNum == 12)
        listViewItem.SubItems.Add(allLicense.expirationDate.Date.ToShortDateString());
      else if (allLicense.isActivated)
        listViewItem.SubItems.Add(TranslationManager.Translate("mm_unlimited", "unlimited", this.language));
      else
        listViewItem.SubItems.Add(TranslationManager.Translate("csm_demo_licence_expired", "Demo licence expired", this.language));
      // V10 licenses show their version enum name; all others show "V9". The two flags record
      // whether a core license of each generation exists.
      if (allLicense.IsV10)
      {
        FentevoCodeksVersion aVersion = (FentevoCodeksVersion) allLicense.aVersion;
        listViewItem.SubItems.Add(aVersion.ToString());
        if (allLicense.appType == FentevoLicenseType.CODEKS_CORE)
          hasV10Core = true;
      }
      else
      {
        listViewItem.SubItems.Add("V9");
        if (allLicense.appType == FentevoLicenseType.CODEKS_CORE)
          hasV9Core = true;
      }
      if (allLicense.isActivated)
        listViewItem.SubItems.Add(TranslationManager.Translate("takit_yes", "Yes", this.language));
      else
        listViewItem.SubItems.Add(TranslationManager.Translate("jsc_no", "No", this.language));
      // Tag holds the LicenseData, which the delete and deactivation handlers cast back to read
      // isActivated.
      listViewItem.Tag = (object) allLicense;
      this.lstLicenses.Items.Add(listViewItem);
    }
    // The warning appears only when there is a V9 core, no V10 core, and the required version is
    // at least 2.
    if (!hasV10Core & hasV9Core && CodeksConfigManager.RequiredCodeksVersion >= 2)
      MessageBox.Show("Codeks will not function with V9 Core license. Please upgrade or change the license to V10 in order to use Codeks.", TranslationManager.Translate("csm_info", "Info", this.language));
    using (LockManager.Locker.ReadLock())
    {
      // When no country index is stored, index 201 is used.
      int countryIndex = SettingsRepository.GetValue("country_index", 201);
      this.txtCompany.Text = SettingsRepository.GetValue("company_name", string.Empty);
      this.txtContact.Text = SettingsRepository.GetValue("e_mail", string.Empty);
      this.ddlCountry.SelectedIndex = countryIndex;
    }
    this.haveValidLicense = false;
    this.canActivate = false;
    bool hasLicenses = false;
    // A core license counts as valid when IsValid is true and either it is not activated, or it is
    // activated and the updates expiry date is not before the release date. The loop stops early
    // once both flags are true, which is safe because hasLicenses was already set on the first
    // pass.
    foreach (LicenseData allLicense in CodeksConfigManager.allLicenses)
    {
      if (!hasLicenses)
        hasLicenses = true;
      if (allLicense.IsCore && allLicense.IsValid)
      {
        if (allLicense.isActivated)
        {
          if (CodeksConfigManager.UpdatesExpiryDate >= CodeksConfigManager.CodeksReleaseDate)
            this.haveValidLicense = true;
        }
        else
          this.haveValidLicense = true;
      }
      if (allLicense.canActivate)
        this.canActivate = true;
      if (this.haveValidLicense && this.canActivate)
        break;
    }
    this.btnDeleteLicense.Enabled = hasLicenses;
    this.btnManualActivation.Enabled = this.canActivate;
    this.btnOnlineActivation.Enabled = this.canActivate;
    this.btnManualDeactivate.Enabled = this.canActivate;
    this.btnOnlineDeactivate.Enabled = this.canActivate;
    // A single license is preselected, so the activation buttons work without the user clicking a
    // row first.
    if (this.lstLicenses.Items.Count == 1)
    {
      this.lstLicenses.Items[0].Selected = true;
      this.lstLicenses.Select();
    }
    // The list is padded with empty rows up to 11. These rows have no Tag and empty text, and
    // double-clicking one opens the add-license dialog.
    for (int count = this.lstLicenses.Items.Count; count < 11; ++count)
    {
      ListViewItem listViewItem = new ListViewItem();
      this.lstLicenses.Items.Add(listViewItem);
    }
  }

  /// <summary>
  /// A company or contact that is blank or whitespace is not written, so the previously stored
  /// value stays. The country index is always written, even -1 when nothing is selected.
  /// </summary>
  private void save()
  {
    using (LockManager.Locker.WriteLock())
    {
      if (this.txtCompany.Text.Trim() != string.Empty)
        SettingsRepository.SetValue("company_name", this.txtCompany.Text);
      if (this.txtContact.Text.Trim() != string.Empty)
        SettingsRepository.SetValue("e_mail", this.txtContact.Text);
      SettingsRepository.SetValue("country_index", this.ddlCountry.SelectedIndex);
    }
  }

  /// <summary>
  /// Validates a typed serial against all stored licenses and saves it only when no rule rejects
  /// it. An updates license (CODEKS_DB_TYPE, aNum 12) with the same lNum as the existing one
  /// replaces that license's stored keys instead of being refused as a duplicate.
  /// </summary>
  private void btnAddLicense_Click(object sender, EventArgs e)
  {
    this.disableButtons();
    this.save();
    string newSerial = string.Empty;
    InputMessageBoxForm inputMessageBoxForm = new InputMessageBoxForm(TranslationManager.Translate("csm_new_license_code", "New license code", this.language), TranslationManager.Translate("csm_enter_new_license_code", "Enter new license code:", this.language), "", "", CharacterCasing.Upper);
    inputMessageBoxForm.ShowDialog();
    // On cancel the dialog is left undisposed and the handler returns after re-enabling the
    // buttons.
    if (inputMessageBoxForm.DialogResult == DialogResult.OK)
      newSerial = inputMessageBoxForm.inputText.Trim().ToUpper();
    else
    {
      this.enableButtons();
      return;
    }
    inputMessageBoxForm.Dispose();
    List<Setting> settings = new List<Setting>();
    List<pair> pairs = new List<pair>();
    List<pair> newPairs = new List<pair>();
    List<LicenseData> allSerials = new List<LicenseData>();
    Fentevo.FentevoLib.Utils.Check check = new Fentevo.FentevoLib.Utils.Check();
    Setting setting = new Setting();
    using (LockManager.Locker.ReadLock())
      settings = SettingsRepository.All();
    SettingsRepository.settingListToPairList(settings, out pairs);
    allSerials = check.GetAllSerials(pairs, true);
    bool canAdd = false;
    bool hasDemo = false;
    bool alreadyHave = false;
    bool hasCore = false;
    bool hasOldVersion = false;
    bool hasUpdatesLicense = false;
    bool hasNotActivated = false;
    LicenseData newLicense;
    bool isExpired;
    LicenseData updatesLicense = (LicenseData) null;
    List<pair> keyListToRemoveForOneRowUpgrade = new List<pair>();
    LicenseData existingLicense = (LicenseData) null;
    // CheckNewSerial returns the pairs that would store the new serial; an empty result is treated
    // as an invalid code further down.
    newPairs = check.CheckNewSerial(newSerial, pairs, out newLicense, out isExpired);
    string coreSerial = "";
    foreach (LicenseData licenseData in allSerials)
    {
      // An existing aNum 12 license matches by lNum and aNum, not only by serial, so a renewed
      // updates code for the same lNum counts as already present.
      if (licenseData.serial == newSerial || licenseData.aNum == 12 && licenseData.lNum == newLicense.lNum && licenseData.aNum == newLicense.aNum)
      {
        alreadyHave = true;
        existingLicense = licenseData;
      }
      if (licenseData.lNum == newLicense.lNum && licenseData.aNum == newLicense.aNum && !licenseData.IsV10)
        hasOldVersion = true;
      if (licenseData.appType == FentevoLicenseType.CODEKS_CORE && licenseData.aNum != 9)
      {
        hasCore = true;
        coreSerial = licenseData.serial;
      }
      if (licenseData.appType == FentevoLicenseType.CODEKS_DB_TYPE && licenseData.aNum == 12)
      {
        hasUpdatesLicense = true;
        bool isUpdatesExpired = false;
        // The keys of the existing updates license are collected here so they can be deleted
        // before its replacement is saved.
        keyListToRemoveForOneRowUpgrade = check.CheckNewSerial(licenseData.serial, pairs, out updatesLicense, out isUpdatesExpired);
        updatesLicense = licenseData;
      }
      if (!licenseData.canActivate)
        hasDemo = true;
      if (licenseData.canActivate && !licenseData.isActivated)
        hasNotActivated = true;
      // The scan stops as soon as both a duplicate and a core license are found, so licenses after
      // that point do not set the demo or not-activated flags.
      if (alreadyHave & hasCore)
        break;
    }
    // An expired code only produces a notice; the checks below still decide whether it is added.
    if (isExpired)
      MessageBox.Show(TranslationManager.Translate("mm_license_code", "License code", this.language) + " " + newSerial + " " + TranslationManager.Translate("csm_is_expired", "is expired", this.language));
    // The rules are checked in order and only the first match applies. For example, a second
    // non-V9 core license is refused with the existing core serial before the V10 and database
    // checks are reached.
    if (newPairs.Count == 0)
    {
      MessageBox.Show(TranslationManager.Translate("mm_invalid_license_code", "Invalid license code:", this.language) + " " + newSerial);
    }
    else if (hasOldVersion)
    {
      MessageBox.Show("You must deactivate and delete old license, before you can add upgraded one.");
    }
    else if (hasCore && newLicense.appType == FentevoLicenseType.CODEKS_CORE && newLicense.aNum != 9)
    {
      MessageBox.Show(TranslationManager.Translate("csm_you_have_to_delete_license", "You have to delete license code", this.language) + ": " + coreSerial);
    }
    else if (!newLicense.IsV10)
    {
      MessageBox.Show("Please upgrade license.", TranslationManager.Translate("csg_license_old", "Old license", this.language));
    }
    else if (CodeksConfigManager.ConfiguredDatabaseType != SupportedDatabases.SqlLight && !hasCore && newLicense.dbNum != DataBaseType.SQLight)
    {
      MessageBox.Show(TranslationManager.Translate("csg_unlicenced_dbtype", "Unlicenced database type, your licence allows only SQLite database.", this.language));
      log.LogMessage(Fentevo.FentevoLib.Logger.Message.Error, "Database type not licenced. Only SQLight with this license.", "");
    }
    else if (alreadyHave && (existingLicense.appType != FentevoLicenseType.CODEKS_DB_TYPE || existingLicense.aNum != 12))
    {
      MessageBox.Show(TranslationManager.Translate("csm_you_all_ready_have_license_code", "You allready have license code", this.language) + " " + newSerial);
    }
    else if (alreadyHave & hasUpdatesLicense && newLicense.appType == FentevoLicenseType.CODEKS_DB_TYPE && newLicense.aNum == 12)
    {
      if (updatesLicense.lNum != newLicense.lNum)
        MessageBox.Show(TranslationManager.Translate("csm_updates_lic_exists", "You already have Codeks updates license: " + updatesLicense.serial, this.language) + " " + newSerial);
      else
        canAdd = true;
    }
    else if (hasDemo && newLicense.aNum == 12)
    {
      MessageBox.Show(TranslationManager.Translate("csm_updates_not_with_demo", "It is not possible to combine Codeks Updates license with demo licenses.", this.language), "Demo license detected");
    }
    else if (hasNotActivated && newLicense.aNum == 12)
    {
      MessageBox.Show(TranslationManager.Translate("csm_act_before_adding_updates", "Please activate licenses before adding Codeks Updates license.", this.language), "Non activated license detected");
    }
    else
      canAdd = true;
    // needRestart is set before saving. For a same-lNum updates license, the old keys are deleted
    // under the same write lock that saves the new pairs, so no reader sees both.
    if (canAdd)
    {
      this.needRestart = true;
      settings.Clear();
      SettingsRepository.pairListToSettingList(newPairs, out settings);
      using (LockManager.Locker.WriteLock())
      {
        if (alreadyHave & hasUpdatesLicense && newLicense.appType == FentevoLicenseType.CODEKS_DB_TYPE && newLicense.aNum == 12)
        {
          foreach (string key in keyListToRemoveForOneRowUpgrade.Select<pair, string>((Func<pair, string>) (p => p.key)).ToList<string>())
            SettingsRepository.DeleteSetting(key);
        }
        SettingsRepository.SaveSettings(settings);
      }
      this.LoadLicenses();
    }
    this.enableButtons();
  }

  private void btnSave_Click(object sender, EventArgs e)
  {
    this.save();
    this.Close();
  }

  /// <summary>
  /// Closing always saves the contact fields first. Without a valid license the user must confirm;
  /// answering No cancels the close.
  /// </summary>
  private void LicensesListForm_FormClosing(object sender, FormClosingEventArgs e)
  {
    this.save();
    if (this.haveValidLicense || MessageBox.Show($"{TranslationManager.Translate("csm_are_you_sure_you_want_to_exit_License_manager_without_adding_any_license", "Are you sure you want to exit License manager without adding any license?", this.language)}\n{TranslationManager.Translate("csm_software_functionality_will_be_limited", "Software functionality will be limited.", this.language)}", TranslationManager.Translate("csm_no_licenses_entered", "No licenses entered", this.language), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
      return;
    e.Cancel = true;
  }

  /// <summary>
  /// Padding rows have empty text and are treated as no selection. An activated license cannot be
  /// deleted until it is deactivated.
  /// </summary>
  private void btnDeleteLicense_Click(object sender, EventArgs e)
  {
    this.disableButtons();
    string serial = string.Empty;
    ListViewItem listViewItem;
    if (this.lstLicenses.SelectedItems.Count > 0 && !string.IsNullOrEmpty(this.lstLicenses.SelectedItems[0].Text))
    {
      listViewItem = this.lstLicenses.SelectedItems[0];
    }
    else
    {
      MessageBox.Show(TranslationManager.Translate("csm_you_must_select_license_to_delete_it", "You must select license to delete it", this.language), TranslationManager.Translate("csm_info", "Info", this.language));
      this.enableButtons();
      return;
    }
    LicenseData tag = (LicenseData) listViewItem.Tag;
    serial = tag.serial;
    if (tag.isActivated)
    {
      MessageBox.Show($"{TranslationManager.Translate("csm_you_can_not_delete_license_code", "You can not delete license code:", this.language)} {serial}\r\n{TranslationManager.Translate("csm_this_license_code_is_activated_you_must_deactivate_license_code_before_deliting_it", "This license code is activated. You must deactivate license code before deleting it!", this.language)}", TranslationManager.Translate("csm_warning", "Warning", this.language));
      this.enableButtons();
    }
    else
    {
      if (MessageBox.Show(TranslationManager.Translate("csm_do_you_really_want_to_delete_serial", "Do you really want to delete serial", this.language) + ": " + tag.serial, TranslationManager.Translate("csm_info", "Info", this.language), MessageBoxButtons.YesNo) == DialogResult.Yes)
      {
        List<Setting> settings = new List<Setting>();
        List<pair> keyValue = new List<pair>();
        Fentevo.FentevoLib.Utils.Check check = new Fentevo.FentevoLib.Utils.Check();
        Setting setting = new Setting();
        using (LockManager.Locker.ReadLock())
          settings = SettingsRepository.All();
        SettingsRepository.settingListToPairList(settings, out keyValue);
        // DeleteSerial removes the serial's entries from the pair list, and the whole remaining
        // list is saved back.
        check.DeleteSerial(serial, ref keyValue);
        settings.Clear();
        SettingsRepository.pairListToSettingList(keyValue, out settings);
        using (LockManager.Locker.WriteLock())
          SettingsRepository.SaveSettings(settings);
        this.LoadLicenses();
      }
      this.enableButtons();
    }
  }

  /// <summary>
  /// The required-field check runs before disableButtons, so an early return leaves the buttons
  /// enabled. Each selected row is activated online, and the settings are saved after every row.
  /// </summary>
  private void btnOnlineActivation_Click(object sender, EventArgs e)
  {
    if (!this.checkRequiredFields())
      return;
    this.disableButtons();
    this.Cursor = Cursors.WaitCursor;
    this.save();
    ListView.SelectedListViewItemCollection selectedItems = this.lstLicenses.SelectedItems;
    string serial = "";
    string companyNameParam = this.txtCompany.Text;
    string contactEmailParam = this.txtContact.Text;
    string countryParam = this.ddlCountry.Text;
    List<Setting> settings;
    using (LockManager.Locker.ReadLock())
      settings = SettingsRepository.All();
    List<pair> pairs;
    SettingsRepository.settingListToPairList(settings, out pairs);
    Fentevo.FentevoLib.Utils.Check check = new Fentevo.FentevoLib.Utils.Check();
    LicenseData licenseData = new LicenseData();
    // If any of the three values is empty (for example no country selected), no license is
    // activated, but the list is still reloaded.
    if (companyNameParam != "" && contactEmailParam != "" && countryParam != "")
    {
      if (selectedItems.Count > 0)
        this.needRestart = true;
      foreach (ListViewItem listViewItem in selectedItems)
      {
        serial = listViewItem.Text;
        string appName = "";
        if (listViewItem.SubItems.Count > 1)
          appName = listViewItem.SubItems[1].Name;
        check.ActivateSerial(ref serial, ref pairs, ref licenseData, companyNameParam, contactEmailParam, countryParam, true, appName);
        // ActivateSerial returns its result through the serial variable; a result containing
        // "Error" is shown to the user, and the pairs are still saved afterwards.
        if (serial.IndexOf("Error") > -1)
          MessageBox.Show(serial);
        SettingsRepository.pairListToSettingList(pairs, out settings);
        using (LockManager.Locker.WriteLock())
        {
          SettingsRepository.SaveSettings(settings);
          // For aNum 9 licenses, activation also creates virtual mobile cards, inside the same
          // write lock as the settings save.
          if (licenseData.aNum == 9)
            this.AddVirtualCards(licenseData);
        }
      }
    }
    if (selectedItems.Count == 0)
      MessageBox.Show(TranslationManager.Translate("csm_you_must_select_license_to_activate_it", "You must select license to activate it!", this.language), TranslationManager.Translate("csm_info", "Info", this.language));
    this.LoadLicenses();
    this.Cursor = Cursors.Default;
    this.enableButtons();
  }

  private void btnManualActivation_Click(object sender, EventArgs e)
  {
    ListView.SelectedListViewItemCollection selectedItems = this.lstLicenses.SelectedItems;
    if (!this.checkRequiredFields())
      return;
    bool activated = false;
    this.disableButtons();
    string serial = "";
    this.save();
    string companyNameParam = this.txtCompany.Text;
    string contactEmailParam = this.txtContact.Text;
    string countryParam = this.ddlCountry.Text;
    List<Setting> settings;
    using (LockManager.Locker.ReadLock())
      settings = SettingsRepository.All();
    List<pair> pairs;
    SettingsRepository.settingListToPairList(settings, out pairs);
    if (selectedItems.Count > 0)
    {
      serial = selectedItems[0].Text;
      Fentevo.FentevoLib.Utils.Check check = new Fentevo.FentevoLib.Utils.Check();
      LicenseData licenseData = new LicenseData();
      string appNameParam = "";
      if (selectedItems[0].SubItems.Count > 1)
        appNameParam = selectedItems[0].SubItems[1].Name;
      string activationSerial = serial;
      // With the online flag false, ActivateSerial returns a request key. The dialog shows this
      // key so the user can obtain an activation code elsewhere.
      string key = check.ActivateSerial(ref activationSerial, ref pairs, ref licenseData, companyNameParam, contactEmailParam, countryParam, false, appNameParam);
      Point location = this.Location;
      // The dialog opens 30 pixels right of and 60 pixels below this form's top-left corner.
      location.X += 30;
      location.Y += 60;
      ManualActivationForm manual = new ManualActivationForm(key, serial, this.language, companyNameParam, contactEmailParam, countryParam, this.activationDeactivationURL, location);
      manual.ShowDialog();
      if (manual.DialogResult == DialogResult.OK)
      {
        // The entered code is checked against the pairs. Settings are saved and cards added only
        // when the check succeeds; otherwise the stored data stays unchanged.
        activated = check.CheckManualActivation(serial, ref pairs, manual.inputText, out string _);
        if (activated)
        {
          this.needRestart = true;
          SettingsRepository.pairListToSettingList(pairs, out settings);
          using (LockManager.Locker.WriteLock())
          {
            SettingsRepository.SaveSettings(settings);
            if (licenseData.aNum == 9)
              this.AddVirtualCards(licenseData);
          }
        }
        else
          MessageBox.Show(TranslationManager.Translate("csm_invalid_activation_code", "Invalid activation code", this.language));
      }
      this.LoadLicenses();
    }
    else
      MessageBox.Show(TranslationManager.Translate("csm_you_must_select_license_to_activate_it", "You must select license to activate it!", this.language), TranslationManager.Translate("csm_info", "Info", this.language));
    this.enableButtons();
  }

  /// <summary>
  /// Deactivates the selected rows online after a confirmation for each. An unactivated selection
  /// aborts the whole handler. The pairs are saved once after the loop, whatever the results were.
  /// </summary>
  private void btnOnlineDeactivate_Click(object sender, EventArgs e)
  {
    this.disableButtons();
    this.Cursor = Cursors.WaitCursor;
    ListView.SelectedListViewItemCollection selectedItems = this.lstLicenses.SelectedItems;
    string serial = "";
    string companyNameParam = this.txtCompany.Text;
    string contactEmailParam = this.txtContact.Text;
    string countryParam = this.ddlCountry.Text;
    List<Setting> settings;
    using (LockManager.Locker.ReadLock())
      settings = SettingsRepository.All();
    List<pair> pairs;
    SettingsRepository.settingListToPairList(settings, out pairs);
    Fentevo.FentevoLib.Utils.Check check = new Fentevo.FentevoLib.Utils.Check();
    foreach (ListViewItem listViewItem in selectedItems)
    {
      serial = listViewItem.Text;
      // MultiSelect is false, so selectedItems[0] is the same row as listViewItem.
      if (!((LicenseData) selectedItems[0].Tag).isActivated)
      {
        MessageBox.Show(TranslationManager.Translate("csm_cant_deactivate", "Can't deactivate licence, because it is not activated", this.language) + ": " + serial, TranslationManager.Translate("mm_error", "Error", this.language), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        this.enableButtons();
        return;
      }
      if (MessageBox.Show(TranslationManager.Translate("csm_do_you_really_want_to_deactivate_serial", "Do you really want to deactivate serial", this.language) + ": " + serial, TranslationManager.Translate("csm_info", "Info", this.language), MessageBoxButtons.YesNo) == DialogResult.Yes)
      {
        string appNameParam = "";
        if (listViewItem.SubItems.Count > 1)
          appNameParam = listViewItem.SubItems[1].Name;
        string message = check.DeactivateSerial(serial, ref pairs, companyNameParam, contactEmailParam, countryParam, true, "", appNameParam);
        if (message.IndexOf("Error") > -1)
          MessageBox.Show(message);
        else
          this.needRestart = true;
      }
    }
    if (selectedItems.Count == 0)
    {
      MessageBox.Show(TranslationManager.Translate("csm_you_must_select_license_to_deactivate_it", "You must select license to deactivate it!", this.language), TranslationManager.Translate("csm_info", "Info", this.language));
      this.Cursor = Cursors.Default;
    }
    SettingsRepository.pairListToSettingList(pairs, out settings);
    using (LockManager.Locker.WriteLock())
    {
      SettingsRepository.SaveSettings(settings);
      LicenseData aLicenseData;
      bool isOneRowUpgrade;
      // CheckNewSerial is used only to decode the last processed serial; for an aNum 9 license,
      // its virtual cards are removed.
      check.CheckNewSerial(serial, pairs, out aLicenseData, out isOneRowUpgrade);
      if (aLicenseData.aNum == 9)
        this.RemoveVirtualCards(aLicenseData);
    }
    this.LoadLicenses();
    this.Cursor = Cursors.Default;
    this.enableButtons();
  }

  /// <summary>
  /// Deactivates the selected row offline: after confirmation it saves the pairs, gets a
  /// deactivation key for the dialog, and removes virtual cards for aNum 9 licenses whatever the
  /// dialog returns.
  /// </summary>
  private void btnManualDeactivate_Click(object sender, EventArgs e)
  {
    this.disableButtons();
    ListView.SelectedListViewItemCollection selectedItems = this.lstLicenses.SelectedItems;
    string serial = "";
    string companyNameParam = this.txtCompany.Text;
    string contactEmailParam = this.txtContact.Text;
    string countryParam = this.ddlCountry.Text;
    List<Setting> settings;
    using (LockManager.Locker.ReadLock())
      settings = SettingsRepository.All();
    List<pair> pairs;
    SettingsRepository.settingListToPairList(settings, out pairs);
    if (selectedItems.Count > 0)
    {
      serial = selectedItems[0].Text;
      Fentevo.FentevoLib.Utils.Check check = new Fentevo.FentevoLib.Utils.Check();
      LicenseData tag = (LicenseData) selectedItems[0].Tag;
      if (!tag.isActivated)
      {
        MessageBox.Show(TranslationManager.Translate("csm_cant_deactivate", "Can't deactivate licence, because it is not activated", this.language) + ": " + serial, TranslationManager.Translate("mm_error", "Error", this.language), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        this.enableButtons();
        return;
      }
      // This first offline DeactivateSerial call changes the pairs before the user confirms. The
      // pairs are saved only if the user answers Yes.
      check.DeactivateSerial(serial, ref pairs, companyNameParam, contactEmailParam, countryParam, false, "", "");
      if (MessageBox.Show(TranslationManager.Translate("csm_do_you_really_want_to_deactivate_serial", "Do you really want to deactivate serial", this.language) + ": " + serial, TranslationManager.Translate("csm_info", "Info", this.language), MessageBoxButtons.YesNo) == DialogResult.Yes)
      {
        this.needRestart = true;
        SettingsRepository.pairListToSettingList(pairs, out settings);
        using (LockManager.Locker.WriteLock())
          SettingsRepository.SaveSettings(settings);
        string appNameParam = "";
        if (selectedItems[0].SubItems.Count > 1)
          appNameParam = selectedItems[0].SubItems[1].Name;
        // Here the app name is passed in the second-to-last argument, and the returned string is
        // the key shown in the deactivation dialog.
        string key = check.DeactivateSerial(serial, ref pairs, companyNameParam, contactEmailParam, countryParam, false, appNameParam, "");
        Point location = this.Location;
        location.X += 30;
        location.Y += 60;
        ManualDeactivationForm manualDeactivationForm = new ManualDeactivationForm(key, serial, this.language, companyNameParam, contactEmailParam, countryParam, this.activationDeactivationURL, location);
        manualDeactivationForm.ShowDialog();
        using (LockManager.Locker.WriteLock())
        {
          LicenseData aLicenseData;
          bool isOneRowUpgrade;
          check.CheckNewSerial(serial, pairs, out aLicenseData, out isOneRowUpgrade);
          if (aLicenseData.aNum == 9)
            this.RemoveVirtualCards(aLicenseData);
        }
        this.LoadLicenses();
      }
    }
    else
      MessageBox.Show(TranslationManager.Translate("csm_you_must_select_license_to_deactivate_it", "You must select license to deactivate it!", this.language), TranslationManager.Translate("csm_info", "Info", this.language));
    this.enableButtons();
  }

  /// <summary>
  /// On a first run, if valid licenses already exist the form closes immediately. If there are
  /// none, the add-license dialog opens at once. Otherwise the form stays open.
  /// </summary>
  private void LicensesListForm_Shown(object sender, EventArgs e)
  {
    if (CodeksConfigManager.allLicenses.Count > 0 && this.isFirstRun && this.haveValidLicense)
      this.Close();
    if (CodeksConfigManager.allLicenses.Count != 0 || !this.isFirstRun)
      return;
    this.btnAddLicense_Click((object) null, (EventArgs) null);
  }

  /// <summary>
  /// A double-click adds a license only when the selected row is an empty padding row; a real
  /// license row does nothing.
  /// </summary>
  private void lstLicenses_MouseDoubleClick(object sender, MouseEventArgs e)
  {
    if (!(this.lstLicenses.SelectedItems[0].Text.Trim() == string.Empty))
      return;
    this.btnAddLicense_Click((object) null, (EventArgs) null);
  }

  /// <summary>
  /// Checks are made in order (both missing, company missing, contact missing, terms not accepted),
  /// and only the first failure is reported. Returns true only when every check passes.
  /// </summary>
  private bool checkRequiredFields()
  {
    bool valid = true;
    if ((this.txtCompany.Text == null || this.txtCompany.Text == "") && (this.txtContact.Text == null || this.txtContact.Text == ""))
    {
      valid = false;
      MessageBox.Show(TranslationManager.Translate("mm_company_name_is_required", "Company name is required", this.language) + "\r\n" + TranslationManager.Translate("mm_contact_mail_is_required", "Contact person or mail is required", this.language), TranslationManager.Translate("csm_warning", "Warning", this.language));
    }
    else if (this.txtCompany.Text == null || this.txtCompany.Text == "")
    {
      valid = false;
      MessageBox.Show(TranslationManager.Translate("mm_company_name_is_required", "Company name is required", this.language), TranslationManager.Translate("csm_warning", "Warning", this.language));
    }
    else if (this.txtContact.Text == null || this.txtContact.Text == "")
    {
      valid = false;
      MessageBox.Show(TranslationManager.Translate("mm_contact_or_mail", "Contact person or mail is required", this.language), TranslationManager.Translate("csm_warning", "Warning", this.language));
    }
    else if (!this.ckbTerms.Checked)
    {
      valid = false;
      string caption = TranslationManager.Translate("csm_warning", "Warning", this.language);
      string text = $"Before activating license, terms of usage of contact information must be read and agreed to.{Environment.NewLine}{Environment.NewLine}We will treat your information with respect. You can find our privacy policy at https://vendor.example/en/support/privacy-policy/";
      string translated = TranslationManager.Translate("csm_data_usage_agree_warn", text, this.language);
      MessageBox.Show(translated, caption);
    }
    return valid;
  }

  /// <summary>
  /// A right click builds a new Copy/Cancel menu, sets it as the form's context menu and shows it.
  /// </summary>
  private void lstLicenses_MouseClick(object sender, MouseEventArgs e)
  {
    if (e.Button != MouseButtons.Right)
      return;
    ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
    ToolStripItem copyItem = contextMenuStrip.Items.Add(TranslationManager.Translate("blk_copy", "Copy", this.language));
    ToolStripItem cancelItem = contextMenuStrip.Items.Add(TranslationManager.Translate("am_fd_cancel", "Cancel", this.language));
    copyItem.Name = "cpy";
    cancelItem.Name = "can";
    contextMenuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.cmsItemClicked);
    this.ContextMenuStrip = contextMenuStrip;
    contextMenuStrip.Show();
  }

  /// <summary>
  /// Copy puts the selected row's serial on the clipboard; Cancel does nothing.
  /// </summary>
  private void cmsItemClicked(object sender, ToolStripItemClickedEventArgs e)
  {
    if (!(e.ClickedItem.Name == "cpy"))
      return;
    Clipboard.SetText(this.lstLicenses.SelectedItems[0].SubItems[0].Text);
  }

  /// <summary>
  /// Creates one card per unit of itemsLimit, numbered (index &lt;&lt; 17) + lNum, skipping numbers
  /// that already exist. For example, lNum 5 with itemsLimit 2 gives 131077 and 262149.
  /// </summary>
  private void AddVirtualCards(LicenseData ld)
  {
    if (ld.aNum != 9)
      return;
    for (int index = 1; index <= ld.itemsLimit; ++index)
    {
      int shiftedIndex = index << 17;
      int cardNumber = shiftedIndex + ld.lNum;
      ActivatedMobileCard instance = new ActivatedMobileCard();
      instance.MobileCard = cardNumber.ToString().Trim();
      if (!FentevoObjectCollection<ActivatedMobileCard>.GetAll().Exists((Predicate<ActivatedMobileCard>) (amc => amc.MobileCard == instance.MobileCard)))
        FentevoObjectCollection<ActivatedMobileCard>.Save(instance);
    }
  }

  private void RemoveVirtualCards(LicenseData ld)
  {
    foreach (ActivatedMobileCard card in FentevoObjectCollection<ActivatedMobileCard>.GetAll())
    {
      // A card is removed when its number's low 14 bits (mask 16383) equal lNum. For example,
      // 131077 & 16383 = 5 matches lNum 5.
      if ((System.Convert.ToInt32(card.MobileCard) & 16383) == ld.lNum)
        FentevoObjectCollection<ActivatedMobileCard>.Delete(card, true);
    }
  }

  /// <summary>
  /// Disabling the whole form as well as the buttons blocks other input while a handler runs.
  /// </summary>
  private void disableButtons()
  {
    this.btnAddLicense.Enabled = false;
    this.btnDeleteLicense.Enabled = false;
    this.btnOnlineActivation.Enabled = false;
    this.btnManualActivation.Enabled = false;
    this.btnOnlineDeactivate.Enabled = false;
    this.btnManualDeactivate.Enabled = false;
    this.btnSave.Enabled = false;
    this.Enabled = false;
    this.Cursor = Cursors.WaitCursor;
  }

  /// <summary>
  /// Delete and Add are re-enabled unconditionally, while the activation buttons follow canActivate
  /// from the most recent LoadLicenses.
  /// </summary>
  private void enableButtons()
  {
    this.btnAddLicense.Enabled = true;
    this.btnDeleteLicense.Enabled = true;
    this.btnOnlineActivation.Enabled = this.canActivate;
    this.btnManualActivation.Enabled = this.canActivate;
    this.btnOnlineDeactivate.Enabled = this.canActivate;
    this.btnManualDeactivate.Enabled = this.canActivate;
    this.btnSave.Enabled = true;
    this.Enabled = true;
    this.Cursor = Cursors.Default;
  }

  /// <summary>
  /// Builds an upgrade request with the company fields, the system GUID and each license's
  /// activation status. It serializes the request to XML, encrypts the UTF-8 bytes with AES, and
  /// appends the Base64 text between start and end marker lines. It always returns true.
  /// </summary>
  private bool GetV10UpgradeData(ref List<string> encodedUpgradeData)
  {
    UpgradeRequestData upgradeRequestData = new UpgradeRequestData();
    upgradeRequestData.Action = UpgradeRequestActions.Activate;
    upgradeRequestData.CompanyName = this.txtCompany.Text;
    upgradeRequestData.ContactEmail = this.txtContact.Text;
    upgradeRequestData.Country = this.ddlCountry.SelectedItem.ToString();
    upgradeRequestData.CountryIndex = this.ddlCountry.SelectedIndex;
    upgradeRequestData.SystemGUID = CodeksConfigManager.SystemGUID;
    foreach (LicenseData allLicense in CodeksConfigManager.allLicenses)
    {
      UpgradeRequestLicenseStatuses status = allLicense.isActivated ? UpgradeRequestLicenseStatuses.activated : UpgradeRequestLicenseStatuses.NotActivated;
      upgradeRequestData.Licenses.Add(new UpgradeRequestLicenseItem(allLicense.serial, status));
    }
    // Placeholder key material; the real AES key and IV must be supplied here.
    byte[] Key = new byte[32 /*0x20*/];
    byte[] IV = new byte[16 /*0x10*/];
    encodedUpgradeData.Add("----- Data start -----");
    using (StringWriter stringWriter = new StringWriter())
    {
      using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create((TextWriter) stringWriter))
      {
        // The XmlSerializer is given an empty default namespace, and the writer is flushed so the
        // StringWriter holds the complete XML before it is read.
        new XmlSerializer(typeof (UpgradeRequestData), "").Serialize(xmlWriter, (object) upgradeRequestData);
        xmlWriter.Flush();
        string xml = stringWriter.GetStringBuilder().ToString();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(xml);
        byte[] encrypted = Crypto.JEncryptAES(bytes, Key, IV);
        string base64String;
        // The Base64 text is cut into 64-character lines with the remainder last. For example, 150
        // characters become lines of 64, 64 and 22; exactly 64 characters become one line.
        for (base64String = System.Convert.ToBase64String(encrypted); base64String.Length > 64 /*0x40*/; base64String = base64String.Remove(0, 64 /*0x40*/))
          encodedUpgradeData.Add(base64String.Substring(0, 64 /*0x40*/));
        if (base64String.Length > 0)
          encodedUpgradeData.Add(base64String);
      }
    }
    encodedUpgradeData.Add("----- Data end -----");
    return true;
  }

  /// <summary>
  /// Refuses to run unless the required fields pass and every license is activated. It then lays
  /// out a one-column worksheet with the header data, the license list, a notice and the encrypted
  /// block. The sheet is saved as PDF in the reports folder and opened.
  /// </summary>
  private void btnPrintUpgradeRequest_Click(object sender, EventArgs e)
  {
    if (!this.checkRequiredFields())
      return;
    foreach (LicenseData allLicense in CodeksConfigManager.allLicenses)
    {
      if (!allLicense.isActivated)
      {
        MessageBox.Show(TranslationManager.Translate("csm_plase_Activate", "Please activate license: " + allLicense.serial, this.language), TranslationManager.Translate("csm_warning", "Warning", this.language));
        return;
      }
    }
    try
    {
      string path = JDirectory.SafePathCombine(CodeksConfigManager.GeneratedReportsDirectory, "ServiceManager/");
      if (!Directory.Exists(path))
        Directory.CreateDirectory(path);
      List<string> encodedUpgradeData = new List<string>();
      if (!this.GetV10UpgradeData(ref encodedUpgradeData))
      {
        log.LogMessage(Fentevo.FentevoLib.Logger.Message.Error, "GetV10UpgradeData failed", "", nameof (btnPrintUpgradeRequest_Click), (Exception) null, -1);
        return;
      }
      string reportName = "UpgradeRequestReport";
      ExcelFile excelFile = new ExcelFile();
      ExcelWorksheet worksheet = excelFile.Worksheets.Add(reportName);
      worksheet.Cells.Style.WrapText = true;
      worksheet.PrintOptions.PrintGridlines = false;
      double printableWidth = worksheet.PrintOptions.PageWidth - worksheet.PrintOptions.LeftMargin - worksheet.PrintOptions.RightMargin;
      // The single column is set to the printable page width, converted from inches into the
      // spreadsheet's character-width units, so wrapped text fills the page.
      int columnWidth = (int) LengthUnitConverter.Convert(printableWidth, LengthUnit.Inch, LengthUnit.ZeroCharacterWidth256thPart);
      worksheet.Columns[0].Width = columnWidth;
      int row = 0;
      int col = 0;
      ExcelCell dateCell = worksheet.Cells[row, col];
      dateCell.Value = (object) DateTime.Today.ToShortDateString();
      dateCell.Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
      ++row;
      ExcelCell titleCell = worksheet.Cells[row, col];
      titleCell.Value = (object) "Codeks V10 upgrade request";
      titleCell.Style.Font.Size = 396;
      ++row;
      row += 2;
      ExcelCell companyCell = worksheet.Cells[row, col];
      companyCell.Value = (object) this.txtCompany.Text;
      ++row;
      ExcelCell contactCell = worksheet.Cells[row, col];
      contactCell.Value = (object) this.txtContact.Text;
      ++row;
      ExcelCell countryCell = worksheet.Cells[row, col];
      countryCell.Value = this.ddlCountry.SelectedItem;
      row += 2;
      ExcelCell guidCell = worksheet.Cells[row, col];
      guidCell.Value = (object) ("Codeks system GUID:\t" + CodeksConfigManager.SystemGUID);
      row += 2;
      foreach (LicenseData allLicense in CodeksConfigManager.allLicenses)
      {
        worksheet.Cells[row, col].Value = (object) (allLicense.serial + " " + TranslationManager.Translate(allLicense.appName, allLicense.appName, this.language));
        ++row;
      }
      ++row;
      // When the license list pushes the notice past row 22, a horizontal page break is added at
      // the notice's row.
      if (row > 22)
        worksheet.HorizontalPageBreaks.Add(row);
      string notice = "The data below is used for upgrading Codeks licence to V10. By upgrading you agree to license terms of V10.";
      ExcelCell noticeCell = worksheet.Cells[row, col];
      noticeCell.Value = (object) notice;
      ++row;
      ++row;
      int dataStartRow = row;
      foreach (string line in encodedUpgradeData)
      {
        worksheet.Cells[row, col].Value = (object) line;
        ++row;
      }
      // The encrypted lines are framed by a thin black outside border and set in Courier New.
      CellRange absolute = worksheet.Cells.GetSubrangeAbsolute(dataStartRow, col, row - 1, col);
      absolute.Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
      absolute.Style.Font.Name = "Courier New";
      // The name combines the report name, the year, the month (not zero-padded) and a GUID
      // without dashes. The .pdf extension makes Save write the sheet as PDF.
      string fileName = reportName + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + Guid.NewGuid().ToString("N") + ".pdf";
      string filePath = JDirectory.SafePathCombine(path, fileName);
      try
      {
        excelFile.Save(filePath);
      }
      catch (Exception ex)
      {
        log.LogMessage(Fentevo.FentevoLib.Logger.Message.Error, "Error saving report for upgrade request", "", nameof (btnPrintUpgradeRequest_Click), ex, -1);
        throw;
      }
      // Explorer opens with the file selected, and the file is also opened with its associated
      // application.
      Process.Start("explorer.exe", $"/select,\"{filePath}\"");
      Process.Start(new ProcessStartInfo(filePath)
      {
        UseShellExecute = true
      });
    }
    catch (Exception ex)
    {
      log.LogMessage(Fentevo.FentevoLib.Logger.Message.Error, "Error creating report for upgrade request", "", nameof (btnPrintUpgradeRequest_Click), ex, -1);
      throw;
    }
  }

  /// <summary>
  /// Shows the data-usage statement that the terms checkbox refers to. Reading it does not tick the
  /// checkbox.
  /// </summary>
  private void lblTerms_Click(object sender, EventArgs e)
  {
    string caption = TranslationManager.Translate("csm_data_permission_caption", "Permission to use your submitted information", this.language);
    string text = $"The information of Codeks software license owners is stored in our Fentevo database. The data will be stored throughout the production and lifetime of the Codeks software{Environment.NewLine}{Environment.NewLine}We will only use the provided email(contact) information to contact you in case of serious errors or problems with your Codeks license codes. We recommend you submit contact information which will not change in the future and will always be available to receive urgent notifications(non - personal contact information, e.g.info@vendor.example){Environment.NewLine}{Environment.NewLine}For more information, you can contact us at support@vendor.example.We will treat your information with respect. You can find our privacy policy at https://vendor.example/en/support/privacy-policy/";
    string message = TranslationManager.Translate("csm_data_permission_text", text, this.language);
    MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  /// <summary>
  /// Builds the designer layout: the company panel docked at the top, the button panel on the
  /// right, and the license list filling the rest. The list is set to single selection, which the
  /// handlers rely on when they read SelectedItems[0]. This method also wires every event handler
  /// of the form.
  /// </summary>
  private void InitializeComponent()
  {
    this.plCompanyData = new Panel();
    this.lblUpdatesExpiryDateValue = new Label();
    this.lblUpdatesExpiryDate = new Label();
    this.lblTerms = new LinkLabel();
    this.ckbTerms = new CheckBox();
    this.btnSave = new Button();
    this.ddlCountry = new ComboBox();
    this.txtContact = new TextBox();
    this.txtCompany = new TextBox();
    this.lblCountry = new Label();
    this.lblContact = new Label();
    this.lblCompany = new Label();
    this.pnlButtons = new Panel();
    this.btnPrintUpgradeRequest = new Button();
    this.btnAddLicense = new Button();
    this.btnManualDeactivate = new Button();
    this.btnOnlineDeactivate = new Button();
    this.btnManualActivation = new Button();
    this.btnOnlineActivation = new Button();
    this.btnDeleteLicense = new Button();
    this.pnlLicenses = new Panel();
    this.lstLicenses = new ListView();
    this.colLicense = new ColumnHeader();
    this.colApplication = new ColumnHeader();
    this.colDaysLeft = new ColumnHeader();
    this.colVersion = new ColumnHeader();
    this.colActivated = new ColumnHeader();
    this.plCompanyData.SuspendLayout();
    this.pnlButtons.SuspendLayout();
    this.pnlLicenses.SuspendLayout();
    this.SuspendLayout();
    this.plCompanyData.Controls.Add((Control) this.lblUpdatesExpiryDateValue);
    this.plCompanyData.Controls.Add((Control) this.lblUpdatesExpiryDate);
    this.plCompanyData.Controls.Add((Control) this.lblTerms);
    this.plCompanyData.Controls.Add((Control) this.ckbTerms);
    this.plCompanyData.Controls.Add((Control) this.btnSave);
    this.plCompanyData.Controls.Add((Control) this.ddlCountry);
    this.plCompanyData.Controls.Add((Control) this.txtContact);
    this.plCompanyData.Controls.Add((Control) this.txtCompany);
    this.plCompanyData.Controls.Add((Control) this.lblCountry);
    this.plCompanyData.Controls.Add((Control) this.lblContact);
    this.plCompanyData.Controls.Add((Control) this.lblCompany);
    this.plCompanyData.Dock = DockStyle.Top;
    this.plCompanyData.Location = new Point(0, 0);
    this.plCompanyData.Name = "plCompanyData";
    this.plCompanyData.Size = new Size(734, 156);
    this.plCompanyData.TabIndex = 0;
    this.lblUpdatesExpiryDateValue.AutoSize = true;
    this.lblUpdatesExpiryDateValue.Font = new Font("Microsoft Sans Serif", 11.25f, FontStyle.Regular, GraphicsUnit.Point, (byte) 238);
    this.lblUpdatesExpiryDateValue.Location = new Point(180, 116);
    this.lblUpdatesExpiryDateValue.Name = "lblUpdatesExpiryDateValue";
    this.lblUpdatesExpiryDateValue.Size = new Size(80, 18);
    this.lblUpdatesExpiryDateValue.TabIndex = 10;
    this.lblUpdatesExpiryDateValue.Text = "01.01.0001";
    this.lblUpdatesExpiryDate.AutoSize = true;
    this.lblUpdatesExpiryDate.Location = new Point(12, 121);
    this.lblUpdatesExpiryDate.Name = "lblUpdatesExpiryDate";
    this.lblUpdatesExpiryDate.Size = new Size(141, 13);
    this.lblUpdatesExpiryDate.TabIndex = 9;
    this.lblUpdatesExpiryDate.Text = "Updates License expiry date";
    this.lblTerms.AutoSize = true;
    this.lblTerms.Location = new Point(333, 86);
    this.lblTerms.Name = "lblTerms";
    this.lblTerms.Size = new Size(88, 13);
    this.lblTerms.TabIndex = 8;
    this.lblTerms.TabStop = true;
    this.lblTerms.Text = "csm_data_usage";
    this.lblTerms.Click += new EventHandler(this.lblTerms_Click);
    this.ckbTerms.AutoSize = true;
    this.ckbTerms.Location = new Point(157, 85);
    this.ckbTerms.Name = "ckbTerms";
    this.ckbTerms.Size = new Size(140, 17);
    this.ckbTerms.TabIndex = 7;
    this.ckbTerms.Text = "csm_data_usage_agree";
    this.ckbTerms.UseVisualStyleBackColor = true;
    this.btnSave.Location = new Point(519, 4);
    this.btnSave.Name = "btnSave";
    this.btnSave.Size = new Size(135, 23);
    this.btnSave.TabIndex = 6;
    this.btnSave.Text = "Save";
    this.btnSave.UseVisualStyleBackColor = true;
    this.btnSave.Click += new EventHandler(this.btnSave_Click);
    this.ddlCountry.DropDownStyle = ComboBoxStyle.DropDownList;
    this.ddlCountry.FormattingEnabled = true;
    this.ddlCountry.Location = new Point(157, 58);
    this.ddlCountry.Name = "ddlCountry";
    this.ddlCountry.Size = new Size(303, 21);
    this.ddlCountry.TabIndex = 5;
    this.txtContact.Location = new Point(157, 32);
    this.txtContact.Name = "txtContact";
    this.txtContact.Size = new Size(303, 20);
    this.txtContact.TabIndex = 4;
    this.txtCompany.Location = new Point(157, 6);
    this.txtCompany.Name = "txtCompany";
    this.txtCompany.Size = new Size(303, 20);
    this.txtCompany.TabIndex = 3;
    this.lblCountry.AutoSize = true;
    this.lblCountry.Location = new Point(12, 56);
    this.lblCountry.Name = "lblCountry";
    this.lblCountry.Size = new Size(43, 13);
    this.lblCountry.TabIndex = 2;
    this.lblCountry.Text = "Country";
    this.lblContact.AutoSize = true;
    this.lblContact.Location = new Point(12, 35);
    this.lblContact.Name = "lblContact";
    this.lblContact.Size = new Size(121, 13);
    this.lblContact.TabIndex = 1;
    this.lblContact.Text = "E-mail or contact person";
    this.lblCompany.AutoSize = true;
    this.lblCompany.Location = new Point(12, 9);
    this.lblCompany.Name = "lblCompany";
    this.lblCompany.Size = new Size(51, 13);
    this.lblCompany.TabIndex = 0;
    this.lblCompany.Text = "Company";
    this.pnlButtons.Controls.Add((Control) this.btnPrintUpgradeRequest);
    this.pnlButtons.Controls.Add((Control) this.btnAddLicense);
    this.pnlButtons.Controls.Add((Control) this.btnManualDeactivate);
    this.pnlButtons.Controls.Add((Control) this.btnOnlineDeactivate);
    this.pnlButtons.Controls.Add((Control) this.btnManualActivation);
    this.pnlButtons.Controls.Add((Control) this.btnOnlineActivation);
    this.pnlButtons.Controls.Add((Control) this.btnDeleteLicense);
    this.pnlButtons.Dock = DockStyle.Right;
    this.pnlButtons.Location = new Point(590, 156);
    this.pnlButtons.Name = "pnlButtons";
    this.pnlButtons.Size = new Size(144, 255);
    this.pnlButtons.TabIndex = 2;
    this.btnPrintUpgradeRequest.Location = new Point(6, 220);
    this.btnPrintUpgradeRequest.Name = "btnPrintUpgradeRequest";
    this.btnPrintUpgradeRequest.Size = new Size(135, 23);
    this.btnPrintUpgradeRequest.TabIndex = 10;
    this.btnPrintUpgradeRequest.Text = "Print upgrade request";
    this.btnPrintUpgradeRequest.UseVisualStyleBackColor = true;
    this.btnPrintUpgradeRequest.Click += new EventHandler(this.btnPrintUpgradeRequest_Click);
    this.btnAddLicense.BackColor = SystemColors.Control;
    this.btnAddLicense.Location = new Point(6, 6);
    this.btnAddLicense.Name = "btnAddLicense";
    this.btnAddLicense.Size = new Size(135, 23);
    this.btnAddLicense.TabIndex = 8;
    this.btnAddLicense.Text = "Add License code";
    this.btnAddLicense.UseVisualStyleBackColor = true;
    this.btnAddLicense.Click += new EventHandler(this.btnAddLicense_Click);
    this.btnManualDeactivate.Location = new Point(6, 186);
    this.btnManualDeactivate.Name = "btnManualDeactivate";
    this.btnManualDeactivate.Size = new Size(135, 23);
    this.btnManualDeactivate.TabIndex = 5;
    this.btnManualDeactivate.Text = "Manual deactivation";
    this.btnManualDeactivate.UseVisualStyleBackColor = true;
    this.btnManualDeactivate.Click += new EventHandler(this.btnManualDeactivate_Click);
    this.btnOnlineDeactivate.Location = new Point(6, 157);
    this.btnOnlineDeactivate.Name = "btnOnlineDeactivate";
    this.btnOnlineDeactivate.Size = new Size(135, 23);
    this.btnOnlineDeactivate.TabIndex = 4;
    this.btnOnlineDeactivate.Text = "Online deactivation";
    this.btnOnlineDeactivate.UseVisualStyleBackColor = true;
    this.btnOnlineDeactivate.Click += new EventHandler(this.btnOnlineDeactivate_Click);
    this.btnManualActivation.Location = new Point(6, 114);
    this.btnManualActivation.Name = "btnManualActivation";
    this.btnManualActivation.Size = new Size(135, 23);
    this.btnManualActivation.TabIndex = 3;
    this.btnManualActivation.Text = "Manual activation";
    this.btnManualActivation.UseVisualStyleBackColor = true;
    this.btnManualActivation.Click += new EventHandler(this.btnManualActivation_Click);
    this.btnOnlineActivation.Location = new Point(6, 85);
    this.btnOnlineActivation.Name = "btnOnlineActivation";
    this.btnOnlineActivation.Size = new Size(135, 23);
    this.btnOnlineActivation.TabIndex = 2;
    this.btnOnlineActivation.Text = "Online activation";
    this.btnOnlineActivation.UseVisualStyleBackColor = true;
    this.btnOnlineActivation.Click += new EventHandler(this.btnOnlineActivation_Click);
    this.btnDeleteLicense.Location = new Point(6, 47);
    this.btnDeleteLicense.Name = "btnDeleteLicense";
    this.btnDeleteLicense.Size = new Size(135, 23);
    this.btnDeleteLicense.TabIndex = 1;
    this.btnDeleteLicense.Text = "Delete License code";
    this.btnDeleteLicense.UseVisualStyleBackColor = true;
    this.btnDeleteLicense.Click += new EventHandler(this.btnDeleteLicense_Click);
    this.pnlLicenses.Controls.Add((Control) this.lstLicenses);
    this.pnlLicenses.Dock = DockStyle.Fill;
    this.pnlLicenses.Location = new Point(0, 156);
    this.pnlLicenses.Name = "pnlLicenses";
    this.pnlLicenses.Size = new Size(590, 255);
    this.pnlLicenses.TabIndex = 3;
    this.lstLicenses.Columns.AddRange(new ColumnHeader[5]
    {
      this.colLicense,
      this.colApplication,
      this.colDaysLeft,
      this.colVersion,
      this.colActivated
    });
    this.lstLicenses.Dock = DockStyle.Fill;
    this.lstLicenses.FullRowSelect = true;
    this.lstLicenses.GridLines = true;
    this.lstLicenses.Location = new Point(0, 0);
    this.lstLicenses.MultiSelect = false;
    this.lstLicenses.Name = "lstLicenses";
    this.lstLicenses.Size = new Size(590, 255);
    this.lstLicenses.TabIndex = 3;
    this.lstLicenses.UseCompatibleStateImageBehavior = false;
    this.lstLicenses.View = System.Windows.Forms.View.Details;
    this.lstLicenses.MouseClick += new MouseEventHandler(this.lstLicenses_MouseClick);
    this.lstLicenses.MouseDoubleClick += new MouseEventHandler(this.lstLicenses_MouseDoubleClick);
    this.colLicense.Text = "License";
    this.colLicense.Width = 232;
    this.colApplication.Text = "Application";
    this.colApplication.Width = 195;
    this.colDaysLeft.Text = "Days left";
    this.colDaysLeft.Width = 71;
    this.colVersion.Text = "Version";
    this.colVersion.Width = 42;
    this.colActivated.Text = "Activated";
    this.colActivated.Width = 40;
    this.AutoScaleDimensions = new SizeF(6f, 13f);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.ClientSize = new Size(734, 411);
    this.Controls.Add((Control) this.pnlLicenses);
    this.Controls.Add((Control) this.pnlButtons);
    this.Controls.Add((Control) this.plCompanyData);
    this.Font = new Font("Microsoft Sans Serif", 8.25f);
    this.FormBorderStyle = FormBorderStyle.FixedDialog;
    this.MaximumSize = new Size(750, 520);
    this.MinimumSize = new Size(750, 450);
    this.Name = nameof (LicensesListForm);
    this.Text = "License Manager";
    this.FormClosing += new FormClosingEventHandler(this.LicensesListForm_FormClosing);
    this.Shown += new EventHandler(this.LicensesListForm_Shown);
    this.plCompanyData.ResumeLayout(false);
    this.plCompanyData.PerformLayout();
    this.pnlButtons.ResumeLayout(false);
    this.pnlLicenses.ResumeLayout(false);
    this.ResumeLayout(false);
  }
}

/*
 * Lets an administrator manage the crypto keys stored in the file at
 * CodeksConfigManager.GetCryptoKeyFileLocation(): it lists them in a grid filtered by the selected
 * tab, generates, imports, exports and deletes keys, changes a key's status, and switches two
 * settings that put keys into use. LoadAllKeys is the hub. The Shown event, tab changes and every
 * action that changes the stored keys call it, and it rebuilds allKeys, the grid, the detail box
 * and the three tab summaries from the file. The handlers share allKeys and selectedKey, so they
 * depend on a load having filled allKeys first. Each action is logged and recorded as a trace
 * against the administrator, and settings and trace writes are wrapped in LockManager read or
 * write locks. Turning card key changing on or off also rewrites the per-card key status in the
 * Users and UserCards tables.
 */
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.CustomCryptoKeys;
using Fentevo.CustomComponents.InputMessageBox;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using log4net;
using System;
using Fentevo.DomainMapper;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Fentevo.DAL;

namespace CodeksServiceManager
{
    public partial class frmCustomV9CommKeys : Form
    {
        /// <summary>
        /// Shared log4net logger; CreateTrace writes every trace message here as well as to the
        /// trace table.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(typeof(frmCustomV9CommKeys));

        /// <summary>
        /// Its Id is stored as the acting operator in every trace record CreateTrace writes.
        /// </summary>
        private Administrator administrator = null;
        /// <summary>
        /// Last list read from the key file by LoadAllKeys. GenerateKey changes the status of these
        /// objects in place and saves them, and the checkbox handlers count keys in it to validate
        /// their preconditions.
        /// </summary>
        private List<FentevoCryptoKey> allKeys = null;
        /// <summary>
        /// Key shown in the detail box; it is the object stored in the grid row's Tag, so saving it
        /// writes that same instance. It is null when the grid is empty, which disables the edit
        /// controls.
        /// </summary>
        private FentevoCryptoKey selectedKey = null;

        /// <summary>
        /// Passed to the protocol card status window opened from the 3PRO tab.
        /// </summary>
        private string language = "en";

        /// <summary>
        /// Builds the form, fills the type and status combos and stores the operator; no key data
        /// is read until the Shown event.
        /// </summary>
        public frmCustomV9CommKeys(Administrator administratorParam, string languageParam)
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterScreen;

            // Items are added in Enum.GetValues order. btnSaveCryptoKey_Click turns the status
            // combo's index straight back into a KeyStatus, so this order must be kept.
            foreach (KeyTypes type in Enum.GetValues(typeof(KeyTypes)).Cast<KeyTypes>())
                cmbCryptoKeyType.Items.Add(type);

            foreach (KeyStatus status in Enum.GetValues(typeof(KeyStatus)).Cast<KeyStatus>())
                cmbCryptoKeyStatus.Items.Add(status);

            administrator = administratorParam;

            // The parameter is trimmed and then replaced by the DefaultLanguage setting read under
            // a read lock, with "en" passed as the default, so the setting decides the final
            // value.
            language = languageParam;
            language = language.Trim();
            using (LockManager.Locker.ReadLock())
            {
                language = SettingsRepository.GetValue("DefaultLanguage", "en");
            }
        }

        #region Trace

        /// <summary>
        /// Records an operator action twice: as an info line in the log and as a trace row tied to
        /// this administrator. The row is written under the write lock because the trace table is
        /// shared with other writers.
        /// </summary>
        private void CreateTrace(ServiceIds serviceId, TraceAction action, string message = null)
        {
            // A null or empty message logs only the service id, without a trailing colon.
            if (string.IsNullOrEmpty(message))
            {
                log.Info($"{serviceId.ToString()}");
            }
            else
            {
                log.Info($"{serviceId.ToString()}: {message}");
            }

            using (LockManager.Locker.WriteLock())
            {
                TraceRepository.CreateTrace(
                    administrator.Id,
                    UserId: 0,
                    ServiceCallerTypes.Operator,
                    serviceId,
                    action,
                    typeof(Communication),
                    0,
                    message);
            }
        }

        #endregion Trace

        #region Form events

        /// <summary>
        /// Keys are loaded on Shown, not in the constructor, so the grid and tabs exist and are
        /// laid out before rows are added.
        /// </summary>
        private void frmCustomV9CommKeys_Shown(object sender, EventArgs e)
        {
            LoadAllKeys();
        }

        #endregion Form events

        #region Load keys

        /// <summary>
        /// Rebuilds all key views from the file. It is the only place allKeys is replaced, and it
        /// resets selectedKey so a stale instance is never edited after a reload.
        /// </summary>
        private void LoadAllKeys()
        {
            allKeys = KeysHandling.GetAllKeys(CodeksConfigManager.GetCryptoKeyFileLocation());

            // Rows are cleared before selectedKey is reset. Clearing can raise CurrentCellChanged,
            // which only acts while a current row exists.
            dgvCryptoKeys.Rows.Clear();

            selectedKey = null;
            ClearCryptoKeyControls();

            KeyTypes keyTypesFilter;

            // Tab positions map to key types: 0 is V9 communication, 1 is the 3PRO card key, 2 is
            // the third party key. Any other index filters on Undefined, so only the Lockart keys
            // added below would be listed.
            switch (tabControlKeys.SelectedIndex)
            {
                case 0:
                    keyTypesFilter = KeyTypes.V9CommKey;
                    break;

                case 1:
                    keyTypesFilter = KeyTypes.Fentevo3ProKey;
                    break;

                case 2:
                    keyTypesFilter = KeyTypes.ThirdPartyKey;
                    break;

                default:
                    keyTypesFilter = KeyTypes.Undefined;
                    break;
            }

            // Both Lockart key types are listed on every tab, beside the type that belongs to the
            // tab.
            var filteredKeys = allKeys.FindAll(k => k.Type == keyTypesFilter || k.Type == KeyTypes.DistributorLockartKey || k.Type == KeyTypes.LockartKey);
            if (filteredKeys.Count > 0)
            {
                foreach (var key in filteredKeys)
                {
                    // Each row keeps its key object in Tag. The selection handlers read the key
                    // back from there instead of searching allKeys.
                    var n = dgvCryptoKeys.Rows.Add(key.Name, key.Type, key.Status);
                    dgvCryptoKeys.Rows[n].Tag = key;
                }

                // Setting the current cell can raise CurrentCellChanged, and that handler also
                // displays row 0. The lines after it set the same key explicitly, so the first key
                // shows either way.
                dgvCryptoKeys.CurrentCell = dgvCryptoKeys[0, 0];
                selectedKey = filteredKeys[0];
                DisplayCryptoKey(filteredKeys[0]);
            }

            // The three tab summaries are refreshed on each load, whichever tab is showing, so
            // switching tabs never shows stale current-key names.
            LoadCustomV9Key();
            LoadFentevo3ProKey();
            LoadThirdPartyKey();

            // Runs after the tab loads because the enabled state depends on checkbox values that
            // LoadCustomV9Key and LoadFentevo3ProKey have just set from settings.
            RefreshCryptoKeyControls();

            CreateTrace(ServiceIds.CustomCryptoKeys, TraceAction.View);
        }

        /// <summary>
        /// Linear scan of allKeys that returns the first key matching both type and status in file
        /// order, or null if none matches. If several match, only the first is returned.
        /// </summary>
        private FentevoCryptoKey? GetCryptoKey(KeyTypes type, KeyStatus status)
        {
            foreach (var key in allKeys)
            {
                if (key.Type == type && key.Status == status) return key;
            }

            return null;
        }

        /// <summary>
        /// Fills the detail box for one key. Clearing first means a null key leaves the box blank
        /// rather than showing the previous key.
        /// </summary>
        private void DisplayCryptoKey(FentevoCryptoKey key)
        {
            ClearCryptoKeyControls();

            if (key != null)
            {
                txtCustomKeyName.Text = key.Name;
                // The "s" format is the sortable yyyy-MM-ddTHH:mm:ss form; every generation time
                // on this form uses it.
                txtCustomKeyDate.Text = key.TimeCreated.ToString("s");
                cmbCryptoKeyType.SelectedItem = key.Type;
                cmbCryptoKeyStatus.SelectedItem = key.Status;
            }

            RefreshCryptoKeyControls();
        }

        private void ClearCryptoKeyControls()
        {
            txtCustomKeyName.Text = string.Empty;
            txtCustomKeyDate.Text = string.Empty;
            // An index of -1 leaves the combo with no selected item.
            cmbCryptoKeyType.SelectedIndex = -1;
            cmbCryptoKeyStatus.SelectedIndex = -1;
        }

        /// <summary>
        /// Decides whether the selected key's status can be saved or the key deleted. V9 and 3PRO
        /// keys are locked while their use switch is on, so the key in use cannot be changed
        /// underneath it. Third party and Lockart keys are always editable, and no selection or any
        /// other type disables editing.
        /// </summary>
        private void RefreshCryptoKeyControls()
        {
            bool controlsEnabled;
            switch (selectedKey?.Type)
            {
                case KeyTypes.V9CommKey:
                    controlsEnabled = !ckbEnableCustomV9CommKey.Checked;
                    break;

                case KeyTypes.Fentevo3ProKey:
                    controlsEnabled = !ckbChange3ProKeyOnCard.Checked;
                    break;

                case KeyTypes.ThirdPartyKey:
                case KeyTypes.DistributorLockartKey:
                case KeyTypes.LockartKey:
                    controlsEnabled = true;
                    break;

                default:
                    controlsEnabled = false;
                    break;
            }

            cmbCryptoKeyStatus.Enabled = controlsEnabled;
            btnSaveCryptoKey.Enabled = controlsEnabled;
            btnDeleteCryptoKey.Enabled = controlsEnabled;
        }

        #endregion Load keys

        #region V9 communication key

        /// <summary>
        /// Shows the V9 tab state: the UseCustomV9CommKey setting (read as false if absent from the
        /// passed default) and the name and time of the current V9 key, or blanks if there is none.
        /// </summary>
        private void LoadCustomV9Key()
        {
            using (LockManager.Locker.ReadLock())
            {
                // Set through the helper so that loading the stored value does not run the checked
                // handler, which would validate again and write the setting back.
                SetEnableCustomV9CommKey(SettingsRepository.GetValue("UseCustomV9CommKey", false));
                RefreshCustomV9CommKeyControls();
            }

            txtCurrentV9CommKey.Text = "";
            txtCurrentV9CommKeyDate.Text = "";
            FentevoCryptoKey keyCurrent = GetCryptoKey(KeyTypes.V9CommKey, KeyStatus.CurrentKey);
            if (keyCurrent != null)
            {
                txtCurrentV9CommKey.Text = keyCurrent.Name;
                txtCurrentV9CommKeyDate.Text = keyCurrent.TimeCreated.ToString("s");
            }
        }

        /// <summary>
        /// Same pattern for the 3PRO tab, and also shows how many cards are in each key change
        /// state according to UsersRepository.GetProtocolCardStatusCount.
        /// </summary>
        private void LoadFentevo3ProKey()
        {
            using (LockManager.Locker.ReadLock())
            {
                SetChange3ProKeyOnCard(SettingsRepository.GetValue("Change3ProKeyOnCard", false));
                Refresh3ProKeyControls();

                var count = UsersRepository.GetProtocolCardStatusCount();
                txtFentevo3ProKeyStatusUndefined.Text = count.Undefined.ToString();
                txtFentevo3ProKeyStatusPending.Text = count.Pending.ToString();
                txtFentevo3ProKeyStatusChanged.Text = count.Changed.ToString();
                txtFentevo3ProKeyStatusCanceled.Text = count.Canceled.ToString();
                txtFentevo3ProKeyStatusError.Text = count.Error.ToString();
            }

            txtFentevo3ProKeyName.Text = "";
            txtFentevo3ProGenerationTime.Text = "";
            var keyCurrent = GetCryptoKey(KeyTypes.Fentevo3ProKey, KeyStatus.CurrentKey);
            if (keyCurrent != null)
            {
                txtFentevo3ProKeyName.Text = keyCurrent.Name;
                txtFentevo3ProGenerationTime.Text = keyCurrent.TimeCreated.ToString("s");
            }
        }

        /// <summary>
        /// The third party tab has no use switch, so only the current key's name and time are
        /// shown.
        /// </summary>
        private void LoadThirdPartyKey()
        {
            txtThirdPartyKeyName.Text = "";
            txtThirdPartyGenerationTime.Text = "";
            var keyCurrent = GetCryptoKey(KeyTypes.ThirdPartyKey, KeyStatus.CurrentKey);
            if (keyCurrent != null)
            {
                txtThirdPartyKeyName.Text = keyCurrent.Name;
                txtThirdPartyGenerationTime.Text = keyCurrent.TimeCreated.ToString("s");
            }
        }

        #endregion V9 communication key

        #region Button events

        private void btnGenerateV9CommKey_Click(object sender, System.EventArgs e)
        {
            GenerateKey(KeyTypes.V9CommKey, manual: false);
        }

        private void btnGenerateFentevo3ProKey_Click(object sender, EventArgs e)
        {
            GenerateKey(KeyTypes.Fentevo3ProKey, manual: false);
        }

        private void btnGenerateThirdPartyKey_Click(object sender, EventArgs e)
        {
            GenerateKey(KeyTypes.ThirdPartyKey, manual: true);
        }

        #endregion Button events

        #region Generate new key

        /// <summary>
        /// Creates a new current key of the given type after asking for its name. With manual set
        /// it also asks for hex key bytes; otherwise it draws 32 random bytes. Existing keys of
        /// that type are rotated down one step before the new key is saved, and the form is then
        /// reloaded.
        /// </summary>
        private void GenerateKey(KeyTypes type, bool manual)
        {
            // The proposed name is the type name followed by today's date in yyyy-MM-dd form,
            // which is the first ten characters of the sortable "s" format.
            var keyName = $"{type.ToString()} {DateTime.Today.ToString("s").Substring(0, 10)}";
            byte[] keyBytes = null;

            using ( var inputForm = new InputMessageBoxForm($"Generate new {type.ToString()}",
                                                     "Enter new key name:",
                                                     string.Empty,
                                                     keyName))
            {
                // Cancelling either dialog returns before any key is changed, so the rotation
                // below runs only once all input is accepted.
                if (inputForm.ShowDialog() != DialogResult.OK)
                    return;
                keyName = inputForm.inputText.Trim();
            }

            if (manual)
            {
                using (var inputForm = new InputMessageBoxForm($"Generate new {type.ToString()}",
                                                     "Enter new key (HEX, max. 16 bytes):",
                                                     string.Empty,
                                                     string.Empty))
                {
                    if (inputForm.ShowDialog() != DialogResult.OK)
                        return;
                    // Manual keys must parse as hex and be at most 16 bytes. Empty input is not
                    // rejected here unless TryParseHex fails on it.
                    if (!JUtils.TryParseHex(inputForm.inputText, out keyBytes) || keyBytes.Length > 16)
                    {
                        MessageBox.Show("Invalid key format!", "Generate new key", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
            }
            else
            {
                keyBytes = Crypto.GetRandomBytes(32);
            }

            // Rotation per type: a current key becomes old, an old key becomes archived, and keys
            // in any other status are skipped without saving. For example, with one current and
            // one old key, afterwards the old one is archived, the former current one is old, and
            // the new key is current.
            foreach (var key in allKeys.Where(k => k.Type == type))
            {
                switch (key.Status)
                {
                    case KeyStatus.CurrentKey:
                        key.Status = KeyStatus.OldKey;
                        break;

                    case KeyStatus.OldKey:
                        key.Status = KeyStatus.Archived;
                        break;

                    default:
                        continue;
                }

                // Each rotated key is saved one by one before the new key exists. A failure
                // partway through therefore leaves the file with no current key of this type.
                KeysHandling.SaveKey(CodeksConfigManager.GetCryptoKeyFileLocation(), key);
            }

            var newKey = new FentevoCryptoKey();
            newKey.Name = keyName;
            newKey.TimeCreated = DateTime.Now;
            newKey.Type = type;
            newKey.Status = KeyStatus.CurrentKey;
            newKey.keyData = keyBytes;
            KeysHandling.SaveKey(CodeksConfigManager.GetCryptoKeyFileLocation(), newKey);

            CreateTrace(ServiceIds.GenerateCryptoKey, TraceAction.Add, newKey.Name);
            LoadAllKeys();
        }

        #endregion Generate new key

        #region Enable V9 communication key

        /// <summary>
        /// Switches use of the custom V9 key. Before switching on it requires exactly one current
        /// and at most one old V9 key in allKeys. Switching off needs no check and writes false
        /// straight away.
        /// </summary>
        private void ckbEnableCustomV9CommKey_CheckedChanged(object sender, EventArgs e)
        {
            if (ckbEnableCustomV9CommKey.Checked)
            {
                // The box is unchecked first without firing the handler, so each early return
                // below leaves it off. It is set on only after the setting has been stored.
                SetEnableCustomV9CommKey(false);

                // Zero current keys means there is nothing to use.
                if (allKeys.Count(k => (k.Type == KeyTypes.V9CommKey && k.Status == KeyStatus.CurrentKey)) < 1)
                {
                    MessageBox.Show("Current V9 communication key is not selected!", "V9 communication", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (allKeys.Count(k => (k.Type == KeyTypes.V9CommKey && k.Status == KeyStatus.CurrentKey)) > 1)
                {
                    MessageBox.Show("Cannot use more than one current V9 communication key!", "V9 communication", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // More than one old key makes the fallback key ambiguous, so this is refused as
                // well.
                if (allKeys.Count(k => (k.Type == KeyTypes.V9CommKey && k.Status == KeyStatus.OldKey)) > 1)
                {
                    MessageBox.Show("Cannot use more than one old V9 communication key!", "V9 communication", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                using (LockManager.Locker.WriteLock())
                {
                    SettingsRepository.SetValue("UseCustomV9CommKey", true);
                }

                CreateTrace(ServiceIds.EnableCustomV9CommKey, TraceAction.Modify);
                SetEnableCustomV9CommKey(true);
            }
            else
            {
                using (LockManager.Locker.WriteLock())
                {
                    SettingsRepository.SetValue("UseCustomV9CommKey", false);
                }

                CreateTrace(ServiceIds.DisableCustomV9CommKey, TraceAction.Modify);
            }

            // Both refreshes run after either branch completes so the edit and generate/import
            // buttons follow the new state. The early returns above skip them, because the state
            // they leave is unchanged.
            RefreshCryptoKeyControls();
            RefreshCustomV9CommKeyControls();
        }

        /// <summary>
        /// Changes the checkbox without running its handler: the handler is detached, the value
        /// set, then the handler attached again. Code that sets the box from settings or reverts it
        /// must go through here to avoid recursion.
        /// </summary>
        private void SetEnableCustomV9CommKey(bool value)
        {
            ckbEnableCustomV9CommKey.CheckedChanged -= ckbEnableCustomV9CommKey_CheckedChanged;
            ckbEnableCustomV9CommKey.Checked = value;
            ckbEnableCustomV9CommKey.CheckedChanged += ckbEnableCustomV9CommKey_CheckedChanged;
        }

        /// <summary>
        /// Generate and import are blocked while the custom key is in use, because both would
        /// change which V9 key is current.
        /// </summary>
        private void RefreshCustomV9CommKeyControls()
        {
            btnGenerateV9CommKey.Enabled = !ckbEnableCustomV9CommKey.Checked;
            btnImportV9CommKey.Enabled = !ckbEnableCustomV9CommKey.Checked;
        }

        #endregion Enable V9 communication key

        #region Import key

        private void btnImportV9CommKey_Click(object sender, EventArgs e)
        {
            ImportCryptoKey(KeyTypes.V9CommKey);
        }

        private void btnImportFentevo3ProKey_Click(object sender, EventArgs e)
        {
            ImportCryptoKey(KeyTypes.Fentevo3ProKey);
        }

        private void btnImportThirdPartyKey_Click(object sender, EventArgs e)
        {
            ImportCryptoKey(KeyTypes.ThirdPartyKey);
        }

        /// <summary>
        /// Loads a .jak file as the given key type and stores it in the key file as Archived, so an
        /// import never replaces the key in use; the user promotes it later through the status
        /// combo and Save. It returns true only when LoadKey succeeds, and shows an error box when
        /// it fails.
        /// </summary>
        private bool ImportCryptoKey(KeyTypes keyType)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Fentevo Key (*.jak) | *.jak";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                FentevoCryptoKey importedKey = new FentevoCryptoKey();
                if (KeysHandling.LoadKey(ofd.FileName, keyType, ref importedKey))
                {
                    // LoadKey may succeed yet leave the reference null; then nothing is stored,
                    // but the form still reloads.
                    if (importedKey != null)
                    {
                        importedKey.Status = KeyStatus.Archived;
                        KeysHandling.SaveKey(CodeksConfigManager.GetCryptoKeyFileLocation(), importedKey);
                        CreateTrace(ServiceIds.ImportCryptoKey, TraceAction.Add, importedKey.Name);
                    }
                    LoadAllKeys();
                    return true;
                }
                else
                {
                    MessageBox.Show("Couldn't load " + keyType.ToString() + " key from " + ofd.FileName, "Key import error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }

            return false;
        }

        #endregion Import key

        #region Edit key

        /// <summary>
        /// Mirrors the current grid row into selectedKey and the detail box. CurrentRow is null
        /// after the rows are cleared, and that case is ignored.
        /// </summary>
        private void dgvCryptoKeys_CurrentCellChanged(object sender, EventArgs e)
        {
            if (dgvCryptoKeys.CurrentRow != null)
            {
                selectedKey = (FentevoCryptoKey)dgvCryptoKeys.CurrentRow.Tag;
                DisplayCryptoKey(selectedKey);
            }
        }

        /// <summary>
        /// Clicking the row that is already current does not raise CurrentCellChanged, so the click
        /// re-reads that row and resets the detail box to the stored values.
        /// </summary>
        private void dgvCryptoKeys_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            dgvCryptoKeys_CurrentCellChanged(sender, e);
        }

        /// <summary>
        /// Saves only the status change; name, type and data are not editable here. The form then
        /// reloads so the grid and tab summaries show the new status.
        /// </summary>
        private void btnSaveCryptoKey_Click(object sender, EventArgs e)
        {
            if (selectedKey == null) return;

            // The combo position is converted straight to a KeyStatus. This relies on the combo
            // holding the enum values in the order the constructor added them.
            selectedKey.Status = (KeyStatus)cmbCryptoKeyStatus.SelectedIndex;
            KeysHandling.SaveKey(CodeksConfigManager.GetCryptoKeyFileLocation(), selectedKey);

            CreateTrace(ServiceIds.SaveCryptoKey, TraceAction.Modify, selectedKey.Name);
            LoadAllKeys();
        }

        private void btnDeleteCryptoKey_Click(object sender, EventArgs e)
        {
            if (selectedKey == null) return;

            DialogResult dialogResult = MessageBox.Show("Do you really want to delete selected key?", "Delete selected key", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            // Only an explicit No cancels; closing the box another way still deletes.
            if (dialogResult == DialogResult.No) return;

            KeysHandling.DeleteKey(CodeksConfigManager.GetCryptoKeyFileLocation(), selectedKey);

            CreateTrace(ServiceIds.DeleteCryptoKey, TraceAction.Delete, selectedKey.Name);
            LoadAllKeys();
        }

        /// <summary>
        /// Writes the selected key to a file the user chooses, using the same SaveKey used for the
        /// key store; the key's name is the suggested file name. The stored keys are unchanged, so
        /// there is no reload.
        /// </summary>
        private void btnExportCryptoKey_Click(object sender, EventArgs e)
        {
            if (selectedKey == null) return;

            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.Filter = "Fentevo key files (*.jak) | *.jak";
                saveFileDialog.FileName = selectedKey.Name;

                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    KeysHandling.SaveKey(saveFileDialog.FileName, selectedKey);
                    CreateTrace(ServiceIds.ExportCryptoKey, TraceAction.View, selectedKey.Name);
                }
            }
        }

        #endregion Edit key

        #region Fentevo 3 PRO

        /// <summary>
        /// Switches card key changing for 3PRO cards. It acts only when
        /// fCodeksServiceManager.CheckServiceStopped returns true. Otherwise the click is undone
        /// without running the handler again, so the setting and card states stay as they were.
        /// </summary>
        private void ckbChange3ProKeyOnCard_CheckedChanged(object sender, EventArgs e)
        {
            if (!fCodeksServiceManager.CheckServiceStopped())
            {
                SetChange3ProKeyOnCard(!ckbChange3ProKeyOnCard.Checked);
            }
            else if (ckbChange3ProKeyOnCard.Checked)
            {
                // Unchecked -> Checked

                SetChange3ProKeyOnCard(false);

                // Switching on needs exactly one current 3PRO key, the key that cards are moved
                // to, and at most one old key, the key they are moved from.
                if (allKeys.Count(k => k.Type == KeyTypes.Fentevo3ProKey && k.Status == KeyStatus.CurrentKey) < 1)
                {
                    MessageBox.Show("Current 3PRO key is not selected!", "3PRO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (allKeys.Count(k => k.Type == KeyTypes.Fentevo3ProKey && k.Status == KeyStatus.CurrentKey) > 1)
                {
                    MessageBox.Show("Cannot use more than one current 3PRO key!", "3PRO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (allKeys.Count(k => k.Type == KeyTypes.Fentevo3ProKey && k.Status == KeyStatus.OldKey) > 1)
                {
                    MessageBox.Show("Cannot use more than one old 3PRO key!", "3PRO", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                var count = UsersRepository.GetProtocolCardStatusCount();
                // Cards left Canceled or Error from an earlier run are warned about, because they
                // are not included in the Pending update below.
                if (count.Canceled > 0 || count.Error > 0)
                {
                    string message = $"System contains cards with status Canceled ({count.Canceled}) and Error ({count.Error}). " +
                                     "Key on these cards was not yet changed to the old key. These cards will no longer function. " +
                                     "Do you really want to start changing 3PRO key on cards?";
                    if (MessageBox.Show(message, "3PRO", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        return;
                }

                using (LockManager.Locker.WriteLock())
                {
                    SettingsRepository.SetValue("Change3ProKeyOnCard", true);
                    var now = DateTime.Now;
                    // Cards marked Undefined or Changed become Pending with the same timestamp.
                    // The setting and the card update are made under one write lock so readers see
                    // them together.
                    SetProtocolCardStatus(UserCardKeyStatus.Pending, now, UserCardKeyStatus.Undefined, UserCardKeyStatus.Changed);
                }

                CreateTrace(ServiceIds.Change3ProKeyOnCard, TraceAction.Modify);
                SetChange3ProKeyOnCard(true);
            }
            else
            {
                // Checked -> Unchecked

                SetChange3ProKeyOnCard(true);

                var count = UsersRepository.GetProtocolCardStatusCount();
                if (count.Pending > 0)
                {
                    string message = $"System contains cards with status Pending ({count.Pending}). " +
                                     "Key on these cards was not yet changed to the current key. These cards will no longer function. " +
                                     "Do you really want to stop changing 3PRO key on cards?";
                    if (MessageBox.Show(message, "3PRO", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        return;
                }

                using (LockManager.Locker.WriteLock())
                {
                    SettingsRepository.SetValue("Change3ProKeyOnCard", false);
                    var now = DateTime.Now;
                    // Only Pending cards are moved to Canceled; Changed cards keep their status.
                    SetProtocolCardStatus(UserCardKeyStatus.Canceled, now, UserCardKeyStatus.Pending);
                }

                CreateTrace(ServiceIds.NotChange3ProKeyOnCard, TraceAction.Modify);
                SetChange3ProKeyOnCard(false);
            }

            RefreshCryptoKeyControls();
            Refresh3ProKeyControls();
            // Reloads the status counts, which the updates above have just changed.
            LoadFentevo3ProKey();
        }

        /// <summary>
        /// Same detach, set, reattach pattern as SetEnableCustomV9CommKey, for the card key change
        /// checkbox.
        /// </summary>
        private void SetChange3ProKeyOnCard(bool value)
        {
            ckbChange3ProKeyOnCard.CheckedChanged -= ckbChange3ProKeyOnCard_CheckedChanged;
            ckbChange3ProKeyOnCard.Checked = value;
            ckbChange3ProKeyOnCard.CheckedChanged += ckbChange3ProKeyOnCard_CheckedChanged;
        }

        /// <summary>
        /// Generate and import are blocked while card key changing runs, because either would
        /// change the current 3PRO key cards are being moved to.
        /// </summary>
        private void Refresh3ProKeyControls()
        {
            btnGenerateFentevo3ProKey.Enabled = !ckbChange3ProKeyOnCard.Checked;
            btnImportFentevo3ProKey.Enabled = !ckbChange3ProKeyOnCard.Checked;
        }

        private void btnViewFentevo3ProKeyStatus_Click(object sender, EventArgs e)
        {
            frmProtocolCardStatus.Show(language);
        }

        #endregion Fentevo 3 PRO

        /// <summary>
        /// Reloads because the tab decides which key type the grid lists.
        /// </summary>
        private void tabControlKeys_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadAllKeys();
        }

        /// <summary>
        /// Sets one card key status and change time on matching rows of Users and UserCards in a
        /// single transaction, committed only after both updates run. Rows qualify when they are
        /// not deleted, have a non-empty card, and do not use a keypad or mobile card; Users rows
        /// of value or application card type are also excluded. An empty filter updates all those
        /// rows; otherwise only rows whose current status is in the filter are updated. For
        /// example, (Pending, now, Undefined, Changed) adds a line "AND Card3ProKeyStatus IN (...)"
        /// listing the integer values of those two statuses.
        /// </summary>
        private void SetProtocolCardStatus(UserCardKeyStatus status, DateTime now, params UserCardKeyStatus[] filter)
        {
            using (var tran = DBManager.dbHelper.BeginTransaction())
            {
                using (var command = DBManager.dbHelper.CreateCommand())
                {
                    bool hasFilter = filter.Length > 0;
                    // Status and time are bound as parameters, while the filter statuses and card
                    // types are written into the SQL as integers taken from enums.
                    command.AddParameter("status", DbType.Int32, (int)status);
                    command.AddParameter("now", DBManager.DbDateType, now);
                    command.CommandText = string.Join("\n", new string[]
                    {
                        "UPDATE Users",
                        $"SET Card3ProKeyStatus = {DBManager.DbParamChar}status,",
                        $"    Card3ProKeyStatusChangedAt = {DBManager.DbParamChar}now",
                        "WHERE Deleted = 0",
                        "AND Card IS NOT NULL",
                        "AND Card <> ''",
                        $"AND CardType NOT IN ({(int)UserCardType.ValueCard}, {(int)UserCardType.ApplicationCard})",
                        "AND UseKeypad = 0",
                        "AND MobileCard = 0",
                        hasFilter ? $"AND Card3ProKeyStatus IN ({string.Join(", ", filter.Select(f => (int)f))})" : string.Empty
                    });

                    command.ExecuteNonQuery();

                    // The same command and parameters are reused for the second table; only the
                    // text changes, and there is no card type condition because that column is
                    // only checked on Users.
                    command.CommandText = string.Join("\n", new string[]
                    {
                        "UPDATE UserCards",
                        $"SET Card3ProKeyStatus = {DBManager.DbParamChar}status,",
                        $"    Card3ProKeyStatusChangedAt = {DBManager.DbParamChar}now",
                        "WHERE Deleted = 0",
                        "AND Card IS NOT NULL",
                        "AND Card <> ''",
                        "AND UseKeypad = 0",
                        "AND MobileCard = 0",
                        hasFilter ? $"AND Card3ProKeyStatus IN ({string.Join(", ", filter.Select(f => (int)f))})" : string.Empty
                    });

                    command.ExecuteNonQuery();

                    tran.Commit();
                }
            }
        }
    }
}

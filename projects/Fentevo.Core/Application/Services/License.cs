/*
 * Runs license and activation upkeep over the stored settings. Each method reads every Setting
 * under the shared read lock and converts the list to pairs for the Check helper. It lets Check
 * act on those pairs, converts them back and saves them under the write lock. The locks are taken
 * separately for the read and the write, not held across the Check work.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Utils;
using System.Collections.Generic;

namespace Fentevo.Application.Services
{
    class License
    {
        /// <summary>
        /// Filled by MaintainLicense; stays an empty list until that method has run on this
        /// instance.
        /// </summary>
        public List<LicenseData> allLicenses = new List<LicenseData>();

        public void MaintainLicense()
        {
            List<Setting> settingEntities = new List<Setting>();
            using (LockManager.Locker.ReadLock())
            {
                settingEntities = SettingsRepository.All();
            }
            List<pair> authenticationSettings;

            Check check = new Check();
            SettingsRepository.settingListToPairList(settingEntities, out authenticationSettings);
            // The serial list is taken before ClearBadActivations runs, so it reflects the pairs
            // as they were loaded.
            allLicenses = check.GetAllSerials(authenticationSettings, false);
            // ClearBadActivations edits the pair list by ref, and the edited list is what gets
            // turned back into settings and saved.
            check.ClearBadActivations(ref authenticationSettings);
            SettingsRepository.pairListToSettingList(authenticationSettings, out settingEntities);
            using (LockManager.Locker.WriteLock())
            {
                SettingsRepository.SaveSettings(settingEntities);
            }
        }

        public static void ValidateActivations()
        {
            List<Setting> settingEntities = new List<Setting>();
            using (LockManager.Locker.ReadLock())
            {
                settingEntities = SettingsRepository.All();
            }
            SettingsRepository.settingListToPairList(settingEntities, out List<pair> authenticationSettings);

            Check check = new ();
            // The three strings are passed through to Check as they stand; the updated pairs come
            // back through ref.
            check.CheckAllActivations(ref authenticationSettings, "company", "contact", "country");
            SettingsRepository.pairListToSettingList(authenticationSettings, out settingEntities);
            using (LockManager.Locker.WriteLock())
            {
                SettingsRepository.SaveSettings(settingEntities);
            }
        }
        
    }
}

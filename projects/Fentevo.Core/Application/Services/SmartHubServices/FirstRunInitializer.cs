/*
 * Seeds Smart Hub defaults on first run: a default palette, three smart variables and four group
 * names. Each step is guarded by its own boolean setting and runs only while that flag is false.
 * Afterwards it sets the flag and records a hardware database change. FirstRunDataCreate runs
 * palette, variables and groups in that order, and EnsureInitialGroups is public so a caller can
 * clear its flag and run it again.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.Services.SmartHubServices;

public class FirstRunInitializer
{
    public static void FirstRunDataCreate()
    {
        EnsureInitialPalette();
        EnsureInitialVariables();
        EnsureInitialGroups();
    }

    private static void EnsureInitialPalette()
    {
        if (!SettingsRepository.GetValue("SmartHousePaletteFirstRun", false))
        {
            // The default palette rows come from a static helper on the reset-palette command
            // processor.
            SmartHubResetPalette.AddDefaultDatabaseValueForPalette();
            SettingsRepository.SetValue("SmartHousePaletteFirstRun", true);
            CodeksConfigManager.UpdateLastDbChangeForHardware();
        }
    }

    private static void EnsureInitialVariables()
    {
        if (!SettingsRepository.GetValue("SmartHouseVariableFirstRun", false))
        {
            var svtemp = new SmartVariable
            {
                Id = 0,
                Name = "External temperature",
                IsActive = true,
                InternalId = 1
            };
            // The flag is set only after all three adds. If one add throws, the flag stays false
            // and the next call adds all three again, including any added before the failure.
            SmartVariableRepository.AddVariable(svtemp);

            var svsun = new SmartVariable()
            {
                Id = 0,
                Name = "Light sensor",
                IsActive = true,
                InternalId = 2
            };
            SmartVariableRepository.AddVariable(svsun);

            var svintemp = new SmartVariable()
            {
                Id = 0,
                Name = "Internal temperature",
                IsActive = true,
                InternalId = 3
            };
            SmartVariableRepository.AddVariable(svintemp);

            SettingsRepository.SetValue("SmartHouseVariableFirstRun", true);
            CodeksConfigManager.UpdateLastDbChangeForHardware();
        }
    }

    public static void EnsureInitialGroups()
    {
        if (!SettingsRepository.GetValue("SmartHouseGroupsFirstRun", false))
        {
            int grp = 1;
            // Walks groups 1 to 4 and gives a default only to keys with no stored setting, so a
            // group renamed earlier keeps its name. Group 1 is named "Group Admin" and the others
            // "Group 2" to "Group 4".
            while (grp <= 4)
            {
                string settingKey = "SmartHouseGroupsName-" + grp;
                var setting = SettingsRepository.GetSetting(settingKey);
                if (setting == null)
                {
                    string key = "SmartHouseGroupsName-" + grp;
                    string val = "Group " + grp;
                    if (grp == 1) val = "Group Admin";

                    Setting groupsNameSettings = new()
                    {
                        Key = key,
                        Value = val
                    };
                    SettingsRepository.SetValue(groupsNameSettings.Key, groupsNameSettings.Value);
                }

                grp++;
            }

            SettingsRepository.SetValue("SmartHouseGroupsFirstRun", true);
            CodeksConfigManager.UpdateLastDbChangeForHardware();
        }
    }
}

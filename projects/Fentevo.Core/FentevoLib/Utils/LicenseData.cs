/*
 * Holds the decoded and evaluated state of one licence serial, with derived flags for core type,
 * serial length and validity, plus a check of its item limit.
 */
using System;

using Fentevo.FentevoLib.Definitions;

namespace Fentevo.FentevoLib.Utils
{
    public class LicenseData
    {
        public string serial;
        public string serialData;
        public int aNum;
        public int aVersion;
        public string appName;
        public FentevoLicenseType appType;
        public string url;

        public DataBaseType dbNum;
        public int lNum;
        public int validTo;
        public DateTime expirationDate;
        public DateTime firstActivation;
        public int itemsLimit;

        public bool canActivate;
        public bool isActivated;

        public bool activationDateDifferentHardware;

        public bool IsCore
        {
            // VirtualCard is excluded even when its type is Core.
            get { return (appType == FentevoLicenseType.Core) && (aNum != FentevoApplicationNumber.VirtualCard); }
        }

        public bool IsV10
        {
            // Serials longer than 23 characters count as V10; a null serial gives false.
            get { return serial?.Length > 23; }
        }

        public bool IsValid
        {
            get
            {
                // Only a positive validTo counts as valid, so the constructor's -2 makes a fresh
                // instance invalid.
                return validTo > 0;
            }
        }

        public LicenseData()
        {
            serial = serialData = "";
            // aNum and validTo start as FentevoApplicationNumber.Error (-2), the value
            // GetAllSerials tests aNum against to drop undecodable groups.
            aNum = validTo = FentevoApplicationNumber.Error;
            appName = string.Empty;
            dbNum = DataBaseType.ErrorDb;
            validTo = FentevoApplicationNumber.Error;
            isActivated = activationDateDifferentHardware = canActivate = false;
            url = string.Empty;
            firstActivation = DateTime.MinValue;
        }

        public bool CheckItemsLimit(int limit)
        {
            switch (appType)
            {
                case FentevoLicenseType.Addon:
                case FentevoLicenseType.AddonApplication:
                    return (itemsLimit == limit);

            }

            // Addon types need an exact match; other types need at least min(limit, 1023), so
            // limit 5000 requires itemsLimit >= 1023 and limit 10 requires >= 10.
            return (itemsLimit >= Math.Min(limit, 1023));

        }

    }
}

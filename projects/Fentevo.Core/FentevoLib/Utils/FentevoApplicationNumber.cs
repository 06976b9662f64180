/*
 * Defines the numeric product identifiers used in licences and a static table that maps each
 * number to a display name, licence type, installer id, setup name and database kind. The table is
 * filled once in the static constructor and read through lookups by number. CodeksAC and CodeksTA
 * each have two rows, one per database kind, and are told apart by DataBaseType. Numbers outside 0
 * to lastProductNum give "Error" from Name.
 */
using System.Collections.Generic;

using Fentevo.FentevoLib.Definitions;

namespace Fentevo.FentevoLib.Utils
{
    /// <summary>
    /// One row of the product table; ApplicationNumber is not unique across rows.
    /// </summary>
    public struct FentevoApplicationsItem
    {
        public int ApplicationNumber;
        public string Name;
        public FentevoLicenseType Type;
        public string InstallAppId;
        public string BaseSetupName;
        public DataBaseType Database;

        public FentevoApplicationsItem(int pLicenseId, string pName, FentevoLicenseType pType, string pInstallAppId, string pBaseSetupName, DataBaseType database)
        {
            ApplicationNumber = pLicenseId;
            Name = pName;
            Type = pType;
            InstallAppId = pInstallAppId;
            BaseSetupName = pBaseSetupName;
            Database = database;
        }
    }
    public class FentevoApplicationNumber
    {
        public const int None = 0;
        public const int Tiran = 1;
        public const int Stop = 2;
        public const int LicPlate = 3;
        public const int CodeksAC = 4;
        public const int CodeksTA = 5;
        public const int CodeksTAKit = 6;
        public const int CodeksAddons = 7;
        public const int CodeksApps = 8;
        public const int VirtualCard = 9;
        public const int ThirdPartyHardware = 10;
        public const int CodeksApartmentKit = 11;
        public const int CodeksUpdates = 12;
        public const int CodeksGeofencingController = 13;
        public const int CodeksSmartHub = 14;
        /// <summary>
        /// Upper bound for Name's range check; it must move when a higher number is added.
        /// </summary>
        public const int lastProductNum = CodeksSmartHub;
        /// <summary>
        /// Lies outside 0 to lastProductNum, so Name returns "Error" for it; getAll appends it
        /// after the table's numbers.
        /// </summary>
        public const int Error = -2;

        /// <summary>
        /// Shared by all lookups; GetAllProducts returns this list itself, so a caller's changes
        /// are seen by every later lookup.
        /// </summary>
        static private List<FentevoApplicationsItem> ProductsList;

        static FentevoApplicationNumber()
        {
            ProductsList = new List<FentevoApplicationsItem>();
            ProductsList.Add(new FentevoApplicationsItem(None, "None", FentevoLicenseType.None, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(Tiran, "Tiran", FentevoLicenseType.None, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(Stop, "Stop", FentevoLicenseType.None, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(LicPlate, "LicPlate", FentevoLicenseType.None, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(CodeksAC, "Codeks AC", FentevoLicenseType.Core, "{EE1F429F-6E91-4123-8114-D0EF2F52A509}", "CodeksACSetup", DataBaseType.BasicDatabase));
            ProductsList.Add(new FentevoApplicationsItem(CodeksAC, "Codeks AC  Advanced database", FentevoLicenseType.Core, "{TODO-not-exists-yet}", "CodeksACSetup", DataBaseType.AdvancedDatabase));
            ProductsList.Add(new FentevoApplicationsItem(CodeksTA, "Codeks T&A", FentevoLicenseType.Core, "{7536B119-A21F-4B14-96E0-D52D0152F283}", "CodeksTASetup", DataBaseType.BasicDatabase));
            ProductsList.Add(new FentevoApplicationsItem(CodeksTA, "Codeks T&A Advanced database", FentevoLicenseType.Core, "{B2ACC66C-2BA1-4E47-B969-E40D8A807A89}", "CodeksTAAdvancedDatabaseSetup", DataBaseType.AdvancedDatabase));
            ProductsList.Add(new FentevoApplicationsItem(CodeksTAKit, "Codeks T&A kit", FentevoLicenseType.Core, "{9DE498FF-5CDA-4C78-BF32-0C31C6429F28}", "CodeksTAKitSetup", DataBaseType.BasicDatabase));
            ProductsList.Add(new FentevoApplicationsItem(CodeksAddons, "", FentevoLicenseType.Addon, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(CodeksApps, "", FentevoLicenseType.AddonApplication, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(VirtualCard, "Virtual card", FentevoLicenseType.Core, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(ThirdPartyHardware, "Third party hardware", FentevoLicenseType.ThirdPartyHardware, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(CodeksApartmentKit, "Codeks Apartment Kit", FentevoLicenseType.Core, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(CodeksUpdates, "Codeks updates", FentevoLicenseType.ThirdPartyHardware, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(CodeksGeofencingController, "Codeks Geofencing controller", FentevoLicenseType.ThirdPartyHardware, "", "", unchecked(DataBaseType.NoDatabase)));
            ProductsList.Add(new FentevoApplicationsItem(CodeksSmartHub, "Codeks SmartHub", FentevoLicenseType.Core, "{A998E448-5A56-4FF3-A439-407ED1E44002}", "CodeksSmartHubSetup", DataBaseType.BasicDatabase));
        }

        /// <summary>
        /// For CodeksAC, CodeksTA and CodeksTAKit the row must also match dbType; any other number
        /// returns its first row. List.Find returns a default item (null Name, number 0) when
        /// nothing matches, e.g. CodeksAC with NoDatabase.
        /// </summary>
        static public FentevoApplicationsItem GetProductByApplicationNumber(int appNo, DataBaseType dbType)
        {
            if ((appNo == CodeksAC) || (appNo == CodeksTA) || (appNo == CodeksTAKit)) //if there is more than one product of this kind
                return ProductsList.Find(product => (product.ApplicationNumber == appNo) && (product.Database == dbType));

            return ProductsList.Find(product => (product.ApplicationNumber == appNo));
        }

        /// <summary>
        /// VirtualCard is listed as Core in the table but answers false here; an unknown number
        /// falls back to the Type of the default item.
        /// </summary>
        static public bool isCoreApplication(int appNo)
        {
            if (appNo == VirtualCard) //virtual card is emulated like Core, but truth is it is V01 addon
                return false;

            if (ProductsList.Find(product => product.ApplicationNumber == appNo).Type == FentevoLicenseType.Core)
                return true;

            return false;

        }

        /// <summary>
        /// Returns one number per table row, so CodeksAC and CodeksTA each appear twice, followed
        /// by Error (-2).
        /// </summary>
        static public List<int> getAll()
        {
            List<int> result = new List<int>();

            foreach (FentevoApplicationsItem item in ProductsList)
            {
                result.Add(item.ApplicationNumber);
            }

            result.Add(FentevoApplicationNumber.Error);

            return result;
        }

        static public List<FentevoApplicationsItem> GetAllProducts()
        {
            return ProductsList;
        }

        /// <summary>
        /// Name(4, BasicDatabase) returns the name of the first CodeksAC row; Name(15, ...) or
        /// Name(-2, ...) returns "Error" without searching.
        /// </summary>
        static public string Name(int appNumber, DataBaseType dbType)
        {
            if ((appNumber >= 0) && (appNumber <= lastProductNum))
            {
                return GetProductByApplicationNumber(appNumber, dbType).Name;
            }

            return "Error";
        }
    }


}

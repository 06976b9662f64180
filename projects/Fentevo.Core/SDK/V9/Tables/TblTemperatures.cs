/*
 * Declares a table of large records, each 24 * 24 * 5 = 2880 bytes, starting at offset 3072
 * (0xC00), with hasManyRecords set; it defines no field properties of its own.
 */
using System.Reflection;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTable(Table = SDKV9Table.TblTemperatures)]
    public class TblTemperatures : SdkTableBase, ISDKTable
    {
        private const SDKV9Table table = SDKV9Table.TblTemperatures;
        private static readonly System.Type thisType;

        public override SDKV9Table Table
        {
            get { return SDKV9Table.TblTemperatures; }
        }

        public TblTemperatures()
        {
            initialTableOffset = 3072;
            recordSize = 24 * 24 * 5;
            hasManyRecords = true;
        }

        static TblTemperatures()
        {
            thisType = MethodInfo.GetCurrentMethod().DeclaringType;
        }
    }
}

/*
 * Wraps a 64-byte record whose only property, name, spans the whole record as raw bytes handled
 * through the base's data-byte accessors.
 */
using System;
using System.Collections.Generic;

namespace Fentevo.SDK.V9.Tables
{
    [SdkTableAttribute(Table = SDKV9Table.TblNames)]
    public class TblNames : SdkTableBase, ISDKTable
    {
        private static Dictionary<string, SdkPropertyAttribute> tableInfo;
        private const SDKV9Table table = SDKV9Table.TblNames;
        override public SDKV9Table Table { get { return table; } }

        public TblNames()
        {
            recordSize = 64;
        }

        static private System.Type thisType;

        static TblNames()
        {
          thisType = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType;
        }

        /// <summary>
        /// Offset 0 with Length 64 matches recordSize; changing one without the other makes the
        /// field stop short of, or run past, the record end.
        /// </summary>
        [SdkPropertyAttribute(Offset = 0, DataType = SDKV9TablePropertyTypes.DataBytes, Length  = 64)]
        public byte[] name
        {
          get
          {
            return GetDataBytes(thisType, "name");
          }
          set
          {
            SetDataBytes(thisType, value,"name");
          }
        }
       

    }

}

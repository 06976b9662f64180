/*
 * Attaches record-layout metadata to a property: offset, length, mask, bit shift and data type,
 * defaulting to one byte at offset 0 with a full mask.
 */
using System;
namespace Fentevo.SDK.V9.Tables
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class SdkPropertyAttribute : Attribute
    {
        public int Offset = 0;
        public int Length = 1;
        public uint Mask = 0xFFFFFFFF;
        public byte BitShift = 0;
        public SDKV9TablePropertyTypes DataType;
        public bool Visible = true;
        public string FentevoDataName;
        public string TranslateKeyword;
        public byte Value;
    }
  
}

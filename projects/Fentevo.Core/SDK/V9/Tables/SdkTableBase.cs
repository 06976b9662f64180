/*
 * Gives typed access to fixed-size records held in a raw byte buffer. Once, the static constructor
 * scans the assembly that contains TblUsers and caches, for each type marked with
 * SdkTableAttribute, a map from property name to its SdkPropertyAttribute. A subclass calls
 * LoadData and moves a cursor with the record methods. Its properties then call the protected
 * accessors with their own type, and CallerMemberName supplies the property name used to look up
 * the field's offset, mask, bit shift or length. Multi-byte values are little-endian, and data
 * stays null until LoadData runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Fentevo.SDK.V9.Tables
{
  public abstract class SdkTableBase
  {
    protected static readonly BindingFlags DefaultBindingFlags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
    /// <summary>
    /// Nothing in this class assigns this; it is only read through HasManyRecords.
    /// </summary>
    protected bool hasManyRecords = true;
    /// <summary>
    /// This stays 0 unless a subclass sets it, and with 0 NextRecord returns true without moving
    /// while data is non-empty.
    /// </summary>
    protected int recordSize = 0;
    protected byte[] data;
    /// <summary>
    /// Cached buffer length, set by LoadData and used as the upper bound in NextRecord.
    /// </summary>
    protected int dataCount = 0;
    /// <summary>
    /// Never assigned here, so GetInitialTableOffset returns 0 unless a subclass sets it.
    /// </summary>
    protected int initialTableOffset = 0;
    /// <summary>
    /// Stored by LoadData, but no accessor adds it to field addresses; they index from recordOffset
    /// alone.
    /// </summary>
    protected int tableOffset = 0;
    /// <summary>
    /// Byte index of the current record's first byte, added to every field offset by the private
    /// accessors.
    /// </summary>
    protected int recordOffset = 0;
    /// <summary>
    /// Shared by all instances, keyed first by table type and then by property name.
    /// </summary>
    public static Dictionary<Type, Dictionary<string, SdkPropertyAttribute>> sdkTablesInfo;
    public abstract SDKV9Table Table { get; }
    public SDKV9Table GetTable()
    {
      return Table;
    }

    public bool HasManyRecords() => hasManyRecords;

    public int RecordSize
    {
      get
      {
        return recordSize;
      }
    }

    public int GetRecordSize() => recordSize;
    public byte[] Data
    {
      get
      {
        return data;
      }
    }
    public int GetInitialTableOffset()
        => initialTableOffset;

    public int TableOffset()
    {
      return tableOffset;
    }
    public int GetRecordOffset() => recordOffset;
    
    /// <summary>
    /// Runs once before the first use of the class, so the cache is filled before any accessor
    /// looks it up.
    /// </summary>
    static SdkTableBase()
    {
      InitSdkTables();
    }

    protected static void InitSdkTables()
    {
      // After the first call the cache is non-null, so later calls return without rescanning.
      if (sdkTablesInfo == null)
        sdkTablesInfo = new Dictionary<Type, Dictionary<string, SdkPropertyAttribute>>();
      else
        return;
      // Only types from the assembly that holds TblUsers are registered; an attributed type
      // elsewhere gets no entry.
      Assembly sdkv9TablesAssembly = Assembly.GetAssembly(typeof(TblUsers));
      Type[] types = sdkv9TablesAssembly.GetTypes();
      foreach (Type t in types)
      {
        SdkTableAttribute sdkTable = (SdkTableAttribute)Attribute.GetCustomAttribute(t, typeof(SdkTableAttribute));
        if (sdkTable != null)
        {
          sdkTablesInfo.Add(t, LoadPropertiesInfo(t));
        }
      }

    }

    private static Dictionary<string, SdkPropertyAttribute> LoadPropertiesInfo(Type t)
    {
      Dictionary<string, SdkPropertyAttribute> props = new Dictionary<string, SdkPropertyAttribute>();

      PropertyInfo[] results = t.GetProperties(DefaultBindingFlags);
      //load native properties - not inherited
      foreach (PropertyInfo pi in results.Where(x => x.DeclaringType.Equals(t)))
      {
        // If one property carries two SdkPropertyAttribute instances, the second props.Add throws
        // for the repeated name.
        foreach (var attr in pi.GetCustomAttributes(false))
        {
          if (attr is SdkPropertyAttribute)
          {
            SdkPropertyAttribute propertyDefinition;
            propertyDefinition = attr as SdkPropertyAttribute;
            props.Add(pi.Name, propertyDefinition);
          }
        }

      }
      return props;

    }

    /// <summary>
    /// Keeps a reference to the caller's array, so every Set accessor writes straight into it; the
    /// cursor resets to the first record.
    /// </summary>
    public void LoadData(byte[] _data, int _tableOffset = 0)
    {
      data = _data;
      tableOffset = _tableOffset;
      dataCount = data.Count();
      FirstRecord();
    }

    public void FirstRecord()
    {
      recordOffset = 0;
    }

    /// <summary>
    /// Moves only if the next record's start lies inside the buffer; with recordSize 10 and 30
    /// bytes the offsets go 0, 10, 20, and then 30 is not below 30, so the call returns false. Only
    /// the start is checked, so a trailing partial record is still reachable.
    /// </summary>
    public bool NextRecord()
    {
      if ((recordOffset + RecordSize) < dataCount)
      {
        recordOffset += RecordSize;
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// If the offset is not a multiple of the record size, this clamps to 0 and still returns true.
    /// </summary>
    public bool PrevoiusRecord()
    {
      if (recordOffset > 0)
      {
        recordOffset -= RecordSize;
        if (recordOffset < 0)
        {
          recordOffset = 0;
        }
        return true;
      }
      else
        return false;
    }
    /// <summary>
    /// No bounds check: record 3 with size 10 gives offset 30, and an out-of-range offset surfaces
    /// as an IndexOutOfRangeException on the next field access.
    /// </summary>
    public void GotoRecord(int record)
    {
      recordOffset = RecordSize * record;
    }
    /// <summary>
    /// The compiler fills memberName with the calling property's name, and a type or name missing
    /// from the cache throws KeyNotFoundException.
    /// </summary>
    protected ushort GetUInt16(Type sdkTableClass, [CallerMemberName] string memberName = "")
    {
      return GetUInt16(sdkTablesInfo[sdkTableClass][memberName].Offset);
    }
    private ushort GetUInt16(int fieldOffset)
    {
      // Low byte first: bytes 0x34, 0x12 give 0x1234.
      return (ushort)((ushort)(data[recordOffset + fieldOffset + 1] << 8) + data[recordOffset + fieldOffset + 0]);
    }
    protected void SetUInt16(Type sdkTableClass, ushort value, [CallerMemberName] string memberName = "")
    {
      SetUInt16(value, sdkTablesInfo[sdkTableClass][memberName].Offset);
    }

    private void SetUInt16(ushort value, int fieldOffset)
    {
      data[recordOffset + fieldOffset + 0] = (byte)((value & 0x00FF));
      data[recordOffset + fieldOffset + 1] = (byte)((value & 0xFF00) >> 8);
    }

    protected uint GetUInt32(Type sdkTableClass, [CallerMemberName] string memberName = "")
    {
      return GetUInt32(sdkTablesInfo[sdkTableClass][memberName].Offset);
    }
    private uint GetUInt32(int fieldOffset)
    {
      // Bytes 78 56 34 12 give 0x12345678; each byte is cast to uint before shifting so the top
      // byte stays unsigned.
      return ((uint)data[recordOffset + fieldOffset + 3] << 24) + ((uint)data[recordOffset + fieldOffset + 2] << 16) + ((uint)data[recordOffset + fieldOffset + 1] << 8) + (uint)data[recordOffset + fieldOffset + 0];
    }

    protected void SetUInt32(Type sdkTableClass, uint value, [CallerMemberName] string memberName = "")
    {
      SetUInt32(value, sdkTablesInfo[sdkTableClass][memberName].Offset);
    }
    private void SetUInt32(uint value, int fieldOffset)
    {
      data[recordOffset + fieldOffset + 0] = (byte)((value & (0x000000FF)));
      data[recordOffset + fieldOffset + 1] = (byte)((value & (0x0000FF00)) >> 8);
      data[recordOffset + fieldOffset + 2] = (byte)((value & (0x00FF0000)) >> 16);
      data[recordOffset + fieldOffset + 3] = (byte)((value & (0xFF000000)) >> 24);
    }

    /// <summary>
    /// Reads the unit the DataType names, masks it, shifts it down and truncates to a byte; with
    /// Mask 0x30, BitShift 4 and stored byte 0xB5, 0xB5 &amp; 0x30 is 0x30, and shifted right by 4
    /// that gives 3.
    /// </summary>
    protected byte GetByte(Type sdkTableClass, [CallerMemberName] string memberName = "")
    {
      byte val;
      switch (sdkTablesInfo[sdkTableClass][memberName].DataType)
      {
        case SDKV9TablePropertyTypes.Flag:
        case SDKV9TablePropertyTypes.Byte:
          val = GetByte(sdkTablesInfo[sdkTableClass][memberName].Offset);
          val = (byte)(val & sdkTablesInfo[sdkTableClass][memberName].Mask);
          val >>= sdkTablesInfo[sdkTableClass][memberName].BitShift;
          return val;
        case SDKV9TablePropertyTypes.Word16:
        case SDKV9TablePropertyTypes.UShort:
          ushort val16 = GetUInt16(sdkTablesInfo[sdkTableClass][memberName].Offset);
          val16 = (ushort)(val16 & sdkTablesInfo[sdkTableClass][memberName].Mask);
          // Only the low 8 bits survive the cast, so a field wider than 8 bits loses its upper
          // bits.
          val = (byte)(val16 >> sdkTablesInfo[sdkTableClass][memberName].BitShift);
          return val;
        case SDKV9TablePropertyTypes.Word32:
        case SDKV9TablePropertyTypes.ULong:
          ulong val32 = GetUInt32(sdkTablesInfo[sdkTableClass][memberName].Offset);
          val32 = val32 & (sdkTablesInfo[sdkTableClass][memberName].Mask);
          val = (byte)(val32 >> sdkTablesInfo[sdkTableClass][memberName].BitShift);
          return val;
        default:
          // Any other DataType cannot be read as a byte field.
          throw new Exception("Wrong SDKV9TablePropertyType for " + memberName);
      }
    }
    private byte GetByte(int fieldOffset)
    {
      return data[recordOffset + fieldOffset];
    }

    /// <summary>
    /// Multi-bit byte set. Assumes value in param, and sets bits in byte from BitShfit to 8-BitShift
    /// </summary>
    /// <param name="sdkTableClass"></param>
    /// <param name="value"></param>
    /// <param name="memberName"></param>
    protected void SetByteMultiFlag(Type sdkTableClass, byte value, [CallerMemberName] string memberName = "")
    {
      // validation
      switch (sdkTablesInfo[sdkTableClass][memberName].DataType)
      {
        // The value is shifted but not masked, so it must fit the field; with Mask 0x30, BitShift
        // 4, stored 0xB5 and value 2, clearing gives 0x85 and OR with 0x20 gives 0xA5.
        case SDKV9TablePropertyTypes.Flag:
        case SDKV9TablePropertyTypes.Byte:
          // get current byte 
          byte current = GetByte(sdkTablesInfo[sdkTableClass][memberName].Offset);
          // clear bits
          byte revert = (byte)((~sdkTablesInfo[sdkTableClass][memberName].Mask) & 0xFF);
          current = (byte)((int)current & revert);
          // set up value
          byte setup = (byte)(value << sdkTablesInfo[sdkTableClass][memberName].BitShift);
          current = (byte)((int)current | setup);
          SetByte(current, sdkTablesInfo[sdkTableClass][memberName].Offset);
          break;
        case SDKV9TablePropertyTypes.Word16:
        case SDKV9TablePropertyTypes.UShort:
          ushort val16 = GetUInt16(sdkTablesInfo[sdkTableClass][memberName].Offset);
          // The inverted mask is cut to 16 bits so that only the field's bits are cleared in the
          // word.
          ushort revert16 = (ushort)((~sdkTablesInfo[sdkTableClass][memberName].Mask) & 0xFFFF);
          val16 = (ushort)(((int)val16) & revert16);
          ushort setup16 = (ushort)(value << sdkTablesInfo[sdkTableClass][memberName].BitShift);
          val16 |= setup16;
          SetUInt16(val16, sdkTablesInfo[sdkTableClass][memberName].Offset);
          break;
        case SDKV9TablePropertyTypes.Word32:
        case SDKV9TablePropertyTypes.ULong:
          uint val32 = GetUInt32(sdkTablesInfo[sdkTableClass][memberName].Offset);
          // Bits outside the mask survive because the AND clears only the field before the shifted
          // value is ORed in.
          uint revert32 = ~sdkTablesInfo[sdkTableClass][memberName].Mask;
          val32 &= revert32;
          uint setup32 = (uint)value << sdkTablesInfo[sdkTableClass][memberName].BitShift;
          val32 |= setup32;
          SetUInt32(val32, sdkTablesInfo[sdkTableClass][memberName].Offset);
          break;
        default:
          throw new Exception("Wrong SDKV9TablePropertyType for " + memberName);
      }

    }
    /// <summary>
    /// Writes the whole byte at the field offset, ignoring Mask and BitShift.
    /// </summary>
    protected void SetByte(Type sdkTableClass, byte value, [CallerMemberName] string memberName = "")
    {
      SetByte(value, sdkTablesInfo[sdkTableClass][memberName].Offset);
    }
    private void SetByte(byte value, int fieldOffset)
    {
      data[recordOffset + fieldOffset] = value;
    }


    /// <summary>
    /// The flag accessors use BitShift as the bit index and ignore Mask.
    /// </summary>
    protected bool GetUInt32Flag(Type sdkTableClass, [CallerMemberName] string memberName = "")
    {
      return GetUInt32Flag(sdkTablesInfo[sdkTableClass][memberName].Offset, (int)sdkTablesInfo[sdkTableClass][memberName].BitShift);
    }

    private bool GetUInt32Flag(int fieldOffset, int bitShift)
    {
      uint val = GetUInt32(fieldOffset);
      // When bit 31 is set the int cast turns negative, but the test against zero still reports
      // true.
      return (((int)val & (1 << bitShift)) != 0);
    }

    protected void SetUInt32Flag(Type sdkTableClass, bool value, [CallerMemberName] string memberName = "")
    {
      SetUInt32Flag(value, sdkTablesInfo[sdkTableClass][memberName].Offset, (int)sdkTablesInfo[sdkTableClass][memberName].BitShift);
    }

    private void SetUInt32Flag(bool value, int fieldOffset, int bitShift)
    {
      uint val = GetUInt32(fieldOffset);
      // Read-modify-write changes only the chosen bit and leaves the rest of the word as stored.
      if (value)
        val |= (uint)(1 << bitShift);
      else
        val &= (uint)~(1 << bitShift);
      SetUInt32(val, fieldOffset);
    }

    protected bool GetUInt16Flag(Type sdkTableClass, [CallerMemberName] string memberName = "")
    {
      return GetUInt16Flag(sdkTablesInfo[sdkTableClass][memberName].Offset, (int)sdkTablesInfo[sdkTableClass][memberName].BitShift);
    }

    private bool GetUInt16Flag(int fieldOffset, int bitShift)
    {
      ushort val = GetUInt16(fieldOffset);
      // Bit 0 through 15 of the little-endian word, so bit 8 is the lowest bit of the second byte.
      return ((val & (ushort)(1 << bitShift)) > 0);
    }

    protected void SetUInt16Flag(Type sdkTableClass, bool value, [CallerMemberName] string memberName = "")
    {
      SetUInt16Flag(value, sdkTablesInfo[sdkTableClass][memberName].Offset, (int)sdkTablesInfo[sdkTableClass][memberName].BitShift);
    }

    private void SetUInt16Flag(bool value, int fieldOffset, int bitShift)
    {
      ushort val = GetUInt16(fieldOffset);
      if (value)
        val |= (ushort)(1 << bitShift);
      else
        val &= (ushort)~(1 << bitShift);
      SetUInt16(val, fieldOffset);
    }

    protected bool GetByteFlag(Type sdkTableClass, [CallerMemberName] string memberName = "")
    {
      return GetByteFlag(sdkTablesInfo[sdkTableClass][memberName].Offset, (int)sdkTablesInfo[sdkTableClass][memberName].BitShift);
    }

    private bool GetByteFlag(int fieldOffset, int bitShift)
    {
      byte val = GetByte(fieldOffset);
      return ((val & (1 << bitShift)) > 0);
    }

    protected void SetByteFlag(Type sdkTableClass, bool value, [CallerMemberName] string memberName = "")
    {
      SetByteFlag(value, sdkTablesInfo[sdkTableClass][memberName].Offset, (int)sdkTablesInfo[sdkTableClass][memberName].BitShift);
    }

    private void SetByteFlag(bool value, int fieldOffset, int bitShift)
    {
      // Bit 0 is the least significant bit of the byte at the field offset.
      byte val = GetByte(fieldOffset);
      if (value)
        val |= (byte)(1 << bitShift);
      else
        val &= (byte)~(1 << bitShift);
      SetByte(val, fieldOffset);
    }

    /// <summary>
    /// Returns a fresh array of Length bytes, so changing it does not touch the buffer; use
    /// SetDataBytes to write back.
    /// </summary>
    protected byte[] GetDataBytes(Type sdkTableClass, [CallerMemberName] string memberName = "")
    {
      return GetDataBytes(sdkTablesInfo[sdkTableClass][memberName].Offset, sdkTablesInfo[sdkTableClass][memberName].Length);
    }

    private byte[] GetDataBytes(int fieldOffset, int size)
    {
      // This local shadows the field, which is why the source is written as this.data.
      byte[] data = new byte[size];
      Array.Copy(this.data, recordOffset + fieldOffset, data, 0, size);
      return data;
    }

    protected void SetDataBytes(Type sdkTableClass, byte[] value, [CallerMemberName] string memberName = "")
    {
      SetDataBytes(value, sdkTablesInfo[sdkTableClass][memberName].Offset, sdkTablesInfo[sdkTableClass][memberName].Length);
    }

    private void SetDataBytes(byte[] value, int fieldOffset, int size)
    {
      // The array must match the field length exactly; nothing is padded or truncated.
      if (value.Length != size)
        throw new Exception("Parameter value array size != sield definition size");
      Array.Copy(value, 0, data, recordOffset + fieldOffset, size);
    }
  }
}

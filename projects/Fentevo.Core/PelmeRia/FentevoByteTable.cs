using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;
using System.Drawing;

namespace PelmeRia
{
    /// <summary>
    /// Class represents value in byte array. Is defined by Adress (in byte array), Type, Length, Mask and Shl (shift left).
    /// </summary>
    public class FentevoByteTableItem
    {
        /// <summary>
        /// Positive values shift right on read and left on write; GetValue also treats a negative
        /// value as a left shift for "byte".
        /// </summary>
        private int _shl = 0;
        /// <summary>
        /// Overwritten by FentevoByteTable.Add, so items added to a table always take the table's
        /// byte order.
        /// </summary>
        public bool isLittleEndian = false;

        private int _address;
        private int _length;
        private byte _mask;
        private string _type;
        /// <summary>
        /// Constructor of this class.
        /// </summary>
        /// <param name="pAddress">
        /// Start address of this value.
        /// </param>
        /// <param name="pType">
        /// Type of the value : byte, word, time, long, timespan_sec, string, color
        /// </param>
        /// <param name="pLength">
        /// Length, when string is used.
        /// </param>
        /// <param name="pMask">
        /// Mask of the low level byte. For boolean values (filling one byte) could be a combination of: 1,2,4,8,16,32,64,128
        /// </param>
        /// <param name="pShl">
        /// Shift Left. If value type is byte (one byte), value is shifted by this value left.
        /// </param>
        public FentevoByteTableItem(int pAddress, string pType, int pLength, byte pMask, int pShl)
        {
            _address = pAddress;
            _length = pLength;
            _mask = pMask;
            _type = pType;
            _shl = pShl;
        }

        public FentevoByteTableItem(int pAddress, string pType, int pLength, byte pMask)
            : this(pAddress, pType, pLength, pMask, 0)
        {
        }

        public FentevoByteTableItem(int pAddress, string pType, int pLength)
            : this(pAddress, pType, pLength, (byte)255)
        {
        }

        /// <summary>
        /// The mask is given as a binary string, e.g. "00001111" gives 15; a non-binary string
        /// makes Convert.ToByte throw FormatException.
        /// </summary>
        public FentevoByteTableItem(int pAddress, string pType, int pLength, string pMask)
            : this(pAddress, pType, pLength, Convert.ToByte(pMask, 2))
        {

        }
        
        public FentevoByteTableItem(int pAddress, string pType, int pLength, string pMask, int pShl)
            : this(pAddress, pType, pLength, Convert.ToByte(pMask, 2), pShl)
        {

        }

        /// <summary>
        /// A whole unshifted byte at the given address: type "byte", length 1, mask 255.
        /// </summary>
        public FentevoByteTableItem(int pAddress)
            : this(pAddress, "byte", 1, (byte)255)
        {

        }
        public object GetValue(byte[] data)
        {
            return GetValue(data, 0, 0);
        }

        public int GetAddress()
        {
            return _address;
        }

        public void SetAddress(int pAddress)
        {
            _address = pAddress;
        }

        public string GetType()
        {
            return _type;
        }

        public int GetLength()
        {
            return _length;
        }

        public byte GetMask()
        {
            return _mask;
        }
        /// <summary>
        /// Bytes are copied and masked before decoding, so every byte of a multi-byte value goes
        /// through the same mask. offset is added to the item address; dataLen is used only by
        /// "data" items.
        /// </summary>
        public object GetValue(byte[] data, int dataLen, int offset)
        {
            byte[] b = new byte[_length];
            int j = _address + offset;
            object res = null;

            // Only _length bytes from the shifted address are checked, so a short response fails
            // here rather than inside the decoding below.
            if (j + _length > data.Length)
                throw new FentevoExceptionBadData("GetValue index out of range. Buffer too small.");

            for (int i = 0; i < _length; i++)
            {
                b[i] = (byte)(data[j] & _mask);
                j++;
            }

            switch (_type)
            {
                // The shift is applied after masking, e.g. mask 0xF0 and shl 4 on 0xA7 gives 0x0A.
                case "byte":
                    if (_shl >= 0)
                    {
                        res = (byte)(b[0] >> _shl);
                    }
                    else
                    {
                        res = (byte)(b[0] << Math.Abs(_shl));
                    }
                    break;
                case "word":
                case "time":
                case "timespan_sec_50ms":
                case "timespan_sec_100ms":
                case "timespan_min_100ms":
                    ushort val;
                    // A one-byte word takes only that byte, so the byte order does not matter.
                    if (_length == 1)
                    {
                        val = b[0];
                    }
                    else 
                    {
                        if (isLittleEndian)
                        {
                            val = (ushort)(b[1] * 256 + b[0]);
                        }
                        else
                        {
                            val = (ushort)(b[0] * 256 + b[1]);
                        }
                    }
                    // Time and timespan values are scaled after this shift.
                    val >>= _shl;
                    switch (_type)
                    {
                        case "time":
                            // High byte is hours and low byte is minutes, e.g. 0x0A1E gives 10 *
                            // 60 + 30 = 630 minutes after midnight.
                            res = (ushort)((val >> 8) * 60 + (val - ((val >> 8) << 8)));
                            break;
                        case "timespan_sec_50ms":
                            // Raw count of 50 ms steps, e.g. 30 gives 1.5 seconds.
                            res = ((double)val) / 20;
                            break;
                        case "timespan_sec_100ms":
                            res = ((double)val) / 10;
                            break;
                        case "timespan_min_100ms":
                            // Raw count of 100 ms steps expressed in minutes, e.g. 600 gives 1.0
                            // minute.
                            res = ((double)val) / 600;
                            break;
                        default:
                            res = val;
                            break;
                    }
                    break;
                    
                // Always reads four bytes b[0] to b[3], so a "long" item needs a length of at
                // least 4.
                case "long":
                    uint v;
                    if (isLittleEndian)
                    {
                        v = b[0];
                        v += ((uint)b[1]) << 8;
                        v += ((uint)b[2]) << 16;
                        v += ((uint)b[3]) << 24;
                    }
                    else
                    {
                        v = b[3];
                        v += ((uint)b[2]) << 8;
                        v += ((uint)b[1]) << 16;
                        v += ((uint)b[0]) << 24;
                    }
                    v >>= _shl;
                    res = v;
                    break;

                // Each byte is written as its decimal number with no separator, e.g. {1, 23} gives
                // "123"; this is not text decoding.
                case "string":
                    string s = "";
                    for (int i = 0; i < _length; i++)
                    {
                        s += b[i].ToString();
                    }
                    res = s;
                    break;

                // Uses the first three bytes as hex, e.g. {255, 0, 16} gives "FF0010"; a length
                // under 3 yields fewer digits.
                case "color":
                    var colorBytes = System.Linq.Enumerable.Take(b, 3);
                    res = string.Join("", System.Linq.Enumerable.Select(colorBytes, static b => b.ToString("X2")));
                    break;

                case "ip":
                    // IPAddress accepts only 4 or 16 bytes, so any other item length throws
                    // ArgumentException.
                    IPAddress ipaddress = new IPAddress(b);
                    res = ipaddress.ToString();
                    break;

                case "mac":
                    PhysicalAddress phyaddress = new PhysicalAddress(b);
                    // Formats as upper-case hex pairs joined by dashes, e.g. "00-1A-2B-3C-4D-5E".
                    res = string.Join("-", phyaddress.GetAddressBytes().Select(static b => b.ToString("X2")));
                    break;

                case "data":
                    // A dataLen of zero means the whole item length.
                    if (dataLen == 0)
                        dataLen = _length;
                    byte[] b1 = new byte[dataLen];
                    j = _address + offset;
                    for (int i = 0; i < dataLen; i++)
                    {
                        b1[i] = (byte)(data[j] & _mask);
                        j++;
                    }
                    res = b1;
                    break;
            }


            return res;
        }
        /// <summary>
        /// Writes the value at the item address plus offset and returns the absolute index just
        /// past the written bytes.
        /// </summary>
        public int SetValue(ref byte[] data, object value, int offset)
        {
            int j = _address + offset;
            if (j + _length > data.Length)
                throw new FentevoExceptionBadData("SetValue index out of range. Buffer too small.");

            return SetSingleValue(ref data, value, j);

        }
        /// <summary>
        /// absoluteOffset already includes any record offset. The value is built in b and copied
        /// into data only after conversion succeeds, so a failed conversion leaves data unchanged.
        /// </summary>
        public int SetSingleValue(ref byte[] data, object value, int absoluteOffset)
        {
            int size = _length;
            byte[] b = new byte[_length];
            int j = absoluteOffset;

            if (j + _length > data.Length)
                throw new FentevoExceptionBadData("SetValue index out of range. Buffer too small.");

            for (int i = 0; i < _length; i++)
            {
                b[i] = (byte)(data[j] & ~_mask);
                b[i] = data[j];
                j++;
            }
            try
            {
                // Text flags are normalised so checkbox-style input converts to a byte: "",
                // "false" become 0 and "true" becomes 255.
                if (value.GetType() == typeof(string))
                {
                    string stringValue = (string)value;
                    switch (stringValue)
                    {
                        case "":
                        case "false":
                            value = "0";
                            break;
                        case "true":
                            value = "255";
                            break;
                    }
                }
                switch (_type)
                {
                    case "byte":
                        byte bval = (byte)0;
                        bval = Convert.ToByte(value);
                        // A true Boolean sets every bit before masking, so the mask alone decides
                        // which flag bits are set.
                        if (value.GetType() == typeof(Boolean) && bval > (byte)0)
                        {
                            bval = (byte)255;
                        }
                        bval = (byte)(bval << _shl);
                        // Bits outside the mask keep their current value, which lets several flags
                        // share one byte.
                        b[0] = (byte)((b[0] & ~_mask) | (bval & _mask));
                        break;
                    case "word":
                    case "time":
                    case "timespan_sec_50ms":
                    case "timespan_sec_100ms":
                    case "timespan_min_100ms":
                        if (_type == "time")
                        {
                            // Minutes after midnight become hours in the high byte and minutes in
                            // the low byte, e.g. 630 gives (10 << 8) + 30 = 0x0A1E. Unparsable
                            // input or values of 1440 and above give 0xFFFF.
                            value = ushort.TryParse(value.ToString(), out ushort minutes) && minutes < 1440 ? (ushort)(((minutes / 60) << 8) + minutes % 60) : (ushort)ushort.MaxValue;
                        }
                        if (_type == "timespan_sec_50ms")
                            value = double.TryParse(value.ToString(), out double val50) ? (ushort)Math.Min(Math.Max(val50 * 20, 0), ushort.MaxValue) : 0;
                        if (_type == "timespan_sec_100ms")
                            value = double.TryParse(value.ToString(), out double val100) ? (ushort)Math.Min(Math.Max(val100 * 10, 0), ushort.MaxValue) : 0;
                        if (_type == "timespan_min_100ms")
                            value = double.TryParse(value.ToString(), out double valmin) ? (ushort)Math.Min(Math.Max(valmin * 600, 0), ushort.MaxValue) : 0;
                        ushort val = Convert.ToUInt16(value);
                        val = (ushort)(val << _shl);

                        // A one-byte word stores only the low byte, so values above 255 lose their
                        // high byte.
                        if (_length == 1)
                        {
                            b[0] = (byte)((b[0] & ~_mask) | ((val % 256) & _mask));
                        }
                        else
                        {
                            if (isLittleEndian)
                            {
                                b[0] = (byte)((b[0] & ~_mask) | ((val % 256) & _mask));
                                b[1] = (byte)((b[1] & ~_mask) | ((val / 256) & _mask));
                            }
                            else
                            {
                                b[0] = (byte)((b[0] & ~_mask) | ((val / 256) & _mask));
                                b[1] = (byte)((b[1] & ~_mask) | ((val % 256) & _mask));
                            }
                        }
                        break;
                    case "long":
                        // Convert.ToUInt32 throws on negative or non-numeric input, and that lands
                        // in the catch below.
                        uint lval = Convert.ToUInt32(value);
                        lval = (uint)(lval << _shl);
                        // BitConverter uses the machine byte order, so bytes are reversed only
                        // when the item's order differs from it.
                        if (isLittleEndian == BitConverter.IsLittleEndian)
                        {
                            // This always yields four bytes, while only _length bytes are copied
                            // back below.
                            b = BitConverter.GetBytes(lval);
                        }
                        else
                        {
                            byte[] bytes = BitConverter.GetBytes(lval);
                            for (int i = 0; i < _length; i++)
                            {
                                b[i] = bytes[3 - i];
                            }
                        }
                        break;
                    // ASCII encoding, where non-ASCII characters become '?'. Longer text is cut at
                    // _length, and shorter text leaves the remaining bytes as they were.
                    case "string":
                        string s = value.ToString();
                        ASCIIEncoding ae = new ASCIIEncoding();
                        byte[] ab = ae.GetBytes(s);
                        for (int i = 0; i < _length; i++)
                        {
                            if (i < ab.Length)
                            {
                                b[i] = ab[i];
                            }
                        }
                        break;

                    case "color":
                        // The hex text is read as 0xRRGGBB, e.g. "FF0010" gives R 255, G 0, B 16.
                        // The alpha byte is ignored.
                        int val2 = Convert.ToInt32(value.ToString(), 16);
                        var color = Color.FromArgb(val2);
                        b[0] = color.R;
                        b[1] = color.G;
                        b[2] = color.B;
                        // A fourth byte is written as 0, so a "color" item needs a length of at
                        // least 4.
                        b[3] = 0;
                        break;
                    case "ip":
                        // Gives 4 bytes for IPv4 or 16 for IPv6, but only _length bytes are
                        // copied.
                        b = IPAddress.Parse(value.ToString()).GetAddressBytes();
                        break;
                    case "mac":
                        b = PhysicalAddress.Parse(value.ToString()).GetAddressBytes();
                        break;

                    case "data":
                        // Raw bytes are written as given, and their own length replaces the item
                        // length for the copy.
                        byte[] bval2 = (byte[])value;
                        b = bval2;
                        size = b.Length;
                        break;
                }
                j = absoluteOffset;
                for (int i = 0; i < size; i++)
                {
                    data[j] = b[i];
                    j++;
                }
            }
            catch (System.Exception)
            {
                // After a conversion failure the caller still gets the position past the item, so
                // _LastAffected grows as if it were written.
                j = absoluteOffset + size;
                Console.WriteLine("FentevoByteTable : Error converting data : " + value?.ToString());
            }
            return j;
        }
    }

    /// <summary>
    /// Class for creatig a set of fieldnames (FentevoByteTableItem) defining position, type, values of bytes in byte array.
    /// Could be used for random access to Fentevo controller memory
    /// </summary>
    public class FentevoByteTable
    {
        private byte[] _Buffer;
        private Dictionary<string, FentevoByteTableItem> _Dict = new Dictionary<string, FentevoByteTableItem>();
        /// <summary>
        /// Highest end position written through SetValue; GetRecord() returns this many bytes from
        /// the start of _Buffer.
        /// </summary>
        private int _LastAffected = 0;
        /// <summary>
        /// Grows automatically in Add to the furthest end of any item; SetRecordSize can override
        /// it.
        /// </summary>
        private int _RecordSize = 0;
        private int _Offset = 0;
        private bool isLittleEndian = false;

        /// <summary>
        /// Constructor - initializes inner byte array with specified length.
        /// </summary>
        /// <param name="len">
        /// Length of inner byte array. When record is set (SetValue()), internal byte array with desired length is created. 
        /// Variable is set to specified length. 
        /// </param>
        /// <param name="pIsLittleEndian">
        /// Meter is LittleEndian. Some items (0900 0208, 0900 02BC, 0900 02BE) are
        /// </param>
        public FentevoByteTable(int len, bool pIsLittleEndian = false)
        {
            _Buffer = new byte[len];
            this.isLittleEndian = pIsLittleEndian;
        }
        /// <summary>
        /// Constructor - initializes inner byte array with 4096 bytes.
        /// </summary>
        /// /// <param name="pIsLittleEndian">
        /// Meter is LittleEndian. Some items (0900 0208, 0900 02BC, 0900 02BE) are
        /// </param>
        public FentevoByteTable(bool pIsLittleEndian = false)
            : this(4096, pIsLittleEndian)
        {
        }

        /// <summary>
        /// Function returns a Dictionary of Table Items (FentevoByteTableItem). Key in Dictionary is the name of JantaByteTableItem.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, FentevoByteTableItem> GetTableItems()
        {
            return _Dict;
        }
        /// <summary>
        /// Function sets the size of one record. This size is used with Function GetRecord() - resulting byte array which contain bytes from one record.
        /// </summary>
        /// <param name="s"></param>
        public void SetRecordSize(int s)
        {
            _RecordSize = s;

        }
        /// <summary>
        /// Function sets an offset of table item (.e.g. 0900 0216 - Low limit of tariff 1 starts at 22) - shift of table item address = offset
        /// </summary>
        /// <param name="o"></param>
        public void SetOffset(int o)
        {
            _Offset = o;
        }

        /// <summary>
        /// Function gets an offset of table item (.e.g. 0900 0216 - Low limit of tariff 1 starts at 22) - shift of table item address = offset
        /// </summary>
        /// <returns></returns>
        public int GetOffset()
        {
            return _Offset;
        }
        /// <summary>
        /// If there are more identical records in data (e.g. more low limits (many tariffs). After Each writting the offset is 
        /// increased by record size and you can manipulate with the next record. By function FirstRecord() you can come back to first record.
        /// </summary>
        public void NextRecord()
        {
            _Offset += _RecordSize;
        }

        /// <summary>
        /// Function sets the internal offset to zero. It means that table items (FentevoByteTableItem) are associated at first record (in offset 0)
        /// </summary>
        public void FirstRecord()
        {
            _Offset = 0;
        }

        /// <summary>
        /// Fills the current record, from _Offset for _RecordSize bytes. data must hold at least
        /// _Offset + _RecordSize bytes, or the loop throws IndexOutOfRangeException.
        /// </summary>
        public void FillRecord(ref byte[] data, byte fillByte)
        {
            for (int i = _Offset; i < _Offset + _RecordSize; i++)
            {
                data[i] = fillByte;
            }
        }
        /// <summary>
        /// Prepares environment for writting new values from table to array (resch default mode via GetRecord()). Sets a Offset variable to 0 and
        /// internal _LastAffected variable to 0.
        /// </summary>
        public void NewRecord()
        {
            FirstRecord();
            _LastAffected = 0;
        }

        /// <summary>
        /// Function returns a size of items in bytes set to table by SetValue() function (table builds a internal buffer).
        /// </summary>
        /// <returns></returns>
        public int GetLastAffected()
        {
            return _LastAffected;
        }

        /// <summary>
        /// Function returns a byte array with one record. Size of bytes is set by _LastAffected variable.
        /// </summary>
        /// <returns></returns>
        public byte[] GetRecord()
        {
            // Always copies from index 0, not from _Offset, so earlier records written via
            // NextRecord are included.
            byte[] b = new byte[_LastAffected];
            for (int i = 0; i < _LastAffected; i++)
            {
                b[i] = _Buffer[i];
            }
            return b;
        }

        /// <summary>
        /// Function returns a byte array with one record. Size of bytes is set by number of bytes one record.
        /// </summary>
        /// <param name="data">
        /// Source byte array (for example response from controller).
        /// </param>
        /// <returns></returns>
        public byte[] GetRecord(byte[] data)
        {
            byte[] b = new byte[_RecordSize];

            // Array.Copy throws ArgumentException if data is shorter than _Offset + _RecordSize.
            Array.Copy(data, _Offset, b, 0, _RecordSize);

            return b;
        }

        public int GetRecordSize()
        {
            return _RecordSize;
        }

        /// <summary>
        /// Function used for preparing byte table used for communication. It adds key with set of properties how to get and set byte array values.
        /// </summary>
        /// <param name="key">
        /// it could be an description or an address, unique name of the value.
        /// </param>
        /// <param name="item">
        /// contain how to read and write the value with address traslation (GetValue(), SetValue()) to one continuous byte array called internal buffer.
        /// </param>
        public void Add(string key, FentevoByteTableItem item)
        {
            // The table's byte order is forced onto the item before storing, overriding any value
            // set on the item.
            item.isLittleEndian = isLittleEndian;
            // Dictionary.Add throws ArgumentException on a duplicate key, and the record size is
            // then left unchanged.
            _Dict.Add(key, item);
            // E.g. an item at address 20 with length 2 raises the record size to at least 22.
            if (item.GetAddress() + item.GetLength() > _RecordSize)
                _RecordSize = item.GetAddress() + item.GetLength();
        }

        /// <summary>
        /// Function used for preparing byte table used for communication. It adds dictionary with set of properties how to get and set byte array values.
        /// </summary>
        /// <param name="pDict">
        /// unique names of the values with items describing how to read and write each value; every pair is added as with Add(key, item).
        /// </param>
        public void Add(Dictionary<string, FentevoByteTableItem> pDict)
        {
            foreach (string key in pDict.Keys)
                Add(key, pDict[key]);
        }

        public Dictionary<string, FentevoByteTableItem> GetDictionary()
        {
            return _Dict;
        }

        /// <summary>
        /// Returns a Value of the record Item identified by key. Data identified by address in key defines where value starts. Type of the value
        /// is define in resulting Dictionary. Functionis based on offset read with GetOffset()
        /// </summary>
        /// <param name="data">
        /// contain raw data ready to process
        /// </param>
        /// <param name="key"></param>
        /// <returns></returns>
        public object GetValue(byte[] data, string key, int dataLen)
        {
            // An unknown key throws KeyNotFoundException here; SetValue throws
            // FentevoExceptionBadData for the same case.
            return _Dict[key].GetValue(data, dataLen, _Offset);
        }

        public object GetValue(byte[] data, string key)
        {
            return GetValue(data, key, 0);
        }

        public string GetValueAsString(byte[] data, string key)
        {
            object value = GetValue(data, key);
            // Raw "data" items are decoded as ASCII text; all other types use their ToString().
            if (value is byte[])
            {
                byte[] bvalue = (byte[])value;
                var v = Encoding.ASCII;
                return v.GetString(bvalue);
            }
            else
            {
                return value.ToString();
            }
        }
        public string GetValueAsNumberString(byte[] data, string key)
        {
            object value = GetValue(data, key);
            if (value is byte[])
            {
                byte[] bvalue = (byte[])value;
                string res = "";
                foreach (byte b in bvalue)
                    res += b.ToString() + ",";
                // Drops the trailing comma, e.g. {1, 2, 3} gives "1,2,3"; an empty array gives "".
                if (res.Length > 1 && res[res.Length - 1] == ',')
                    res = res.Substring(0, res.Length - 1);
                return res;
            }
            else
            {
                return value.ToString();
            }
        }




        /// <summary>
        /// Returns a Value of the record Item identified by key. Data identified by address in key defines where value starts. Type of the value
        /// is define in resulting Dictionary. Function is based on data from inner byte array obtained from previous SetValue();
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object GetValue(string key, int dataLen)
        {
            return GetValue(_Buffer, key, dataLen);
        }

        public object GetValue(string key)
        {
            return GetValue(_Buffer, key, 0);
        }
        /// <summary>
        /// This Function is basis of all manipulation with memory key - (addres in hex) describes Address, Position, Type of the data 
        /// (see FentevoByteTableItem); Data bytes are stored in internal class variable array (_Buffer) which is referenced by ref parameter 'data'.
        /// </summary>
        /// <param name="key">
        /// defines the paramater in memory in hexadecimal form (e.g. 0900 0015)
        /// </param>
        /// <param name="value">
        /// value to be stored in the memory
        /// </param>
        /// <param name="data">
        /// Filled buffer - copy of a real byte content of the memory
        /// </param>
        public void SetValue(ref byte[] data, string key, object value)
        {
            if (!_Dict.ContainsKey(key))
                throw new FentevoExceptionBadData("Key " + key + "doesn't exist in FentevoByteTable");
            // SetValue returns the absolute end position, so _LastAffected follows the furthest
            // byte ever written, not the last item.
            int absolute = _Dict[key].SetValue(ref data, value, _Offset);
            if (absolute > _LastAffected)
            {
                _LastAffected = absolute;
            }
        }

        public void SetValue(string key, object value)
        {
            SetValue(ref this._Buffer, key, value);
        }

        /// <summary>
        /// Function returns an address of an record stored in byte table. Address serves as first index in data byte array.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetAddressOf(string key)
        {
            return _Dict[key].GetAddress();
        }

        /// <summary>
        /// Function returns a length of value (in bytes) identified by key in Dictionary.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public int GetLengthOf(string key)
        {
            return _Dict[key].GetLength();
        }

        /// <summary>
        /// Function returns true, if dictionary contains the key passed as parameter.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ContainsKey(string key)
        {
            return _Dict.ContainsKey(key);
        }

        /// <summary>
        /// Function returns an item identified by key (FentevoItem).
        /// </summary>
        public FentevoByteTableItem GetItem(string key)
        {
            return _Dict[key];
        }

        public static byte[] GetSubArray(byte[] data, int start, int count)
        {
            byte[] b = new byte[count];
            for (int i = 0; i < count; i++)
            {
                b[i] = data[i + start];
            }
            return b;
        }

        public static uint ExtractBits(byte[] data, int start, int count)
        {
            return 0;
        }
        public static void SetBits(ref byte[] data, int start, int count, int value)
        {
            // start counts bits from the first byte, with bit 0 being the most significant bit of
            // that byte.
            int byteStart = start / 8;
            int bitStart = start % 8;
            int bitEnd = start + count - 1;
            int byteEnd = bitEnd / 8;
            int sum = 0;
            int shl = 0;
            for (int byteid = byteStart; byteid <= byteEnd; byteid++)
            {
                int offset = (byteid - byteStart) * 8;
                int bitStartCur;
                if (bitStart >= offset)
                {
                    bitStartCur = bitStart;
                }
                else
                {
                    bitStartCur = 0;
                }
                // Each pass handles only the bits left in the current byte, e.g. start 6 and count
                // 4 is split into 2 bits in byte 0 and 2 bits in byte 1.
                int temp = count - sum;
                if (temp + bitStartCur >= 8)
                {
                    temp = 8 - bitStartCur;
                }
                SetBits(ref data[byteid], bitStartCur, temp, value);
                value = value >> temp;

                shl = temp;
                sum += temp;
            }

        }

        public static int GetBits(byte[] data, int start, int count)
        {
            int byteStart = start / 8;
            int bitStart = start % 8;
            int bitEnd = start + count - 1;
            int byteEnd = bitEnd / 8;
            int sum = 0;
            int shl = 0;
            int v = 0;
            for (int byteid = byteStart; byteid <= byteEnd; byteid++)
            {
                int offset = (byteid - byteStart) * 8;
                int bitStartCur;
                if (bitStart >= offset)
                {
                    bitStartCur = bitStart;
                }
                else
                {
                    bitStartCur = 0;
                }

                int temp = count - sum;
                if (temp + bitStartCur >= 8)
                {
                    temp = 8 - bitStartCur;
                }
                // Chunks are joined most significant first, e.g. bits 11 from byte 0 and 01 from
                // byte 1 give 0b1101 = 13.
                v = (v << temp) + GetBits(data[byteid], bitStartCur, temp);
                shl = temp;
                sum += temp;
            }
            return v;
        }

        public static int GetBits(byte data, int start, int count)
        {
            // Converts the MSB-first start into a right shift, e.g. start 0 and count 3 gives 5.
            // So 0b1011_0000 yields mask 0xE0 and result 0b101 = 5.
            start = 7 - start - count + 1;
            int mask = (1 << count);
            mask -= 1;
            mask <<= start;
            mask %= 256;
            int res = (data & mask) >> start;
            return (byte)res;
        }




        public static void SetBits(ref byte data, int start, int count, int v)
        {
            // Same bit numbering as the GetBits for one byte. Bits of v above count are masked
            // off, and the other bits of data are kept.
            start = 7 - start - count + 1;
            int mask = (1 << (count));
            mask -= 1;
            mask <<= start;
            mask %= 256;
            v <<= start;
            data = (byte)((data & ~mask) | ((v) & (mask)));
        }
    }
}

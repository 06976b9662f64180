using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PelmeRia
{
    [XmlRoot("dataitem")]
    public class FentevoDataItem
    {
        [XmlAttribute("keyword")]
        public String Keyword { get; set; }

        [XmlAttribute("value")]
        public String Value { get; set; }
    }

    /// <summary>
    /// Data structure, received from or send to device
    /// syntax <keyword>=<value>
    /// </summary>

    public class FentevoData : Dictionary<string, string>
    {
        /// <summary>
        /// Just an alias to access the element with [] brackets
        /// </summary>
        /// <param name="key">keyword</param>
        /// <param name="value">value</param>
        public void Set(string key, string value)
        {
            this[key] = value;
        }
        /// <summary>
        /// Just an alias to access the element with [] brackets
        /// </summary>
        /// <param name="key">keyword</param>
        /// <param name="value">value</param>
        public void Add(string key, string value)
        {
            Set(key, value);
        }

        /// <summary>
        /// Strict lookup: a missing key throws FentevoException rather than returning null.
        /// </summary>
        public string Get(string key)
        {
            return Get(key, false);
        }

        /// <summary>
        /// A key present with a null value also yields defaultvalue, because null is treated as
        /// missing.
        /// </summary>
        public string Get(string key, string defaultvalue)
        {
            string val = Get(key, true);
            if (val == null)
            {
                val = defaultvalue;
            }
            return val;
        }

        /// <summary>
        /// With ignoreMissing true a missing key gives null; with false it throws.
        /// </summary>
        public string Get(string key, bool ignoreMissing)
        {
            if (ignoreMissing && !ContainsKey(key))
                return null;
            else
            {
                // Reached with ignoreMissing false, or with true once the key is known to exist.
                if (!ContainsKey(key))
                {
                    throw new FentevoException("Key " + key + " is not present in FentevoData");
                }
                return this[key];
            }
        }

        /// <summary>
        /// Output is one "key=value" per line, each ending in a newline; an empty set gives an
        /// empty string.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            foreach (KeyValuePair<string, string> kvp in this)
            {
                s += kvp.Key + "=" + kvp.Value + "\n";
            }
            return s;
        }

        /// <summary>
        /// Flattens the set into serializable items in dictionary enumeration order.
        /// </summary>
        public List<FentevoDataItem> ToDataItemList()
        {
            List<FentevoDataItem> list = new List<FentevoDataItem>();
            foreach (KeyValuePair<string, string> kvp in this)
            {
                FentevoDataItem item = new FentevoDataItem();
                item.Keyword = kvp.Key;
                // Remove any null chars that obstruction the transfer of string
                // (would cut the string the wrong way when transferring to device)
                item.Value = kvp.Value == null ? null : kvp.Value.Replace("\0", "");
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Overwrites duplicatious keys in destination
        /// </summary>
        public void Merge(FentevoData data)
        {
            foreach (string key in data.Keys)
            {
                this.Set(key, data[key]);
            }
        }


    }

}

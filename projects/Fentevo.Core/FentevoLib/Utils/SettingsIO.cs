using Fentevo.VerifyLicenseNet;
using Microsoft.Win32;
using System;
using System.Collections.Generic;


namespace Fentevo.FentevoLib.Utils
{
    /// <summary>
    /// this class helps to make the stored settings more informative and easier to work
    /// with them it's done by next stuff: encoding\\decoding setting names, filtering and sorting settings
    /// </summary>
    class SettingsIO
    {
        public SettingsIO() { }
        /// <summary>
        /// sorts raw settings that they will be stored right: settings that are using the same program are stored as chain of
        /// keys and other settings are put to down list to the top
        /// </summary>
        /// <param name="list">list that must be sorted</param>
        /// <param name="needDecode">(if true)decrypts the current settings</param>
        public List<List<pair>> sortSettings(List<pair> list, bool needDecode = false)
        {
            List<List<pair>> pret = new List<List<pair>>();//this list will cover source list and return it
            //decodes the setting names
            if (needDecode)
                decode(ref list);
            //delete useless settings
            list = elim(list);
            pret = sort(list);
            return pret;
        }
        /// <summary>
        /// decodes the names of all settings except the application key
        /// </summary>
        /// <param name="list">is a list of settings</param>
        public void decode(ref List<pair> list)
        {
            List<pair> pret = new List<pair>();
            VerifyNet vn = new VerifyNet();
            pair buf = new pair();
            int Limit = list.Count;
            //generate a key
            string key = getKey(list);
            Limit = list.Count;
            for (int i = 0; i < Limit; i++)
            {
                buf = list[i];
                // The application key is never converted, so it stays recognisable to the filter
                // by its exact name.
                if (buf.key != "AppKey")
                {
                    buf.key = vn.Convert(buf.key, key,true);
                    list[i] = buf;
                }
                
                
            }
        }
        /// <summary>
        /// encodes the names of all settings except the application key
        /// </summary>
        /// <param name="list">is a list of settings</param>
        public void encode(ref List<pair> list)
        {
            VerifyNet vn = new VerifyNet();
            pair buf = new pair();
            string key = getKey(list);
            int limit = list.Count;
            for (int i = 0; i < limit; i++)
            {
                buf = list[i];
                if (buf.key != "AppKey")
                {
                    // The last argument selects the direction: false here encodes, true in decode
                    // turns names back.
                    buf.key = vn.Convert(buf.key, key, false);
                    list[i] = buf;
                }
                
            }
        }
        List<pair> elim(List<pair> list)
        {
            List<pair> pret = new List<pair>();
            foreach (var item in list)
            {
                // && binds tighter than ||, so an entry is kept if it is exactly AppKey, or if it
                // is longer than 7 characters and starts with SETT1NK.
                if (item.key.Length > 7 && item.key.Substring(0, 7) == "SETT1NK" || item.key == "AppKey") { pret.Add(item); }
            }
           
            return pret;
        }

        List<List<pair>> sort(List<pair> list)
        {
            List<pair> list2 = new List<pair>();
            List<pair> bufList = new List<pair>();
            List<List<pair>> pret = new List<List<pair>>();
            pair bufItem = new pair();
            int trigger = list.Count;
            int priority = 0, bufPriority = 0;
            // Every pass removes at least the first entry, so the loop ends with the passed list
            // emptied.
            while (list.Count > 0)
            {
                bufItem = list[0];
                // Characters from index 8 on are the group suffix, and index 7 holds the position
                // digit.
                if (bufItem.key.Length > 8) // only keys longer than this carry a group suffix
                {
                    string head = bufItem.key.Substring(8);
                    bufList = new List<pair>();
                    list.RemoveAt(0);
                    bufList.Add(bufItem);
                    // A group holds at most 8 entries. Any further entries with the same suffix
                    // stay in the list and start a new group on a later pass.
                    for (int i = 0; bufList.Count < 8 && i < list.Count;)
                    {
                        bufItem = list[i];
                        // The index only moves on when nothing was removed, since RemoveAt shifts
                        // the next entry into slot i.
                        if (bufItem.key.Length > 8 && bufItem.key.Substring(8) == head)
                        {
                            bufList.Add(bufItem);
                            list.RemoveAt(i);
                        }
                        else i++;
                        
                    }

                    //sort pars
                    for (int i = 0; i < bufList.Count; i++)
                    {
                        for (int j = i + 1; j < bufList.Count; j++)
                        {
                            // This orders entries by ascending position digit, so digits 3, 1, 2
                            // become 1, 2, 3. A pair where either digit does not parse is left in
                            // place.
                            if (j > i && int.TryParse(bufList[i].key.Substring(7, 1), out priority) && int.TryParse(bufList[j].key.Substring(7, 1), out bufPriority) && priority > bufPriority)
                            {
                                bufItem = new pair();
                                bufItem = bufList[i];
                                bufList[i] = bufList[j];
                                bufList[j] = bufItem;

                            }
                        }
                    }
                    pret.Add(bufList);
                }
                else
                {
                    // AppKey and names of exactly 8 characters carry no suffix, so they are set
                    // aside here and never reach the returned groups.
                    list2.Add(bufItem);
                    list.RemoveAt(0);
                }


            }
            list = new List<pair>();
            list = list2;
            return pret;

        }

        private string getKey(List<pair> list)
        {
            string pret = "";
            return pret;
        }
    }
    


}

/*
 * Decodes serial numbers and stored license settings into LicenseData, and builds, encodes,
 * updates and checks the hardware-bound activation records kept as lists of key/value pairs.
 * Calculator keeps one shared LicenseData in sData: each public entry point that reads license
 * state first runs isSerialOk, which replaces sData with values read from a serial that VerifyNet
 * accepts, and the method then layers expiry and activation state from the stored pairs on top. A
 * stored record is seven pairs whose keys start with SETT1NK1 to SETT1NK7; the NK1 value is the
 * key used to encode and decode the others. Several methods address pairs by list position, so
 * they rely on the order NewSerialSettings writes. Activation challenges are built from processor
 * IDs and MAC addresses and matched against every combination found on the current machine, and
 * LicenseInfo merges evaluated licenses into core, updates and company-count totals.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Fentevo.VerifyLicenseNet;
using System.Text;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Linq;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.FentevoLib.Utils;

internal class Calculator
{
    /// <summary>
    /// Logger shared by all methods of this instance.
    /// </summary>
    IMessageLog log;
    /// <summary>
    /// Shared result of the last isSerialOk call. It is replaced on every call, so a value read
    /// after a later public call reflects that call's serial, not an earlier one.
    /// </summary>
    LicenseData sData;
    /// <summary>
    /// VerifyNet does the serial verification, key generation and string conversion that every
    /// method here depends on.
    /// </summary>
    VerifyNet v;
    public Calculator()
    {
        v = new VerifyNet();
        sData = new LicenseData();
        log = MessageLogFactory.GetMessageLogger();
    }
    /// <summary>
    /// Returns the parsed data for a serial with dashes restored. d refers to the same object as
    /// sData, so the serial kept in sData is punctuated as well.
    /// </summary>
    public LicenseData checkSerial(string serial)
    {
        isSerialOk(serial, out var yy, out var mm, out var dd);
        var d = sData;
        d.serial = addPunctuation(sData.serial);
        return d;
    }
    /// <summary>
    /// Builds a fresh seven-pair record for a valid serial, reusing an earlier expiry from data
    /// when one is stored for it. setting receives the raw sData and license the punctuated copy;
    /// both stay unset or empty and the list stays empty when the serial has no serialData or its
    /// application number was not recognised (intToJAN gave -2).
    /// </summary>
    public List<pair> NewSerialSettings(string serial, List<List<pair>> data, ref LicenseData setting, ref LicenseData license)
    {
        var n = new List<pair>();
        isSerialOk(serial, out var yy, out var mm, out var dd);
        setting = sData;
        license = new LicenseData();
        if (sData.serialData != "" && !(sData.aNum == -2))
        {
            var p1 = new pair();
            // exD also updates sData.validTo, so it must run after isSerialOk and before the
            // serial is encoded below.
            string sEx = exD(sData.serialData, data, yy, mm, dd), myKey = "";
            p1.key = "SETT1NK1" + sData.serialData;
            // Draws keys until one round-trips "TEST" through Convert encode and decode unchanged,
            // so the saved NK1 key can later decode every other value.
            while (p1.value != "TEST")
            {
                p1.value = "TEST";
                myKey = v.MyKey();
                p1.value = v.Convert(p1.value, myKey, false);
                p1.value = v.Convert(p1.value, myKey, true);
            }
            p1.value = myKey;
            n.Add(p1);
            p1 = new pair();
            p1.key = "SETT1NK2" + sData.serialData;
            // A 30-character serial is encoded in two parts, the first 20 characters and then the
            // rest plus the three-character expiry; decodeData splits the stored value the same
            // way.
            if (sData.serial.Length > 20)
            {
                var s1 = v.Convert(sData.serial.Substring(0, 20), myKey, false);
                var s2 = v.Convert(sData.serial.Substring(20) + sEx, myKey, false);
                p1.value = s1 + s2;
            }
            else p1.value = v.Convert(sData.serial + sEx, myKey, false);
            n.Add(p1);

            p1 = new pair();
            p1.key = "SETT1NK3" + sData.serialData;
            // NK3, NK4 and NK6 start as unrelated MyKey values; they are replaced with the
            // challenge, activation number and date during activation.
            p1.value = v.MyKey();
            n.Add(p1);
            p1 = new pair();
            p1.key = "SETT1NK4" + sData.serialData;
            p1.value = v.MyKey();
            n.Add(p1);

            p1 = new pair();
            p1.key = "SETT1NK5" + sData.serialData;
            p1.value = v.Convert("STATUS1SN0TYETACT1VATED", myKey, false);
            n.Add(p1);

            p1 = new pair();
            p1.key = "SETT1NK6" + sData.serialData;
            p1.value = v.MyKey();
            n.Add(p1);

            p1 = new pair();
            p1.key = "SETT1NK7" + sData.serialData;
            // NK7 repeats the expiry string on its own; evalSetting compares it with the copy
            // stored after the serial in NK2.
            p1.value = v.Convert(sEx, myKey, false);
            n.Add(p1);
            LicenseData l = sData;
            l.serial = addPunctuation(sData.serial);
            license = l;
        }
        return n;
    }
    /// <summary>
    /// Rebuilds license state from a stored record. The expiry appended to the NK2 serial must
    /// equal the NK7 value, otherwise validFor returns -1. Activation counts only if the stored
    /// challenge matches this machine's hardware and VerifyNet accepts the activation number.
    /// activationDate receives the NK6 value only when the record is fully activated.
    /// </summary>
    public LicenseData evalSetting(List<pair> data, out string activationDate)
    {
        decodeData(data, out var s1, out var s2, out var s3, out var s4, out var s5, out var s6, out var s7);
        activationDate = "";
        // The suffix makes fromOrg differ from s7, so a serial of 20 characters or fewer with
        // nothing after it always fails the expiry match.
        var fromOrg = s7 + "asd";
        // A 33-character value splits as 30 serial characters plus a 3-character expiry; 23
        // characters split as 20 plus 3.
        if (s2.Length > 30)
        {
            fromOrg = s2.Substring(30);
            s2 = s2.Substring(0, 30);
        }
        else if (s2.Length > 20)
        {
            fromOrg = s2.Substring(20);
            s2 = s2.Substring(0, 20);
        }
        isSerialOk(s2, out var yy, out var mm, out var dd, fromOrg, s7);
        if (sData.canActivate && checkActivationDeactivationChallange(s6, s3, sData.serial))
        {
            //activation
            var actStatus = v.VerifyActivation(s3, s4);
            if (actStatus)
            {
                if (s5 == "ACT1VAT10NSTATUS1STRUE")
                {
                    sData.isActivated = true;
                    sData.validTo = Int32.MaxValue;
                    activationDate = s6;

                    string dateString = v.GetFirstActivatedDate();

                    try
                    {
                        sData.firstActivation = DateTime.ParseExact(dateString, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    }
                    catch (FormatException ex)
                    {
                        sData.firstActivation = DateTime.MinValue;
                        log.LogMessage(Message.unableToParseFirstActivationDate, "Unable to parse first activation date", "", "isSerialOk", ex);
                    }
                }
                else
                {
                    // Any NK5 value other than the activated status is read as a three-character
                    // date, which may only lengthen the remaining validity.
                    computeExpirationDate(s5);
                }
            }
        }
        // The record says it is activated but the hardware or activation number did not match, so
        // the license was activated on other hardware; LicenseInfo uses this flag to look for
        // another copy.
        if (s5 == "ACT1VAT10NSTATUS1STRUE" && !sData.isActivated)
        {
            sData.activationDateDifferentHardware = true;
        }
        // Activated licenses have no expiry, except application number 12, which keeps its
        // computed date.
        if (sData.isActivated && sData.aNum != 12)
        {
            sData.expirationDate = new DateTime();
        }
        LicenseData l = sData;
        l.serial = addPunctuation(sData.serial);
        // Product lookup is limited to application numbers 1 to 14; isSerialOk also accepts 0.
        if (l.aNum > 0 && l.aNum <= 14)
        {
            var app = FentevoApplicationNumber.GetProductByApplicationNumber(l.aNum, l.dbNum);
            l.appName = app.Name;
            l.appType = app.Type;
        }

        if (l.appType == FentevoLicenseType.all && l.aNum == 8)
        {
            // V10 licenses select the app or add-on entry by itemsLimit; older ones use aVersion.
            if (l.IsV10)
            {
                l.appName += FentevoAppsNumber.Name(l.itemsLimit);
                l.url = FentevoAppsNumber.StartUrl(l.itemsLimit);
            }
            else
            {
                l.appName += FentevoAppsNumber.Name(l.aVersion);
                l.url = FentevoAppsNumber.StartUrl(l.aVersion);
            }
        }
        if (l.appType == FentevoLicenseType.addons && l.aNum == 7)
        {
            if (l.IsV10)
            {
                l.appName += FentevoAddonsNumber.Name(l.itemsLimit);
                l.url = FentevoAddonsNumber.StartUrl(l.itemsLimit);
            }
            else
            {
                l.appName += FentevoAddonsNumber.Name(l.aVersion);
                l.url = FentevoAddonsNumber.StartUrl(l.aVersion);
            }
        }
        return l;
    }

    /// <summary>
    /// Reads a three-character date in year, month, day order, the order markBadActivation writes,
    /// and raises sData.validTo and expirationDate only when that date is further away than the
    /// current validTo. A wrong length or an impossible date sets validTo to -2 and clears the
    /// expiration date.
    /// </summary>
    private DateTime computeExpirationDate(string s5)
    {
        DateTime validTo = DateTime.MinValue;
        if (s5.Length == 3)
        {
            // Years are stored as offsets from 2009, so a decoded 15 gives 2024.
            int year = v.FromMyChar(s5[0]) + 2009;
            int month = v.FromMyChar(s5[1]);
            int day = v.FromMyChar(s5[2]);
            try
            {
                validTo = new DateTime(year, month, day);
                if ((validTo - DateTime.Now).Days > sData.validTo)
                {
                    sData.expirationDate = validTo;
                    sData.validTo = (sData.expirationDate - DateTime.Now).Days;
                }
            }
            catch
            {
                sData.validTo = -2;
                sData.expirationDate = new DateTime();
            }
        }
        else
        {
            sData.validTo = -2;
            sData.expirationDate = new DateTime();
        }

        return validTo;
    }

    /// <summary>
    /// Finds the first stored record whose second pair key, after its 8-character SETT1NKx prefix,
    /// equals serialData. d is an empty list when nothing matches.
    /// </summary>
    public bool serialInData(string serialData, List<List<pair>> data, out List<pair> d)
    {
        bool r = false;
        d = new List<pair>();
        foreach (List<pair> lp in data)
        {
            if (lp.Count > 1 && lp[1].key.Length > 8 &&
                lp[1].key.Substring(8) == serialData)
            {
                r = true;
                d = lp;
                break;
            }
        }

        return r;
    }

    /// <summary>
    /// Overwrites every value with a fresh MyKey except AppKey and the NK1 and NK7 values. Keeping
    /// the key and the encoded expiry lets exD recover the earlier expiry if the same serial is
    /// entered again.
    /// </summary>
    public void deleteSerial(ref List<pair> data)
    {
        pair p;
        p = new pair();
        int i = data.Count;
        for (int j = 0; j < i; j++)
        {
            p = new pair();
            // pair is a struct, so the copy is changed and then written back into the list.
            p = data[j];
            if (p.key != "AppKey")
            {
                if (p.key.Length > 8 && p.key.Substring(0, 8) != "SETT1NK1" 
                    && p.key.Substring(0, 8) != "SETT1NK7")
                    p.value = v.MyKey();
            }
            data[j] = p;
        }
    }

    /// <summary>
    /// Builds the dash-separated challenge that the user exchanges for an activation or
    /// deactivation number. date is kept when it already has three characters, otherwise it is
    /// derived from the current UTC ticks. The challenge is rebuilt up to five times until it
    /// verifies against this machine's hardware; "Error" is returned if it never does, and an empty
    /// string if the serial is invalid or cannot be activated.
    /// </summary>
    public string creatActivationDeactivationChallenge(string serial, ref string date, ref string challenge, bool deactivation = false)
    {
        isSerialOk(serial, out var yy, out var mm, out var dd);
        var ldata = new StringBuilder();
        if (sData.serial != "" && sData.serialData != "" && sData.canActivate)
        {
            int count;
            string key;
            if (date.Length != 3)
            {
                var dt = DateTime.UtcNow;
                // Ticks are turned into a binary string before MyDate; only the last three
                // characters of the result are kept as the date.
                date = System.Convert.ToString(dt.Ticks, 2);
                date = v.MyDate(date);
                if (date.Length > 3)
                    date = date.Substring(date.Length - 3);
            }

            bool check = false;
            count = 0;
            while (!check && count < 5)
            {
                challenge = prepareActivationChallange(ref date, serial, deactivation);

                check = checkActivationDeactivationChallange(date, challenge, serial, deactivation);
                count += 1;
            }
            if (!check)
            {
                log.LogMessage(Message.invalidActivationChallenge, "Check can't create valid activation challenge!!!", "");
                return "Error";
            }

            var s = v.GetDeObfMessage();
            // Uses characters 0 to 3 of the message string from v, plus characters 10 and 11 when
            // the string is long enough.
            key = s.Substring(0, 4);
            if (s.Length > 10)
                key += s.Substring(10, 2);
            key = v.CombineChallengeAndData(challenge, key, date, deactivation);
            ldata = new StringBuilder(key);
            // A 24-character key becomes four groups of six, as AAAAAA-BBBBBB-CCCCCC-DDDDDD,
            // because each insert position counts the dashes already added.
            if (ldata.Length > 19)
            {
                ldata.Insert(6, "-");
                ldata.Insert(13, "-");
                ldata.Insert(20, "-");
            }
        }
        return ldata.ToString();
    }

    /// <summary>
    /// Encodes the values at positions 2 to 5 (NK3 to NK6 in NewSerialSettings order) with the NK1
    /// key at position 0. Records with five entries or fewer are left unchanged.
    /// </summary>
    public void encodeActivationSettings(ref List<pair> data)
    {
        pair p;
        p = new pair();
        int count1 = data.Count;
        if (count1 > 5)
        {
            var myKey = data[0].value;
            p = data[2];
            p.value = v.Convert(p.value,myKey,false);
            data[2] = p;
            p = new pair();
            p = data[3];
            p.value = v.Convert(p.value, myKey, false);
            data[3] = p;

            p = new pair();
            p = data[4];
            p.value = v.Convert(p.value, myKey, false);
            data[4] = p;

            p = new pair();
            p = data[5];
            p.value = v.Convert(p.value, myKey, false);
            data[5] = p;
        }
    }

    /// <summary>
    /// Stores the activation number without dashes in NK4 and the encoded activated status in NK5,
    /// and returns the decoded NK3 challenge through activationChallenge. It indexes up to position
    /// 4 without checking the list length.
    /// </summary>
    public void SaveActivationNumber(ref List<pair> data, string activationNumber, ref string activationChallenge)
    {
        activationNumber = activationNumber.Replace("-", "");
        var myKey = data[0].value;
        pair p = new();
        p = data[3];
        p.value = v.Convert(activationNumber, myKey, false);
        data[3] = p;
        Console.WriteLine("Data[3] activation number saved");
        p = new();
        p = data[4];
        p.value = v.Convert("ACT1VAT10NSTATUS1STRUE", myKey, false);
        data[4] = p;
        Console.WriteLine($"Data[4] ACT1VAT10NSTATUS1STRUE");
        p = new();
        p = data[2];
        activationChallenge = v.Convert(p.value, myKey, true);
        Console.WriteLine($"SaveActivationNumber Data[2] {p.value} activation {activationChallenge}");
    }

    /// <summary>
    /// Undoes an activation by replacing the NK3, NK4 and NK6 values with fresh MyKey values and
    /// encoding the not-activated status into NK5 with the NK1 key.
    /// </summary>
    public void DeactivateSerial(ref List<pair> data)
    {
        if (data.Count > 5)
        {
            pair p = new();
            p = data[2];
            p.value = v.MyKey(); 
            data[2] = p;
            var myKey = "";
            if (myKey == "") myKey = v.MyKey();
            p = new();
            p = data[3];
            p.value = myKey;
            data[3] = p;

            myKey = data[0].value;
            p = new();
            p = data[4];
            p.value = v.Convert("ACT1VAT10NSTATUS1SFALSE", myKey, false);
            data[4] = p;

            p = new();
            p = data[5];
            p.value = v.MyKey();
            data[5] = p;
        }
    }

    /// <summary>
    /// Replaces the NK5 status with an encoded date seven days ahead, in year, month, day order.
    /// evalSetting then reads NK5 through computeExpirationDate instead of treating the record as
    /// activated.
    /// </summary>
    public void markBadActivation(ref List<pair> data)
    {
        // Stays empty if no NK1 pair exists, and the date is then encoded with an empty key.
        var mykey = "";
        foreach (var item in data)
        {
            if (item.key.Substring(0, 8) == "SETT1NK1")
            {
                mykey = item.value;
                break;
            }
        }

        var count = data.Count;
        for (var i = 0; i < count; i++)
        {
            var pair = new pair();
            pair = data[i];
            if (pair.key.Substring(0, 8) == "SETT1NK5")
            {
                DateTime dt = DateTime.Now.AddDays(7);

                // compute string.Length 3
                StringBuilder sbDate = new StringBuilder();
                char c = (char)(v.ToMyChar((dt.Year - 2009)));
                sbDate.Append(c);
                c = (char)(v.ToMyChar((dt.Month)));
                sbDate.Append(c);
                c = (char)(v.ToMyChar((dt.Day)));
                sbDate.Append(c);
                pair.value = v.Convert(sbDate.ToString(), mykey, false);
                data[i] = pair;
                break;
            }
        }
    }

    /// <summary>
    /// Re-evaluates the record and deactivates it when the hardware matches and the activation
    /// number verifies but NK5 does not hold the activated status and is not a valid
    /// three-character date, or is a future date while sData.validTo is negative.
    /// </summary>
    public void ClearIfBad(ref List<pair> data)
    {
        evalSetting(data, out var activationDate);
        decodeData(data, out string s1, out string s2, out string s3, out string s4,
                out string s5, out string s6, out string s7);
        if (sData.canActivate)
        {
            if (checkActivationDeactivationChallange(s6, s3, sData.serial))
            {
                //activation 
                if (sData.isActivated = v.VerifyActivation(s3, s4))
                if (s5 != "ACT1VAT10NSTATUS1STRUE")
                {
                    if (s5.Length == 3)
                    {
                        int year = v.FromMyChar(s5[0]) + 2009;
                        int month = v.FromMyChar(s5[1]);
                        int day = v.FromMyChar(s5[2]);
                        try
                        {
                            DateTime validTo2 = new DateTime(year, month, day);
                            TimeSpan ts = DateTime.Now - validTo2;

                            // A negative day count means the stored date lies in the future.
                            if (ts.Days < 0)
                            {
                                if (sData.validTo < 0)
                                {
                                    DeactivateSerial(ref data);
                                }
                            }
                        }
                        catch
                        {
                            DeactivateSerial(ref data);
                        }
                    }
                    else
                    {
                        DeactivateSerial(ref data);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The third out parameter receives the decoded NK3 value whatever the local names say, which
    /// is the challenge saved by SaveActivationNumber.
    /// </summary>
    public string GetSavedActivationChallenge(List<pair> data)
    {
        decodeData(data, out var s5, out var s6, out var sCl, out var s1, out var s2, out var s3, out var s4);
        return sCl;
    }
    #region private
    /// <summary>
    /// Splits a 30-character serial into six groups of five and a 20-character serial into four;
    /// other lengths are returned as they are. Each insert index counts earlier dashes, so 5, 11,
    /// 17 give AAAAA-BBBBB-CCCCC-DDDDD.
    /// </summary>
    private string addPunctuation(string serial)
    {
        var s = serial;
        if (serial.Length == 30)
        {
            s = s.Insert(5, "-");
            s = s.Insert(11, "-");
            s = s.Insert(17, "-");
            s = s.Insert(23, "-");
            s = s.Insert(29, "-");
        }
        if (serial.Length == 20)
        {
            s = s.Insert(5, "-");
            s = s.Insert(11, "-");
            s = s.Insert(17, "-");
        }
        return s;
    }
    /// <summary>
    /// Replaces sData with a new LicenseData and, if VerifyNet accepts the dash-free serial, fills
    /// it from the serial. The date outputs stay 0 when verification fails. A year of 0 or 1 marks
    /// a relative serial, where mm counts days from today.
    /// </summary>
    private void isSerialOk(string serial, out int yy, out int mm, out int dd, string dateValue="", string test="")
    {
        int lActNum;
        string org;
        dd = mm = yy = 0;
        org = serial.Replace("-", "");
        var useParams = false;
        sData = new LicenseData();
        if (v.VerifySerial(org))
        {
            sData.serial = org;
            sData.aNum = intToJAN(v.GetAppNum());
            lActNum = v.GetDBNum();
            sData.dbNum = intToDataBaseType(lActNum);
            sData.aVersion = v.GetLicVersion();
            sData.serialData = v.GetMyMessage();
            sData.canActivate = v.CanActivate();
            sData.itemsLimit = v.GetItemsLimit();
            var num = v.GetLicenseNum();
            sData.lNum = num;
            if (sData.aNum >= 0 && sData.aNum <= 14)
            {
                var app = FentevoApplicationNumber.GetProductByApplicationNumber(sData.aNum, sData.dbNum);
                sData.appType = app.Type;
                sData.appName = app.Name;
            }
            yy = v.GetYear();
            mm = v.GetMonth();
            dd = v.GetDay();
            if (yy < 2 && yy >= 0)
            {
                useParams = true;
                var s1 = DateTime.Now;
                // For example, mm = 30 turns the date outputs into the date 30 days from now.
                // validFor ignores them in this case, but exD later uses them to fix an absolute
                // expiry.
                s1 = s1.AddDays(mm);
                yy = s1.Year;
                mm = s1.Month;
                dd = s1.Day;
            }
            sData.validTo = validFor(yy, mm, dd, useParams, dateValue, test);
            if (!sData.isActivated)
                sData.expirationDate = DateTime.Today.AddDays(sData.validTo);
            else
                sData.expirationDate = new DateTime();
        }
    }
    /// <summary>
    /// Returns whole days from now until the given date plus one. Suppose it is 15:00 and the date
    /// is midnight ten days later: that is 9 days 9 hours, Days gives 9, and the result is 10. An
    /// impossible date counts as three days ago, giving -2. Relative serials take the days from
    /// dateValue when it is longer than two characters and otherwise return -1. Whenever dateValue
    /// differs from test the result is -1.
    /// </summary>
    private int validFor(int yy, int mm, int dd, bool overWrite, string dateValue, string test)
    {
        int result = -2;
        DateTime dt = DateTime.Now;
        var validTo = dt.AddDays(-2d);
        TimeSpan s = new TimeSpan();
        if (!overWrite)
        {
            try
            {
                validTo = new DateTime(yy, mm, dd);
            }
            catch
            {
                validTo = dt;
                validTo = validTo.AddDays(-3d);
            }
            s = validTo - dt;
            result = s.Days;
        }
        else
        {
            if(dateValue.Length > 2)
            {
                result = stringToExpDate(dateValue);
            }
        }
        if(dateValue != test)
            result = -2;
        return result+1;
    }

    /// <summary>
    /// Compares a stored challenge with every challenge that can be built from this machine's
    /// processor IDs and MAC addresses for the given date and serial.
    /// </summary>
    private bool checkActivationDeactivationChallange(string date, 
        string myChallenge, string serial, bool deactivation = false)
    {
        var allP = getProcId();
        var allM = getMacAddress();
        // Each MAC is passed through Transform here and again inside checkChallenge before
        // PrepareChallange gets it.
        for (var i = 0; i < allM.Count; i++) allM[i] = Transform(allM[i]);
        var check = checkChallenge(allM, allP, myChallenge, serial, date, deactivation);
        return check;
    }

    /// <summary>
    /// Tries every processor and MAC pair and stops at the first match. An empty MAC list gives
    /// false.
    /// </summary>
    private bool checkChallenge(List<string> allMacs, List<string> allProcessors,
        string myChallenge, string serial, string date, bool deactivation)
    {
        if (allMacs == null || allProcessors == null)
            return false;
        else
        {
            string newChallenge;
            foreach (string id in allProcessors)
            {
                foreach (string m in allMacs)
                {
                    newChallenge = "";
                    var incomingDate = date;
                    var mMac = Transform(m);
                    newChallenge = v.PrepareChallange(mMac, id, serial, incomingDate, deactivation);
                    if (newChallenge == myChallenge)
                    {
                        log.LogMessage(Message.GetMacAddress, "Id A:", $"{id} {m}");
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Reads processor IDs through WMI. On a query failure or an empty result the list holds "P",
    /// so callers always get at least one entry.
    /// </summary>
    private List<string> getProcId()
    {
        var ids = new List<string>();
        try
        {
            using (var searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor WHERE ProcessorId IS NOT NULL AND ProcessorId <> ''"))
            {
                foreach (var mo in searcher.Get())
                {
                    string id = mo["ProcessorId"].ToString();
                    ids.Add(id);
                }
            }
        }
        catch (Exception e)
        {
            log.LogMessage(Message.GetProcId, e.Message, e);
        }
        if (ids.Count == 0) ids.Add("P");
        foreach (var s in ids)
            log.LogMessage(Message.GetMacAddress, "Id P:", s);
        return ids;
    }

    /// <summary>
    /// Lists the hardware addresses of adapters that have one, ordered so that the adapter picked
    /// by prepareActivationChallange is chosen the same way each time. Because false sorts before
    /// true, defined types come first, followed by adapters that are not Unknown, Loopback or
    /// Tunnel and whose description does not contain "Microsoft", with the address text as the
    /// final tie-breaker.
    /// </summary>
    private List<string> getMacAddress()
    {
        List<string> l = NetworkInterface.GetAllNetworkInterfaces()
            .Where(i => i.GetPhysicalAddress().GetAddressBytes().Length != 0)
            .OrderBy(i => !Enum.IsDefined(typeof(NetworkInterfaceType), i.NetworkInterfaceType))
            .ThenBy(i => i.NetworkInterfaceType == NetworkInterfaceType.Unknown)
            .ThenBy(i => i.NetworkInterfaceType == NetworkInterfaceType.Loopback)
            .ThenBy(i => i.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
            .ThenBy(i => i.Description.Contains("Microsoft"))
            .ThenBy(i => i.Description.Contains("Microsoft") ^ i.GetPhysicalAddress().ToString().StartsWith("00155D"))
            .ThenBy(i => i.GetPhysicalAddress().ToString())
            .Select(i => i.GetPhysicalAddress().ToString())
            .ToList();
        foreach (var s in l)
            log.LogMessage(Message.GetMacAddress, "Id M:", s);
        return l;
    }

    /// <summary>
    /// Normalises an identifier before MP: O, I, G and W become 0, 1, 4 and 7, and every character
    /// that is not an ASCII letter or digit is removed, for example "0a-1O" becomes "0a10".
    /// </summary>
    private string Transform(string str)
    {
        var m_ = new StringBuilder(str);
        var ci = new CultureInfo("en-US", false);
        // Letter and digit tests are made on an uppercased byte copy, so lowercase letters are
        // kept even though the builder itself is never uppercased.
        var bs = System.Text.Encoding.ASCII.GetBytes(m_.ToString().ToUpper(ci));
        string m = "";
        int i, j = 0;
        m_.Replace('O', '0');
        m_.Replace('I', '1');
        m_.Replace('G', '4');
        m_.Replace('W', '7');
        for (i = 0; i < bs.Length; i++)
        {
            // j follows the position in the shrinking builder while i walks the bytes of the
            // original string; the replacements above swap letters for digits and keep the string
            // length, so the two stay aligned.
            if (((bs[i] < 65 || bs[i] > 90) && (bs[i] < 48 || bs[i] > 57)) && j < m_.Length)
                m_.Remove(j, 1);
            else
                j++;
        }
        m = v.MP(m_.ToString());
        return m;
    }

    /// <summary>
    /// Returns the DataBaseType member whose value equals i, or -2 cast to DataBaseType when there
    /// is no such member.
    /// </summary>
    private DataBaseType intToDataBaseType(int i)
    {
        var db = (DataBaseType)(-2);
        var d = Enum.GetValues(typeof(DataBaseType));
        foreach (int j in d)
        {
            if (i == j)
            {
                db = (DataBaseType)j;
                break;
            }
        }
        return db;
    }

    /// <summary>
    /// Returns i when it is one of the known application numbers and -2 otherwise;
    /// NewSerialSettings refuses to build a record for -2.
    /// </summary>
    private int intToJAN(int i)
    {
        var d = -2;
        var a = FentevoApplicationNumber.getAll();
        foreach (int j in a)
        {
            if (j == i)
            {
                d = j;
                break;
            }
        }
        return d;
    }

    /// <summary>
    /// Builds the three-character expiry stored in NK2 and NK7, in day, year-2009, month order,
    /// from the serial's own date. If a record for the same serial already holds an NK7 expiry that
    /// is nearer, that older string and its day count replace the new ones, so entering a serial
    /// again does not push its expiry further out.
    /// </summary>
    private string exD(string mySerial, List<List<pair>> data, int yy, int mm, int dd)
    {
        StringBuilder sb = new StringBuilder();
        string settingActivation, settingExpiration;
        settingActivation = settingExpiration = "";
        int temp_by;
        DateTime validTo = DateTime.Now;
        sData.validTo = validFor(yy, mm, dd, false, "", "");
        validTo = validTo.AddDays(sData.validTo);
        bool found = serialInData(mySerial, data, out List<pair> myOld);

        if (found)
        {
            foreach (var p in myOld)
            {
                if (p.key.Length > 8 && p.key.Substring(0, 8) == "SETT1NK1")
                    settingActivation = p.value;
                else if (p.key.Length > 8 && p.key.Substring(0, 8) == "SETT1NK7")
                    settingExpiration = p.value;
            }

            // The old expiry can be decoded only when both the NK1 key and the NK7 value were
            // found.
            if (settingExpiration != null && settingExpiration != ""
               && settingActivation != null && settingActivation != "")
                settingExpiration = v.Convert(settingExpiration, settingActivation, true);
        }

        temp_by = v.ToMyChar(validTo.Day);

        char c = (char)temp_by;
        sb.Append(c);
        temp_by = v.ToMyChar(validTo.Year - 2009);

        c = (char)temp_by;
        sb.Append(c);
        temp_by = v.ToMyChar(validTo.Month);

        c = (char)temp_by;
        sb.Append(c);

        // check if settingExpiration is ok
        if (settingExpiration.Length == 3)
            if ((temp_by = stringToExpDate(settingExpiration)) < this.sData.validTo)
            {
                sb = new StringBuilder(settingExpiration);
                sData.validTo = temp_by;
            }
        return sb.ToString();
    }

    /// <summary>
    /// Decodes an expiry written by exD (day, year, month order) and returns whole days from now
    /// until it. A wrong length or an impossible date gives -3.
    /// </summary>
    private int stringToExpDate(string date)
    {
        int year, month, day = 0;
        DateTime validTo = DateTime.Now;
        DateTime dtTo = validTo.AddDays(-3d);
        TimeSpan s;
        if (date.Length == 3)
        {
            var ba = System.Text.Encoding.ASCII.GetBytes(date);
            year = ba[1];
            year = v.FromMyChar(year) + 2009;
            day = ba[0];
            day = v.FromMyChar(day);
            month = ba[2];
            month = v.FromMyChar(month);
            try
            {
                dtTo = new DateTime(year, month, day);
            }
            catch
            {
                dtTo = validTo;
                dtTo = dtTo.AddDays(-3d);
            }
        }
        s = dtTo - validTo;
        return s.Days;
    }

    /// <summary>
    /// Picks the seven SETT1NK values by the digit after the prefix, so a later duplicate
    /// overwrites an earlier one and missing keys stay empty. Values other than s1 are decoded with
    /// the s1 key, and some are left-padded with 'P' to fixed lengths.
    /// </summary>
    private void decodeData(List<pair> data, out string s1, 
        out string s2, out string s3, out string s4, out string s5, out string s6, out string s7)
    {
        s7 = s6 = s5 = s4 = s3 = s2 = s1 = "";
        foreach (var p1 in data)
        {
            if (p1.key.Length > 7 && p1.key.Substring(0, 7) == "SETT1NK" 
                && Int32.TryParse(p1.key.Substring(7,1), out int nk))
            {
                switch (nk) {
                    case 1: s1 = p1.value; break;
                    case 2: s2 = p1.value; break;
                    case 3: s3 = p1.value; break;
                    case 4: s4 = p1.value; break;
                    case 5: s5 = p1.value; break;
                    case 6: s6 = p1.value; break;
                    case 7: s7 = p1.value; break;
                };
            }
        }
        // A value longer than 21 characters holds two encoded parts: the first 21 characters give
        // the 20-character serial start and the rest gives 13 characters, the last 10 serial
        // characters plus the 3-character expiry.
        if(s2.Length > 21)
        {
            var s21a = v.Convert(s2.Substring(0, 21), s1, true);
            if(s21a.Length < 20)
            {
                string dots1 = new string('P', 20 - s21a.Length);
                s21a = s21a.Insert(0, dots1);
            }
            var s21b = v.Convert(s2.Substring(21), s1, true);
            if (s21b.Length < 13)
            {
                string dots1 = new string('P', 13 - s21b.Length);
                s21b = s21b.Insert(0, dots1);
            }
            s2 = s21a + s21b;
        }
        else
        {
            s2 = v.Convert(s2, s1, true);
            // A single part is padded to 23 characters, a 20-character serial plus the 3-character
            // expiry.
            if (s2.Length < 23)
            {
                string dots1 = new string('P', 23 - s2.Length);
                s2 = s2.Insert(0, dots1);
            }
        }

        s3 = v.Convert(s3, s1, true);
        if (s3.Length < 12)
        {
            string dots1 = new string('P', 12 - s3.Length);
            s3 = s3.Insert(0, dots1);
        }
        s4 = v.Convert(s4, s1, true);
        if (s4.Length < 24)
        {
            string dots1 = new string('P', 24 - s4.Length);
            s4 = s4.Insert(0, dots1);
        }
        s5 = v.Convert(s5, s1, true);
        s6 = v.Convert(s6, s1, true);
        s7 = v.Convert(s7, s1, true);
    }

    /// <summary>
    /// Builds a challenge from the first processor ID and the top-ranked raw MAC address, using an
    /// empty string when no adapter has one. date is passed by reference but is not changed here.
    /// </summary>
    private string prepareActivationChallange(ref string date, string serial, bool deactivation)
    {
        var id = getProcId().FirstOrDefault() ?? "P";
        var mac = getMacAddress().FirstOrDefault() ?? string.Empty;
        var myChallenge = v.PrepareChallange(mac, id, serial, date, deactivation);
       
        return myChallenge;
    }
    #endregion
}

/// <summary>
/// Combines the evaluated licenses into the core license, the updates license, the first activation
/// date, the updates expiry and the allowed e-bol company count.
/// </summary>
public class LicenseInfo
{
    public List<LicenseData> Licenses;
    public LicenseData coreLicense;
    public LicenseData updatesLicense;
    public DateTime FirstActivation;
    public DateTime UpdatesExpiryDate;
    public DateTime updatesLicenseValidTo;
    public int maxEBolCompanies = 0;

    static IMessageLog log = MessageLogFactory.GetMessageLogger();

    public LicenseInfo()
    {
        Licenses = new List<LicenseData>();
        FirstActivation = DateTime.MinValue;
        UpdatesExpiryDate = DateTime.MinValue;
        updatesLicenseValidTo = DateTime.MinValue;
        maxEBolCompanies = 0;
        coreLicense = null;
        updatesLicense = null;
    }

    /// <summary>
    /// Adds one entry to Licenses per input; an entry flagged as activated on other hardware is
    /// replaced by an unflagged license with the same serial when one exists, so that license can
    /// appear twice. When several activated core licenses are present, the last one sets
    /// coreLicense and FirstActivation.
    /// </summary>
    public void GetLicenseInfo(List<LicenseData> allLicenses)
    {
        int n = 2;
        foreach (LicenseData newLicense in allLicenses)
        {
            LicenseData licenseToCheck = newLicense;

            if (newLicense.activationDateDifferentHardware)
            {
                // Try to find with same serial and valid activation date
                licenseToCheck = allLicenses.Find(d => d.activationDateDifferentHardware == false && d.serial == newLicense.serial);
                // If not found (e.g. returns null), fallback to the new license
                licenseToCheck = licenseToCheck != null ? licenseToCheck : newLicense;
            }

            Licenses.Add(licenseToCheck);
            
            if (licenseToCheck.isActivated)
            {
                if (licenseToCheck.IsCore && n >= 2)
                {
                    log.LogMessage(Message.CoreFirstActivationSetDate, $"Core licence first activation date: {licenseToCheck.firstActivation.ToShortDateString()}", "");

                    FirstActivation = licenseToCheck.firstActivation;
                    coreLicense = licenseToCheck;
                }
                // Application number 12 is the updates license; evalSetting keeps its expiration
                // date even after activation.
                if (licenseToCheck.aNum == 12)
                {
                    updatesLicense = licenseToCheck;
                    updatesLicenseValidTo = licenseToCheck.expirationDate;                    
                }
            }

            if (licenseToCheck.aNum == 7 && licenseToCheck.itemsLimit == 13)
            {
                // compute 2 companies per one e-bol
                maxEBolCompanies += 2;
            }
        }
        // Updates run one year from the core license's first activation, or until the updates
        // license expires if that is later.
        if (coreLicense != null && coreLicense.isActivated && FirstActivation > DateTime.MinValue)
        {
            //next update is next year activation date
            UpdatesExpiryDate = FirstActivation.AddYears(1);
            if (updatesLicenseValidTo > UpdatesExpiryDate) // maybe bought year in advance
            {
                UpdatesExpiryDate = updatesLicenseValidTo;
            }
        }
    }
}

internal enum ActivationStatus
{
    activation,
    deactivation,
    checkActivation
}
/// <summary>
/// Value type: changing a pair taken from a list has no effect until it is written back by index.
/// </summary>
public struct pair
{
    public string key;
    public string value;
}
/// <summary>
/// V10 takes the value 2 after V9 = 1.
/// </summary>
public enum FentevoCodeksVersion
{
    V9 = 1,
    V10
}

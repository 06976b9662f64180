/*
 * Manages licence serials that are kept as a flat list of pair settings. Most public methods first
 * group that list per licence with SettingsIO.sortSettings, then decode and evaluate the groups
 * through the shared Calculator. They hand back either filtered LicenseData or a replacement
 * settings list. Activation and deactivation build a challenge with the Calculator, can post it to
 * the licence server in onlineActivation, and write the answer into fixed positions of the
 * licence's seven-entry group. Several methods take the settings list by ref and replace it with
 * only the affected licence's entries, or with an empty list on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.FentevoLib.Utils
{
    public class Check
    {
        /// <summary>
        /// Base address of the licence server that online activations are posted to; the
        /// "LicenseServerUrl" setting replaces it (CodeksConfigManager.Configure).
        /// </summary>
        public static string LicenseServerUrl { get; set; } = "http://csg.example:9091/codeksserialgen/licenses/";

        IMessageLog log;

        /// <summary>
        /// Splits the flat settings list into one list per licence; most public methods start from
        /// its output.
        /// </summary>
        SettingsIO sIO;
        /// <summary>
        /// Decodes serials, evaluates setting groups and builds challenges; this one instance is
        /// used across all calls on this Check.
        /// </summary>
        Calculator calc;

        public Check()
        {
            sIO = new SettingsIO();
            calc = new Calculator();
            log = MessageLogFactory.GetMessageLogger();
        }

        public void getData(List<pair> list)
        {
        }

        public List<LicenseData> GetAllSerials(List<pair> list, bool includeExpired = false)
        {
            List<LicenseData> result = new List<LicenseData>();

            string stDebug;

            List<List<pair>> dt = sIO.sortSettings(list);
            foreach (List<pair> dta in dt)
            {
                // Only groups of exactly seven pairs are treated as licence records; groups of any
                // other length are skipped without notice.
                if (dta.Count == 7)
                {
                    LicenseData eva = calc.evalSetting(dta, out stDebug);
                    // Groups that decode to the Error application number (-2) or give no serial
                    // are dropped, whatever includeExpired is.
                    if ((eva.aNum != FentevoApplicationNumber.Error) && (eva.serial != ""))
                    {
                        // With includeExpired false, only licences whose validTo is above zero
                        // pass (LicenseData.IsValid), so a validTo of zero or below is left out.
                        if (includeExpired)
                            result.Add(eva);
                        else if (eva.IsValid)
                            result.Add(eva);
                    }

                }
            }

            return result;
        }

        /// <summary>
        /// Builds the settings group for a serial that is about to be added. res receives the
        /// serial's evaluated state, license receives the data handed to the caller, and the
        /// returned list comes straight from NewSerialSettings.
        /// </summary>
        public List<pair> CheckNewSerial(string serial, List<pair> list, out LicenseData license, out bool expired)
        {
            LicenseData res = new LicenseData();
            license = new LicenseData();
            expired = false;
            List<List<pair>> dt = sIO.sortSettings(list);
            List<pair> result = calc.NewSerialSettings(serial, dt, ref res, ref license);
            // expired is set only for a recognized serial with a negative validTo that is not
            // activated; e.g. validTo -3 with isActivated false gives true, while validTo 0 leaves
            // it false.
            if ((res.serial != "") && (res.validTo < 0) && (!res.isActivated))
            {
                expired = true;
			}
			return result;
        }

        public void DeleteSerial(string serial, ref List<pair> dataList)
        {
            // A serial that decodes to empty serialData is not recognized, and the method returns
            // with dataList untouched.
            LicenseData ld = calc.checkSerial(serial);
            if (ld.serialData != "")
            {
                List<List<pair>> dt = sIO.sortSettings(dataList);
                // dataList is passed as the out argument, so the caller's list is replaced by
                // whatever serialInData outputs, even when it reports no match; deleteSerial then
                // runs on that list only when a match was found.
                bool dates2Save = calc.serialInData(ld.serialData, dt, out dataList);
                if (dates2Save)
                {
                    calc.deleteSerial(ref dataList);
                }
            }
        }

        /// <summary>
        /// Activates one serial and replaces allSettings with that serial's encoded group only. The
        /// returned string is the challenge when offline, or the server's message or error text
        /// when online.
        /// </summary>
        public string ActivateSerial(ref string serial, ref List<pair> allSettings, ref LicenseData myLicense, string company, string contactPerson, string country, bool online = true, string productName = "")
        {
            // Dashes are stripped before decoding, so a dashed and an undashed serial are handled
            // the same.
            serial = serial.Replace("-", "");
            string res, activationId;
            res = activationId = "";
            string stDebug;
            List<List<pair>> dt = sIO.sortSettings(allSettings);
            List<pair> mySettings = new List<pair>();
            LicenseData licData = calc.checkSerial(serial);
            // When the serial is already stored, dates2Save is true and mySettings is its stored
            // group, which is then re-evaluated.
            bool dates2Save = calc.serialInData(licData.serialData, dt, out mySettings);
            licData = calc.evalSetting(mySettings, out stDebug);
            myLicense = new LicenseData();
            // A serial not yet stored gets a fresh group from NewSerialSettings, which also fills
            // myLicense; a stored one reuses its evaluated data as myLicense.
            if (!dates2Save)
            {
                mySettings = calc.NewSerialSettings(serial, dt, ref licData, ref myLicense);
            }
            else
                myLicense = licData;
            // Challenge and activation fields sit at fixed pr_position indices, so the group must
            // have exactly seven entries; otherwise no field is set and the group is only encoded.
            if (mySettings.Count == 7)
            {
                pair ac = mySettings[(int)pr_position.chalenge];
                string ctCode = "";
                // res receives the challenge text to send, while activationId and ctCode come back
                // by ref and go into the chalengeCode and chalenge slots.
                res = calc.creatActivationDeactivationChallenge(serial, ref activationId, ref ctCode);

                ac.value = ctCode;
                Console.WriteLine("ActivateSerial Data[2] " + ac.value + " activation " + ctCode);
                // Each entry is read, changed and written back at the same index so that the list
                // holds the new value.
                mySettings[(int)pr_position.chalenge] = ac;

                ac = new pair();
                ac = mySettings[(int)pr_position.chalengeCode];
                ac.value = activationId;
                mySettings[(int)pr_position.chalengeCode] = ac;
                if (online)
                {
                    dates2Save = onlineActivation(ref res, company, contactPerson, country, ActivationStatus.activation, productName);
                    // The caller's serial is overwritten with the server message or error text.
                    serial = res;
                    // Success needs a zero server status plus a reply longer than five characters
                    // that does not start with "error" in any letter case. For example, "Error5:
                    // timeout" fails on its prefix and an empty message fails on length.
                    if ((dates2Save) && (res.Length > 5) && (res.Substring(0,5).ToLower() != "error"))
                    {
                        ac = new pair();
                        ac = mySettings[(int)pr_position.activation];
                        // The activation number from the server is stored without dashes, the same
                        // form CheckManualActivation stores.
                        ac.value = res.Replace("-", "");
                        mySettings[(int)pr_position.activation] = ac;

                        ac = new pair();
                        ac = mySettings[(int)pr_position.checkbool];
                        ac.value = "ACT1VAT10NSTATUS1STRUE";
                        mySettings[(int)pr_position.checkbool] = ac;
                    }
                    else
                    {
                        // After a failed online activation the group is emptied, so allSettings
                        // comes back without this licence.
                        mySettings.Clear();
                    }
                }
                else
                {
                    ac = new pair();
                    ac = mySettings[(int)pr_position.checkbool];
                    ac.value = "READCL0CK";
                }
            }
            // Encoding runs on every path, including the cleared list and a group that is not
            // seven entries long.
            calc.encodeActivationSettings(ref mySettings);
            allSettings = mySettings;
            return res;
        }

        /// <summary>
        /// Applies an activation number entered by hand to a stored serial and reports whether the
        /// licence then evaluates as activated. allSettings is replaced by that serial's group only
        /// on success and is left as passed otherwise.
        /// </summary>
        public bool CheckManualActivation(string serial, ref List<pair> allSettings, string activationNumber, out string activationChallenge)
        {
            bool success = false;
            List<pair> mySettings = new List<pair>();
            List<List<pair>> dt = sIO.sortSettings(allSettings);
            LicenseData licData = calc.checkSerial(serial);
            bool dates2Save = calc.serialInData(licData.serialData, dt, out mySettings);
            // activationChallenge stays empty when the serial is not stored; otherwise
            // SaveActivationNumber may fill it.
            activationChallenge = "";
            if (dates2Save)
            {
                string stDebug;
                // Dashes are removed so that a number typed in groups is stored undashed.
                activationNumber = activationNumber.Replace("-","");
                calc.SaveActivationNumber(ref mySettings, activationNumber, ref activationChallenge);
                licData = calc.evalSetting(mySettings, out stDebug);

                success = licData.isActivated;
            }
            if (success)
                allSettings = mySettings;
            return success;
        }

        /// <summary>
        /// Deactivates a stored serial and replaces allSettings with its group. It returns the
        /// deactivation challenge, the server's message, or "Error12" when the serial is not
        /// stored.
        /// </summary>
        public string DeactivateSerial(string serial, ref List<pair> allSettings, string company, string contactPerson, string country, bool online = true, string deactivationChallenge = "", string productName = "")
        {
            serial = serial.Replace("-", "");
            string res, challenge;
            string reason = challenge = res = res = "";
            List<List<pair>> dt = sIO.sortSettings(allSettings);
            List<pair> mySettings = new List<pair>();
            LicenseData licData = calc.checkSerial(serial);
            string stDebug; 
            bool dates2Save = calc.serialInData(licData.serialData, dt, out mySettings);
            licData = calc.evalSetting(mySettings, out stDebug);
            if (dates2Save)
            {
                res = calc.creatActivationDeactivationChallenge(serial, ref challenge, ref reason, true);
                // The group is marked deactivated locally before the server is contacted; an
                // online failure then empties the group instead of restoring it.
                calc.DeactivateSerial(ref mySettings);
                if (online)
                {
                    dates2Save = onlineActivation(ref res, company, contactPerson, country, ActivationStatus.deactivation, productName);
                    if (!dates2Save)
                        mySettings = new List<pair>();
                }
            }
            else
                res = "Error12";
            allSettings = mySettings;
            return res;
        }

        /// <summary>
        /// Returns a deactivation challenge for a serial without reading or changing any settings;
        /// the reason and challenge outputs are discarded.
        /// </summary>
        public string GetDeactivationChallenge(string serial)
        {
            string reason, challenge;
            reason = challenge = "";
            string res = calc.creatActivationDeactivationChallenge(serial, ref challenge, ref reason, true);
            return res;
        }
        /// <summary>
        /// Asks the licence server to confirm each activated seven-entry group. list is then
        /// replaced with the entries of only the groups the server rejected, each marked by
        /// markBadActivation, so an empty list means nothing was rejected.
        /// </summary>
        public void CheckAllActivations(ref List<pair> list, string company, string contactPerson, string country)
        {
            List<List<pair>> dt = sIO.sortSettings(list);
            List<pair> badActivations = new List<pair>();
            foreach (List<pair> dta in dt)
            {
                List<pair> mySettings;
                if (dta.Count == 7)
                {
                    string stDebug;
                    LicenseData licData = calc.evalSetting(dta, out stDebug);
                    if (licData.isActivated)
                    {
                        string challenge = "";
                        string serialStr = licData.serial;
                        string res = calc.creatActivationDeactivationChallenge(serialStr, ref stDebug, ref challenge, false);
                        // onlineActivation reports success for checkActivation when the request
                        // throws, so an unreachable server never marks a group as bad.
                        bool success = onlineActivation(ref res, company, contactPerson, country, ActivationStatus.checkActivation, licData.appName);
                        if (!success)
                        {
                            mySettings = new List<pair>();
                            // mySettings refers to the group from sortSettings, and
                            // markBadActivation changes that group before its entries are copied
                            // into badActivations.
                            mySettings = dta;
                            calc.markBadActivation(ref mySettings);
                            foreach (pair pr in mySettings)
                                badActivations.Add(pr);
                        }
                    }
                }
            }
            list = badActivations;
        }

        /// <summary>
        /// Runs ClearIfBad on every group, whatever its length, and rebuilds list by joining the
        /// groups back in their sorted order.
        /// </summary>
        public void ClearBadActivations(ref List<pair> list)
        {
            List<List<pair>> dt = sIO.sortSettings(list);
            List<pair> cleared = new List<pair>();
            for (int i = 0, ii = dt.Count; i < ii; i++)
            {
                List<pair> mySettings;
                mySettings = new List<pair>();
                mySettings = dt[i];
                calc.ClearIfBad(ref mySettings); 
                foreach (pair pr in mySettings)
                    cleared.Add(pr);
            }
            list = cleared;
        }

        /// <summary>
        /// Posts one XML request to the licence server and returns true only when the reply carries
        /// status 0. chalenge goes in as the challenge to send and comes back as the reply's
        /// message text, or keeps its input when the reply has no message.
        /// </summary>
        bool onlineActivation(ref string chalenge, string company, string contactPerson, string country, ActivationStatus activationType = ActivationStatus.activation, string productName = "")
        {
            bool success = false;

            int inPos, outPos;

            string stRes = "";
            try
            {
                string url = LicenseServerUrl + "activatelicense";
                // Confirmation checks use their own endpoint; activation and deactivation post the
                // same request to activatelicense and differ only in how the caller reads the
                // result.
                if (activationType == ActivationStatus.checkActivation)
                    url = LicenseServerUrl + "checkactivatione";
                HttpWebRequest httpWebRequest;
                httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "text/xml; encoding='utf-8'";
                using (StringWriter sw = new StringWriter())
                {
                    XmlTextWriter writer = new XmlTextWriter(sw);
                    // The request is a single empty element whose attributes carry company,
                    // country, contactPerson (sent as email) and the challenge; XmlTextWriter
                    // escapes the attribute values.
                    writer.WriteStartElement("activation_licenses_request");

                    writer.WriteStartAttribute("company");
                    writer.WriteString(company);
                    writer.WriteEndAttribute();

                    writer.WriteStartAttribute("country");
                    writer.WriteString(country);
                    writer.WriteEndAttribute();

                    writer.WriteStartAttribute("email");
                    writer.WriteString(contactPerson);
                    writer.WriteEndAttribute();

                    writer.WriteStartAttribute("activationchallenge");
                    writer.WriteString(chalenge);
                    writer.WriteEndAttribute();

                    writer.WriteEndElement();
                    stRes = sw.ToString();
                }

                byte[] json = Encoding.UTF8.GetBytes(stRes);
                string testStr = Encoding.UTF8.GetString(json);
                json = Encoding.UTF8.GetBytes(testStr);
                // The body is written before GetResponse; a refused connection or an HTTP error
                // status surfaces as an exception and lands in the catch.
                using (Stream stream = httpWebRequest.GetRequestStream())
                {
                    stream.Write(json, 0, json.Length);
                }

                using (HttpWebResponse httpResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                {
                    stRes = streamReader.ReadToEnd();
                    inPos = stRes.IndexOf("<status>");
                    outPos = inPos;
                    // The status tag must come after the first character and must enclose at least
                    // one character. For "<r><status>0</status></r>", inPos is 3, the text starts
                    // at 11 and "</status>" is at 12, so stStatus is "0" and success becomes true.
                    if ((inPos > 0) && ((outPos = stRes.IndexOf("</status>")) > (inPos + "<status>".Length)))
                    {
                        inPos = inPos + "<status>".Length;

                        string stStatus = stRes.Substring(inPos, outPos - inPos);
                        // Any status other than a parsable 0, including a missing tag, leaves
                        // success false.
                        if (int.TryParse(stStatus, out inPos))
                            if (inPos == 0)
                                success = true;
                    }
                }
                inPos = outPos = 0;
                // The message is taken even when the status is not 0, so on failure chalenge
                // carries the server's reply text.
                if ((inPos = stRes.IndexOf("<message>")) > 0)
                    if ((outPos = stRes.IndexOf("</message>")) > (inPos + "<message>".Length))
                    {
                        inPos = inPos + "<message>".Length;
                        chalenge = stRes.Substring(inPos, outPos - inPos);
                    }
            }
            catch (Exception ex)
            {
                // On any exception, chalenge becomes "Error5: " plus the exception text, which
                // ActivateSerial's "error" prefix test rejects. A confirmation check instead
                // reports success with the text "success".
                success = false;
                chalenge = "Error5: " + ex.Message;
                if (activationType == ActivationStatus.checkActivation)
                {
                    success = true;
                    chalenge = "success";
                }
            }
            return success;
        }
    }
}

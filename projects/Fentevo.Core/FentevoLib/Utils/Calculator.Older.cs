/*
 * Validates license serials and manages their encoded settings and hardware-bound activation.
 * isSerialOk checks a serial through the Verify instance and rebuilds the shared sData, which
 * checkSerial, NewSerialSettings, evalSetting and the challenge code then read, so these methods
 * call it first. Settings are lists of pairs keyed SETT1NK1 to SETT1NK7 followed by the serial's
 * data: NK1 holds the key that encodes the other values through v.Convert, and decodeData reverses
 * that encoding for evalSetting, ClearIfBad and GetSavedActivationChallenge. A challenge is built
 * from the first MAC address and processor ID found through WMI, but checking tries every MAC and
 * processor ID pair, so a stored challenge matches only on hardware that yields one of those
 * pairs.
 */
using FentevoCheck;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;
using System.Globalization;
using System.Net.NetworkInformation;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.FentevoLib.Utils
{
    enum ActivationStatus
    {
        activation,
        deactivation,
        checkActivation
    }

    public enum FentevoCodeksVersion
    {
        V9 = 1,
        V10 = 2
    }

    /// <summary>
    /// Holds one Verify instance and the LicenseData left by the most recent isSerialOk call; the
    /// public methods overwrite that shared state on each call, so their results must be taken from
    /// the returned values or read right after the call.
    /// </summary>
    class Calculator
    {
        Fentevo.FentevoLib.Logger.IMessageLog log;
        /// <summary>
        /// Replaced with a new LicenseData by every isSerialOk call; exD, computeExpirationDate and
        /// evalSetting then adjust its validTo, expirationDate and activation fields.
        /// </summary>
        LicenseData sData;
        Verify v;

        void Log(Fentevo.FentevoLib.Logger.Message t, string msg)
        {
            // The logger is fetched in the constructor and fetched again here if it is ever null,
            // so Log always has one to write to.
            if (log == null)
                log = Fentevo.FentevoLib.Logger.MessageLogFactory.GetMessageLogger();
            log.LogMessage(t, "Calculator: : " + msg);
        }
        public Calculator()
        {
            v = new Verify();
            sData = new LicenseData();
            log = Fentevo.FentevoLib.Logger.MessageLogFactory.GetMessageLogger();
        }

       
        /// <summary>
        /// Sprawdza serial i zwraca jego dane
        /// </summary>
        public LicenseData checkSerial(string serial)
        {
            int y = 0; // wypelnione bez znaczenia, wynikiem jest sData
            int m = 0;
            int d = 0;
            isSerialOk(serial, out y, out m, out d);

            // checkSerial returns whatever isSerialOk left in sData, with the serial re-dashed; if
            // VerifySerial rejects the serial, that is the new LicenseData created at the start of
            // isSerialOk, with none of its fields set.
            LicenseData l = sData;
            l.serial = addPunctuation(sData.serial);
            return l;
        }

        /// <summary>
        /// Tworzy ustawienia na podstawie serialu i podanych parametrów
        /// </summary>
        public List<pair> NewSerialSettings(string serial,List<List<pair>> data,ref LicenseData setting, ref LicenseData license)
        {
            List<pair> set = new List<pair>();
            int yy, mm, dd;
            // The out values are the absolute expiry year, month and day; serials with relative
            // validity have already been converted to a date, which exD needs.
            isSerialOk(serial, out yy, out mm, out dd); // Sprawdza typ serial

            setting = sData; // ustawienia zwracane do zapisywania

            license = new LicenseData();

            // Empty serialData means VerifySerial failed, and an aNum of -2 means intToJAN found
            // no known application number; in either case an empty list is returned and license
            // stays a new LicenseData.
            if ((sData.serialData != "") && (sData.aNum != -2))
            {
                pair p;
                p = default(pair);
                string exDate; // expiration  date
                string key = "";
                // utworz "wygenerowany z serial" ustawienie

                exDate = exD(sData.serialData, data, yy, mm, dd);

                // Every key is an eight-character SETT1NKn prefix followed by serialData.
                // serialInData matches on the text after those eight characters and decodeData
                // reads the digit at index 7, so the prefixes must keep this length. Entries are
                // added in NK1..NK7 order, giving indices 0..6, which encodeActivationSettings,
                // SaveActivationNumber and DeactivateSerial address directly.
                p.key = "SETT1NK1" + sData.serialData;
                // p.value starts at its default, which is not "TEST", so the body runs at least
                // once. It keeps drawing keys from v.MyKey until encoding "TEST" with false and
                // decoding it with true returns "TEST", so the stored key is one that round-trips.
                while (p.value != "TEST") // ustawia poprawny kryptowanie danych od serial|| setting
                {
                    p.value = "TEST";
                    key = v.MyKey();
                    p.value = v.Convert(p.value, key, false);
                    p.value = v.Convert(p.value, key, true);
                }
                p.value = key;
                set.Add(p);

                p.key = "SETT1NK2" + sData.serialData;
                // A serial longer than 20 characters (the 30-character form) is encoded in two
                // pieces: its first 20 characters, then the remaining 10 with the 3-character
                // exDate appended. decodeData splits the stored value at 21 characters to undo
                // this. Shorter serials are encoded together with exDate in one piece.
                if (sData.serial.Length > 20)
                {
                    string sn1 = v.Convert(sData.serial.Substring(0, 20), key, false);
                    string sn2 = v.Convert(sData.serial.Substring(20) + exDate, key, false);
                    p.value = sn1 + sn2;
                }
                else
                    p.value = v.Convert(sData.serial + exDate, key, false);
                set.Add(p);

                // NK3 and NK4 are later read as the activation challenge and the activation number
                // by SaveActivationNumber and evalSetting; until then they hold random MyKey
                // values.
                p.key = "SETT1NK3" + sData.serialData; // dwie losowe wartosci
                p.value = v.MyKey();
                set.Add(p);

                p.key = "SETT1NK4" + sData.serialData;
                p.value = v.MyKey();
                set.Add(p);

                // NK5 is the status slot: evalSetting and ClearIfBad compare its decoded value
                // with the activated marker, and markBadActivation can replace it with a
                // 3-character date.
                p.key = "SETT1NK5" + sData.serialData; // ACTIVATION NIE AKTYWNE
                p.value = v.Convert("STATUS1SN0TYETACT1VATED", key, false);
                set.Add(p);

                // NK6 is later read by evalSetting as the 3-character challenge date passed to
                // checkActivationDeactivationChallange.
                p.key = "SETT1NK6" + sData.serialData;
                p.value = v.MyKey();
                set.Add(p);

                // exDate is in day, year, month character order; evalSetting compares the copy
                // held in NK2 with this one through validFor.
                p.key = "SETT1NK7" + sData.serialData; // zapisuje wygenerowaną z Serial datę wstępnej ważności
                p.value = v.Convert(exDate, key, false);
                set.Add(p);

                LicenseData tmpSetting = sData; //sData wygenerowane z serial ustawienie
                tmpSetting.serial = addPunctuation(sData.serial);
                license = tmpSetting;

            }
            return set;
        }

        /// <summary>
        /// Sprawdza czy serial zawieraty w liście ustawień i zwraca te ustawienia
        /// </summary>
        public bool serialInData(string serialData, List<List<pair>> data, out List<pair> d)
        {
            // Returns the first group whose second entry's key, after its eight-character prefix,
            // equals serialData; in lists built by NewSerialSettings that entry is SETT1NK2.
            // Groups with fewer than two entries are skipped, and when nothing matches, d is an
            // empty list and the result is false.
            bool e = false;
            d = new List<pair>(); // * deklaracja wynikiem jest --> d

            foreach (var p in data)
            {
                if (p.Count > 1)
                {
                    if ((p[1].key.Length > 8) && (p[1].key.Substring(8) == serialData)) // sprawdzany jest key z ustawienia
                    {
                        e = true;
                        d = p;
                        break;
                    }
                }
            }

            return e;
        }

        /// <summary>
        /// Usuwa serial
        /// </summary>
        public void deleteSerial(ref List<pair> data)
        {
            // Overwrites every value with a random MyKey value except AppKey, SETT1NK1 (the key),
            // SETT1NK7 (the encoded expiry) and keys of eight or fewer characters. Because NK1 and
            // NK7 survive, exD can decode the stored expiry if the same serial is added again, and
            // it keeps that date when it is earlier.
            int count, in1;
            pair p;
            in1 = data.Count;

            for (count = 0; count < in1; count++)
            {
                p = data[count];
                if ((p.key != "AppKey") &&
                    ((p.key.Length > 8) && (p.key.Substring(0, 8) != "SETT1NK1") && (p.key.Substring(0, 8) != "SETT1NK7")))
                { // klucz to nie klucz do odkodowywania || zapisuje wygenerowany w setting 
                    p.value = v.MyKey();
                }
                data[count] = p;
            }
        }

        /// <summary>
        /// Tworzy challenge do aktywacji, jeżeli deactivation=true, to do deaktywacji
        /// </summary>
        public string creatActivationDeactivationChallenge(string serial, ref string date, ref string challenge, bool deactivation = false)
        {
            int y, m, d;
            StringBuilder sb = new StringBuilder();

            // Fills sData; the guard below needs its serial, serialData and canActivate.
            isSerialOk(serial, out y, out m, out d);

            if ((sData.serial != "") && (sData.serialData != "") && (sData.canActivate)) // składa challenge jeżeli numer seriyny jest poprawny, dane w SerialData (wartość ustawień) są poprawne && serial może być aktywowany
            {
                // A caller passing a 3-character date reuses it, so the challenge is rebuilt for
                // that same date. Any other length gets a new one: the current UTC tick count as a
                // binary string, passed through v.MyDate and cut to its last three characters.
                if (date.Length != 3) // creat data if challenge needs to be regenerated
                {
                    var datenow = DateTime.UtcNow;
                    date = Convert.ToString(datenow.Ticks, 2);
                    date = v.MyDate(date);
                    if (date.Length > 3)
                        date = date.Substring(date.Length - 3);
                }

                // creat Challenge w tym pętla for do generowania challenge sprawdzanego z funk > checkActivationDeactivationChallange
                bool goodChallenge = false;
                // Each attempt builds a challenge from the first MAC and processor ID, then checks
                // it the way evalSetting later will, against every MAC and processor ID pair. At
                // most five attempts are made; if none passes, "Error" is returned instead of a
                // challenge.
                int triesCount = 0;
                while ((!goodChallenge) && (triesCount < 5))
                {
                    challenge = prepareActivationChallange(ref date, serial, deactivation);
                    goodChallenge = checkActivationDeactivationChallange(date, challenge, serial, deactivation);
                    triesCount++;
                }
                if (!goodChallenge)
                // błąd -> to się nie powinno zdarzyć 
                {
                    Log(Message.ServerWarn, "Check can't create valid activation challenge!!!");
                    return "Error";
                }
                // messageV9 is the first four characters of v.GetDeObfMessage, plus the two
                // starting at index 10 when the message is longer than ten characters, so it is 4
                // or 6 characters long when CombineChallengeAndData merges it with the challenge
                // and date.
                string obfMessage = v.GetDeObfMessage();
                string messageV9 = obfMessage.Substring(0, 4);
                if (obfMessage.Length > 10)
                    messageV9 += obfMessage.Substring(10, 2);

                string challenge2 = v.CombineChallengeAndData(challenge, messageV9, date, deactivation);

                sb = new StringBuilder(challenge2) ;
                // Results of 20 or more characters get a dash after each of the first three
                // six-character groups; the offsets 13 and 20 count the dashes already inserted,
                // so a 24-character result becomes four groups of six joined by dashes. Characters
                // past the eighteenth all stay in the last group. Shorter results, and the empty
                // builder left when the guard failed, are returned unchanged.
                if (sb.Length > 19)
                {
                    // tylko z myślnikami
                    sb.Insert(6, "-");
                    sb.Insert(13, "-");
                    sb.Insert(20, "-");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Zabezpiecza daty
        /// </summary>
        public void encodeActivationSettings ( ref List<pair> data)
        {
            // Lists of at least six entries have the values at indices 2 to 5 (SETT1NK3 to
            // SETT1NK6 in NewSerialSettings order) passed through the two-argument v.Convert with
            // the NK1 key at index 0; shorter lists are left unchanged.
            int i = data.Count;

            if (i> 5)
            {
                pair p;
                string key = data[0].value;
                p = data[2];
                p.value = v.Convert(p.value, key);
                data[2] = p;

                p = data[3];
                p.value = v.Convert(p.value, key);
                data[3] = p;

                p = data[4];
                p.value = v.Convert(p.value, key);
                data[4] = p;

                p = data[5];
                p.value = v.Convert(p.value, key);
                data[5] = p;

            }
        }

        /// <summary>
        /// Zapisuje numer aktywacyjny i aktywuje, jest on zabezpieczony kluczem ustawienia
        /// </summary>
        public void SaveActivationNumber(ref List<pair> data, string activationNumber, ref string activationChallenge)
        {
            // Indices 0, 2, 3 and 4 are read with no count check, so data must already hold the
            // NewSerialSettings layout with at least five entries. Dashes are stripped, so the
            // activation number is stored in its plain form.
            pair p;
            activationNumber = activationNumber.Replace("-", "");
            string key = data[0].value;
            p = data[3];
            p.value = v.Convert(activationNumber, key);
            data[3] = p;   

            Console.WriteLine("Data[3] " + activationNumber + " converted: " + p.value);

            // NK5 gets the activated marker that evalSetting and ClearIfBad compare with after
            // decoding.
            p = data[4];
            p.value = v.Convert("ACT1VAT10NSTATUS1STRUE", key);
            data[4] = p;
            Console.WriteLine("Data[4] ACT1VAT10NSTATUS1STRUE");

            // NK3 is decoded with true and returned through activationChallenge, while the list
            // keeps the encoded value.
            p = data[2];
            activationChallenge = v.Convert(p.value, key, true);

            Console.WriteLine("SaveActivationNumber Data[2] " + p.value + " activation " + activationChallenge);
        }

        /// <summary>
        /// Deaktywuje Serial
        /// </summary>
        public void DeactivateSerial(ref List<pair> data)
        {
            pair p;

            // Lists of six or more entries have NK3, NK4 and NK6 (indices 2, 3 and 5) replaced
            // with random MyKey values and NK5 set to the encoded not-active marker; NK1 and NK2
            // are left as they are.
            if (data.Count > 5)
            {
                p = data[2];
                p.value = v.MyKey();
                data[2] = p;

                string key = "";

                if (key == "")
                    key = v.MyKey();

                p = data[3];
                p.value = key;
                data[3] = p;

                key = data[0].value;

                p = data[4];
                p.value = v.Convert("ACT1VAT10NSTATUS1SFALSE", key);
                data[4] = p;

                p = data[5];
                p.value = v.MyKey();
                data[5] = p;

            }
        }

        /// <summary>
        /// Zaznacza że serial był nieprawidłowo aktywowany i zaznacza okres wygaśnięcia aktywacji (+7 dni)
        /// </summary>
        public void markBadActivation(ref List<pair> data)
        {
            // The key comes from the first SETT1NK1 entry; if there is none it stays empty.
            string key = "";
            foreach (var p in data)
            {
                if (p.key.Substring(0, 8) == "SETT1NK1")
                {
                    key = p.value;
                    break;
                }
            }

            pair p1;
            int count, count2;
            count2 = data.Count;
            for (count = 0; count < count2; count++)
            {
                p1 = data[count];
                // Only the first NK5 entry is replaced: it gets the date seven days from now as
                // three v.ToMyChar characters in year, month, day order, with the year stored as
                // an offset from 2009 (2025 is stored as 16). computeExpirationDate and ClearIfBad
                // read it back in that order.
                if (p1.key.Substring(0, 8) == "SETT1NK5") // expdate sign
                {
                    DateTime t = DateTime.Now.AddDays(7);// czas 7 dni + DateTime.Now
                    StringBuilder sb = new StringBuilder();
                    char c;
                    c = (char)v.ToMyChar(t.Year - 2009);
                    sb.Append(c);
                    c = (char)v.ToMyChar(t.Month);
                    sb.Append(c);
                    c = (char)v.ToMyChar(t.Day);
                    sb.Append(c);
                    p1.value = v.Convert(sb.ToString(), key);
                    data[count] = p1;
                    break;

                }
            }
        }

        /// <summary>
        /// Zeruje ustawienia jezeli przekroczono czas badActivation, lub jeżeli brak ustawnień
        /// </summary>
        public void ClearIfBad(ref List<pair> data)
        {
            string s1, s2, s3, s4, s5, s6, s7;
            var data1 = new List<pair>();
            string date;

            // evalSetting runs first so that sData's canActivate, serial and validTo reflect this
            // list before the condition below reads them.
            evalSetting(data, out date);
            decodeData(data, out s1, out s2, out s3, out s4, out s5, out s6, out s7);

            // The branch is taken only for an activatable serial whose stored challenge matches
            // this machine and whose activation number verifies, but whose NK5 is not the
            // activated marker, which is the state markBadActivation leaves. The assignment inside
            // the condition also stores the VerifyActivation result in sData.isActivated.
            if ((sData.canActivate) &&
                (checkActivationDeactivationChallange(s6, s3, sData.serial, false)) &&
                ((sData.isActivated = v.VerifyActivation(s3, s4)))
                &&
                (s5 != "ACT1VAT10NSTATUS1STRUE")
                )
            {
                // NK5 is then expected to be a 3-character year, month, day date. Any other
                // length, or a date DateTime rejects, deactivates at once. A valid date
                // deactivates only when it lies at least one full day ahead of now (Days
                // truncates, so half a day ahead gives 0) and validTo is negative.
                if (s5.Length == 3)
                {
                    int yy = v.FromMyChar((int)s5[0]) + 2009;
                    int mm = v.FromMyChar((int)s5[1]);
                    int dd = v.FromMyChar((int)s5[2]);

                    try
                    {
                        DateTime dt = new DateTime(yy, mm, dd);
                        if (((DateTime.Now - dt).Days < 0) && (sData.validTo < 0))
                        {
                            DeactivateSerial(ref data);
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

        /// <summary>
        /// Zwraca zapisany challenge aktywacji
        /// </summary>
        public string GetSavedActivationChallenge(List<pair> data)
        {
            // Returns the decoded NK3 challenge, left-padded by decodeData to at least 12
            // characters.
            string s1, s2, s3, s4, s5, s6, s7;
            decodeData(data, out s1, out s2, out s3, out s4, out s5, out s6, out s7);
            return s3;
        }


        /// <summary>
        /// Sprawdza ustawienia i tworzy na ich podstawie LicenseData
        /// </summary>
        public LicenseData evalSetting(List<pair> data, out string activationDate)
        {
            // wyciągnij ustawienia
            string s1, s2, s3, s4, s5, s6, s7;
            // After decodeData, s2 is the decoded serial followed by the 3-character date from
            // exD, left-padded to at least 23 characters; the splits below separate a 30- or
            // 20-character serial from that date.
            decodeData(data, out s1, out s2, out s3, out s4, out s5, out s6, out s7);
            activationDate = "";

            string date; // wstepna data z serial nie jest hashowana do challenge
            string sS;
            if (s2.Length > 30)
            {
                date = s2.Substring(30);
                sS = s2.Substring(0, 30);
            }
            else
            {

                if (s2.Length > 20)
                {
                    date = s2.Substring(20);
                    sS = s2.Substring(0, 20);
                }
                else
                {
                    date = s7 + "asd";
                    sS = s2;
                }
            }
            int y = 0; // sprawdza czy serial jest ok, wynikiem jest sData
            int m = 0;
            int d = 0;
            // The date taken from NK2 goes in as dateValue and the decoded NK7 as test, so
            // validFor makes validTo -1 unless the two copies of the expiry are equal.
            isSerialOk(sS, out y, out m, out d, date, s7); // szukane wyniki y,m,d

            // isActivated comes from VerifyActivation on the challenge (s3) and the activation
            // number (s4); the branches below can clear it again.
            sData.isActivated = v.VerifyActivation(s3, s4);
            if (sData.canActivate)
            {
                // s6 is the challenge date and s3 the challenge; the challenge is recomputed for
                // every MAC and processor ID pair on this machine.
                if (checkActivationDeactivationChallange(s6, s3, sData.serial, false)) // challenge jest poprawny
                {
                    if (sData.isActivated) // sprawdzony jest status
                    {
                        if (s5 == "ACT1VAT10NSTATUS1STRUE")
                        {
                            sData.validTo = int.MaxValue; // licencja ważna do deaktywacji

                            activationDate = s6; // get activation date from activation challange
                            // GetFirstActivatedDate must return yyyy-MM-dd text. A FormatException
                            // sets firstActivation to DateTime.MinValue and logs a DataFatal
                            // message; other exceptions are not caught here.
                            string s9 = v.GetFirstActivatedDate();
                            try
                            {
                                sData.firstActivation = DateTime.ParseExact(s9, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                            }
                            catch (FormatException e)
                            {
                                sData.firstActivation = DateTime.MinValue;
                                log.LogMessage(Message.DataFatal, "Unable to parse first activation date", "", "isSerialOk", e);
                            }


                        }
                        else
                        {
                            // brak aktywacji z poprawnym challenge -> status fałsz  i data ważności oddzielnie

                            sData.isActivated = false; // status challenge nie oznacza aktywacji licencji
                            // With NK5 holding a date instead of the marker, computeExpirationDate
                            // may move the expiry later, up to that date.
                            computeExpirationDate(s5);// data wyciągnięta z ustawienia zabezpieczona kluczem challa
                        }
                    }
                }
            }

            // aktywacja zapisana, ale nie potwierdzona na tym sprzęcie
            if ((s5 == "ACT1VAT10NSTATUS1STRUE") && (!sData.isActivated))
                sData.activationDateDifferentHardware = true;

            // jeżeli serial poprawny i aktywny, data wygaśnięcia nie jest ustawiana
            if ((sData.isActivated) && (sData.aNum != 12))
            {
                // Activated licenses get a default DateTime as expirationDate, except application
                // number 12, which keeps the date set earlier.
                sData.expirationDate = new DateTime();
            }

            LicenseData l = sData;
            l.serial = addPunctuation(sData.serial); // dopisuje myślniki w serialu
            
            // The product lookup here needs aNum 1 to 12, whereas isSerialOk also accepts 0;
            // intToJAN gives -2 for unknown numbers.
            if ((l.aNum > 0) && (l.aNum <= 12))
            {
                var jai = FentevoApplicationNumber.GetProductByApplicationNumber(l.aNum, l.dbNum);
                l.appName = jai.Name; // nazwa aplikacji np. fentevo dentysta
                l.appType = jai.Type;// typ aplikacji             
            }

            // For aggregator number 8 and addon number 7, the sub-product comes from itemsLimit
            // when the dashed serial is longer than 23 characters (a 30-character serial dashes to
            // 35, a 20-character one to 23), and from aVersion otherwise. Its name is appended to
            // appName and its start URL stored.
            if ((l.appType == FentevoLicenseType.Aggregator) && (l.aNum == 8))
            {
                if (l.serial.Length > 23)
                {
                    l.appName = l.appName + FentevoAppsNumber.Name(l.itemsLimit);
                    l.url = FentevoAppsNumber.StartUrl(l.itemsLimit);
                }
                else
                {
                    l.appName = l.appName + FentevoAppsNumber.Name(l.aVersion);
                    l.url = FentevoAppsNumber.StartUrl(l.aVersion);
                }

            }

            if ((l.appType == FentevoLicenseType.Addon) && (l.aNum == 7))
            {
                if (l.serial.Length > 23)
                {
                    l.appName = l.appName + FentevoAddonsNumber.Name(l.itemsLimit); // określenie aplikacji z itemLimit - czyli w kodzie serial
                    l.url = FentevoAddonsNumber.StartUrl(l.itemsLimit);
                }
                else
                {
                    l.appName = l.appName + FentevoAddonsNumber.Name(l.aVersion);
                    l.url = FentevoAddonsNumber.StartUrl(l.aVersion);
                }
            }

            return l;
        }

        /// <summary>
        /// Wylicza epiry date
        /// </summary>
        private DateTime computeExpirationDate(string s5)
        {

            int yy, mm, dd;
            DateTime da = DateTime.MinValue;
            // Reads NK5 as a year offset from 2009, a month and a day. The expiry only moves
            // later: with validTo 10 and a date 40 days ahead, expirationDate becomes that date
            // and validTo 40; a nearer date leaves both unchanged. A wrong length or an impossible
            // date sets validTo to -2 and expirationDate to the default DateTime.
            if (s5.Length == 3)
            {
                yy = v.FromMyChar((int)s5[0]) + 2009;
                mm = v.FromMyChar((int)s5[1]);
                dd = v.FromMyChar((int)s5[2]);
                try
                {
                    da = new DateTime(yy, mm, dd);
                    if ((da-DateTime.Now).Days > sData.validTo)
                    {
                        sData.expirationDate = da;
                        sData.validTo = (sData.expirationDate - DateTime.Now).Days;// wygasnięcie datty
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
            return da;
        }

        /// <summary>
        /// zmienia serial na string z myślnikami
        /// </summary>
        private string addPunctuation(string serial)
        {
            string s = serial;
            // Only 30- and 20-character serials get dashes, one after every five characters: 30
            // characters become six groups (35 long) and 20 become four (23 long). The offsets 11,
            // 17, 23 and 29 count the dashes already inserted. Any other length is returned as
            // given.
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
        /// Sprawdza, czy numer seryjny jest poprawny
        /// </summary>
        /// <param name="serial">Numer seryjny</param>
        /// <param name="yy">Ustawiane są wyniki lat dni i miesięcy</param>
        private void isSerialOk(string serial, out int yy, out int mm, out int dd, string dateValue = "", string test="")
        {
            int i; // pomocnicza liczba naturalna
            // Dashes are stripped, so dashed and plain serials are checked in the same way.
            string fd = serial.Replace("-", ""); // fd=full serial without punctuation
            bool overWrite = false;

            dd = mm = yy = i = 0;

            // sData is replaced before VerifySerial runs, so a rejected serial leaves a new
            // LicenseData with none of the fields below set.
            sData = new LicenseData();

            if (v.VerifySerial(fd))
            {
                sData.serial = fd;
                // intToJAN turns an unknown application number into -2, which NewSerialSettings
                // rejects.
                sData.aNum = intToJAN(v.GetAppNum());
                i = v.GetDBNum();
                sData.dbNum = intToDataBaseType(i);
                sData.aVersion = v.GetVersion();
                sData.serialData = v.GetMyMessage();
                sData.canActivate = v.CanActivate();
                sData.itemsLimit = v.GetItemsLimit();

                int lNum = v.GetLicenseNum();
                sData.lNum = lNum;

                if ((sData.aNum >= 0) && (sData.aNum <= 12))
                {
                var jai = FentevoApplicationNumber.GetProductByApplicationNumber(sData.aNum,sData.dbNum);
                sData.appType = jai.Type; // typ aplikacji             
                sData.appName = jai.Name; // nazwa aplikacji np. fentevo dentysta  
                }

                yy = v.GetYear();
                mm = v.GetMonth();
                dd = v.GetDay();


#region "Relatywny okres ważności": init 

                // A year of 0 or 1 marks relative validity: mm is a day count added to today, and
                // the resulting date replaces yy, mm and dd. For example, yy 0 and mm 30 give the
                // date 30 days from now. overWrite then tells validFor to use dateValue rather
                // than this date.
                if (yy < 2)
                {
                    if (yy > -1)
                    {
                        overWrite = true;
                        DateTime dt = DateTime.Now;
                        dt = dt.AddDays(mm);
                        yy = dt.Year;
                        mm = dt.Month;
                        dd = dt.Day;
                    }
                }
#endregion
                // validFor returns the days left plus one, or -1 when its checks fail.
                sData.validTo = validFor(yy, mm, dd, overWrite, dateValue, test);
                if (!sData.isActivated)
                    sData.expirationDate = System.DateTime.Today.AddDays(sData.validTo);
                else
                    sData.expirationDate = new DateTime();
            }
        }

        /// <summary>
        /// Ile dni do daty
        /// </summary>
        private int validFor(int yy, int mm, int dd,bool overWrite,string dateValue,string test)
        {
            // i2 starts at -2, so a relative serial without a dateValue longer than two characters
            // returns -1. For an absolute date, the whole days until its midnight are counted and
            // one is added: 9.6 days ahead gives Days 9 and a result of 10. A dateValue that
            // differs from test forces -1; callers that pass "" for both skip that check.
            int i2 = -2;
            DateTime now = DateTime.Now;
            DateTime da = now.AddDays(-2);
            if (!overWrite)
            {
                try
                {
                    da = new DateTime(yy, mm, dd);
                }
                catch
                {
                    da = now;
                    da.AddDays(-3);
                }
                TimeSpan ss = da - now;
                i2 = ss.Days;
            }
            else if (dateValue.Length > 2)
            {
                i2 = stringToExpDate(dateValue);
            }
            if (dateValue != test)
                i2 = -2;
            return ++i2;
        }

        /// <summary>
        /// Sprawdza przygotowany challenge
        /// </summary>
        private bool checkActivationDeactivationChallange(string date, string myChallenge, string serial, bool deactivation=false)
        {
            // Sprawdza poprawność challenge
            bool chaOk = false;
            // prepareActivationChallange uses only the first processor ID and MAC, but checking
            // tries all of them, so a challenge built from any of this machine's adapters and
            // processors can still match when WMI lists them in a different order.
            var prIds = getProcId(true);
            List<string> maIds = new List<string>();
            CultureInfo culture = new CultureInfo("en-US", false); ;
            maIds = getMacAddress(true);
            for (int i = 0; i < maIds.Count; i++)
                maIds[i] = Transform(maIds[i]);

            chaOk = checkChallenge(maIds, prIds, myChallenge, serial, date, deactivation);
            return chaOk;
        }

        /// <summary>
        /// Wykonuje obliczenia challenge na podstawie zebranych ID i sprawdza zgodność
        /// </summary>
        /// <param name="allMacs">Przesłane MAC-i</param>
        /// <param name="allProcessors">Przesłane procesory</param>
        private bool checkChallenge(List<string> allMacs, List<string> allProcessors, string myChallenge, string serial, string date, bool deactivation)
        {
            // Null lists fail at once; empty lists also give false, because the loops then run
            // zero times.
            if (allMacs == null || allProcessors == null)
            {
                return false;
            }

            foreach (var id in allProcessors)
            {
                foreach (var ma in allMacs)
                {
                    string checkChallenge = "";
                    // newDate is a fresh copy for each pair because PrepareChallange takes the
                    // date by ref, so a change made in one attempt does not carry over to the
                    // next.
                    string newDate = date;
                    checkChallenge = v.PrepareChallange(Transform(ma), //mac
                                                              id, // procesorid
                                                              serial,
                                                              ref newDate,
                                                              deactivation);

                    if (checkChallenge == myChallenge)
                    { // sprawdza, czy wygenerowany challenge jest taki sam jak zapisany w rejestrze | sprawdza poprawność challenge
                        Log(Message.ServerInfo, "Id A: " + id + " " + ma);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Wyciąga id procesora zapisuje w manegement i wyciagna z listy manegemnet "ProccessorId" 
        /// </summary>

        private List<string> getProcId(bool all) // jeżeli true wyciąga wszystkie Id danych manegement, w przeciwnym przypadku ostatni numer Id
        {
            // Queries WMI Win32_Processor for non-null ProcessorId values and stops after the
            // first when all is false. Any exception empties the list, and an empty list gets the
            // single placeholder "P", so callers always receive at least one entry;
            // prepareActivationChallange uses the same "P".
            List<string> ids = new List<string>();
            ManagementObjectSearcher winmgt = null;
            try
            {
                winmgt = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor WHERE ProcessorId IS NOT NULL");
                ManagementObjectCollection instances = winmgt.Get();
                foreach (ManagementObject p in instances)
                {
                    ids.Add(p["ProcessorId"].ToString());
                Log(Message.ServerInfo, "Id P: " + p["ProcessorId"].ToString());
                    if (!all)
                    {
                        break;
                    }
                }
            }
            catch
            {
                ids = new List<string>();
            }
            if (ids.Count == 0)
                ids.Add("P");
            return ids;
        }        


       /// <summary>
        /// Wyciąga MAC adresy za pomocą WMI, jezeli all==true zwraca wszystkie
        /// </summary>
         private List<string> getMacAddress(bool all)
        {
            // ten kod nie działa na wszystkich komputerach, jako alternatywa są kolejne strategie poniżej
            List<string> ids = new List<string>();
            string p;

            CultureInfo culture = new CultureInfo("en-US", false);

            // 1 strategy
            try
            {
                ManagementObjectSearcher winmgt = null;
                // The C# literal puts ROOT\\% into the WQL LIKE pattern, an escaped backslash, so
                // adapters whose PNPDeviceID starts with ROOT\ are skipped. Only adapters with
                // ConfigManagerErrorCode 0 or 22 are used.
                winmgt = new ManagementObjectSearcher("SELECT MACAddress,ConfigManagerErrorCode FROM Win32_NetworkAdapter WHERE NOT PNPDeviceID LIKE 'ROOT\\\\%'");

                ManagementObjectCollection instances = winmgt.Get();
                if ((instances != null) && (instances.Count > 0))
                {
                    foreach (ManagementObject ob in instances)
                    {
                        p = ob["ConfigManagerErrorCode"].ToString();
                        if ((p != null) && ((p == "0") || (p == "22")))
                        {
                            if (!(ob["MACAddress"] == null))
                            {
                                // Each MAC is upper-cased with the en-US culture, stripped of
                                // colons and dashes, passed through Transform and added only if it
                                // is not already in the list.
                                p = ob["MACAddress"].ToString().ToUpper(culture);
                                p = p.Replace(":", "");
                                p = p.Replace("-", "");
                                p = Transform(p);
                                if (!ids.Contains(p))
                                {
                                    ids.Add(p);
                                Log(Message.ServerInfo, "Id M: " + p);
                                }
                            }
                            // With all false, the loop stops at the first adapter that passes the
                            // error-code test, even if that adapter had no MAC.
                            if (!all)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                Log(Message.ServerError, err.Message);
            }

            // 2 strategy
            try
            {
                // The configuration query runs when all addresses are wanted or the first query
                // found none; its exceptions, like the first query's, are logged and do not stop
                // the method.
                if (all || (ids.Count == 0))
                {
                    ManagementObjectSearcher winmgt = new ManagementObjectSearcher("SELECT MacAddress FROM Win32_NetworkAdapterConfiguration");
                    ManagementObjectCollection instances = winmgt.Get();
                    foreach (ManagementObject ob in instances)
                    {
                        if (ob["MacAddress"] != null)
                        {
                            p = ob["MACAddress"].ToString().ToUpper(culture);
                            p = p.Replace(":", "");
                            p = p.Replace("-", "");
                            p = Transform(p);
                            if (!ids.Contains(p))
                                ids.Add(p);
                            if (!all)
                            {
                                break;
                            }

                        }
                    }
                }
            }

            catch (Exception err)
            {
                Log(Message.ServerError, err.Message);
            }

            // 3 Strategy
            if ((ids == null) || (ids.Count == 0))
            {
                ids = new List<string>();
                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    adapter.GetPhysicalAddress().ToString().ToUpper(culture);
                    ids.Add(Transform(adapter.GetPhysicalAddress().ToString().ToUpper(culture)));
                }
            }

            return ids;          
        }

        /// <summary>
        /// Pomocnicza funkcja przekształcająca procesor id i MAC
        /// </summary>
        private string Transform(string str)
        {
            StringBuilder sb = new StringBuilder(str);
            CultureInfo culture = new CultureInfo("en-US", false);
           // arr is the upper-cased ASCII copy used only to decide which characters to keep, while
           // sb is the one edited; characters outside ASCII become '?' in arr and are therefore
           // dropped.
           byte[] arr = System.Text.Encoding.ASCII.GetBytes(sb.ToString().ToUpper(culture));
            String result = "";
            int i, j = 0;
            sb.Replace('O', '0');
            sb.Replace('I', '1');
            sb.Replace('G', '4');
            sb.Replace('W', '7');

            // After O, I, G and W are mapped to 0, 1, 4 and 7, each position whose byte is not A-Z
            // or 0-9 is removed from sb. j counts only kept characters, so it stays the matching
            // index in sb; for example "0A:1B-C" becomes "0A1BC". The cleaned string is then
            // passed to v.MP.
            for (i = 0; i < arr.Length; i++)
            {
                if (((arr[i] < 65) || (arr[i] > 90)) &&
                    ((arr[i] < 48) || (arr[i] > 57)))
                {
                    if (j < sb.Length)
                        sb.Remove(j, 1);
                }
                else
                {
                    j++;
                }
            }

            result = v.MP(sb.ToString());

            return result;
        }

        /// <summary>
        /// Int to nazwa bazy danych
        /// </summary>        
        private DataBaseType intToDataBaseType(int i)
        {
            // Returns the DataBaseType whose numeric value equals i, or DataBaseType.Error when
            // there is none.
            DataBaseType v = DataBaseType.Error;
            var val = Enum.GetValues(typeof(DataBaseType));
            foreach (int k in val)
            {
                if (i == k)
                {
                    v = (DataBaseType)k;
                    break;
                }
            }
            return v;            
        }

        private int intToJAN(int i)
        {
            // Returns i when FentevoApplicationNumber.getAll lists it, and -2 otherwise.
            int v = -2;// nie ma
            var vals = FentevoApplicationNumber.getAll();
            foreach (var val in vals )
            {
                if (val == i)
                {
                    v = val;
                    break;
                }
            }
            return v;
        }

        private string exD(string mySerial, List<List<pair>> data, int yy, int mm, int dd)// expiration date 
        {
            // Builds the 3-character expiry for a new serial: today plus validFor's day count,
            // written through v.ToMyChar in day, year offset from 2009, month order, the order
            // stringToExpDate reads. sData.validTo is overwritten along the way.
            StringBuilder sb = new StringBuilder();
            int i;
            string key, eD;

            DateTime da = DateTime.Now;
            sData.validTo = validFor(yy, mm, dd, false, "","");
            da = da.AddDays(sData.validTo);

            key = eD = "";
            var p = new List<pair>();
            // If settings for this serial already exist, their NK1 key decodes the stored NK7
            // expiry.
            bool found = serialInData(mySerial, data, out p);
            if (found)
            {
                foreach (var p1 in p)
                {
                    if ((p1.key.Length > 8) && (p1.key.Substring(0, 8) == "SETT1NK1"))
                        key = p1.value;
                    else
                        if ((p1.key.Length > 8) && (p1.key.Substring(0, 8) == "SETT1NK7"))
                            eD = p1.value;
                } // odszyfruj expDate jezeli jest hash
                if ((eD != null) && (eD != "") && (key != null) && (key != ""))
                    eD = v.Convert(eD, key, true);
            }

            i = (int)v.ToMyChar(da.Day);
            char iStr = (char)i;
            sb.Append(iStr);
            i = (int)v.ToMyChar(da.Year - 2009);
            iStr = (char)i;
            sb.Append(iStr);
            i = (int)v.ToMyChar(da.Month);
            iStr = (char)i;
            sb.Append(iStr);

            // jeżeli zapisana data wygasa wcześniej, to zostaje zachowana
            if (eD.Length == 3)
            {
                // A stored expiry that is fewer days away than the new one is kept and also sets
                // validTo; for example, a stored 5 days against a new 30 keeps the stored date.
                if ((i = stringToExpDate(eD)) < sData.validTo)// check aktivate serial for exDate
                {
                    sb = new StringBuilder(eD);
                    sData.validTo = i;
                }
            }

            return sb.ToString();
        }

        private int stringToExpDate(string date)// date as string to int
        {
            int yy, mm, dd;                        
            DateTime da = DateTime.Now;
            DateTime da1 = da.AddDays(-3);  // wartosc testowe aby nie wziąć pod uwagę
            // The characters are read in day, year, month order, matching exD, and a string of any
            // other length gives -3. The result is whole days from now, truncated: midnight five
            // calendar days ahead, seen from 10:00 today, gives 4.
            if (date.Length == 3)
            {
                byte[] arr;
                arr = System.Text.Encoding.ASCII.GetBytes(date);
                yy = arr[1];
                yy = v.FromMyChar(yy) + 2009;
                mm = arr[2];
                mm = v.FromMyChar(mm);
                dd = arr[0];
                dd = v.FromMyChar(dd);
                try
                {
                    da1 = new DateTime(yy, mm, dd);
                }
                catch
                {
                    da1 = da;
                    da1.AddDays(-3);
                }

            }            
            
            TimeSpan ss = da1 - da;
            return ss.Days;
        }

        /// <summary>
        /// Decodes passed data and sets variables on its base, serial decoded by key from eSetting, or use serial if eSetting not exist
        /// </summary>
        private void decodeData(List<pair> data, out string s1,out string s2, out string s3, out string s4, out string s5, out string s6, out string s7)
        {
            int i;
            string key,s;
            s1 = s2 = s3 = s4 = s5 = s6 = s7 = "";
            foreach (pair p in data)
            {
                // Only keys starting with SETT1NK count, and the digit at index 7 selects slot 1
                // to 7. A later entry with the same digit replaces an earlier one, other keys such
                // as AppKey are ignored, and slots not found stay "".
                if ((p.key.Length > 7) && (p.key.Substring(0, 7) == "SETT1NK"))
                {
                    if (int.TryParse(p.key.Substring(7, 1), out i))
                    {
                        switch (i)
                        {
                            case 1:
                                s1 = p.value;
                                break;

                            case 2:
                                s2 = p.value;
                                break;

                            case 3:
                                s3 = p.value;
                                break;

                            case 4:
                                s4 = p.value;
                                break;

                            case 5:
                                s5 = p.value;
                                break;

                            case 6:
                                s6 = p.value;
                                break;

                            case 7:
                                s7 = p.value;
                                break;

                        }
                    }
                }
            }
            
            // A stored NK2 longer than 21 characters came from a 30-character serial encoded in
            // two pieces. The pieces are decoded separately and left-padded with 'P' to 20 and 13
            // characters, giving 33, which evalSetting splits at 30.
            if (s2.Length > 21)//starszy kodeks
            {
                key = v.Convert(s2.Substring(0, 21), s1, true);
                if (key.Length < 20)
                {
                    s= new string('P', 20 - key.Length);
                    key = key.Insert(0, s);
                }
                string s21 = v.Convert(s2.Substring(21), s1, true);
                if (s21.Length < 13)
                {
                    s= new string('P', 13 - s21.Length);
                    s21 = s21.Insert(0, s);
                }
                s2 = key + s21;
            }
            else
            {
                // Otherwise the single piece decodes to a 20-character serial plus its date and is
                // left-padded with 'P' to 23 characters.
                s2 = v.Convert(s2, s1, true);
                if (s2.Length < 23)
                {
                    s = new string('P', 23 - s2.Length);
                    s2 = s2.Insert(0, s);
                }
            }
            // The challenge (s3) is left-padded with 'P' to 12 characters and the activation
            // number (s4) to 24; s5 to s7 are decoded without padding.
            s3 = v.Convert(s3, s1, true);
            if (s3.Length < 12)
            {
                s = new string('P', 12 - s3.Length);
                s3 = s3.Insert(0, s);
            }
            s4 = v.Convert(s4, s1, true);
           
            if (s4.Length < 24)
            {
                s = new string('P', 24 - s4.Length);
                s4 = s4.Insert(0, s);
            }

            s5 = v.Convert(s5, s1, true);
            s6 = v.Convert(s6, s1, true);
            s7 = v.Convert(s7, s1, true);
            
        }

        private string prepareActivationChallange(ref string date, string serial, bool deactivation)
        {// przygotowanie challenge do aktywacji za pomocą eMAC i EPID

            string challenge = "";
            CultureInfo culture = new CultureInfo("en-US", false);
            // Only the first MAC, already transformed by getMacAddress, and the first processor ID
            // are used; with no MAC the empty string goes in. date is passed by ref, so
            // v.PrepareChallange may change the caller's date.
            List<string> allMacs = getMacAddress(false);

            string eMAC = "";
            if (allMacs.Count > 0)
                eMAC = allMacs[0];
            allMacs.Clear();
            allMacs = getProcId(false);
            string eProc;
            if (allMacs.Count > 0)
                eProc = allMacs[0];
            else
                eProc = "P";


            challenge = v.PrepareChallange(eMAC, eProc, serial, ref date, deactivation);
            return challenge;
        }

    }
}

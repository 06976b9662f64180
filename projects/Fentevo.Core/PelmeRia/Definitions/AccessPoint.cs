/*
 * Turns one reply line such as +CWLAP:("name",-60) into an AccessPoint holding the unescaped name
 * and the integer strength, and returns false instead of throwing when the line does not match.
 */
using System;
using System.Text.RegularExpressions;

namespace PelmeRia.Definitions
{
    public class AccessPoint
    {
        public string SSID { get; set; }

        public int SignalStrength { get; set; }

        /// <summary>
        /// Anchored at both ends. Group 1 is the quoted text, where \" does not end the quote, and
        /// group 2 is an optional minus followed by digits.
        /// </summary>
        private static Regex AccessPointRegEx = new Regex(@"^\+CWLAP\:\(""((?:\\""|[^""])+)"",(-?\d+)\)$");

        public static bool TryParse(string accessPointString, out AccessPoint accessPoint)
        {
            accessPoint = null;
            var match = AccessPointRegEx.Match(accessPointString);

            if (!match.Success) return false;

            string ssid = match.Groups[1].Value
                .Replace(@"\,", ",")
                .Replace(@"\""", @"""")
                .Replace(@"\\", @"\");

            int signalStrength;
            // Digits beyond the int range fail here, and accessPoint stays null.
            if (!int.TryParse(match.Groups[2].Value, out signalStrength)) return false;

            accessPoint = new AccessPoint()
            {
                SSID = ssid,
                SignalStrength = signalStrength
            };

            return true;
        }
    }
}

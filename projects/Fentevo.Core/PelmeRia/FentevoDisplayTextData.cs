/*
 * Holds what to show on a device display and how to pulse its buzzer, keeping four text lines next
 * to a separate Text field.
 */
using System.Collections.Generic;

namespace PelmeRia
{
    public class FentevoDisplayTextData
    {
        public List<string> Lines;
        public int Seconds = 0;
        public int PosX = 0;
        public int PosY = 0;
        public int BuzzerPulse = 0;
        public int BuzzerRepeat = 0;
        public int BuzzerPause = 0;

        public bool ClearDisplay = false;
        public string Text = string.Empty;

        public FentevoDisplayTextData()
        {
            Lines = new List<string>(4);
            // The loop runs to Capacity 4, so Lines starts with exactly four empty strings, which
            // LinesToLog depends on.
            for (int i = 0; i < Lines.Capacity; i++)
            {
                Lines.Add(string.Empty);
            }
        }

        public string LinesToLog()
        {
            // Throws ArgumentOutOfRangeException if Lines was replaced with fewer than four
            // entries; entries beyond four are not logged.
            return Lines[0] + " | " + Lines[1] + " | " + Lines[2] + " | " + Lines[3];
        }
    }
}

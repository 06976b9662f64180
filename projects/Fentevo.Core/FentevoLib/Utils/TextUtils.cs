/*
 * Rewrites a file in place after running one regex replace over its whole text.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Fentevo.FentevoLib.Utils
{
    public class TextUtils
    {
        public static void ReplaceTextInFile(string FullFileName, string SearchText, string ReplaceText)
        {
            System.IO.StreamReader sr = new System.IO.StreamReader(FullFileName);
            string resText = sr.ReadToEnd();
            sr.Close();
            // SearchText is a regex pattern and ReplaceText may use $ substitutions, so literal
            // special characters must be escaped.
            resText = Regex.Replace(resText, SearchText, ReplaceText);

            System.IO.StreamWriter sw = new System.IO.StreamWriter(FullFileName);
            sw.Write(resText);
            sw.Close();
        }
    }
}

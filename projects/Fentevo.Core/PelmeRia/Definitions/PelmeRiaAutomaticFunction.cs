/*
 * A public-field record of a function number, a reader number, a flag and a list of five-int
 * tuples; the numbers start at zero and the list starts empty.
 */
using System.Collections.Generic;

namespace PelmeRia.Definitions
{
    public class PelmeRiaAutomaticFunction
    {
        public int Function = 0;
        public int Reader = 0;
        public bool isApbStructure = false;
        public List<System.Tuple<int, int, int, int, int>> Intervals = new List<System.Tuple<int, int, int, int, int>>();
    }
}

/*
 * Wraps a global anti-passback direction change as an operation: Do hands the stored cards and
 * direction to the controller and returns a fixed confirmation.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelmeRia.Manager
{
    public class FentevoOperationSetGlobalAntiPassBackDirection : FentevoOperationBase
    {
        //Bit-numbered flag positions
        public static byte DIRECTION_EXIT_ALLOWED = 1;
        public static byte DIRECTION_ENTRY_ALLOWED = 2;

        public List<string> Cards;
        /// <summary>
        /// Do casts this back to byte, so a value above 255 keeps only its low eight bits, e.g. 258
        /// becomes 2.
        /// </summary>
        public int Direction;

        public FentevoOperationSetGlobalAntiPassBackDirection(List<string> cards, byte direction)
        {
            // The list is kept by reference, so later caller changes show up in Do.
            Cards = cards;
            Direction = direction;
        }

        public override object Do(IFentevoController controller)
        {
            controller.SetGlobalAntiPassBackDirection(Cards, (byte)Direction);
            return "Direction set.";
        }
    }
}

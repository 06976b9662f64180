/*
 * Captures a screen keypad description at construction and, when run, packs it into one
 * PelmeRiaScrKeypad that goes to the controller together with the operation's Progress. The lists
 * are held by reference, so any changes a caller makes to them before Do runs are what gets sent.
 */
using PelmeRia.Definitions;
using PelmeRia;
using System.Collections.Generic;

namespace PelmeRia.Manager
{
    public class FentevoOperationSetScrKeypad : FentevoOperationBase
    {
        private ScreenResoluton KeypadResolution;
        private List<PelmeRiaScrKeypadButton> KeypadButtons;
        private List<byte[]> ImageFiles;
        private List<byte[]> SoundFiles;
        private List<string> StreamIPAddresses;
        private int StreamPortNumber;
        private int HighlightColor;
        private int StatusColor;
        private int PassiveColor;
        private bool Transparent;

        /// <summary>
        /// Each argument lands in its matching field unchanged; nothing is checked or copied here.
        /// </summary>
        public FentevoOperationSetScrKeypad(ScreenResoluton keypadResolution, List<PelmeRiaScrKeypadButton> keypadButtons, List<byte[]> imageFiles, List<byte[]> soundFiles, List<string> streamIPAddresses, int streamPortNumber, int highlightColor,
                                    int statusColor, int passiveColor, bool transparent)
        {
            KeypadResolution = keypadResolution;
            KeypadButtons = keypadButtons;
            ImageFiles = imageFiles;
            SoundFiles = soundFiles;
            StreamIPAddresses = streamIPAddresses;
            StreamPortNumber = streamPortNumber;
            HighlightColor = highlightColor;
            StatusColor = statusColor;
            PassiveColor = passiveColor;
            Transparent = transparent;
        }

        public override object Do(IFentevoController controller)
        {
            // Each stored field maps one-to-one onto a keypad property, and Progress from the base
            // operation lets the controller report progress on this call.
            controller.SetScrKeypad(new PelmeRiaScrKeypad { Resolution = KeypadResolution,
                                       Buttons = KeypadButtons,
                                       ImageFiles = ImageFiles,
                                       SoundFiles = SoundFiles,
                                       StreamIPAddresses = StreamIPAddresses,
                                       StreamPortNumber = StreamPortNumber,
                                       HighlightColor = HighlightColor,

                                       StatusColor = StatusColor, PassiveColor = PassiveColor, Transparent = Transparent }, Progress);
            // This status text is all Do returns; nothing from the controller call is passed back
            // to the caller.
            return "Screen keypad sent!";
        }

    

    }
}

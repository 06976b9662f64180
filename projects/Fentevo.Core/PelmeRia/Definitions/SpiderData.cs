/*
 * Describes a screen keypad. PelmeRiaScrKeypad holds the resolution, transparency, three colors,
 * raw image and sound byte arrays, stream addresses and port, and a list of buttons. Each
 * PelmeRiaScrKeypadButton gives one button's position, size, text, font metrics, colors, image and
 * sound numbers, and the codes, function, event and level values it carries. The keypad
 * constructor fills in defaults, so all four lists start empty rather than null.
 */
using System.Collections.Generic;

namespace PelmeRia.Definitions
{
    public class PelmeRiaScrKeypad
    {
        public ScreenResoluton Resolution { get; set; }
        public bool Transparent { get; set; }
        public int HighlightColor { get; set; }
        public int StatusColor { get; set; }
        public int PassiveColor { get; set; }

        public int StreamPortNumber { get; set; }
        public List<byte[]> ImageFiles { get; set; }
        public List<byte[]> SoundFiles { get; set; }
        public List<string> StreamIPAddresses { get; set; }

        public List<PelmeRiaScrKeypadButton> Buttons { get; set; }

        public PelmeRiaScrKeypad()
        {
            Resolution = ScreenResoluton.None;
            Transparent = false;
            // Colors are stored as plain ints written as hex literals; any field not set keeps
            // these three defaults.
            HighlightColor = 0x808060;
            StatusColor = 0x00FF00;
            PassiveColor = 0xA0A0A0;
            StreamPortNumber = 0;
            ImageFiles = new List<byte[]>();
            SoundFiles = new List<byte[]>();
            StreamIPAddresses = new List<string>();
            Buttons = new List<PelmeRiaScrKeypadButton>();
        }
    }

    /// <summary>
    /// Every field has an explicit default, so a new instance is a zero-size button at the origin
    /// with empty text. It starts vertical, with the default image, no border and not pressed.
    /// </summary>
    public class PelmeRiaScrKeypadButton
    {
        public string ButtonText = string.Empty;
        public int FGColor = 0;
        public int TXTColor = 0;
        public int BrdColor = 0;
        public int ButtonType = 0;
        public ScreenKeypadOrientation Orientation = ScreenKeypadOrientation.Vertical;
        public bool Border = false;
        public bool Pressed = false;
        public ScreenKeypadImage Image = ScreenKeypadImage.Default;

        public int PosX = 0;
        public int PosY = 0;
        public int LenX = 0;
        public int LenY = 0;
        public int TextNum = 0;
        public int CharCode = 0;
        public int KeyCode = 0;
        public int BtnFunction = 0;
        public int TxtOffsetX = 0;
        public int TxtOffsetY = 0;
        public int FontPixelsX = 0;
        public int FontPixelsY = 0;
        public int FontThikness = 0;
        public int CharSpacingX = 0;
        public int CharSpacingY = 0;
        public int NewKeypadLevel = 0;
        public int KeypadLevel = 0;
        public int EventNumber = 0;
        public int Parameter0 = 0;
        public int ImageNumber = 0;
        public int SoundNumber = 0;

        public int ImageANumber = 0;
        public int ImageBNumber = 0;
        public int ImageCNumber = 0;
    }
}

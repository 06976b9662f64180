/*
 * Plain data record for one button on a screen keypad, held in public fields rather than
 * properties. It covers the button text and three colour values, position and size, text offset,
 * font and character spacing, keypad levels, and numbers for an event, a parameter, images and a
 * sound. It has no behaviour beyond its constructor.
 */
using PelmeRia.Manager;

namespace PelmeRia
{
    public class PelmeRiaScrKeypadButton
    {
        public string ButtonText;
        public int FGColor;
        public int TXTColor;
        public int BrdColor;
        public int ButtonType;
        public ScreenKeypadOrientation Orientation;
        public bool Border;
        public bool Pressed;
        public ScreenKeypadImage Image;
        public int PosX;
        public int PosY;
        public int LenX;
        public int LenY;
        public int TextNum;
        public int CharCode;
        public int KeyCode;
        public int BtnFunction;
        public int TxtOffsetX;
        public int TxtOffsetY;
        public int FontPixelsX;
        public int FontPixelsY;
        public int FontThikness;
        public int CharSpacingX;
        public int CharSpacingY;
        public int NewKeypadLevel;
        public int KeypadLevel;
        public int EventNumber;
        public int Parameter0;
        public int ImageNumber;
        public int SoundNumber;
        public int ImageANumber;
        public int ImageBNumber;
        public int ImageCNumber;

        /// <summary>
        /// ButtonText starts as an empty string rather than null, the two enums start at Horizontal
        /// and NoImage, both flags start false and every int starts at 0.
        /// </summary>
        public PelmeRiaScrKeypadButton()
        {
            ButtonText = string.Empty;
            FGColor = 0;
            TXTColor = 0;
            BrdColor = 0;
            ButtonType = 0;
            // Orientation and Image are set explicitly because an enum's zero value need not be
            // these members.
            Orientation = ScreenKeypadOrientation.Horizontal;
            Border = false;
            Pressed = false;
            Image = ScreenKeypadImage.NoImage;
            PosX = 0;
            PosY = 0;
            LenX = 0;
            LenY = 0;
            TextNum = 0;
            CharCode = 0;
            KeyCode = 0;
            BtnFunction = 0;
            TxtOffsetX = 0;
            TxtOffsetY = 0;
            FontPixelsX = 0;
            FontPixelsY = 0;
            FontThikness = 0;
            CharSpacingX = 0;
            CharSpacingY = 0;
            NewKeypadLevel = 0;
            KeypadLevel = 0;
            EventNumber = 0;
            Parameter0 = 0;
            ImageNumber = 0;
            SoundNumber = 0;
            ImageANumber = 0;
            ImageBNumber = 0;
            ImageCNumber = 0;
        }
    }
}

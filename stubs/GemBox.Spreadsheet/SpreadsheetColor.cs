// Stand-in for GemBox.Spreadsheet (not served): a colour given by RGB or by name.
using System;

namespace GemBox.Spreadsheet
{
    public struct SpreadsheetColor : IEquatable<SpreadsheetColor>
    {
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        private SpreadsheetColor(int r, int g, int b)
        {
            R = (byte)r; G = (byte)g; B = (byte)b;
        }

        /// <summary>From 0xRRGGBB (an alpha byte above that is ignored).</summary>
        public static SpreadsheetColor FromArgb(int rgb) => new SpreadsheetColor((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);

        public static SpreadsheetColor FromArgb(int red, int green, int blue) => new SpreadsheetColor(red, green, blue);

        public static SpreadsheetColor FromArgb(int alpha, int red, int green, int blue) => new SpreadsheetColor(red, green, blue);

        public static SpreadsheetColor FromName(ColorName name)
        {
            switch (name)
            {
                case ColorName.Black: return FromArgb(0x000000);
                case ColorName.White: return FromArgb(0xFFFFFF);
                case ColorName.Red: return FromArgb(0xFF0000);
                case ColorName.Green: return FromArgb(0x008000);
                case ColorName.Blue: return FromArgb(0x0000FF);
                case ColorName.Yellow: return FromArgb(0xFFFF00);
                case ColorName.Silver: return FromArgb(0xC0C0C0);
                case ColorName.Gray: return FromArgb(0x808080);
                case ColorName.DarkGray: return FromArgb(0xA9A9A9);
                case ColorName.DimGray: return FromArgb(0x696969);
                case ColorName.LightGray: return FromArgb(0xD3D3D3);
                case ColorName.DarkBlue: return FromArgb(0x00008B);
                case ColorName.BlueViolet: return FromArgb(0x8A2BE2);
                case ColorName.Orange: return FromArgb(0xFFA500);
                case ColorName.DarkRed: return FromArgb(0x8B0000);
                case ColorName.DarkGreen: return FromArgb(0x006400);
                case ColorName.LightGreen: return FromArgb(0x90EE90);
                case ColorName.LightBlue: return FromArgb(0xADD8E6);
                default: throw new ArgumentOutOfRangeException(nameof(name));
            }
        }

        /// <summary>0xFFRRGGBB, as System.Drawing.Color.ToArgb gives it.</summary>
        public int ToArgb() => unchecked((int)0xFF000000) | (R << 16) | (G << 8) | B;

        /// <summary>"RRGGBB" in upper-case hex, as the writers need it.</summary>
        internal string ToHex() => R.ToString("X2") + G.ToString("X2") + B.ToString("X2");

        public bool Equals(SpreadsheetColor other) => R == other.R && G == other.G && B == other.B;
        public override bool Equals(object obj) => obj is SpreadsheetColor c && Equals(c);
        public override int GetHashCode() => (R << 16) | (G << 8) | B;
        public static bool operator ==(SpreadsheetColor a, SpreadsheetColor b) => a.Equals(b);
        public static bool operator !=(SpreadsheetColor a, SpreadsheetColor b) => !a.Equals(b);
    }
}

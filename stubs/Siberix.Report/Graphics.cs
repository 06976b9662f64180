// Stand-in for Siberix.Graphics (not served): colours, brushes, pens, fonts and images as the
// report code names them.
namespace Siberix.Graphics
{
    public struct Color
    {
        public Color(byte red, byte green, byte blue) { R = red; G = green; B = blue; }
        public Color(int red, int green, int blue) : this((byte)red, (byte)green, (byte)blue) { }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color LightGray => new Color(211, 211, 211);
        public static Color Gray => new Color(128, 128, 128);
    }

    public static class Colors
    {
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color LightGray => new Color(211, 211, 211);
        public static Color Gray => new Color(128, 128, 128);
    }

    public abstract class Brush
    {
        internal abstract Color Color { get; }
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color) { this.color = color; }
        private readonly Color color;
        internal override Color Color => color;
    }

    public static class Brushes
    {
        public static Brush Black => new SolidColorBrush(Colors.Black);
        public static Brush White => new SolidColorBrush(Colors.White);
        public static Brush LightGray => new SolidColorBrush(Colors.LightGray);
        public static Brush Gray => new SolidColorBrush(Colors.Gray);
        public static Brush Red => new SolidColorBrush(new Color(255, 0, 0));
        public static Brush Orange => new SolidColorBrush(new Color(255, 165, 0));
        public static Brush Green => new SolidColorBrush(new Color(0, 128, 0));
        public static Brush DarkBlue => new SolidColorBrush(new Color(0, 0, 139));
    }

    public class Pen
    {
        public Pen(Color color, float width) { Color = color; Width = width; }
        public Color Color { get; }
        public float Width { get; }
    }

    public static class Pens
    {
        public static Pen Black => new Pen(Colors.Black, 1);
        public static Pen LightGray => new Pen(Colors.LightGray, 1);
        public static Pen Gray => new Pen(Colors.Gray, 1);
    }

    /// <summary>A picture from a file.</summary>
    public class Image
    {
        public Image(string path) { Path = path; }
        public string Path { get; }
    }
}

namespace Siberix.Graphics.Fonts
{
    public abstract class Font
    {
        protected Font(float size, bool bold) { Size = size; Bold = bold; }
        public float Size { get; }
        public bool Bold { get; }
    }

    public class Arial : Font
    {
        public Arial(float size) : base(size, false) { }
    }

    public class ArialBold : Font
    {
        public ArialBold(float size) : base(size, true) { }
    }
}

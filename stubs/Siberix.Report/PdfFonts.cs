// Stand-in for Siberix.Report (not served): fonts for the PDF writer. PdfSharpCore asks a
// font resolver for font files; this one serves DejaVu Sans (Debian: fonts-dejavu-core) or, on
// Windows, Arial, for every family the workbook names.
using System;
using System.IO;
using System.Linq;
using PdfSharpCore.Fonts;

namespace Siberix.Report
{
    internal sealed class PdfFonts : IFontResolver
    {
        public const string Family = "Arial";
        private static readonly object gate = new object();
        private static bool registered;

        private static readonly string[] folders = { "/usr/share/fonts", "/usr/local/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) };
        private static readonly string[][] faces =
        {
            new[] { "DejaVuSans.ttf", "arial.ttf" },
            new[] { "DejaVuSans-Bold.ttf", "arialbd.ttf" },
            new[] { "DejaVuSans-Oblique.ttf", "ariali.ttf" },
            new[] { "DejaVuSans-BoldOblique.ttf", "arialbi.ttf" },
        };

        /// <summary>Installs the resolver unless another one was installed before.</summary>
        public static void Register()
        {
            lock (gate)
            {
                if (registered) return;
                registered = true;
                if (!(GlobalFontSettings.FontResolver is PdfFonts))
                {
                    try { GlobalFontSettings.FontResolver = new PdfFonts(); }
                    catch (InvalidOperationException) { /* a resolver was already in use */ }
                }
            }
        }

        public string DefaultFontName => Family;

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            => new FontResolverInfo("face" + ((isBold ? 1 : 0) + (isItalic ? 2 : 0)));

        public byte[] GetFont(string faceName)
        {
            var names = faces[int.Parse(faceName.Substring(4))];
            foreach (var folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
                foreach (var name in names)
                {
                    var file = Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
                    if (file != null) return File.ReadAllBytes(file);
                }
            if (faceName != "face0") return GetFont("face0");
            throw new FileNotFoundException("No TrueType font for PDF output (install fonts-dejavu-core).");
        }
    }
}

// Stand-in for Nini (not served): an INI document read from text, handed to the served
// ini-parser-netstandard for the parsing.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IniParser.Model;
using IniParser.Parser;

namespace Nini.Ini
{
    /// <summary>INI dialects. Samba style also takes '#' comments and lines continued with '\'.</summary>
    public enum IniFileType { Standard, PythonStyle, SambaStyle, MysqlStyle, WindowsStyle }

    public class IniDocument
    {
        public IniFileType FileType { get; set; } = IniFileType.Standard;
        public IniSectionCollection Sections { get; } = new IniSectionCollection();

        public void Load(TextReader reader)
        {
            var text = reader.ReadToEnd();
            var parser = new IniDataParser();
            parser.Configuration.AllowDuplicateKeys = true;
            parser.Configuration.OverrideDuplicateKeys = true;
            parser.Configuration.AllowDuplicateSections = true;
            parser.Configuration.SkipInvalidLines = true;
            if (FileType == IniFileType.SambaStyle || FileType == IniFileType.PythonStyle)
            {
                text = text.Replace("\\\r\n", "").Replace("\\\n", "");
                parser.Configuration.CommentString = FileType == IniFileType.SambaStyle ? ";" : "#";
                text = string.Join("\n", text.Split('\n').Where(l => !l.TrimStart().StartsWith("#")));
            }
            Sections.Fill(parser.Parse(text));
        }

        public void Load(string path)
        {
            using (var reader = File.OpenText(path)) Load(reader);
        }
    }

    public class IniSectionCollection
    {
        private readonly Dictionary<string, IniSection> sections = new Dictionary<string, IniSection>();

        /// <summary>The named section, or null when the document has none of that name.</summary>
        public IniSection this[string name] => sections.TryGetValue(name, out var s) ? s : null;

        public int Count => sections.Count;

        internal void Fill(IniData data)
        {
            sections.Clear();
            foreach (var section in data.Sections)
            {
                var s = new IniSection(section.SectionName);
                foreach (var key in section.Keys) s.Set(key.KeyName, key.Value);
                sections[section.SectionName] = s;
            }
        }
    }

    public class IniSection
    {
        // Keys keep the order of the file.
        private readonly List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>();

        internal IniSection(string name) { Name = name; }

        public string Name { get; }

        internal void Set(string key, string value)
        {
            keys.RemoveAll(k => k.Key == key);
            keys.Add(new KeyValuePair<string, string>(key, value));
        }

        /// <summary>The value of the key, or null.</summary>
        public string GetValue(string key) => keys.Where(k => k.Key == key).Select(k => k.Value).FirstOrDefault();

        public bool Contains(string key) => keys.Any(k => k.Key == key);

        public string[] GetKeys() => keys.Select(k => k.Key).ToArray();
    }
}

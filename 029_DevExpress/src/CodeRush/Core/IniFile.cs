using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// A settings file in INI form ("[Section]" lines, then "Key=Value" lines; ';' and '#' start a
    /// comment), read whole when created and written back by WriteTo. Section and key names compare
    /// without case and keep the order they were read or added in. A file that doesn't exist reads as
    /// empty; a line that is none of the above makes the constructor throw FormatException.
    /// </summary>
    public class IniFile
    {
        class Section
        {
            public readonly string Name;
            public readonly List<string> Keys = new List<string>();
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Section(string name)
            {
                Name = name;
            }
        }

        readonly string _FileName;
        readonly List<Section> _Sections = new List<Section>();
        readonly Dictionary<string, Section> _SectionsByName = new Dictionary<string, Section>(StringComparer.OrdinalIgnoreCase);
        bool _Modified;

        public IniFile(string fileName)
        {
            _FileName = fileName;
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                Read(File.ReadAllLines(fileName));
        }

        void Read(string[] lines)
        {
            Section current = null;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[')
                {
                    if (line[line.Length - 1] != ']')
                        throw new FormatException(string.Format("Line {0} of '{1}' opens a section it doesn't close.", i + 1, _FileName));
                    current = GetSection(line.Substring(1, line.Length - 2).Trim(), true);
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals <= 0 || current == null)
                    throw new FormatException(string.Format("Line {0} of '{1}' is neither a section nor a key in a section.", i + 1, _FileName));
                SetValueCore(current, line.Substring(0, equals).Trim(), line.Substring(equals + 1));
            }
        }

        Section GetSection(string name, bool create)
        {
            Section section;
            if (name == null)
                return null;
            if (_SectionsByName.TryGetValue(name, out section) || !create)
                return section;
            section = new Section(name);
            _Sections.Add(section);
            _SectionsByName.Add(name, section);
            return section;
        }

        static void SetValueCore(Section section, string key, string value)
        {
            if (!section.Values.ContainsKey(key))
                section.Keys.Add(key);
            section.Values[key] = value;
        }

        public bool ValueExists(string section, string key)
        {
            Section s = GetSection(section, false);
            return s != null && key != null && s.Values.ContainsKey(key);
        }

        /// <summary>
        /// The value of the key, or null when the section or key doesn't exist.
        /// </summary>
        public string GetValue(string section, string key)
        {
            Section s = GetSection(section, false);
            string value;
            if (s == null || key == null || !s.Values.TryGetValue(key, out value))
                return null;
            return value;
        }

        public void SetValue(string section, string key, string value)
        {
            if (section == null)
                throw new ArgumentNullException("section");
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("A key needs a name.", "key");
            if (value != null && (value.IndexOf('\n') >= 0 || value.IndexOf('\r') >= 0))
                throw new ArgumentException("A value can't span lines.", "value");
            Section s = GetSection(section, true);
            string old;
            if (s.Values.TryGetValue(key, out old) && old == (value ?? string.Empty))
                return;
            SetValueCore(s, key, value ?? string.Empty);
            _Modified = true;
        }

        public void DeleteKey(string section, string key)
        {
            Section s = GetSection(section, false);
            if (s == null || key == null || !s.Values.Remove(key))
                return;
            s.Keys.RemoveAll(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
            _Modified = true;
        }

        public void EraseSection(string section)
        {
            Section s = GetSection(section, false);
            if (s == null)
                return;
            _Sections.Remove(s);
            _SectionsByName.Remove(section);
            _Modified = true;
        }

        public void Clear()
        {
            if (_Sections.Count == 0)
                return;
            _Sections.Clear();
            _SectionsByName.Clear();
            _Modified = true;
        }

        public string[] GetSections()
        {
            string[] result = new string[_Sections.Count];
            for (int i = 0; i < result.Length; i++)
                result[i] = _Sections[i].Name;
            return result;
        }

        /// <summary>
        /// The key names of a section; empty for a section that doesn't exist.
        /// </summary>
        public string[] GetKeys(string section)
        {
            Section s = GetSection(section, false);
            return s == null ? new string[0] : s.Keys.ToArray();
        }

        /// <summary>
        /// The names of the values (keys) a section holds, as GetKeys.
        /// </summary>
        public string[] GetValues(string section)
        {
            return GetKeys(section);
        }

        /// <summary>
        /// Writes the whole file to path (creating its folder); a failure is handed back in
        /// exception instead of thrown. A successful write clears Modified.
        /// </summary>
        public void WriteTo(string path, out Exception exception)
        {
            exception = null;
            try
            {
                StringBuilder text = new StringBuilder();
                foreach (Section section in _Sections)
                {
                    text.Append('[').Append(section.Name).Append(']').AppendLine();
                    foreach (string key in section.Keys)
                        text.Append(key).Append('=').Append(section.Values[key]).AppendLine();
                    text.AppendLine();
                }
                string folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.WriteAllText(path, text.ToString(), Encoding.UTF8);
                _Modified = false;
            }
            catch (Exception ex)
            {
                exception = ex;
            }
        }

        public string FileName
        {
            get { return _FileName; }
        }

        public bool Modified
        {
            get { return _Modified; }
            set { _Modified = value; }
        }
    }
}

/*
 * Parses INI text into named sections of key-value pairs, where section names and key names are
 * both matched without regard to case. Load reads a file line by line and tracks the current
 * section. Read merges another IniFile into this one. In both, a later value for the same section
 * and key overwrites the earlier one. Sections are created on first mention through
 * GetOrAddSection and read back through TryGetSection and IniSection.TryGetValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FrameworkNs.SerializtionNs.IniNs
{
    /// <summary>
    /// Ini文件: [Section] 与 Key=Value, 以 ; 或 # 开头的行为注释
    /// </summary>
    public class IniFile
    {
        private readonly Dictionary<string, IniSection> sections = new Dictionary<string, IniSection>(StringComparer.OrdinalIgnoreCase);

        public void Clear()
        {
            this.sections.Clear();
        }

        /// <summary>
        /// 合并另一个文件的所有节与键
        /// </summary>
        public void Read(IniFile other)
        {
            // A null source is ignored rather than clearing or failing.
            if (other == null) return;
            foreach (var otherSection in other.sections.Values)
            {
                var section = this.GetOrAddSection(otherSection.Name);
                foreach (var (key, value) in otherSection.Values)
                {
                    section.Values[key] = value;
                }
            }
        }

        /// <summary>
        /// 读取文件并合并到已有内容
        /// </summary>
        public void Load(string path, bool clear)
        {
            if (clear) this.Clear();
            IniSection section = null;
            foreach (var rawLine in File.ReadAllLines(path, Encoding.UTF8))
            {
                var line = rawLine.Trim();
                // Lines are trimmed first, so an indented ";x" or "#x" is still a comment and a
                // blank line is skipped.
                if (line.Length == 0 || line[0] == ';' || line[0] == '#') continue;
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    // "[ Audio ]" opens section "Audio"; every following pair belongs to it until
                    // the next header, and a repeated header adds to the same section.
                    section = this.GetOrAddSection(line.Substring(1, line.Length - 2).Trim());
                    continue;
                }

                var index = line.IndexOf('=');
                // Only the first '=' splits, so "a = b=c" gives key "a" and value "b=c"; lines
                // without '=', with an empty key such as "=x", or before any header are dropped.
                if (index <= 0 || section == null) continue;
                section.Values[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
            }
        }

        public bool TryGetSection(string name, out IniSection section)
        {
            return this.sections.TryGetValue(name, out section);
        }

        private IniSection GetOrAddSection(string name)
        {
            if (!this.sections.TryGetValue(name, out var section))
            {
                section = new IniSection(name);
                this.sections[name] = section;
            }

            return section;
        }
    }

    public class IniSection
    {
        public string Name { get; }
        internal Dictionary<string, string> Values { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public IniSection(string name)
        {
            this.Name = name;
        }

        public bool TryGetValue(string key, out string value)
        {
            return this.Values.TryGetValue(key, out value);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Ini
{
    /// <summary>
    /// Plik ini czytany i zapisywany tak jak robią to funkcje profilu Windows: brak pliku, sekcji
    /// lub klucza daje "", nazwy sekcji i kluczy porównywane są bez względu na wielkość liter,
    /// zapis tworzy plik i sekcję oraz zastępuje klucz w miejscu.
    /// </summary>
    public class IniFile
    {
        public string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        List<string> ReadLines()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
        }

        static string SectionName(string line)
        {
            string t = line.Trim();
            return (t.StartsWith("[") && t.EndsWith("]")) ? t.Substring(1, t.Length - 2).Trim() : null;
        }

        // Zwraca indeks wiersza klucza w sekcji (-1 gdy brak) oraz indeks, za którym można dopisać klucz.
        int Find(List<string> lines, string Section, string Key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string name = SectionName(lines[i]);
                if (name != null)
                {
                    inSection = string.Equals(name, Section, StringComparison.OrdinalIgnoreCase);
                    if (inSection) sectionEnd = i + 1;
                    continue;
                }
                if (!inSection) continue;
                if (lines[i].Trim().Length > 0) sectionEnd = i + 1;
                int eq = lines[i].IndexOf('=');
                if (eq > 0 && string.Equals(lines[i].Substring(0, eq).Trim(), Key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lines = ReadLines();
            int sectionEnd;
            int i = Find(lines, Section, Key, out sectionEnd);
            string line = Key + "=" + Value;
            if (i >= 0) lines[i] = line;
            else if (sectionEnd >= 0) lines.Insert(sectionEnd, line);
            else { lines.Add("[" + Section + "]"); lines.Add(line); }
            File.WriteAllLines(path, lines.ToArray(), new UTF8Encoding(false));
        }

        public string IniReadValue(string Section, string Key)
        {
            List<string> lines = ReadLines();
            int sectionEnd;
            int i = Find(lines, Section, Key, out sectionEnd);
            return i < 0 ? "" : lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }
    }
}

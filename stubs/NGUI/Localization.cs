// Stands in for NGUI's Localization: reads Resources/Localization.csv beside the program
// (header "KEY,<language>,<language>...", one key a row, values plain or in double quotes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Localization
{
    static string[] languages;
    static Dictionary<string, string[]> rows;
    static string current;

    // For EngineHost.Reset: back to the file's first language.
    internal static void Reset() { rows = null; current = null; }

    public static string[] knownLanguages
    {
        get { Load(); return languages; }
    }

    // Setting it shows the new language on every enabled UILocalize.
    public static string language
    {
        get { Load(); return current; }
        set
        {
            Load();
            current = value;
            foreach (UILocalize loc in UnityEngine.Object.FindObjectsOfType<UILocalize>())
                if (loc.enabled) loc.Apply();
        }
    }

    // The key's text in the current language (the first language if the current one has no column);
    // an unknown key or an empty value gives the key itself.
    public static string Get(string key)
    {
        Load();
        string[] values;
        if (key == null || !rows.TryGetValue(key, out values)) return key;
        int i = Math.Max(0, Array.IndexOf(languages, current));
        return i < values.Length && values[i] != "" ? values[i] : key;
    }

    static void Load()
    {
        if (rows != null) return;
        rows = new Dictionary<string, string[]>();
        languages = new string[0];
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv");
        if (!File.Exists(path)) return;
        foreach (string line in File.ReadAllLines(path))
        {
            if (line.Trim() == "") continue;
            List<string> cells = Split(line);
            string[] values = cells.GetRange(1, cells.Count - 1).ToArray();
            if (languages.Length == 0) languages = values;
            else rows[cells[0]] = values;
        }
        if (current == null && languages.Length > 0) current = languages[0];
    }

    // Splits one CSV line; a quoted value may hold commas, and "" inside quotes is one quote.
    static List<string> Split(string line)
    {
        List<string> cells = new List<string>();
        StringBuilder cell = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < line.Length; i++)
        {
            char c = line[i];
            if (quoted)
            {
                if (c != '"') cell.Append(c);
                else if (i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { cells.Add(cell.ToString()); cell.Clear(); }
            else cell.Append(c);
        }
        cells.Add(cell.ToString());
        return cells;
    }
}

/*
 * Keeps application settings as string pairs in a static dictionary shared by the whole process.
 * LoadSettings fills it from settings.ini beside the executable, GetSetting and SetSetting read
 * and replace entries, and WriteSettings saves the whole dictionary back. Values therefore reach
 * the file only after a write, and file values are visible only after a load. Setting wraps one
 * stored string and converts it to and from string, bool, nested bool and enum arrays as
 * comma-separated text, with '|' between rows. SetSetting escapes backslashes and line breaks and
 * GetSetting undoes that, keeping each entry on one ini line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;

namespace Pokemon_Mystery_Gift_Editor
{
    public class Settings
    {
        /// <summary>
        /// Maps each key to its stored, already-escaped text; a key maps to null after SetSetting
        /// with a null Value.
        /// </summary>
        private static Dictionary<string, string> currentSettings = new Dictionary<string, string>();

        public static void LoadSettings()
        {
            // Relative file names resolve against the current directory, so it is pointed at the
            // executable's folder; this changes the current directory for the whole process.
            Environment.CurrentDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            if (File.Exists("settings.ini"))
            {
                string[] allLines = File.ReadAllLines("settings.ini", Encoding.UTF8);
                foreach (string line in allLines)
                {
                    // Each line is split at its first '=', so a value may itself contain '=', e.g.
                    // "a=b=c" stores key "a" with value "b=c". Every line needs an '='. A repeated
                    // key, or loading again while keys are already present, makes Add throw.
                    currentSettings.Add(line.Substring(0, line.IndexOf('=')), line.Substring(line.IndexOf('=') + 1));
                }
            }
        }

        public static void WriteSettings()
        {
            Environment.CurrentDirectory = Path.GetDirectoryName(Application.ExecutablePath);
            List<string> allLines = new List<string>();
            foreach (KeyValuePair<string, string> setting in currentSettings)
            {
                // A null value is written as "key=", which loads back as an empty string rather
                // than null.
                allLines.Add(String.Format("{0}={1}", setting.Key, setting.Value));
            }
            File.WriteAllLines("settings.ini", allLines, Encoding.UTF8);
        }

        /// <summary>
        /// Returns a Setting whose Value is the unescaped stored text. For a missing key the
        /// default is passed as the value too, so an array default is serialized into Value and the
        /// array getters read it back.
        /// </summary>
        public static Setting GetSetting(string key, object defaultValue)
        {
            if (currentSettings.ContainsKey(key))
            {
                if (currentSettings[key] != null)
                {
                    // Undoes the escaping from SetSetting so callers get real line breaks and
                    // backslashes back, e.g. stored "a\nb" as backslash-n returns a two-line string.
                    return new Setting(Regex.Replace(currentSettings[key], @"\\([\\nr])", match => match.Groups[1].Value == "n" ? "\n" : (match.Groups[1].Value == "r" ? "\r" : "\\")), defaultValue);
                }
                else
                {
                    // A null entry gives a Setting with a null Value, so its array getters fall
                    // back to the default.
                    return new Setting(currentSettings[key], defaultValue);
                }
            }
            // A default that is not a string or one of the handled array types, such as an int,
            // leaves Value null.
            return new Setting(defaultValue, defaultValue);
        }

        /// <summary>
        /// Adds the key or overwrites it. Only the Value text is stored, so an array must already
        /// have been assigned through one of the Setting array properties.
        /// </summary>
        public static void SetSetting(string key, Setting value)
        {
            if (currentSettings.ContainsKey(key))
            {
                if (value.Value != null)
                {
                    // Line breaks are escaped as backslash-n and backslash-r so one setting never
                    // spans several ini lines; a backslash itself is doubled.
                    currentSettings[key] = value.Value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
                }
                else
                {
                    currentSettings[key] = value.Value;
                }
            }
            else
            {
                if (value.Value != null)
                {
                    currentSettings.Add(key, value.Value.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r"));
                }
                else
                {
                    currentSettings.Add(key, value.Value);
                }
            }
        }

        public class Setting
        {
            /// <summary>
            /// The runtime type of the value decides which property setter serializes it into
            /// Value; any other type, including null, leaves Value null.
            /// </summary>
            public Setting(object value, object defaultValue = null)
            {
                if (value is string)
                {
                    Value = value as string;
                }
                else if (value is string[])
                {
                    StringArray = value as string[];
                }
                else if (value is bool[])
                {
                    BoolArray = value as bool[];
                }
                else if (value is bool[][])
                {
                    BoolArrayArray = value as bool[][];
                }
                else if (value != null && value.GetType() == typeof(Enums.GameType[]))
                {
                    // Arrays of int-based enums pass each other's "is" test, so the exact type
                    // decides which of the two is serialized.
                    GameTypeArray = value as Enums.GameType[];
                }
                else if (value != null && value.GetType() == typeof(Enums.GameRegion[]))
                {
                    GameRegionArray = value as Enums.GameRegion[];
                }
                else
                {
                    Value = null;
                }
                DefaultValue = defaultValue;
            }

            public string Value { get; set; }
            public object DefaultValue { get; set; }

            /// <summary>
            /// Round trip example: {"a","b"} is stored as "a,b" and split back into two items. An
            /// empty array is stored as "" and reads back as null.
            /// </summary>
            public string[] StringArray
            {
                get
                {
                    if (Value != null)
                    {
                        if (Value.Trim() == "")
                            return null;
                        return ParseArray();
                    }
                    return DefaultValue as string[];
                }
                set
                {
                    string text = "";
                    foreach (string item in value)
                    {
                        text += item + ",";
                    }
                    if (text.Length > 0) text = text.Remove(text.Length - 1);
                    Value = text;
                }
            }

            public bool[] BoolArray
            {
                get
                {
                    if (Value != null)
                    {
                        if (Value.Trim() == "")
                            return null;
                        string[] stringArray = ParseArray();
                        bool[] boolArray = new bool[stringArray.Length];
                        for (int i = 0; i < boolArray.Length; i++)
                        {
                            // Any cell other than "0" reads as true, e.g. "1,0,x" gives true,
                            // false, true.
                            boolArray[i] = stringArray[i] != "0";
                        }
                        return boolArray;
                    }
                    return DefaultValue as bool[];
                }
                set
                {
                    string text = "";
                    foreach (bool item in value)
                        text += (item ? "1" : "0") + ",";
                    if (text.Length > 0) text = text.Remove(text.Length - 1);
                    Value = text;
                }
            }

            /// <summary>
            /// Each row is written as 1/0 cells joined by commas, with rows separated by '|'; for
            /// example, {{true,false},{true}} becomes "1,0|1".
            /// </summary>
            public bool[][] BoolArrayArray
            {
                get
                {
                    if (Value != null)
                    {
                        if (Value.Trim() == "")
                            return null;
                        string[][] stringArrayArray = ParseArrayArray();
                        bool[][] boolArrayArray = new bool[stringArrayArray.Length][];
                        for (int i = 0; i < boolArrayArray.Length; i++)
                        {
                            boolArrayArray[i] = new bool[stringArrayArray[i].Length];
                            for (int j = 0; j < boolArrayArray[i].Length; j++)
                            {
                                boolArrayArray[i][j] = stringArrayArray[i][j] != "0";
                            }
                        }
                        return boolArrayArray;
                    }
                    return DefaultValue as bool[][];
                }
                set
                {
                    string text = "";
                    foreach (bool[] boolArray in value)
                    {
                        foreach (bool item in boolArray)
                        {
                            text += (item ? "1" : "0") + ",";
                        }
                        text = text.Remove(text.Length - 1);
                        text += "|";
                    }
                    if (text.Length > 0) text = text.Remove(text.Length - 1);
                    Value = text;
                }
            }

            public Enums.GameType[] GameTypeArray
            {
                get
                {
                    if (Value != null)
                    {
                        if (Value.Trim() == "")
                            return null;
                        string[] stringArray = ParseArray();
                        Enums.GameType[] typeArray = new Enums.GameType[stringArray.Length];
                        for (int i = 0; i < typeArray.Length; i++)
                        {
                            // Enum values are written by name and parsed back by name; Enum.Parse
                            // throws on a name the enum does not define.
                            typeArray[i] = (Enums.GameType)Enum.Parse(typeof(Enums.GameType), stringArray[i]);
                        }
                        return typeArray;
                    }
                    return DefaultValue as Enums.GameType[];
                }
                set
                {
                    string text = "";
                    foreach (Enums.GameType gameType in value)
                        text += gameType + ",";
                    if (text.Length > 0) text = text.Remove(text.Length - 1);
                    Value = text;
                }
            }

            public Enums.GameRegion[] GameRegionArray
            {
                get
                {
                    if (Value != null)
                    {
                        if (Value.Trim() == "")
                            return null;
                        string[] stringArray = ParseArray();
                        Enums.GameRegion[] regionArray = new Enums.GameRegion[stringArray.Length];
                        for (int i = 0; i < regionArray.Length; i++)
                        {
                            regionArray[i] = (Enums.GameRegion)Enum.Parse(typeof(Enums.GameRegion), stringArray[i]);
                        }
                        return regionArray;
                    }
                    return DefaultValue as Enums.GameRegion[];
                }
                set
                {
                    string text = "";
                    foreach (Enums.GameRegion gameRegion in value)
                        text += gameRegion + ",";
                    if (text.Length > 0) text = text.Remove(text.Length - 1);
                    Value = text;
                }
            }

            /// <summary>
            /// Splits the raw Value, so every caller checks Value for null first.
            /// </summary>
            public string[] ParseArray()
            {
                return Value.Split(',');
            }

            public string[][] ParseArrayArray()
            {
                // Rows are split by '|' and cells by ','; each row keeps its own length, so rows
                // may be ragged.
                string[] stringArray = Value.Split('|');
                string[][] stringArrayArray = new string[stringArray.Length][];
                for (int i = 0; i < stringArrayArray.Length; i++)
                {
                    stringArrayArray[i] = stringArray[i].Split(',');
                }
                return stringArrayArray;
            }
        }
    }
}

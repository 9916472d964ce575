using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace Pokemon_Mystery_Gift_Editor.Properties
{
    /// <summary>
    /// Reads the data tables embedded in the program (the files of the Data folder).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The rows of a tab-separated table, each split into its columns. Lines starting with '#'
        /// are comments and are left out.
        /// </summary>
        internal static List<string[]> GetTable(string name)
        {
            List<string[]> rows = new List<string[]>();
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0 && !line.StartsWith("#"))
                        rows.Add(line.Split('\t'));
                }
            }
            return rows;
        }
    }
}

/*
 * Reads a text file of key:value lines into a dictionary, lets callers read and change entries,
 * and writes them all back with Save. A missing file is first created empty. Comment lines, blank
 * lines and lines without a colon are kept under made-up keys ";0", ";1" and so on, so Save writes
 * them back unchanged.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Smart_SMS.HelperClass
{
    public class IniClass
    {
        public Dictionary<string,string> ConfigData;
        public string FullFileName;
        public IniClass(string FileName)
        {
            ConfigData = new Dictionary<string,string>();
            FullFileName = FileName;

            if (!File.Exists(FileName))
            {
               var sw =new StreamWriter(File.Create(FileName),Encoding.UTF8);
               sw.Close();
            }

            var sr = new StreamReader(FileName, Encoding.UTF8);
            string Data;
            // Counter for the made-up keys, shared by comment lines, blank lines and lines without
            // a colon.
            int Koment = 0;
            while ((Data = sr.ReadLine())!=null)
            {
                if (Data.StartsWith(";") || string.IsNullOrEmpty(Data))
                {
                    ConfigData.Add(";" + Koment++, Data);
                    continue;
                }

                // Splits at the first colon only, so "a:b:c" gives key "a" and value "b:c".
                var ConfLine = Data.Split(new[] { ':' }, 2);

                // Dictionary.Add throws if a key appears twice, so keys in the file must be
                // unique.
                if (ConfLine.Length >= 2) ConfigData.Add(ConfLine[0], ConfLine[1]);
                else ConfigData.Add(";" + Koment++, Data);
                
            }

            sr.Close();
        }


        /// <summary>
        /// Returns null when the key is absent or nothing was loaded.
        /// </summary>
        public string Get(string key)
        {
            if (ConfigData.Count <= 0) return null;
            return ConfigData.ContainsKey(key) ? ConfigData[key].ToString() : null;
        }

        /// <summary>
        /// Adds or replaces the entry in memory only; the file changes when Save is called.
        /// </summary>
        public void Set(string key, string value)
        {
            if (ConfigData.ContainsKey(key))
                ConfigData[key] = value;
            else
                ConfigData.Add(key, value);
        }

        /// <summary>
        /// Overwrites the whole file. Keys starting with ";" are written as the bare value and all
        /// others as key:value.
        /// </summary>
        public void Save()
        {
            var sw = new StreamWriter(FullFileName, false, Encoding.UTF8);

            var Enum = (System.Collections.IDictionaryEnumerator) ConfigData.GetEnumerator();
            while (Enum.MoveNext())
            {
                if (Enum.Key.ToString().StartsWith(";"))
                {
                    sw.WriteLine(Enum.Value);
                    continue;
                }
                sw.WriteLine(Enum.Key + ":" + Enum.Value);

            }
            sw.Close();
        }








    }
}

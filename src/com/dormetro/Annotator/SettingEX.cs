/*
 * Keeps user settings as a string-keyed dictionary mirrored in settings.json under the roaming
 * AppData DORMETRO folder for the project. The constructor loads the file, and any read or parse
 * failure, or a JSON null, gives an empty set. Each addSetting rewrites the whole file. Values
 * read back from JSON come as Json.NET types, so an int saved and reloaded after a restart returns
 * as a long.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Newtonsoft.Json;

namespace com.dormetro.annotator
{
    public class SettingEX
    {
        private Dictionary<string, object> dics;
        private string settingPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\DORMETRO\\" + ProjectInfo.prjName;
        private string settingFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\DORMETRO\\" + ProjectInfo.prjName + "\\settings.json";
        public SettingEX()
        {
            dics = new Dictionary<string, object>();
            try
            {
                String json = File.ReadAllText(settingFilePath);
                dics = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
                if (dics == null) dics = new Dictionary<string, object>();
            }
            catch (Exception e)
            {
                dics = new Dictionary<string, object>();
            }

        }

        /// <summary>
        /// Adds or overwrites the key, then saves at once, so each call costs a full file write.
        /// </summary>
        public void addSetting(string key, object value)
        {
            if (dics.ContainsKey(key))
            {
                dics[key] = value;  
            }
            else
            {
                dics.Add(key, value);  
            }
            writeToFile(settingFilePath);
        }


        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value.
        /// </summary>
        public object getSetting(string key)
        {
            if (dics.ContainsKey(key) )
            {
                return dics[key];
            }
            return null;
        }


        /// <summary>
        /// Write failures are ignored, so the value still lives in memory but is lost at the next
        /// start.
        /// </summary>
        private void writeToFile(string filePath)
        {
            // Create Settings.json file.
            try
            {
                if (!Directory.Exists(settingPath))
                {
                    Directory.CreateDirectory(settingPath);
                }
                String json = JsonConvert.SerializeObject(dics);
                File.WriteAllText(filePath, json);
            }
            catch { }
        }

    }
}

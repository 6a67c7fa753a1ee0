/*
 * Keeps named text entries in the user preferences store, with an index of name to last-use time
 * stored as JSON under "CacheFiles". The index loads lazily on the first GetFile or AddFile.
 * GetFile refreshes an entry's time. AddFile evicts before it stores, so entries older than 72
 * hours are dropped and the entry count stays at or below 1000.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
namespace Brilenor.Ems.Mobile
{
    public class Cache
    {
        static int MaxCount = 1000;
        static int MaxTime = 72;
        static Dictionary<string, DateTime> Files = null;
        static void Load()
        {
            string json = App.UserPreferences.GetString("CacheFiles");
            if (json != null && json != "")
            {
                Files = JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(json);
            }
            else
            {
                Files = new Dictionary<string, DateTime>();
            }
        }
        static void Save()
        {
            string json = JsonConvert.SerializeObject(Files);
            App.UserPreferences.SetString("CacheFiles", json);
        }
        public static string GetFile(string name)
        {
            if(Files == null)
            {
                Load();
            }

            string content = null;
            if(Files.ContainsKey(name))
            {
                // Reading refreshes the timestamp, so entries in use are protected from both
                // expiry and count eviction.
                Files[name] = DateTime.Now;
                Save();
                content = App.UserPreferences.GetString(name);
            }
            return content;
        }
        public static void AddFile(string name, string content)
        {
            if (Files == null)
            {
                Load();
            }

            DateTime now = DateTime.Now;

            // On an empty index Oldest is the default pair with DateTime.MinValue, so the age test
            // passes and the loop removes nothing.
            KeyValuePair<string, DateTime> Oldest = Files.OrderBy(t => t.Value).FirstOrDefault();
            // Either all expired entries are removed, or, when none has expired and the index is
            // full, only the oldest one is. Both paths leave room for the new entry: 1000 entries
            // drop to 999, then return to 1000 after the add.
            if ((now - Oldest.Value).TotalHours > MaxTime)
            {
                foreach (string key in Files.Where(t => (now - t.Value).TotalHours > MaxTime).Select(t=>t.Key).ToList())
                {
                    Files.Remove(key);
                    App.UserPreferences.DeleteString(key);
                }
            }

            else if (Files.Count >= MaxCount)
            {
                Files.Remove(Oldest.Key);
                App.UserPreferences.DeleteString(Oldest.Key);
            }
            // Dictionary.Add throws if name is already in the index.
            Files.Add(name,now);
            Save();
            App.UserPreferences.SetString(name, content);
        }

    }
}

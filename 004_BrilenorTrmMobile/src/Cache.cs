/*
 * Keeps a string cache in the preferences store. Each entry's content is stored under its own
 * name, and an index of names to last-use times is saved as JSON under the CacheFiles key. Both
 * methods load the index on first use, and each read hit or write refreshes that entry's time and
 * saves the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brilenor.Trm.Mobile
{
    public class Cache
    {
        //Key:FileName,Value:UpdateTime
        private static int MaxCount = 1000;
        private static int MaxTime = 168; //缓存最大时间（小时）

        private static Dictionary<string,DateTime> Files = null;

        private static void Load()
        {
            string content = App.UserPreferences.GetString("CacheFiles");
            if (content != null && content != "")
            {
                Files = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(content);
            }
            else
            {
                Files = new Dictionary<string, DateTime>();
            }
        }

        private static void Save()
        {
            string content = Newtonsoft.Json.JsonConvert.SerializeObject(Files);
            App.UserPreferences.SetString("CacheFiles", content);
        }

        public static string GetFile(string name)
        {
            if (Files == null)
            {
                Load();
            }
             string content = null;
            //如果缓存文件内容，则读取
            if (Files.ContainsKey(name))
            {
                // A hit refreshes the time, so entries still being read are not the next to be
                // evicted; a miss returns null.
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

            // Oldest entry by time; on an empty index this is the default pair with
            // DateTime.MinValue, which passes the age test below but removes nothing.
            KeyValuePair<string, DateTime> min = Files.OrderBy(t => t.Value).FirstOrDefault();

            //如果超过最大时间了，则删除
            if ((now - min.Value).TotalHours > MaxTime)
            {
               
                // When the oldest entry is past the age limit, every stale entry is removed and
                // the count limit is skipped; for example, entries aged 200 h and 10 h lose only
                // the first.
                List<string> _overTimeFiles = Files.Where(t => (now - t.Value).TotalHours > MaxTime).Select(t => t.Key).ToList();
                foreach(var f in _overTimeFiles)
                {
                    Files.Remove(f);
                    App.UserPreferences.DeleteString(f);
                }
            }
            else if (Files.Count >= MaxCount)
            {
                // Otherwise, at 1000 entries only the least recently used one is dropped before
                // the new entry is added.
                Files.Remove(min.Key);
                App.UserPreferences.DeleteString(min.Key);
            }


            if (Files.ContainsKey(name))
            {
                Files[name] = DateTime.Now;
                Save();
            }
            else
            {
                Files.Add(name, now);
            }

            Save();
 
            App.UserPreferences.SetString(name, content);
        }
    }
}

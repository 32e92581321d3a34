/*
 * Keeps, per template, a cache folder under the app data folder and an index of file dates and
 * sizes by group and key. The constructor loads the index from cache.xml, and WriteCacheFile
 * writes it back. CheckCache compares a file's current date and size with the stored ones to tell
 * whether the file changed. AddCache, DeleteCache and DeleteCacheGroup edit only the in-memory
 * index, so their changes persist only after WriteCacheFile. Group and key lookups ignore case,
 * and read or write failures set ProjErr instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace DORLERO
{
    // Generation cache of a template: the cache folder and its index of groups and keys (file date and size)
    internal class AGPCache
    {
        private class AGCacheItem
        {
            internal DateTime Date;
            internal long Size;
        }
        /// <summary>
        /// Both the outer and inner dictionaries compare without case, so "Views" and "views" are
        /// the same group.
        /// </summary>
        private Dictionary<string, Dictionary<string, AGCacheItem>> m_Groups = new Dictionary<string, Dictionary<string, AGCacheItem>>(StringComparer.OrdinalIgnoreCase);
        internal string CacheFolder = string.Empty;
        private string CacheFile { get { return common.CombinePath(CacheFolder, "cache.xml"); } } // Not *.js

        internal AGPCache(string TemplateName)
        {
            try
            {
                // The folder is created if it is missing, before the index is read.
                CacheFolder = common.CombinePath(common.CombinePath(AGPVars.AppDataFolder, "cache"), TemplateName);
                common.ForceFolder(CacheFolder);
                if (File.Exists(CacheFile))
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(CacheFile);
                    // Dates are stored as tick counts. A non-numeric attribute throws, which is
                    // reported through ProjErr and keeps the items read before it.
                    foreach (XmlNode node in xml.DocumentElement.SelectNodes("item"))
                        AddCache(common.GetNodeAtt(node, "group"), common.GetNodeAtt(node, "key"), new DateTime(Convert.ToInt64(common.GetNodeAtt(node, "date"))), Convert.ToInt64(common.GetNodeAtt(node, "size")));
                }
            }
            catch (Exception e)
            {
                AGPVars.PROJ.ProjErr = "Load generation cache failed. Error: " + e.Message;
            }
        }

        private AGCacheItem GetCache(string Group, string Key)
        {
            Dictionary<string, AGCacheItem> g;
            AGCacheItem item;
            if (m_Groups.TryGetValue(Group, out g) && g.TryGetValue(Key, out item))
                return item;
            return null;
        }

        internal void AddCache(string Group, string Key, DateTime Date, long Size)
        {
            if (!m_Groups.ContainsKey(Group))
                m_Groups.Add(Group, new Dictionary<string, AGCacheItem>(StringComparer.OrdinalIgnoreCase));
            // Assigning through the indexer replaces an existing entry for the same key instead of
            // throwing.
            m_Groups[Group][Key] = new AGCacheItem { Date = Date, Size = Size };
        }

        // 0 = same date and size, 1 = changed or not cached
        internal int CheckCache(string Group, string Key, DateTime Date, long Size)
        {
            AGCacheItem item = GetCache(Group, Key);
            // Both date and size must match exactly, and a key that was never cached counts as
            // changed.
            return (item != null && item.Date == Date && item.Size == Size) ? 0 : 1;
        }

        internal DateTime GetCacheDate(string Group, string Key)
        {
            AGCacheItem item = GetCache(Group, Key);
            // DateTime.MinValue marks a key that is not cached.
            return item != null ? item.Date : DateTime.MinValue;
        }

        internal void DeleteCache(string Group, string Key)
        {
            // Removing a key or group that is absent does nothing.
            if (m_Groups.ContainsKey(Group))
                m_Groups[Group].Remove(Key);
        }

        internal void DeleteCacheGroup(string Group)
        {
            m_Groups.Remove(Group);
        }

        // Keys of the group equal to the list
        internal bool MatchCacheGroup(string Group, List<string> Keys)
        {
            Dictionary<string, AGCacheItem> g;
            if (!m_Groups.TryGetValue(Group, out g))
                return Keys.Count == 0;
            // Returns true only when the group holds exactly the distinct keys of the list,
            // ignoring case. A group with "a" and "b" matches ["A","b","b"] but not ["a"], and an
            // absent group matches only an empty list.
            return g.Count == Keys.Distinct(StringComparer.OrdinalIgnoreCase).Count() && Keys.All(k => g.ContainsKey(k));
        }

        internal void WriteCacheFile()
        {
            try
            {
                XmlDocument xml = new XmlDocument();
                XmlElement root = xml.CreateElement("cache");
                xml.AppendChild(root);
                // The whole index is rewritten on each call, one item element per group and key.
                foreach (var g in m_Groups)
                {
                    foreach (var k in g.Value)
                    {
                        XmlElement node = xml.CreateElement("item");
                        node.SetAttribute("group", g.Key);
                        node.SetAttribute("key", k.Key);
                        node.SetAttribute("date", k.Value.Date.Ticks.ToString());
                        node.SetAttribute("size", k.Value.Size.ToString());
                        root.AppendChild(node);
                    }
                }
                xml.Save(CacheFile);
            }
            catch (Exception e)
            {
                AGPVars.PROJ.ProjErr = "Save generation cache failed. Error: " + e.Message;
            }
        }
    }
}

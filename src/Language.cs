/*
 * Keeps the project's translated phrases for project, menu, table, chart and field items in lists
 * held on AGPVars.PROJ, and reads the header attributes of language XML files into a private file
 * list. Each phrase kind follows one pattern: Get returns the first entry matching every key, or
 * an empty string; Set updates that entry or appends a new one; Has and Reset test or remove by
 * attribute alone; Delete and Rename, where present, follow menu, table, chart or field changes.
 * SaveCheckPoint copies all five phrase lists into private clones and RestoreCheckPoint copies
 * them back, so a restore yields the state of the latest save. Every property setter on the nested
 * phrase classes sets AGPVars.IsDirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace DORLERO
{
    public class AGPLanguage
    {
        /// <summary>
        /// Field initializers run before this body, so m_file already exists when ResetFiles clears
        /// it.
        /// </summary>
        public AGPLanguage()
        {
            ResetFiles();
        }
        /// <summary>
        /// One entry per successful Load or LoadExtension call. Entries accumulate until ResetFiles
        /// or InitSettings clears them, so loading the same file twice stores two entries.
        /// </summary>
        private List<AGFile> m_file = new List<AGFile>();
        /// <summary>
        /// Compares against the stored name, which is only the part after the last backslash, using
        /// case-sensitive string equality. The first matching entry wins, and an empty string means
        /// no file of that name was loaded.
        /// </summary>
        public string GetFileId(string FileName)
        {
            foreach (AGFile F in m_file)
            {
                if (F.FileName == FileName)
                    return F.Id;
            }
            return string.Empty;
        }
        /// <summary>
        /// Same lookup as GetFileId. A match can still return null when the file had no version
        /// attribute, because LoadFile stores GetAttribute's result unchanged.
        /// </summary>
        public string GetFileVersion(string FileName)
        {
            foreach (AGFile F in m_file)
            {
                if (F.FileName == FileName)
                    return F.Version;
            }
            return string.Empty;
        }
        /// <summary>
        /// Clears the loaded-file list and the five phrase lists on the project. The checkpoint
        /// copies are left alone, so a later RestoreCheckPoint brings back the phrases saved before
        /// this call.
        /// </summary>
        public void InitSettings()
        {
            ResetFiles();
            AGPVars.PROJ.ProjectPhrases.Clear();
            AGPVars.PROJ.MenuPhrases.Clear();
            AGPVars.PROJ.TablePhrases.Clear();
            AGPVars.PROJ.ChartPhrases.Clear();
            AGPVars.PROJ.FieldPhrases.Clear();
        }
        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool ResetFiles()
        {
            m_file.Clear();
            return true;
        }
        /// <summary>
        /// Private snapshots filled by SaveCheckPoint and read by RestoreCheckPoint. They hold
        /// clones, so later edits to the live phrases do not reach them.
        /// </summary>
        private List<AGProjectPhrase> m_proj_save = new List<AGProjectPhrase>();
        private List<AGMenuPhrase> m_menu_save = new List<AGMenuPhrase>();
        private List<AGTablePhrase> m_table_save = new List<AGTablePhrase>();
        private List<AGChartPhrase> m_chart_save = new List<AGChartPhrase>();
        private List<AGFieldPhrase> m_field_save = new List<AGFieldPhrase>();
        /// <summary>
        /// Replaces the previous snapshot entirely, one list per phrase kind. Calling it on empty
        /// project lists leaves empty snapshots, and a following restore then clears the project
        /// lists.
        /// </summary>
        public void SaveCheckPoint()
        {
            m_proj_save.Clear();
            foreach (AGProjectPhrase Phrase in AGPVars.PROJ.ProjectPhrases)
            {
                // MemberwiseClone copies the fields directly without running the property setters,
                // so taking a snapshot does not set AGPVars.IsDirty.
                AGProjectPhrase P = (AGProjectPhrase)Phrase.Clone();
                m_proj_save.Add(P);
            }
            m_menu_save.Clear();
            foreach (AGMenuPhrase Phrase in AGPVars.PROJ.MenuPhrases)
            {
                AGMenuPhrase P = (AGMenuPhrase)Phrase.Clone();
                m_menu_save.Add(P);
            }
            m_table_save.Clear();
            foreach (AGTablePhrase Phrase in AGPVars.PROJ.TablePhrases)
            {
                AGTablePhrase P = (AGTablePhrase)Phrase.Clone();
                m_table_save.Add(P);
            }
            m_chart_save.Clear();
            foreach (AGChartPhrase Phrase in AGPVars.PROJ.ChartPhrases)
            {
                AGChartPhrase P = (AGChartPhrase)Phrase.Clone();
                m_chart_save.Add(P);
            }
            m_field_save.Clear();
            foreach (AGFieldPhrase Phrase in AGPVars.PROJ.FieldPhrases)
            {
                AGFieldPhrase P = (AGFieldPhrase)Phrase.Clone();
                m_field_save.Add(P);
            }
        }
        /// <summary>
        /// Clears each live list before refilling it, so phrases added since the save are dropped
        /// and the project lists end up with the same count and order as the snapshot.
        /// </summary>
        public void RestoreCheckPoint()
        {
            AGPVars.PROJ.ProjectPhrases.Clear();
            foreach (AGProjectPhrase Phrase in m_proj_save)
            {
                // Cloning again on the way back keeps the snapshot separate from the live objects.
                // Edits after a restore cannot alter it, and the same checkpoint can be restored
                // more than once.
                AGProjectPhrase P = (AGProjectPhrase)Phrase.Clone();
                AGPVars.PROJ.ProjectPhrases.Add(P);
            }
            AGPVars.PROJ.MenuPhrases.Clear();
            foreach (AGMenuPhrase Phrase in m_menu_save)
            {
                AGMenuPhrase P = (AGMenuPhrase)Phrase.Clone();
                AGPVars.PROJ.MenuPhrases.Add(P);
            }
            AGPVars.PROJ.TablePhrases.Clear();
            foreach (AGTablePhrase Phrase in m_table_save)
            {
                AGTablePhrase P = (AGTablePhrase)Phrase.Clone();
                AGPVars.PROJ.TablePhrases.Add(P);
            }
            AGPVars.PROJ.ChartPhrases.Clear();
            foreach (AGChartPhrase Phrase in m_chart_save)
            {
                AGChartPhrase P = (AGChartPhrase)Phrase.Clone();
                AGPVars.PROJ.ChartPhrases.Add(P);
            }
            AGPVars.PROJ.FieldPhrases.Clear();
            foreach (AGFieldPhrase Phrase in m_field_save)
            {
                AGFieldPhrase P = (AGFieldPhrase)Phrase.Clone();
                AGPVars.PROJ.FieldPhrases.Add(P);
            }
        }
        /// <summary>
        /// Counts are read live from the project lists and pair with the 1-based Get*Item methods,
        /// so valid indexes run from 1 to the count.
        /// </summary>
        public int ProjectCount
        {
            get
            {
                return AGPVars.PROJ.ProjectPhrases.Count;
            }
        }
        /// <summary>
        /// Uses a 1-based index. With three phrases, Index 1 returns the first and Index 3 the
        /// last; 0, 4 or a negative value returns null rather than throwing.
        /// </summary>
        public AGProjectPhrase GetProjectItem(int Index)
        {
            List<AGProjectPhrase> PhraseList = AGPVars.PROJ.ProjectPhrases;
            if (Index >= 1 && Index <= PhraseList.Count)
                return PhraseList.ElementAt(Index - 1);
            else
                return null;
        }
        public int MenuCount
        {
            get
            {
                return AGPVars.PROJ.MenuPhrases.Count;
            }
        }
        /// <summary>
        /// Same 1-based rule as GetProjectItem, applied to the menu list.
        /// </summary>
        public AGMenuPhrase GetMenuItem(int Index)
        {
            List<AGMenuPhrase> PhraseList = AGPVars.PROJ.MenuPhrases;
            if (Index >= 1 && Index <= PhraseList.Count)
                return PhraseList.ElementAt(Index - 1);
            else
                return null;
        }
        public int TableCount
        {
            get
            {
                return AGPVars.PROJ.TablePhrases.Count;
            }
        }
        /// <summary>
        /// Same 1-based rule, applied to the table list.
        /// </summary>
        public AGTablePhrase GetTableItem(int Index)
        {
            List<AGTablePhrase> PhraseList = AGPVars.PROJ.TablePhrases;
            if (Index >= 1 && Index <= PhraseList.Count)
                return PhraseList.ElementAt(Index - 1);
            else
                return null;
        }
        public int FieldCount
        {
            get
            {
                return AGPVars.PROJ.FieldPhrases.Count;
            }
        }
        /// <summary>
        /// Same 1-based rule, applied to the field list. Chart phrases have no indexed accessor
        /// here.
        /// </summary>
        public AGFieldPhrase GetFieldItem(int Index)
        {
            List<AGFieldPhrase> PhraseList = AGPVars.PROJ.FieldPhrases;
            if (Index >= 1 && Index <= PhraseList.Count)
                return PhraseList.ElementAt(Index - 1);
            else
                return null;
        }
        /// <summary>
        /// Linear scan keyed on language and attribute. Set keeps that pair unique, so the first
        /// match is the only one unless the list was filled by other means.
        /// </summary>
        public string GetProjectPhrase(string LanguageId, string ProjectAttribute)
        {
            List<AGProjectPhrase> PhraseList = AGPVars.PROJ.ProjectPhrases;
            foreach (AGProjectPhrase Phrase in PhraseList)
            {
                if (Phrase.LanguageId == LanguageId && Phrase.ProjectAttribute == ProjectAttribute)
                    return Phrase.Phrase;
            }
            return string.Empty;
        }
        /// <summary>
        /// Works as an upsert: the first entry with the same language and attribute gets the new
        /// text, otherwise a new entry is appended.
        /// </summary>
        public void SetProjectPhrase(string LanguageId, string ProjectAttribute, string Phrase)
        {
            List<AGProjectPhrase> PhraseList = AGPVars.PROJ.ProjectPhrases;
            foreach (AGProjectPhrase P in PhraseList)
            {
                if (P.LanguageId == LanguageId && P.ProjectAttribute == ProjectAttribute)
                {
                    P.Phrase = Phrase;
                    return;
                }
            }
            // Each property assignment below runs a setter, so appending a phrase marks the
            // project dirty four times over.
            AGProjectPhrase B = new AGProjectPhrase();
            B.LanguageId = LanguageId;
            B.ProjectAttribute = ProjectAttribute;
            B.Phrase = Phrase;
            PhraseList.Add(B);
        }
        /// <summary>
        /// Matches on the attribute only, across all languages. It reports true if any language has
        /// a phrase for that attribute.
        /// </summary>
        public bool HasProjectPhrase(string ProjectAttribute)
        {
            return AGPVars.PROJ.ProjectPhrases.Find(p => p.ProjectAttribute == ProjectAttribute) != null;
        }
        /// <summary>
        /// Removes every entry with this attribute in every language. Indexes are gathered first
        /// because removing inside a forward loop would shift the later items.
        /// </summary>
        public void ResetProjectPhrase(string ProjectAttribute)
        {
            List<AGProjectPhrase> PhraseList = AGPVars.PROJ.ProjectPhrases;
            List<int> RemoveList = new List<int>();
            for (int i = 0; i < PhraseList.Count; i++)
            {
                if (PhraseList.ElementAt(i).ProjectAttribute == ProjectAttribute)
                    RemoveList.Add(i);
            }
            // Removing from the highest index down keeps the remaining stored indexes valid. With
            // matches at 1 and 3, removing 3 first leaves index 1 unchanged, whereas removing 1
            // first would move the old item 3 to position 2.
            for (int i = RemoveList.Count - 1; i >= 0; i--)
                PhraseList.RemoveAt(RemoveList[i]);
        }
        /// <summary>
        /// The menu id is taken as a string and compared with the stored int's text form.
        /// </summary>
        public string GetMenuPhrase(string LanguageId, string MenuId, string MenuAttribute)
        {
            List<AGMenuPhrase> PhraseList = AGPVars.PROJ.MenuPhrases;
            foreach (AGMenuPhrase Phrase in PhraseList)
            {
                // The match is on text, so a stored 12 matches "12" but not "012" or " 12".
                if (Phrase.LanguageId == LanguageId && Phrase.MenuId.ToString() == MenuId && Phrase.MenuAttribute == MenuAttribute)
                    return Phrase.Phrase;
            }
            return string.Empty;
        }
        public void SetMenuPhrase(string LanguageId, string MenuId, string MenuAttribute, string Phrase)
        {
            List<AGMenuPhrase> PhraseList = AGPVars.PROJ.MenuPhrases;
            foreach (AGMenuPhrase P in PhraseList)
            {
                if (P.LanguageId == LanguageId && P.MenuId.ToString() == MenuId && P.MenuAttribute == MenuAttribute)
                {
                    P.Phrase = Phrase;
                    return;
                }
            }
            AGMenuPhrase B = new AGMenuPhrase();
            B.LanguageId = LanguageId;
            // Convert.ToInt32 gives 0 for a null string and throws FormatException for text that
            // is not a whole number. That exception leaves this method after the scan and before
            // anything is appended.
            B.MenuId = Convert.ToInt32(MenuId);
            B.MenuAttribute = MenuAttribute;
            B.Phrase = Phrase;
            PhraseList.Add(B);
        }
        /// <summary>
        /// Matches on the attribute alone, ignoring language and menu id.
        /// </summary>
        public bool HasMenuPhrase(string MenuAttribute)
        {
            return AGPVars.PROJ.MenuPhrases.Find(m => m.MenuAttribute == MenuAttribute) != null;
        }
        /// <summary>
        /// Removes matches in every language and for every menu, in reverse index order, as in
        /// ResetProjectPhrase.
        /// </summary>
        public void ResetMenuPhrase(string MenuAttribute)
        {
            List<AGMenuPhrase> PhraseList = AGPVars.PROJ.MenuPhrases;
            List<int> RemoveList = new List<int>();
            for (int i = 0; i < PhraseList.Count; i++)
            {
                if (PhraseList.ElementAt(i).MenuAttribute == MenuAttribute)
                    RemoveList.Add(i);
            }
            for (int i = RemoveList.Count - 1; i >= 0; i--)
                PhraseList.RemoveAt(RemoveList[i]);
        }
        /// <summary>
        /// Removes all phrases of one menu, in every language and for every attribute. It takes the
        /// id as an int, unlike the string used by Get and Set.
        /// </summary>
        public void DeleteMenuPhrase(int MenuId)
        {
            List<AGMenuPhrase> PhraseList = AGPVars.PROJ.MenuPhrases;
            List<int> RemoveList = new List<int>();
            for (int i = 0; i < PhraseList.Count; i++)
            {
                if (PhraseList.ElementAt(i).MenuId == MenuId)
                    RemoveList.Add(i);
            }
            for (int i = RemoveList.Count - 1; i >= 0; i--)
                PhraseList.RemoveAt(RemoveList[i]);
        }
        /// <summary>
        /// Updates only table phrases. Chart and field phrases store their own TableName, and
        /// RenameTable does not change those entries.
        /// </summary>
        public void RenameTable(string OldName, string NewName)
        {
            List<AGTablePhrase> PhraseList = AGPVars.PROJ.TablePhrases;
            foreach (AGTablePhrase P in PhraseList)
            {
                if (P.TableName == OldName)
                    P.TableName = NewName;
            }
        }
        /// <summary>
        /// Keyed on language, table name and attribute. The first match wins, and an empty string
        /// means none was found.
        /// </summary>
        public string GetTablePhrase(string LanguageId, string TableName, string TableAttribute)
        {
            List<AGTablePhrase> PhraseList = AGPVars.PROJ.TablePhrases;
            foreach (AGTablePhrase Phrase in PhraseList)
            {
                if (Phrase.LanguageId == LanguageId && Phrase.TableName == TableName && Phrase.TableAttribute == TableAttribute)
                    return Phrase.Phrase;
            }
            return string.Empty;
        }
        /// <summary>
        /// Upsert on the same three keys as GetTablePhrase.
        /// </summary>
        public void SetTablePhrase(string LanguageId, string TableName, string TableAttribute, string Phrase)
        {
            List<AGTablePhrase> PhraseList = AGPVars.PROJ.TablePhrases;
            foreach (AGTablePhrase P in PhraseList)
            {
                if (P.LanguageId == LanguageId && P.TableName == TableName && P.TableAttribute == TableAttribute)
                {
                    P.Phrase = Phrase;
                    return;
                }
            }
            AGTablePhrase B = new AGTablePhrase();
            B.LanguageId = LanguageId;
            B.TableName = TableName;
            B.TableAttribute = TableAttribute;
            B.Phrase = Phrase;
            PhraseList.Add(B);
        }
        /// <summary>
        /// Attribute-only test across every table and language.
        /// </summary>
        public bool HasTablePhrase(string TableAttribute)
        {
            return AGPVars.PROJ.TablePhrases.Find(t => t.TableAttribute == TableAttribute) != null;
        }
        /// <summary>
        /// Removes this attribute for every table and language, in reverse index order.
        /// </summary>
        public void ResetTablePhrase(string TableAttribute)
        {
            List<AGTablePhrase> PhraseList = AGPVars.PROJ.TablePhrases;
            List<int> RemoveList = new List<int>();
            for (int i = 0; i < PhraseList.Count; i++)
            {
                if (PhraseList.ElementAt(i).TableAttribute == TableAttribute)
                    RemoveList.Add(i);
            }
            for (int i = RemoveList.Count - 1; i >= 0; i--)
                PhraseList.RemoveAt(RemoveList[i]);
        }
        /// <summary>
        /// Removes only the table's own phrases. Chart and field phrases that name this table are
        /// left in place.
        /// </summary>
        public void DeleteTablePhrase(string TableName)
        {
            List<AGTablePhrase> PhraseList = AGPVars.PROJ.TablePhrases;
            List<int> RemoveList = new List<int>();
            for (int i = 0; i < PhraseList.Count; i++)
            {
                if (PhraseList[i].TableName == TableName)
                    RemoveList.Add(i);
            }
            for (int i = RemoveList.Count - 1; i >= 0; i--)
                PhraseList.RemoveAt(RemoveList[i]);
        }
        /// <summary>
        /// Charts are identified by table and chart name together, so charts with the same name
        /// under other tables keep their name.
        /// </summary>
        public void RenameChart(string TableName, string OldName, string NewName)
        {
            List<AGChartPhrase> PhraseList = AGPVars.PROJ.ChartPhrases;
            foreach (AGChartPhrase P in PhraseList)
            {
                if (P.TableName == TableName && P.ChartName == OldName)
                    P.ChartName = NewName;
            }
        }
        /// <summary>
        /// Four-part key: language, table, chart and attribute. The first match wins, and an empty
        /// string means none was found.
        /// </summary>
        public string GetChartPhrase(string LanguageId, string TableName, string ChartName, string ChartAttribute)
        {
            List<AGChartPhrase> PhraseList = AGPVars.PROJ.ChartPhrases;
            foreach (AGChartPhrase Phrase in PhraseList)
            {
                if (Phrase.LanguageId == LanguageId && Phrase.TableName == TableName && Phrase.ChartName == ChartName && Phrase.ChartAttribute == ChartAttribute)
                    return Phrase.Phrase;
            }
            return string.Empty;
        }
        /// <summary>
        /// Upsert on the same four keys as GetChartPhrase.
        /// </summary>
        public void SetChartPhrase(string LanguageId, string TableName, string ChartName, string ChartAttribute, string Phrase)
        {
            List<AGChartPhrase> PhraseList = AGPVars.PROJ.ChartPhrases;
            foreach (AGChartPhrase P in PhraseList)
            {
                if (P.LanguageId == LanguageId && P.TableName == TableName && P.ChartName == ChartName && P.ChartAttribute == ChartAttribute)
                {
                    P.Phrase = Phrase;
                    return;
                }
            }
            AGChartPhrase B = new AGChartPhrase();
            B.LanguageId = LanguageId;
            B.TableName = TableName;
            B.ChartName = ChartName;
            B.ChartAttribute = ChartAttribute;
            B.Phrase = Phrase;
            PhraseList.Add(B);
        }
        /// <summary>
        /// Attribute-only test, ignoring table, chart and language.
        /// </summary>
        public bool HasChartPhrase(string ChartAttribute)
        {
            return AGPVars.PROJ.ChartPhrases.Find(f => f.ChartAttribute == ChartAttribute) != null;
        }
        /// <summary>
        /// Removes this attribute for every chart, table and language.
        /// </summary>
        public void ResetChartPhrase(string ChartAttribute)
        {
            List<AGChartPhrase> PhraseList = AGPVars.PROJ.ChartPhrases;
            List<int> RemoveList = new List<int>();
            for (int i = 0; i < PhraseList.Count; i++)
            {
                if (PhraseList.ElementAt(i).ChartAttribute == ChartAttribute)
                    RemoveList.Add(i);
            }
            for (int i = RemoveList.Count - 1; i >= 0; i--)
                PhraseList.RemoveAt(RemoveList[i]);
        }
        /// <summary>
        /// Removes every phrase of one chart, across all languages and attributes.
        /// </summary>
        public void DeleteChartPhrase(string TableName, string ChartName)
        {
            List<AGChartPhrase> PhraseList = AGPVars.PROJ.ChartPhrases;
            List<int> RemoveList = new List<int>();
            for (int i = 0; i < PhraseList.Count; i++)
            {
                AGChartPhrase CP = PhraseList.ElementAt(i);
                if (CP.TableName == TableName && CP.ChartName == ChartName)
                    RemoveList.Add(i);
            }
            for (int i = RemoveList.Count - 1; i >= 0; i--)
                PhraseList.RemoveAt(RemoveList[i]);
        }
        /// <summary>
        /// Fields are identified by table and field name together, so only that table's field is
        /// renamed.
        /// </summary>
        public void RenameField(string TableName, string OldName, string NewName)
        {
            List<AGFieldPhrase> PhraseList = AGPVars.PROJ.FieldPhrases;
            foreach (AGFieldPhrase P in PhraseList)
            {
                if (P.TableName == TableName && P.FieldName == OldName)
                    P.FieldName = NewName;
            }
        }
        /// <summary>
        /// Four-part key: language, table, field and attribute. The first match wins, and an empty
        /// string means none was found.
        /// </summary>
        public string GetFieldPhrase(string LanguageId, string TableName, string FieldName, string FieldAttribute)
        {
            List<AGFieldPhrase> PhraseList = AGPVars.PROJ.FieldPhrases;
            foreach (AGFieldPhrase Phrase in PhraseList)
            {
                if (Phrase.LanguageId == LanguageId && Phrase.TableName == TableName && Phrase.FieldName == FieldName && Phrase.FieldAttribute == FieldAttribute)
                    return Phrase.Phrase;
            }
            return string.Empty;
        }
        /// <summary>
        /// Upsert on the same four keys as GetFieldPhrase.
        /// </summary>
        public void SetFieldPhrase(string LanguageId, string TableName, string FieldName, string FieldAttribute, string Phrase)
        {
            List<AGFieldPhrase> PhraseList = AGPVars.PROJ.FieldPhrases;
            foreach (AGFieldPhrase P in PhraseList)
            {
                if (P.LanguageId == LanguageId && P.TableName == TableName && P.FieldName == FieldName && P.FieldAttribute == FieldAttribute)
                {
                    P.Phrase = Phrase;
                    return;
                }
            }
            AGFieldPhrase B = new AGFieldPhrase();
            B.LanguageId = LanguageId;
            B.TableName = TableName;
            B.FieldName = FieldName;
            B.FieldAttribute = FieldAttribute;
            B.Phrase = Phrase;
            PhraseList.Add(B);
        }
        /// <summary>
        /// Attribute-only test across all tables, fields and languages.
        /// </summary>
        public bool HasFieldPhrase(string FieldAttribute)
        {
            return AGPVars.PROJ.FieldPhrases.Find(f => f.FieldAttribute == FieldAttribute) != null;
        }
        /// <summary>
        /// Removes this attribute for every field, table and language.
        /// </summary>
        public void ResetFieldPhrase(string FieldAttribute)
        {
            List<AGFieldPhrase> PhraseList = AGPVars.PROJ.FieldPhrases;
            List<int> RemoveList = new List<int>();
            for (int i = 0; i < PhraseList.Count; i++)
            {
                if (PhraseList.ElementAt(i).FieldAttribute == FieldAttribute)
                    RemoveList.Add(i);
            }
            for (int i = RemoveList.Count - 1; i >= 0; i--)
                PhraseList.RemoveAt(RemoveList[i]);
        }
        /// <summary>
        /// Removes every phrase of one field of one table, across all languages and attributes.
        /// </summary>
        public void DeleteFieldPhrase(string TableName, string FieldName)
        {
            List<AGFieldPhrase> PhraseList = AGPVars.PROJ.FieldPhrases;
            List<int> RemoveList = new List<int>();
            for (int i = 0; i < PhraseList.Count; i++)
            {
                AGFieldPhrase FP = PhraseList.ElementAt(i);
                if (FP.TableName == TableName && FP.FieldName == FieldName)
                    RemoveList.Add(i);
            }
            for (int i = RemoveList.Count - 1; i >= 0; i--)
                PhraseList.RemoveAt(RemoveList[i]);
        }
        /// <summary>
        /// Load and LoadExtension differ only in the flag they pass to LoadFile, and both add an
        /// entry to m_file on success.
        /// </summary>
        public bool Load(string file)
        {
            return LoadFile(file, true);
        }
        public bool LoadExtension(string file)
        {
            return LoadFile(file, false);
        }
        /// <summary>
        /// Reads only the first ew-language start element and records its id, desc and version in
        /// m_file. It returns true only when such an element was found; a file without one returns
        /// false with nothing added. Any exception from opening or parsing is caught and reported
        /// through ProjErr.
        /// </summary>
        private bool LoadFile(string sFile, bool bInit)
        {
            try
            {
                bool loaded = false;
                using XmlTextReader reader = new XmlTextReader(sFile);
                // With the resolver set to null, external entities and DTDs referenced by the file
                // are not fetched.
                reader.XmlResolver = null;
                // Whitespace-only nodes are skipped, so Read moves straight between markup nodes.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                while (!reader.EOF)
                {
                    // Skips nodes until a start element whose name, compared in lower case, is
                    // ew-language. End tags with that name fail IsStartElement and are skipped as
                    // well.
                    while (!reader.EOF && (reader.Name.ToLowerInvariant() != "ew-language" ||
                        !reader.IsStartElement()))
                    {
                        reader.Read();
                    }
                    if (!reader.EOF)
                    {
                        // AGFile is a struct, so it can be used without new once all four fields
                        // are assigned, which the lines below do before the Add.
                        AGFile F;
                        string Id, Desc, Version, FileName = sFile;
                        Id = reader.GetAttribute("id");
                        Desc = reader.GetAttribute("desc");
                        // A missing desc becomes an empty string, while a missing id or version
                        // stays null.
                        if (Desc == null)
                            Desc = "";
                        Version = reader.GetAttribute("version");
                        // Keeps only the part after the last backslash; for example,
                        // "lang\\english.xml" becomes "english.xml". Paths that use forward
                        // slashes are stored whole.
                        if (FileName.LastIndexOf("\\") >= 0)
                            FileName = FileName.Substring(sFile.LastIndexOf("\\") + 1);
                        F.Id = Id;
                        F.Desc = Desc;
                        F.FileName = FileName;
                        F.Version = Version;
                        // The struct is copied into the list, so the stored entry is independent
                        // of F.
                        m_file.Add(F);
                        loaded = true;
                        // Stops after the first match, so later ew-language elements in the same
                        // file are never read.
                        break;
                    }
                }
                reader.Close();
                reader.Dispose();
                return loaded;
            }
            catch (Exception)
            {
                // The message is set only when a project exists. The method returns false in
                // either case.
                if (AGPVars.PROJ != null)
                    AGPVars.PROJ.ProjErr = AGPVars.ProductDispName + ": Load language file failed.";
                return false;
            }
        }
        /// <summary>
        /// Returns the named attribute's value, or an empty string when the node or the attribute
        /// is null.
        /// </summary>
        private string GetNodeAtt(XmlNode node, string Name)
        {
            if (node != null)
            {
                XmlNode nodeAttri = node.Attributes.GetNamedItem(Name);
                if (nodeAttri != null)
                    return nodeAttri.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// A translated text for one project attribute in one language. The XmlAttribute markings
        /// make XmlSerializer write each property as an attribute, and because that serializer
        /// assigns through the public setters, deserializing also sets AGPVars.IsDirty.
        /// </summary>
        [Serializable]
		public class AGProjectPhrase : ICloneable
		{
            private string _LanguageId;
            [System.Xml.Serialization.XmlAttribute("LanguageId")]
            public string LanguageId
            {
                get
                {
                    return _LanguageId;
                }
                set
                {
                    // Set on every assignment, even when the new value equals the old one.
                    AGPVars.IsDirty = true;
                    _LanguageId = value;
                }
            }
            private string _ProjectAttribute;
            [System.Xml.Serialization.XmlAttribute("ProjectAttribute")]
            public string ProjectAttribute
            {
                get
                {
                    return _ProjectAttribute;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _ProjectAttribute = value;
                }
            }
            private string _Phrase;
            [System.Xml.Serialization.XmlAttribute("Phrase")]
            public string Phrase
            {
                get
                {
                    return _Phrase;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _Phrase = value;
                }
            }

            /// <summary>
            /// A shallow copy is enough here: all fields are strings or ints, so changing a
            /// property on the copy does not affect the original.
            /// </summary>
            public object Clone()
			{
				return MemberwiseClone();
			}
		}

		/// <summary>
		/// A translated text for one menu attribute in one language. MenuId is stored as an int but
		/// passed as a string to GetMenuPhrase and SetMenuPhrase.
		/// </summary>
		[Serializable]
		public class AGMenuPhrase : ICloneable
		{
            private string _LanguageId;
            [System.Xml.Serialization.XmlAttribute("LanguageId")]
            public string LanguageId
            {
                get
                {
                    return _LanguageId;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _LanguageId = value;
                }
            }
            private int _MenuId;
            [System.Xml.Serialization.XmlAttribute("MenuId")]
            public int MenuId
            {
                get
                {
                    return _MenuId;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _MenuId = value;
                }
            }
            private string _MenuAttribute;
            [System.Xml.Serialization.XmlAttribute("MenuAttribute")]
            public string MenuAttribute
            {
                get
                {
                    return _MenuAttribute;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _MenuAttribute = value;
                }
            }
            private string _Phrase;
            [System.Xml.Serialization.XmlAttribute("Phrase")]
            public string Phrase
            {
                get
                {
                    return _Phrase;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _Phrase = value;
                }
            }

			public object Clone()
			{
				return MemberwiseClone();
			}
		}

		/// <summary>
		/// A translated text for one table attribute in one language, keyed by table name. Changing
		/// TableName through RenameTable also sets the dirty flag.
		/// </summary>
		[Serializable]
		public class AGTablePhrase : ICloneable
		{
            private string _LanguageId;
            [System.Xml.Serialization.XmlAttribute("LanguageId")]
            public string LanguageId
            {
                get
                {
                    return _LanguageId;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _LanguageId = value;
                }
            }
            private string _TableName;
            [System.Xml.Serialization.XmlAttribute("TableName")]
            public string TableName
            {
                get
                {
                    return _TableName;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _TableName = value;
                }
            }
            private string _TableAttribute;
            [System.Xml.Serialization.XmlAttribute("TableAttribute")]
            public string TableAttribute
            {
                get
                {
                    return _TableAttribute;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _TableAttribute = value;
                }
            }
            private string _Phrase;
            [System.Xml.Serialization.XmlAttribute("Phrase")]
            public string Phrase
            {
                get
                {
                    return _Phrase;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _Phrase = value;
                }
            }

			public object Clone()
			{
				return MemberwiseClone();
			}
		}

		/// <summary>
		/// A translated text for one chart attribute, keyed by table name and chart name together.
		/// </summary>
		[Serializable]
		public class AGChartPhrase : ICloneable
		{
            private string _LanguageId;
            [System.Xml.Serialization.XmlAttribute("LanguageId")]
            public string LanguageId
            {
                get
                {
                    return _LanguageId;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _LanguageId = value;
                }
            }
            private string _TableName;
            [System.Xml.Serialization.XmlAttribute("TableName")]
            public string TableName
            {
                get
                {
                    return _TableName;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _TableName = value;
                }
            }
            private string _ChartName;
            [System.Xml.Serialization.XmlAttribute("ChartName")]
            public string ChartName
            {
                get
                {
                    return _ChartName;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _ChartName = value;
                }
            }
            private string _ChartAttribute;
            [System.Xml.Serialization.XmlAttribute("ChartAttribute")]
            public string ChartAttribute
            {
                get
                {
                    return _ChartAttribute;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _ChartAttribute = value;
                }
            }
            private string _Phrase;
            [System.Xml.Serialization.XmlAttribute("Phrase")]
            public string Phrase
            {
                get
                {
                    return _Phrase;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _Phrase = value;
                }
            }

			public object Clone()
			{
				return MemberwiseClone();
			}
		}

		/// <summary>
		/// A translated text for one field attribute, keyed by table name and field name together.
		/// </summary>
		[Serializable]
		public class AGFieldPhrase : ICloneable
		{
			private string _LanguageId;
			[System.Xml.Serialization.XmlAttribute("LanguageId")]
			public string LanguageId
			{
				get
				{
					return _LanguageId;
				}
				set
				{
                    AGPVars.IsDirty = true;
                    _LanguageId = value;
				}
			}
            private string _TableName;
			[System.Xml.Serialization.XmlAttribute("TableName")]
			public string TableName
			{
				get
				{
					return _TableName;
				}
				set
				{
                    AGPVars.IsDirty = true;
                    _TableName = value;
				}
            }
            private string _FieldName;
            [System.Xml.Serialization.XmlAttribute("FieldName")]
            public string FieldName
            {
                get
                {
                    return _FieldName;
                }
                set
                {
                    AGPVars.IsDirty = true;
                    _FieldName = value;
                }
            }
            private string _FieldAttribute;
			[System.Xml.Serialization.XmlAttribute("FieldAttribute")]
			public string FieldAttribute
			{
				get
				{
					return _FieldAttribute;
				}
				set
				{
                    AGPVars.IsDirty = true;
                    _FieldAttribute = value;
				}
			}
            private string _Phrase;
			[System.Xml.Serialization.XmlAttribute("Phrase")]
			public string Phrase
			{
				get
				{
					return _Phrase;
				}
				set
				{
                    AGPVars.IsDirty = true;
                    _Phrase = value;
				}
			}

			public object Clone()
			{
				return MemberwiseClone();
			}
		}

        /// <summary>
        /// Holds the header attributes read from one language file by LoadFile. GetFileId and
        /// GetFileVersion read it.
        /// </summary>
        private struct AGFile
		{
            public string Id;
            public string Desc;
            public string FileName;
            public string Version;
        }
    }
}

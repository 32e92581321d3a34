/*
 * Keeps an in-memory list of code snippets and fills it from an XML file. Each snippet is keyed by
 * script type, code type and name, plus a language id when the code type is "language". Load scans
 * the file for code start elements and hands each one to LoadCode. LoadCode reads the key
 * attributes through LoadCodeAttribute and takes the element text as the source. Language entries
 * are expanded into one entry per configured language, and their source may come from files in a
 * language folder. All lookups compare keys case-insensitively.
 */
namespace DORLERO;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Newtonsoft.Json;

public class AGPCodeBase
{
    /// <summary>
    /// Serialized to JSON under the name Codes; the lookups and LoadCode all read and write this
    /// list.
    /// </summary>
    [JsonPropertyAttribute(PropertyName="Codes")]
    [ComVisible(false)]
    public List<AGCodeBase> m_codebase = new List<AGCodeBase>();
    /// <summary>
    /// Copy taken at the start of Load so that a failed load can put the previous entries back.
    /// </summary>
    private List<AGCodeBase> m_codebase_backup = new List<AGCodeBase>();
    private string m_err = "";

    /// <summary>
    /// A value type: an item fetched from the list is a copy, so LoadCode must write a changed item
    /// back by index for the change to stick.
    /// </summary>
    public struct AGCodeBase
    {
        public string ScriptType;
        public string CodeType;
        public string CodeName;
        public string CodeSource;
        public string CodeLanguage;
        /// <summary>
        /// Holds the source attribute, a file name looked up in the language folder; it is left out
        /// of JSON and is not copied onto the per-language entries LoadCode builds.
        /// </summary>
        [JsonIgnore]
        public string CodeSourceFile; // For saving default only

        /// <summary>
        /// Gives an item with every string empty, unlike new AGCodeBase(), whose string fields
        /// start as null.
        /// </summary>
        public static AGCodeBase CreateInstance() 
        {
            return new AGCodeBase() 
            { ScriptType = string.Empty, CodeType = string.Empty, CodeName = string.Empty, CodeSource = string.Empty, CodeLanguage = string.Empty, CodeSourceFile = string.Empty };
        }
    }

    [JsonIgnore]
    public int curIndex => 0;
    [JsonIgnore]
    public int Count => m_codebase.Count;

    /// <summary>
    /// Language entries must also match langId; for every other code type langId is ignored. Both
    /// sides are lowered with the invariant culture, so "PHP" matches "php".
    /// </summary>
    public bool CodeExist(string scriptType, string codeType, string name, string langId)
    {
        return (codeType.ToLowerInvariant() == "language")
            ? m_codebase.Exists(c => c.ScriptType.ToLowerInvariant() == scriptType.ToLowerInvariant() 
                && c.CodeType.ToLowerInvariant() == codeType.ToLowerInvariant() 
                && c.CodeName.ToLowerInvariant() == name.ToLowerInvariant()
                && c.CodeLanguage.ToLowerInvariant() == langId.ToLowerInvariant())
            : m_codebase.Exists(c => c.ScriptType.ToLowerInvariant() == scriptType.ToLowerInvariant() 
                && c.CodeType.ToLowerInvariant() == codeType.ToLowerInvariant() 
                && c.CodeName.ToLowerInvariant() == name.ToLowerInvariant());
    }

    /// <summary>
    /// Uses the same matching as CodeExist but returns the first match; with no match it returns
    /// the default struct with null strings, so LoadCode checks CodeExist first.
    /// </summary>
    private AGCodeBase CodeItem(string scriptType, string codeType, string name, string langId)
    {
        return (codeType.ToLowerInvariant() == "language")
            ? m_codebase.FirstOrDefault(c => c.ScriptType.ToLowerInvariant() == scriptType.ToLowerInvariant() 
                && c.CodeType.ToLowerInvariant() == codeType.ToLowerInvariant() 
                && c.CodeName.ToLowerInvariant() == name.ToLowerInvariant()
                && c.CodeLanguage.ToLowerInvariant() == langId.ToLowerInvariant())
            : m_codebase.FirstOrDefault(c => c.ScriptType.ToLowerInvariant() == scriptType.ToLowerInvariant() 
                && c.CodeType.ToLowerInvariant() == codeType.ToLowerInvariant() 
                && c.CodeName.ToLowerInvariant() == name.ToLowerInvariant());
    }

    /// <summary>
    /// Returns the source of the first match under the same rules, or null when nothing matches,
    /// because the default struct's CodeSource is null.
    /// </summary>
    public string CodeSource(string scriptType, string codeType, string name, string langId)
    {
        return (codeType.ToLowerInvariant() == "language")
            ? m_codebase.FirstOrDefault(c => c.ScriptType.ToLowerInvariant() == scriptType.ToLowerInvariant() 
                && c.CodeType.ToLowerInvariant() == codeType.ToLowerInvariant() 
                && c.CodeName.ToLowerInvariant() == name.ToLowerInvariant()
                && c.CodeLanguage.ToLowerInvariant() == langId.ToLowerInvariant()).CodeSource
            : m_codebase.FirstOrDefault(c => c.ScriptType.ToLowerInvariant() == scriptType.ToLowerInvariant() 
                && c.CodeType.ToLowerInvariant() == codeType.ToLowerInvariant() 
                && c.CodeName.ToLowerInvariant() == name.ToLowerInvariant()).CodeSource;
    }

    /// <summary>
    /// Clears the list and refills it from the file. On any exception while reading or parsing, the
    /// backup entries are restored and false is returned, with an error message set on the project
    /// if one is loaded.
    /// </summary>
    public bool Load(string file)
    {
        try {
            m_codebase_backup = new List<AGCodeBase>(m_codebase);
            m_codebase.Clear();

            using XmlTextReader xtr = new XmlTextReader(file);
            xtr.WhitespaceHandling = WhitespaceHandling.None;
            // A null resolver stops the reader from fetching external DTDs or entities named in
            // the file.
            xtr.XmlResolver = null;

            while (!xtr.EOF)
            {
                // Skips nodes until the reader sits on a start element named code, in any letter
                // case, or reaches the end of the file.
                while (!xtr.EOF && (xtr.Name.ToLowerInvariant() != "code" || !xtr.IsStartElement()))
                    xtr.Read();

                if (!xtr.EOF)
                {
                    LoadCode(xtr);
                    xtr.Read();
                }
            }
            return true;
        } catch (Exception) {
            if (AGPVars.PROJ != null)
                AGPVars.PROJ.ProjErr = AGPVars.ProductDispName + ": Load code base file failed.";
            m_codebase = new List<AGCodeBase>(m_codebase_backup);
            return false;
        }
    }

    private void LoadCode(XmlTextReader xtr)
    {
        // An element with no attributes adds nothing.
        if (xtr.HasAttributes)
        {
            AGCodeBase codebase = new AGCodeBase();
            xtr.MoveToFirstAttribute();
            LoadCodeAttribute(xtr, ref codebase);
            while (xtr.MoveToNextAttribute())
                LoadCodeAttribute(xtr, ref codebase);
            // Returns from the attributes to the element so that ReadString reads its text content
            // as the inline source.
            xtr.MoveToElement();
            codebase.CodeSource = xtr.ReadString();

            if (codebase.CodeType.ToLowerInvariant() == "language") // Add code for each language
            {
                // Set lanugage for single language mode
                string defLang = common.LoadRegValue("HKCU", common.reg_Section_Settings_Project, "DefaultLanguageFile");
                // In multi-language mode the project's comma-separated language list is used;
                // otherwise only its default language is used, and the registry default is used if
                // that is empty. For example, "en,fr" yields two entries, one with CodeLanguage en
                // and one with fr.
                string langs = AGPVars.PROJ.MultiLanguage ? AGPVars.PROJ.LanguageFiles : AGPVars.PROJ.DefaultLanguageFile;
                if (string.IsNullOrEmpty(langs))
                    langs = defLang; // Single language

                string[] langArray = langs.Split(new[] { ',' });
                foreach (string lang in langArray)
                {
                    string src = codebase.CodeSource;
                    // For sample language code, check for language file from LanguageFolder (cannot append xml since it's not produced by DORLERO)
                    if (!string.IsNullOrEmpty(codebase.CodeSourceFile)) {
                        string languageFolder = common.LoadRegDefault("LanguageFolder");
                        string singleName = Path.GetFileNameWithoutExtension(codebase.CodeSourceFile); // e.g. CLASS_PROFILE_PHP
                        string extension = Path.GetExtension(codebase.CodeSourceFile); // e.g. .js
                        string multipleLangFile = singleName + "." + lang + extension; // e.g. php.CLASS_PROFILE_PHP.fr.js
                        string defaultMultipleLangFile = singleName + "." + defLang + extension; // e.g. php.CLASS_PROFILE_PHP.en.js
                        // The first existing file wins, so a source file without a language suffix
                        // takes precedence over the default-language file; if none exists, the
                        // element text stays the source.
                        if (File.Exists(Path.Combine(languageFolder, multipleLangFile))) // Check multiple languages file first, e.g. php.CLASS_PROFILE_PHP.fr.js
                            src = File.ReadAllText(Path.Combine(languageFolder, multipleLangFile));
                        else if (File.Exists(Path.Combine(languageFolder, codebase.CodeSourceFile))) // Check file without language, e.g. php.CLASS_PROFILE_PHP.js
                            src = File.ReadAllText(Path.Combine(languageFolder, codebase.CodeSourceFile));
                        else if (File.Exists(Path.Combine(languageFolder, defaultMultipleLangFile))) // Check default language file, e.g. php.CLASS_PROFILE_PHP.en.js
                            src = File.ReadAllText(Path.Combine(languageFolder, defaultMultipleLangFile));
                    }

                    AGCodeBase cb = new AGCodeBase();
                    cb.ScriptType = codebase.ScriptType;
                    cb.CodeType = codebase.CodeType;
                    cb.CodeName = codebase.CodeName;
                    cb.CodeSource = src;
                    cb.CodeLanguage = lang;

                    // An existing entry for this language keeps its position and only its source
                    // changes, so among repeated elements the last one's source remains.
                    if (CodeExist(cb.ScriptType, cb.CodeType, cb.CodeName, cb.CodeLanguage))
                    {
                        AGCodeBase cbLang = CodeItem(cb.ScriptType, cb.CodeType, cb.CodeName, cb.CodeLanguage);
                        int idx = m_codebase.IndexOf(cbLang);
                        cbLang.CodeSource = cb.CodeSource;
                        m_codebase[idx] = cbLang;
                    }
                    else
                    {
                        m_codebase.Add(cb);
                    }
                }
            }
            else // Single code
            {
                // An empty language id is harmless here because language is not compared for code
                // types other than "language".
                if (CodeExist(codebase.ScriptType, codebase.CodeType, codebase.CodeName, ""))
                {
                    AGCodeBase cb = CodeItem(codebase.ScriptType, codebase.CodeType, codebase.CodeName, "");
                    int idx = m_codebase.IndexOf(cb);
                    cb.CodeSource = codebase.CodeSource;
                    m_codebase[idx] = cb;
                }
                else
                {
                    m_codebase.Add(codebase);
                }
            }
        }
    }

    /// <summary>
    /// Attribute names are matched case-insensitively, and unknown attributes are ignored.
    /// </summary>
    private void LoadCodeAttribute(XmlTextReader xtr, ref AGCodeBase codebase)
    {
        switch (xtr.Name.ToLowerInvariant())
        {
            case "scripttype":
                codebase.ScriptType = xtr.Value;
                break;
            case "codetype":
                codebase.CodeType = xtr.Value;
                break;
            case "name":
                codebase.CodeName = xtr.Value;
                break;
            case "source":
                codebase.CodeSourceFile = xtr.Value;
                break;
        }
    }
}

/*
 * Loads keyword elements from an XML file into two lookups keyed by keyword text, one exact and
 * one that ignores case. It then answers whether a word is a keyword, optionally for a given
 * language. Each lookup keeps only the first entry loaded for a key.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace DORLERO
{
	public class AGPKeyword
	{
		private struct AGKeyword
		{
			public string Lang;
			public string Keyword;
			public static AGKeyword CreateInstance()
			{
				AGKeyword g = new AGKeyword();
				g.Lang = string.Empty;
				g.Keyword = string.Empty;
				return g;
			}
		}
		private Dictionary<string, AGKeyword> m_keyword = new Dictionary<string, AGKeyword>();
		private Dictionary<string, AGKeyword> m_keywordIgnoreCase = new Dictionary<string, AGKeyword>(StringComparer.OrdinalIgnoreCase);
		public int Count { get { return m_keyword.Count; } }
		public bool IsKeyword(string k, bool caseSensitive = false) 
		{ 
			return caseSensitive ? m_keyword.ContainsKey(k) : m_keywordIgnoreCase.ContainsKey(k);
		}
		public bool IsKeyword(string k, string lang) 
		{
			// Compares whole entries by value, so both keyword and language must match exactly;
			// the search is linear over all entries.
			return m_keyword.ContainsValue(new AGKeyword { Keyword=k, Lang=lang});
		}
		public bool Load(string file)
		{
			try
			{
				using XmlTextReader xtr = new XmlTextReader(file);
				xtr.WhitespaceHandling = WhitespaceHandling.None;
				while (!xtr.EOF)
				{
					while (!xtr.EOF && (xtr.Name.ToLowerInvariant() != "keyword" || !xtr.IsStartElement()))
						xtr.Read();
					if (!xtr.EOF)
					{
						LoadKeyword(xtr);
						xtr.Read();
					}
				}
				return true;
			}
			catch (Exception)
			{
				if (AGPVars.PROJ != null) 
					AGPVars.PROJ.ProjErr = "Load keyword file " + common.GetFileName(file) + " failed.";
				return false;
			}
		}
		private void LoadKeyword(XmlTextReader xtr)
		{
			if (xtr.HasAttributes)
			{
				AGKeyword g;
				// g starts with null fields, so an element without a value attribute gives a null
				// key. The dictionary lookup then throws, and Load reports that as a failure.
				g = new AGKeyword();
				xtr.MoveToFirstAttribute();
				LoadKeywordAttribute(xtr, ref g);
				while (xtr.MoveToNextAttribute())
					LoadKeywordAttribute(xtr, ref g);
				xtr.MoveToElement(); // move back to element
				string key = g.Keyword;
				if (!m_keyword.ContainsKey(key))
					m_keyword.Add(key, g);
				if (!m_keywordIgnoreCase.ContainsKey(key))
					m_keywordIgnoreCase.Add(key, g);
			}
		}
		private void LoadKeywordAttribute(XmlTextReader xtr, ref AGKeyword keyword)
		{
			switch (xtr.Name.ToLowerInvariant())
			{
				case "lang":
					keyword.Lang = xtr.Value; break;
				case "value":
					keyword.Keyword = xtr.Value; break;
			}
		}
	}
}

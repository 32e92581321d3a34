/*
 * Splits template text into a flat list of blocks. Text between fences becomes content blocks, and
 * each fenced section becomes a script, function, indented function or language block, chosen by
 * its first characters. Session tags are dropped. An include tag is replaced in place by parsing a
 * session fetched from the project file cache, recursively, with a list of includes in progress
 * that stops cycles. Callers run Parse, then set BlockID to a 1-based index and read the block
 * properties. An error sets ProjErr and stops parsing, keeping the blocks found so far.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DORLERO
{
    // Template parser: splits a template into blocks between <!--## and ##-->
    internal class AGPParser
    {
        internal enum AGBlockType { Content, Script, Function, FunctionIndent, Language }

        private class AGBlock
        {
            internal AGBlockType Type;
            internal string Value = string.Empty;
            internal string Name = string.Empty;
            internal string Indent = string.Empty;
        }

        const string dh_fence = "<!--##"; // Start Fence
        const string tr_fence = "##-->"; // Close Fence
        private List<AGBlock> m_Blocks = new List<AGBlock>();
        private List<string> m_Includes = new List<string>(); // Includes being parsed
        /// <summary>
        /// The index is 1-based: the block properties read m_Blocks[m_BlockID - 1], so BlockID must
        /// be set within 1..Count before any of them is read.
        /// </summary>
        private int m_BlockID = 0;

        internal AGPParser()
        {
        }

        internal int Count { get { return m_Blocks.Count; } }
        internal int BlockID { set { m_BlockID = value; } }
        internal AGBlockType BlockType { get { return m_Blocks[m_BlockID - 1].Type; } }
        internal string BlockValue { get { return m_Blocks[m_BlockID - 1].Value; } }
        internal string BlockName { get { return m_Blocks[m_BlockID - 1].Name; } }
        internal string BlockIndent { get { return m_Blocks[m_BlockID - 1].Indent; } }

        // Get session from file cache (files separated by ',')
        internal static string GetSession(string Files, string Sess)
        {
            // Files are tried in order and the first non-empty session wins; the result is empty
            // when no file has that session.
            foreach (string f in Files.Split(','))
            {
                string s = AGPVars.PROJ.FileCache.GetSession(f.Trim(), Sess);
                if (!string.IsNullOrEmpty(s))
                    return s;
            }
            return string.Empty;
        }

        internal void Parse(string Src)
        {
            m_Blocks.Clear();
            // Clearing the include list too means an error exit from an earlier run cannot leave
            // an include marked as in progress.
            m_Includes.Clear();
            ParseSource(Src);
        }

        private void ParseSource(string Src)
        {
            int pos = 0;
            while (pos < Src.Length)
            {
                int fpos = Src.IndexOf(dh_fence, pos, StringComparison.Ordinal);
                if (fpos < 0)
                {
                    // With no further fence, the rest of the text is content.
                    AddBlock(AGBlockType.Content, Src.Substring(pos));
                    return;
                }
                AddBlock(AGBlockType.Content, Src.Substring(pos, fpos - pos));
                int spos = Src.IndexOf(tr_fence, fpos + dh_fence.Length, StringComparison.Ordinal);
                // An unclosed fence stops parsing, and the message quotes at most 50 characters
                // from where the fence starts.
                if (spos < 0)
                {
                    AGPVars.PROJ.ProjErr = "Missing \"" + tr_fence + "\" after \"" + Src.Substring(fpos, Math.Min(50, Src.Length - fpos)) + "\"";
                    return;
                }
                string code = Src.Substring(fpos + dh_fence.Length, spos - fpos - dh_fence.Length);
                pos = spos + tr_fence.Length;
                Match m;
                // Leading whitespace and an optional slash are allowed and case is ignored;
                // "session" must be followed by whitespace or by the end of the code.
                if (Regex.IsMatch(code, @"^\s*/?session(\s|$)", RegexOptions.IgnoreCase))
                {
                    continue; // Session tags are dropped
                }
                else if ((m = Regex.Match(code, @"^include ([\S]*?)/([\S]*?)$", RegexOptions.IgnoreCase)).Success)
                {
                    // For "include a.xml/Header" the file list is "a.xml" and the session is
                    // "Header". The lazy first group ends at the first slash, and any later
                    // slashes go into the session name.
                    string inc = m.Groups[1].Value + "/" + m.Groups[2].Value;
                    // An include nested inside itself is circular. The same include used twice in
                    // a row is allowed, because it is removed from the list once parsed.
                    if (m_Includes.Contains(inc))
                    {
                        AGPVars.PROJ.ProjErr = "Circular include \"" + inc + "\"";
                        return;
                    }
                    m_Includes.Add(inc);
                    ParseSource(GetSession(m.Groups[1].Value, m.Groups[2].Value));
                    m_Includes.Remove(inc);
                    // An error inside the included text stops the outer parse as well.
                    if (!string.IsNullOrEmpty(AGPVars.PROJ.ProjErr))
                        return;
                }
                else if (code.StartsWith("="))
                {
                    AGBlock b = AddBlock(AGBlockType.Function, string.Empty);
                    b.Name = code.Substring(1).Trim();
                    // This finds the start of the line holding the fence. For "\n
                    // <!--##=f##-->", the fence is at 5, lpos is 1 and the indent is four spaces,
                    // which makes a FunctionIndent block.
                    int lpos = Src.LastIndexOf('\n', fpos > 0 ? fpos - 1 : 0) + 1; // Start of line
                    string indent = Src.Substring(lpos, fpos - lpos);
                    // Only leading text made entirely of spaces and tabs counts as indent; a fence
                    // after other text on the same line stays a plain Function block.
                    if (indent.Length > 0 && indent.Trim(' ', '\t').Length == 0)
                    {
                        b.Type = AGBlockType.FunctionIndent;
                        b.Indent = indent;
                    }
                }
                else if (code.StartsWith("@"))
                {
                    AddBlock(AGBlockType.Language, string.Empty).Name = code.Substring(1).Trim();
                }
                else
                {
                    // Any other code is trimmed and kept as a script block.
                    AddBlock(AGBlockType.Script, code.Trim());
                }
            }
        }

        private AGBlock AddBlock(AGBlockType Type, string Value)
        {
            // Empty content, such as the gap between two adjacent fences, adds no block and
            // returns null; the return value is only used for non-content types.
            if (Type == AGBlockType.Content && Value.Length == 0)
                return null;
            AGBlock b = new AGBlock { Type = Type, Value = Value };
            m_Blocks.Add(b);
            return b;
        }
    }
}

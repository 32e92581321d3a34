/*
 * Keeps named text sections, called sessions, cut from template files and keyed by a caller-chosen
 * file name plus the session name. AddFileCache reads a file, and BuildSession scans it for
 * session markers, storing each section's text or overwriting an existing entry with the same key.
 * GetSession returns a stored section or an empty string, and Clear drops everything.
 */
using System.Collections.Generic;
using System.IO;

namespace DORLERO
{
    class AGPFileCache
    {

        internal class AGFileCache
        {
            internal string FileName = string.Empty;
            internal string SessionName = string.Empty;
            internal string Content = string.Empty;
        }
        /// <summary>
        /// Searched linearly; BuildSession keeps at most one entry per FileName and SessionName
        /// pair.
        /// </summary>
        private List<AGFileCache> FileCacheList = new List<AGFileCache>();

        internal void Clear()
        {
            FileCacheList.Clear();
        }

        /// <summary>
        /// Returns false and caches nothing when FilePath does not exist; FileName, not the path,
        /// becomes the key.
        /// </summary>
        internal bool AddFileCache(string FilePath, string FileName)
        {
            if (File.Exists(FilePath))
            {
                string source = common.LoadFile(FilePath);
                BuildSession(FileName, source);
                return true;
            }
            return false;
        }

        private AGFileCache GetFileCache(string FileName, string SessionName)
        {
            return FileCacheList.Find(fc => fc.FileName == FileName && fc.SessionName == SessionName);
        }

        /// <summary>
        /// An unknown pair gives an empty string, so a missing session and an empty one look the
        /// same.
        /// </summary>
        internal string GetSession(string FileName, string SessName)
        {
            AGFileCache fc = GetFileCache(FileName, SessName);
            if (fc != null)
                return fc.Content;
            else
                return string.Empty;
        }

        private void BuildSession(string FileName, string Source)
        {
            /*
             * Build session cache from source with format:
             * <!--## session [Session Name]##-->
             * ...
             * <!--##/session##-->
             * "text in between"
            */

            // Session Variables
            const string dh_fence = "<!--##"; // Start Fence
            const string tr_fence = "##-->"; // Close Fence
            string dh = dh_fence + "session"; // Start
            string tr = dh_fence + "/session" + tr_fence; // End

            // Find file caches
            var fpos = 0;
            // Marker matching ignores case, so "<!--##SESSION" also opens a section.
            fpos = Source.IndexOf(dh, fpos, System.StringComparison.InvariantCultureIgnoreCase);
            while (fpos >= 0)                   // Get the session position
            {
                var spos = Source.IndexOf(tr_fence, fpos + dh.Length, System.StringComparison.InvariantCultureIgnoreCase);
                if (spos >= 0)
                {                // Close found? Get session name
                    // Example: for "<!--##session Header##-->abc<!--##/session##-->", fpos is 0
                    // and spos is 20; the raw name " Header" trims to "Header", and the text from
                    // index 25 up to the close at 28 is "abc".
                    var rawSessName = Source.Substring(fpos + dh.Length, spos - fpos - dh.Length);
                    var sessName = rawSessName.Trim();

                    // An opening marker without a matching close stores nothing, but scanning
                    // resumes right after that opening marker.
                    fpos = Source.IndexOf(tr, spos + tr_fence.Length, System.StringComparison.InvariantCultureIgnoreCase); // Get Section close position
                    if (fpos >= 0)                       // If found we got section
                    {
                        // The section text is kept verbatim, including surrounding whitespace and
                        // any markers inside it.
                        string dhTxt = Source.Substring(spos + tr_fence.Length, fpos - (spos + tr_fence.Length)); // Get text in between

                        // Cache file content
                        var fc = GetFileCache(FileName, sessName);
                        if (fc != null)                // File found, just update
                        {
                            fc.Content = dhTxt;
                        }
                        else                      // Add new file caching
                        {
                            var newFc = new AGFileCache();
                            newFc.FileName = FileName;
                            newFc.SessionName = sessName;
                            newFc.Content = dhTxt;
                            FileCacheList.Add(newFc);
                        }
                    }
                    // Repeat until no session anymore
                    fpos = Source.IndexOf(dh, spos + tr_fence.Length, System.StringComparison.InvariantCultureIgnoreCase); // Look for next session
                }
                else
                    break;
            }
        }
    }
}

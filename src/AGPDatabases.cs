/*
 * Exposes the current project's linked databases as a stateless facade. Every member forwards to
 * AGPVars.PROJ, so each call reads the live project.
 */
using System;

namespace DORLERO
{
    /// <summary>
    /// Makes Item the default member, so late-bound callers can index by a string without naming
    /// Item.
    /// </summary>
    [System.Reflection.DefaultMember("Item")]
    public class AGPDatabases
    {
        internal AGPDatabases()
        {
        }

        public string curName => AGPVars.PROJ.curLinkDBName;
        public string curSeq => AGPVars.PROJ.curLinkDBSeq;

        public void Add(string Name)
        {
            AGPVars.PROJ.AddLinkDb(Name);
        }

        public int Count()
        {
            return AGPVars.PROJ.LinkDBCount;
        }

        public void Delete(string Index)
        {
            AGPVars.PROJ.DeleteLinkDb(Index);
        }

        public AGPLinkDatabase Item(string Index)
        {
            return AGPVars.PROJ.LinkDBItem(Index);
        }

        public bool DBExist(string Index)
        {
            return AGPVars.PROJ.LinkDBExist(Index);
        }

        public AGPLinkDatabase Seq(int Index)
        {
            return AGPVars.PROJ.LinkDBSeq(Index);
        }
    }
}

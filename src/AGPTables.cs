using System;
using System.Reflection;
using System.Windows.Forms;

namespace DORLERO
{

    /// <summary>
    /// DefaultMember names Item as the default member, so late-bound callers can index an instance
    /// directly. The class holds no state: each member forwards to AGPVars.PROJ.DB, read at call
    /// time, so results follow whichever project is current.
    /// </summary>
    [DefaultMember("Item")]
    public class AGPTables
    {
        /// <summary>
        /// Read fresh on each access rather than cached here.
        /// </summary>
        public string curName
        {
            get { return AGPVars.PROJ.DB.CurrentTableName; }
        }

        public int curSeq
        {
            get { return AGPVars.PROJ.DB.CurrentTableSequence; }
        }

        public bool Add(string Name)
        {
            return AGPVars.PROJ.DB.AddTable(Name);
        }

        public bool Change(string OldName, string NewName)
        {
            return AGPVars.PROJ.DB.ChangeTable(OldName, NewName);
        }

        public int Count()
        {
            return AGPVars.PROJ.DB.TableCount;
        }

        public bool Delete(string Index)
        {
            return AGPVars.PROJ.DB.DeleteTable(Index);
        }

        public bool TableExist(object Index)
        {
            return AGPVars.PROJ.DB.TableExist(Index);
        }

        public AGPTable Item(string Index)
        {
            return AGPVars.PROJ.DB.TableItem(Index);
        }

        public AGPTable Seq(int Index)
        {
            return AGPVars.PROJ.DB.TableSeq(Index);
        }

        /// <summary>
        /// SetItem takes a string or an int; Seq and SetSeq take only an int.
        /// </summary>
        public void SetItem(string Index)
        {
            AGPVars.PROJ.DB.SetTableItem(Index);
        }

        public void SetItem(int Index)
        {
            AGPVars.PROJ.DB.SetTableItem(Index);
        }

        public void SetSeq(int Index)
        {
            AGPVars.PROJ.DB.SetTableSeq(Index);
        }

        /// <summary>
        /// Internal constructor, so only code in this assembly can create instances.
        /// </summary>
        internal AGPTables()
        {
        }
    }

}

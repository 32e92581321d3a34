/*
 * Holds one control read from a template or extension control file: its input and output settings
 * and an ordered list of sessions. Load fills every field from the node's attributes and rebuilds
 * the session list from the node's session children. AddSession, ChangeSession and DeleteSession
 * then edit that list by matching session values, which is how a session is placed before or after
 * another.
 */
using System.Collections.Generic;
using System.Xml;

namespace DORLERO
{
    // One <control> of a control file (template or extension)
    public class AGPControl
    {
        public string CtrlID = string.Empty;
        public string CtrlType = string.Empty;
        public string CtrlTagExt = string.Empty;
        public string CtrlIFiles = string.Empty;
        public string CtrlIFolder = string.Empty;
        public string CtrlOFile = string.Empty;
        public string CtrlOExt = string.Empty;
        public string CtrlOFolder = string.Empty;
        public string CtrlOFolderID = string.Empty;
        public string CtrlOFolderJson = string.Empty;
        public string CtrlCond = string.Empty;
        public string CtrlAction = string.Empty;
        public string CtrlRemark = string.Empty;
        public string CtrlParm = string.Empty;
        public bool CtrlOverwrite = false;
        public bool CtrlHasHeaderFooter = false;
        public bool CtrlRtl = false;
        public string CtrlExt = string.Empty; // Extension name (set when merged)
        /// <summary>
        /// These two flags are not set by Load.
        /// </summary>
        internal bool CtrlSkipHeaderFooter = false;
        internal bool CtrlGen = false;
        public List<AGPSession> SessionList = new List<AGPSession>();
        /// <summary>
        /// The count is read live from SessionList.
        /// </summary>
        internal int SessionCount { get { return SessionList.Count; } }

        public AGPControl()
        {
        }

        // Load from <control> node
        internal void Load(XmlNode node)
        {
            // Every attribute is read again, so a value missing from the node replaces the earlier
            // one with whatever GetNodeAtt returns for it.
            CtrlID = common.GetNodeAtt(node, "id");
            CtrlType = common.GetNodeAtt(node, "type");
            CtrlTagExt = common.GetNodeAtt(node, "tagext");
            CtrlIFiles = common.GetNodeAtt(node, "ifiles");
            CtrlIFolder = common.GetNodeAtt(node, "ifolder");
            CtrlOFile = common.GetNodeAtt(node, "ofile");
            CtrlOExt = common.GetNodeAtt(node, "oext");
            CtrlOFolder = common.GetNodeAtt(node, "ofolder");
            CtrlOFolderID = common.GetNodeAtt(node, "ofolderid");
            CtrlOFolderJson = common.GetNodeAtt(node, "ofolderjson");
            CtrlCond = common.LoadNodeCondition(node);
            CtrlAction = common.GetNodeAtt(node, "action");
            CtrlRemark = common.GetNodeAtt(node, "remark");
            CtrlParm = common.GetNodeAtt(node, "parm");
            // The three flags are converted from the attribute text by common.ConvertToBoolean.
            CtrlOverwrite = common.ConvertToBoolean(common.GetNodeAtt(node, "overwrite"));
            CtrlHasHeaderFooter = common.ConvertToBoolean(common.GetNodeAtt(node, "hasheaderfooter"));
            CtrlRtl = common.ConvertToBoolean(common.GetNodeAtt(node, "rtl"));
            // The list is cleared first, so loading the same control again does not duplicate its
            // sessions.
            SessionList.Clear();
            // Sessions keep their document order.
            foreach (XmlNode sn in common.SelectNodes((XmlElement)node, "session"))
            {
                AGPSession s = new AGPSession();
                s.SessType = common.GetNodeAtt(sn, "type");
                s.SessValue = common.GetNodeAtt(sn, "value");
                s.SessParm = common.GetNodeAtt(sn, "parm");
                s.SessIFile = common.GetNodeAtt(sn, "ifile");
                s.SessCond = common.LoadNodeCondition(sn);
                s.SessAction = common.GetNodeAtt(sn, "action");
                s.SessLocation = common.GetNodeAtt(sn, "location");
                s.SessLocType = common.GetNodeAtt(sn, "loctype");
                SessionList.Add(s);
            }
        }

        // Add session before/after the session named Location (append if not found)
        internal void AddSession(AGPSession Sess, string Location, string LocType)
        {
            // Location is matched exactly against SessValue and the first match wins. LocType is
            // compared without case, and any value other than "before" inserts after the match.
            // With sessions A, B, C and Location "B", "before" gives A, new, B, C and "after"
            // gives A, B, new, C.
            int i = string.IsNullOrEmpty(Location) ? -1 : SessionList.FindIndex(s => s.SessValue == Location);
            if (i < 0)
                SessionList.Add(Sess);
            else if (LocType.ToLowerInvariant() == "before")
                SessionList.Insert(i, Sess);
            else
                SessionList.Insert(i + 1, Sess);
        }

        internal void ChangeSession(string Value, AGPSession Sess)
        {
            // Only the first session with that value is replaced; if none matches, the list is
            // unchanged.
            int i = SessionList.FindIndex(s => s.SessValue == Value);
            if (i >= 0)
                SessionList[i] = Sess;
        }

        internal void DeleteSession(string Value)
        {
            // Every session with that value is removed, not only the first one.
            SessionList.RemoveAll(s => s.SessValue == Value);
        }
    }

    // One <session> of a control
    public class AGPSession
    {
        public string SessType = string.Empty;
        public string SessValue = string.Empty;
        public string SessParm = string.Empty;
        public string SessIFile = string.Empty;
        public string SessCond = string.Empty;
        public string SessAction = string.Empty;
        public string SessLocation = string.Empty;
        public string SessLocType = string.Empty;
        public string SessExt = string.Empty;
    }
}

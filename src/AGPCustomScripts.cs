namespace DORLERO
{
    [System.Reflection.DefaultMember("Item")]
    public class AGPCustomScripts
    {
        internal AGPCustomScripts()
        {
        }

        // Re-key the scripts of a renamed table
        public bool Change(string OldName, string NewName)
        {
            return AGPVars.PROJ.ChangeScript(OldName, NewName);
        }
    }
}

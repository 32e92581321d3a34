/*
 * Offers the current project's extensions. Adding by name and fetching by index both delegate to
 * whatever project AGPVars.PROJ holds at call time.
 */
using System;

namespace DORLERO
{
    [System.Reflection.DefaultMember("Item")]
    public class AGPExtensions
    {
        internal AGPExtensions()
        {
        }

        public bool Add(string Name)
        {
            return AGPVars.PROJ.AddExtension(Name);
        }

        public AGPExtension Item(string Index)
        {
            return AGPVars.PROJ.ExtensionItem(Index);
        }
    }
}

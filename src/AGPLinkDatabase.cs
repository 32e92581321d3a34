using System;

namespace DORLERO
{
    // Link database (<LinkDatabase>): the connection properties only
    [Serializable]
    public class AGPLinkDatabase : AGPDatabase_base
    {
    }
}

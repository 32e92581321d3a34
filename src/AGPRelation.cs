/*
 * Holds one pair of master and detail field names as XML attributes; each setter raises
 * AGPVars.IsDirty and stores null as an empty string.
 */
namespace DORLERO;

using System;
using System.Xml.Serialization;

// Master/detail field pair (<MasterDetail><Relation>)
[Serializable]
public class AGPRelation
{
    /// <summary>
    /// With no DefaultValue here, XmlSerializer writes the attribute even when it is empty.
    /// </summary>
    [XmlAttribute("MasterField")]
    public string MasterField
    {
        get => _MasterField;
        set { AGPVars.IsDirty = true; _MasterField = String.IsNullOrEmpty(value) ? String.Empty : value; }
    }
    private string _MasterField = string.Empty;

    [XmlAttribute("DetailField")]
    public string DetailField
    {
        get => _DetailField;
        set { AGPVars.IsDirty = true; _DetailField = String.IsNullOrEmpty(value) ? String.Empty : value; }
    }
    private string _DetailField = string.Empty;
}

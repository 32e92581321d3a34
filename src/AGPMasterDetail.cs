/*
 * Describes master/detail links between tables and gives scripts access to the project's links.
 * AGPMasterDetail holds the two table names, three referential flags and a list of master/detail
 * field pairs. Its table-name and flag setters mark the project dirty through AGPVars.IsDirty. The
 * flags reach XML as "1"/"0" strings through companion properties, and a 1-based cursor,
 * CurrentField, selects one field pair for reading and writing. AGPMasterDetails holds no data and
 * forwards each call to the project object in AGPVars.PROJ.
 */
namespace DORLERO;

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;

[Serializable]
public class AGPMasterDetail
{
    /// <summary>
    /// Ignored by both JSON and XML serialization, so it exists only in memory.
    /// </summary>
    [JsonIgnore]
    [XmlIgnore]
    public int Seq { get; set; }

    [XmlAttribute("MasterTable")]
    public string MasterTable
    {
        get => _MasterTable;
        // Null is stored as an empty string, and the project is marked dirty even when the value
        // does not change.
        set { AGPVars.IsDirty = true; _MasterTable = String.IsNullOrEmpty(value) ? String.Empty : value; }
    }
    private string _MasterTable = string.Empty;

    [XmlAttribute("DetailTable")]
    public string DetailTable
    {
        get => _DetailTable;
        set { AGPVars.IsDirty = true; _DetailTable = String.IsNullOrEmpty(value) ? String.Empty : value; }
    }
    private string _DetailTable = string.Empty;

    // EnforceReferentialIntegrity
    [XmlIgnore]
    public bool EnforceReferentialIntegrity
    {
        get => _EnforceReferentialIntegrity;
        set { AGPVars.IsDirty = true; _EnforceReferentialIntegrity = value; }
    }
    private bool _EnforceReferentialIntegrity = false;
    /// <summary>
    /// XML form of the flag: true is written as "1". On reading, only exactly "1" gives true and
    /// any other text gives false; JSON carries the bool property instead.
    /// </summary>
    [JsonIgnore]
    [XmlAttribute("EnforceReferentialIntegrity")]
    public string EnforceReferentialIntegrity_Serialized
    {
        get => EnforceReferentialIntegrity ? "1" : "0";
        set => EnforceReferentialIntegrity = value == "1"; // Convert back to Boolean
    }

    // CascadeUpdate
    [XmlIgnore]
    public bool CascadeUpdate
    {
        get => _CascadeUpdate;
        set { AGPVars.IsDirty = true; _CascadeUpdate = value; }
    }
    private bool _CascadeUpdate = false;
    [JsonIgnore]
    [XmlAttribute("CascadeUpdate")]
    public string CascadeUpdate_Serialized
    {
        get => CascadeUpdate ? "1" : "0";
        set => CascadeUpdate = value == "1"; // Convert back to Boolean
    }

    // CascadeDelete
    [XmlIgnore]
    public bool CascadeDelete
    {
        get => _CascadeDelete;
        set { AGPVars.IsDirty = true; _CascadeDelete = value; }
    }
    private bool _CascadeDelete = false;
    [JsonIgnore]
    [XmlAttribute("CascadeDelete")]
    public string CascadeDelete_Serialized
    {
        get => CascadeDelete ? "1" : "0";
        set => CascadeDelete = value == "1"; // Convert back to Boolean
    }

    /// <summary>
    /// Each pair is written as its own Relation element directly under the master/detail element,
    /// with no wrapper element.
    /// </summary>
    [XmlElement("Relation")]
    [ComVisible(false)]
    public List<AGPRelation> Relations = new List<AGPRelation>();

    [JsonIgnore]
    [XmlIgnore]
    public int FieldCount => Relations.Count;

    // Current field index and value properties

    private int m_curField = 0;
    /// <summary>
    /// 1-based cursor; values outside 1..FieldCount are ignored, so with no relations it keeps its
    /// initial 0.
    /// </summary>
    [JsonIgnore]
    [XmlIgnore]
    public int CurrentField
    {
        get => m_curField;
        set
        {
            if ((value >= 1) && (value <= FieldCount))
                m_curField = value;
        }
    }

    /// <summary>
    /// Reads or writes the master field of the pair at the cursor; when the cursor is out of range
    /// it returns empty and ignores writes.
    /// </summary>
    [JsonIgnore]
    [XmlIgnore]
    public string CurrentMasterField
    {
        get
        {
            if ((CurrentField >= 1) && (CurrentField <= FieldCount))
                return Relations[CurrentField - 1].MasterField;
            else
                return string.Empty;
        }
        set
        {
            if ((CurrentField >= 1) && (CurrentField <= FieldCount))
                Relations[CurrentField - 1].MasterField = value;
        }
    }

    [JsonIgnore]
    [XmlIgnore]
    public string CurrentDetailField
    {
        get
        {
            if ((CurrentField >= 1) && (CurrentField <= FieldCount))
                return Relations[CurrentField - 1].DetailField;
            else
                return string.Empty;
        }
        set
        {
            if ((CurrentField >= 1) && (CurrentField <= FieldCount))
                Relations[CurrentField - 1].DetailField = value;
        }
    }

    private void SetDirty()
    {
        AGPVars.IsDirty = true;
    }

    // Methods

    public bool AddRelation(string MasterField, string DetailField)
    {
        // No empty strings

        if (MasterField == string.Empty || DetailField == string.Empty)
            return false;

        // Check for duplicates

        foreach (AGPRelation r in Relations)
        {
            // Duplicates are judged on the exact pair with case-sensitive comparison, so
            // ("ID","id") and ("ID","ID") can both be added.
            if (r.MasterField == MasterField && r.DetailField == DetailField)
                return false;
        }

        AGPRelation NewRel = new AGPRelation();
        NewRel.MasterField = MasterField;
        NewRel.DetailField = DetailField;

        Relations.Add(NewRel);
        // Moves the cursor to the new pair; for example, adding a third pair sets CurrentField to
        // 3.
        m_curField = FieldCount;

        return true;
    }

    /// <summary>
    /// Removes the first pair matching both fields and marks the project dirty; empty arguments or
    /// no match return false. The cursor is left alone, so after the last pair is removed it may
    /// lie past FieldCount and the Current accessors return empty.
    /// </summary>
    public bool DeleteRelation(string MasterField, string DetailField)
    {
        // No empty strings

        if (MasterField == string.Empty || DetailField == string.Empty)
            return false;

        AGPRelation DelRel = null;
        foreach (AGPRelation r in Relations)
        {
            if (r.MasterField == MasterField && r.DetailField == DetailField)
            {
                DelRel = r;
                break;
            }
        }
        if (DelRel != null)
        {
            Relations.Remove(DelRel);
            SetDirty();
            return true;
        }
        else
            return false;
    }

    // For setting and getting individual MasterField and DetailField values

    public string MasterField(int i)
    {
        if ((i >= 1) && (i <= FieldCount))
            return Relations[i - 1].MasterField;
        else
            return string.Empty;
    }

    /// <summary>
    /// Indexed from 1 like MasterField: with two pairs, DetailField(2) reads Relations[1], while
    /// DetailField(0) or DetailField(3) gives an empty string.
    /// </summary>
    public string DetailField(int i)
    {
        if ((i >= 1) && (i <= FieldCount))
            return Relations[i - 1].DetailField;
        else
            return string.Empty;
    }
}

/// <summary>
/// DefaultMember makes Item the default member for late-bound callers. Every member reads or
/// changes state held by AGPVars.PROJ, so that object must be set before any call.
/// </summary>
[DefaultMember("Item")]
public class AGPMasterDetails
{
    /// <summary>
    /// These current values reflect the project's master/detail selection and are not stored here.
    /// </summary>
    public string curMasterTable => AGPVars.PROJ.curMasterTable;
    public string curDetailTable => AGPVars.PROJ.curDetailTable;
    public int curSeq => AGPVars.PROJ.curMasterDetailSeq;

    public bool Add(string MasterTable, string DetailTable)
    {
        return AGPVars.PROJ.AddMasterDetail(MasterTable, DetailTable);
    }

    public int Count()
    {
        return AGPVars.PROJ.MasterDetailCount;
    }

    public void CheckSequence()
    {
        AGPVars.PROJ.CheckMasterDetailSequence();
    }

    public bool Delete(string MasterTable, string DetailTable)
    {
        return AGPVars.PROJ.DeleteMasterDetail(MasterTable, DetailTable);
    }

    public bool MasterDetailExist(string MasterTable, string DetailTable)
    {
        return AGPVars.PROJ.MasterDetailExist(MasterTable, DetailTable);
    }

    public AGPMasterDetail Item(string MasterTable, string DetailTable)
    {
        return AGPVars.PROJ.MasterDetailItem(MasterTable, DetailTable);
    }

    public AGPMasterDetail Seq(int Index)
    {
        return AGPVars.PROJ.MasterDetailSeq(Index);
    }
}

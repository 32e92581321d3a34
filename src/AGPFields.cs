namespace DORLERO;
using System;

/// <summary>
/// Application fields class
/// </summary>
[System.Reflection.DefaultMember("Item")]
public class AGPFields
{

	// Name of the table
	internal string TblName = string.Empty;

	// Constructor
	internal AGPFields()
	{
	}

	// Current column name
	public string curName => AGPVars.PROJ.DB.TableItem(TblName)!.CurrentFieldName;

	// Current column sequence
	public int curSeq => AGPVars.PROJ.DB.TableItem(TblName)!.CurrentFieldSequence;

	// Add column name
	public bool Add(string TblName, string Name) => AGPVars.PROJ.DB.TableItem(TblName)!.AddField(Name);

	// Change column name
	public bool Change(string TblName, string OldName, string NewName) =>
		AGPVars.PROJ.DB.TableItem(TblName)!.ChangeField(OldName, NewName);

	// Get column count
	public int Count() => AGPVars.PROJ.DB.TableItem(TblName)!.FieldCount;

	// Delete column
	public bool Delete(string TblName, string Index) => AGPVars.PROJ.DB.TableItem(TblName)!.DeleteField(Index);

	// Check if column exists by Index
	public bool FieldExist(object Index) => AGPVars.PROJ.DB.TableItem(TblName)!.FieldExist(Index);

	// Return column
	public AGPField Item(object Index) => AGPVars.PROJ.DB.TableItem(TblName)!.FieldItem(Index)!;

	// Return column by Sequence
	public AGPField Seq(int Index) => AGPVars.PROJ.DB.TableItem(TblName)!.FieldSeq(Index)!;

	// Set column by Index for recent operation
	public void SetItem(object Index) => AGPVars.PROJ.DB.TableItem(TblName)!.SetFieldItem(Index);

	// Set column by Sequence for recent operation
	public void SetSeq(int Index) => AGPVars.PROJ.DB.TableItem(TblName)!.SetFieldSeq(Index);
}

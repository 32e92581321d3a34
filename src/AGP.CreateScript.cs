/*
 * Turns project controls into output files for a code generator, either by copying template files
 * and folders into the destination or by compiling template text into JavaScript generator
 * modules. GetFileNameByCtrl, DynamicFileNameEx and OutDSN together resolve where each control's
 * output goes: the name comes from the control's type and settings, and the folder is resolved
 * against the app root or the project destination. MergePhase clears the shared buffers objContent
 * and objScript and then calls CreateScript once per session, so those buffers and the counter
 * iArIdx must be reset before each output file is built. Errors pass between steps through
 * Project.ProjErr rather than through return values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
namespace DORLERO
{
	public partial class AGP
	{
		/// <summary>
		/// Looks for the first entry of the form "ItemId=N" and reads the single digit after "=" as
		/// a bit mask: bit 1 sets ItemGen and bit 2 sets ItemSkipHeaderFooter. For example,
		/// "list=3" sets both, and "list=2" only skips header and footer. The length test requires
		/// at least one character after "=". An entry whose digit cannot be converted is skipped,
		/// and the search goes on.
		/// </summary>
		private void MergeControlItem(ref AGControlItem item, string[] ar)
		{
			foreach (string s in ar)
			{
				string id = item.ItemId + "=";
				if (s.Length>id.Length && id== s.Substring(0, id.Length))
				{
					try
					{
						int flag = Convert.ToInt32(s.Substring(id.Length, 1));
						item.ItemGen = (flag & 1) == 1;
						item.ItemSkipHeaderFooter = (flag & 2) == 2;
					}
					catch
					{
						continue;
					}
					break;
				}		
			}
		}

		/// <summary>
		/// Returns the full path of the control's input file inside the template folder, or an
		/// empty string when the control has no input file or the file does not exist.
		/// </summary>
		private string GetInputFileNameByCtrlID(string CtrlID)
		{//get input file name by Ctrl ID
			string FileName = GetCtrlIFiles(CtrlID);
			if (!String.IsNullOrEmpty(FileName))
			{
				FileName = common.CombinePath(AGPVars.TemplateFolder, FileName);
				if (!File.Exists(FileName)) FileName = string.Empty;
			}
			return FileName;
		}

		/// <summary>
		/// Matches the control ID case-insensitively and returns the input file list of the first
		/// match, or an empty string when no control matches.
		/// </summary>
		private string GetCtrlIFiles(string CtrlID)
		{
			foreach (AGPControl Ctrl in Project.Controls)
			{
				if (Ctrl.CtrlID.ToLowerInvariant() == CtrlID.ToLowerInvariant()) return Ctrl.CtrlIFiles;
			}
			return string.Empty;
		}
		/// <summary>
		/// Uses the same case-insensitive first-match rule as GetCtrlIFiles, but builds the output
		/// name with GetFileNameByCtrl.
		/// </summary>
		private string GetFileNameByCtrlID(string CtrlID)
		{//get output file name by Ctrl ID
			foreach (AGPControl Ctrl in Project.Controls)
			{
				if (Ctrl.CtrlID.ToLowerInvariant() == CtrlID.ToLowerInvariant()) return GetFileNameByCtrl(Ctrl);
			}
			return string.Empty;
		}

		/// <summary>
		/// Picks the naming rule by control type. A "copy" control with no CtrlOFile, and a
		/// "custom" table control, set FileN, which is returned as it is. Every other path builds
		/// OutputFileName and then adds the optional compat version and the extension. For example,
		/// CtrlOFile "menu" with parameter usecompatversion, AppCompatVersion 2 and extension "js"
		/// gives "menu2.js".
		/// </summary>
		private string GetFileNameByCtrl(AGPControl Ctrl, string TblVar = "", string FldParm = "")
		{
			string FileN = string.Empty;
			string OutputFileName = Ctrl.CtrlOFile;
			string Ext = LoadExt(Ctrl.CtrlOExt);
			if (Ctrl.CtrlType.ToLowerInvariant() == "simple" || Ctrl.CtrlType.ToLowerInvariant() == "web.config")
			{
				if (String.IsNullOrEmpty(OutputFileName))
				{
					OutputFileName = GetCtrlItemId(Ctrl);
				}
			}
			else if (Ctrl.CtrlType.ToLowerInvariant() == "copy")
			{
				if (String.IsNullOrEmpty(Ctrl.CtrlOFile))
				{
					if (!String.IsNullOrEmpty(Ctrl.CtrlIFiles))
						FileN = Ctrl.CtrlIFiles;
					else
						FileN = Ctrl.CtrlID;
				}
			}
			else if (Ctrl.CtrlType.ToLowerInvariant() == "other")
			{
				if (String.IsNullOrEmpty(OutputFileName))
				{
					OutputFileName = GetCtrlItemId(Ctrl);
				}
				if (Ctrl.CtrlTagExt == "class" || Ctrl.CtrlOFolderID=="_views" || Ctrl.CtrlOFolderID == "_models" || Ctrl.CtrlOFolderID == "_src" || Ctrl.CtrlOFolderID == "_controllers")
					OutputFileName = DynamicFileName(string.Empty, string.Empty, OutputFileName, true);
				else // default
					OutputFileName = DynamicFileName(string.Empty, string.Empty, OutputFileName);
			}
			else if (Ctrl.CtrlType.ToLowerInvariant() == "table" || Ctrl.CtrlType.ToLowerInvariant() == "report") 
			{
				// The custom control is named after the current table. When CtrlTagExt is set, the
				// name switches to TblVar plus the extension, and "php" is used when no extension
				// is configured.
				if (Ctrl.CtrlID=="custom") 
				{
					FileN = Project.DB.CurrentTableItem.TblName;
					if (Project.OutputNameLCase) FileN = FileN.ToLowerInvariant();
					if (Ctrl.CtrlTagExt!=string.Empty) 
					{
						FileN = Project.DB.CurrentTableItem.TblVar;
						if (string.IsNullOrEmpty(Ext)) Ext = "php";
						FileN = FileN + "." + Ext;
					}
				}
				else if (Ctrl.CtrlOFolderID == "_entity")
				{
					OutputFileName = DynamicFileName(string.Empty, string.Empty, OutputFileName, true);
				}
				else 
				{		
					if (Ctrl.CtrlTagExt == "class" || Ctrl.CtrlOFolderID == "_classes") 
					{
						OutputFileName = DynamicFileName(TblVar, string.Empty, OutputFileName, true);
					}					
					else 
					{
						OutputFileName = DynamicFileName(TblVar, string.Empty, OutputFileName);
					}
				}
			}
			else if (Ctrl.CtrlType.ToLowerInvariant() == "chart") 
			{
				OutputFileName = DynamicFileName(TblVar, FldParm, OutputFileName);
			}
			else if (Ctrl.CtrlType.ToLowerInvariant() == "field")
			{//field
				OutputFileName = DynamicFileName(TblVar, FldParm, OutputFileName);
			}
			if (!String.IsNullOrEmpty(FileN))
				return FileN;
			else 
			{
				// The null-conditional call means a control with no CtrlParm simply skips the
				// version suffix.
				if (Ctrl.CtrlParm?.ToLowerInvariant() == "usecompatversion")
					OutputFileName += Project.AppCompatVersion.ToString();
				FileN = OutputFileName;
				if (!String.IsNullOrEmpty(Ext)) FileN = FileN + "." + Ext;
				return FileN;
			}
		}
		/// <summary>
		/// Chooses a base file name by fallback. Class, view and model controls use the
		/// Pascal-cased ID, plus the input file's extension when no output extension is set.
		/// Otherwise the chain is input files, then input folder, then ID. A single trailing slash
		/// is removed, so "images/" becomes "images".
		/// </summary>
		private string GetCtrlItemId(AGPControl ctrl)
		{
			string sOutputFileName = string.Empty;
			if (ctrl.CtrlTagExt == "class" || ctrl.CtrlOFolderID == "_views" || ctrl.CtrlOFolderID == "_models")
			{
				sOutputFileName = common.ToPascalCase(ctrl.CtrlID);
				if (String.IsNullOrEmpty(ctrl.CtrlOExt) && !String.IsNullOrEmpty(ctrl.CtrlIFiles))
					sOutputFileName = sOutputFileName + "." + common.GetFileExtension(ctrl.CtrlIFiles);
			}
			if (String.IsNullOrEmpty(sOutputFileName))
				sOutputFileName = ctrl.CtrlIFiles;
			if (String.IsNullOrEmpty(sOutputFileName))
				sOutputFileName = ctrl.CtrlIFolder;
			if (String.IsNullOrEmpty(sOutputFileName))
				sOutputFileName = ctrl.CtrlID;
			if (sOutputFileName.EndsWith("/") || sOutputFileName.EndsWith("\\"))
				sOutputFileName = sOutputFileName.Substring(0, sOutputFileName.Length - 1);
			return sOutputFileName;
		}
		/// <summary>
		/// Pascal-cases the table variable and then composes the name through DynamicFileNameEx.
		/// </summary>
		private string DynamicFileName(string sTblVar, string sFldParm, string sCtrlFn, bool original = false)
		{//dynamic file name
			sTblVar = common.ToPascalCase(sTblVar);
			original = true;
			if (original)
				return DynamicFileNameEx(sTblVar, sFldParm, sCtrlFn, "", "", false);
			else
				return DynamicFileNameEx(sTblVar, sFldParm, sCtrlFn, Project.OutputNameType, Project.OutputNameExt, Project.OutputNameLCase);
		}

		/// <summary>
		/// Builds the table variable, "_" and the field parameter when one is given, then places
		/// sOutputNameExt by type. For example, table "Orders", control name "list" and ext "x_"
		/// give "x_Orderslist" for prefix, "Ordersx_list" for infix and "Orderslistx_" for suffix.
		/// Infix leaves out the ext when there is no table part, and any other type just joins the
		/// parts. The optional lowercasing is applied last.
		/// </summary>
		private string DynamicFileNameEx(string sTblVar, string sFldParm, string sCtrlFn, string sOutputNameType, string sOutputNameExt, bool bOutputNameLCase)
		{
			string sReturn = sTblVar;
			if (!String.IsNullOrEmpty(sFldParm)) sReturn = sReturn + "_" + sFldParm;
			if (sOutputNameType.ToLowerInvariant() == "prefix")
			{
				sReturn = sOutputNameExt + sReturn + sCtrlFn;
			}
			else if (sOutputNameType.ToLowerInvariant() == "infix")
			{
				if (!String.IsNullOrEmpty(sReturn))
					sReturn = sReturn + sOutputNameExt + sCtrlFn;
				else
					sReturn = sReturn + sCtrlFn;
			}
			else if (sOutputNameType.ToLowerInvariant() == "suffix")
			{
				sReturn = sReturn + sCtrlFn + sOutputNameExt;
			}
			else // default
			{
				sReturn = sReturn + sCtrlFn;
			}
			if (bOutputNameLCase) sReturn = sReturn.ToLowerInvariant();
			return sReturn;
		}	
		/// <summary>
		/// Returns the combined path only if it exists as a file or as a directory. Otherwise it
		/// closes the progress status and returns an empty string, which callers treat as "skip
		/// this entry".
		/// </summary>
		private string indsn(string Folder, string infile)
		{
			//For One FilePath

			string oFileName = Path.Combine(Folder, infile);
			if (!System.IO.File.Exists(oFileName) && !System.IO.Directory.Exists(oFileName))
			{
				Progress.CloseStatus();
				return string.Empty;
			}
			return oFileName;
		}

		/// <summary>
		/// An absolute outfolder is used as it is. A "~\" or "~/" prefix is resolved under the app
		/// root folder with the two characters removed, and anything else is resolved under the
		/// project destination. For example, "~/assets" becomes the app root plus "assets". The
		/// folder is created only on a real run, so test runs leave the disk unchanged.
		/// </summary>
		private string OutDSN(string outfolder, string outfile, bool testrun)
		{
			//For One FilePath
			string sContentFolder = string.Empty;
			string sSubFolder = string.Empty;
			string sFolder = string.Empty;

			if (System.IO.Path.IsPathRooted(outfolder))
			{
				sFolder = outfolder;  // Use absolute outfolder
			}
			else
			{
				if (outfolder.StartsWith(@"~\") || outfolder.StartsWith(@"~/"))
				{
					sContentFolder = Project.AppRootFolder;
					sSubFolder = outfolder.Substring(2);
				}
				else
				{
					sContentFolder = Project.Destination;
					sSubFolder = outfolder;
				}
				sFolder = sContentFolder;
				if (sSubFolder != "")
				{
					sFolder = common.CombinePath(sFolder, sSubFolder);
				}
			}

			if (!testrun)
				common.ForceFolder(sFolder);
			return common.CombinePath(sFolder, outfile);
		}

		/// <summary>
		/// Compiles one control's template into a JavaScript module and saves it to outfile. With
		/// sessions, each one is compiled in turn: a "key" session reads its part from the
		/// session's own file or from the control's files, and only when its condition holds. An
		/// "include" session produces an IncludeFile directive. Any other session compiles an empty
		/// string, which still adds the start and end markers.
		/// </summary>
		private void MergePhase(AGPControl Ctrl, string outfile)
		{
			string s = GetFileContent(Ctrl.CtrlIFiles, Ctrl.CtrlExt);
			// These buffers and the index are shared with CreateScript and add up across sessions,
			// so they must start empty for each output file.
			iArIdx = 0;
			objContent.Clear();
			objScript.Clear();

			if (Ctrl.SessionCount > 0)
			{
				for (int i = 0; i < Ctrl.SessionCount; i++)
				{
					AGPSession Sess = Ctrl.SessionList.ElementAt(i);

					string Str = string.Empty;
					string IFiles = string.Empty;
					if (Sess.SessType == "key" && CheckCond(Sess.SessCond, null, null, null))
					{//key
						if (!String.IsNullOrEmpty(Sess.SessIFile))
						{
							IFiles = Sess.SessIFile;
							Str = AGPParser.GetSession(IFiles, Sess.SessValue);
						}
						else
						{
							AGPVars.CurrentFolder = common.GetCurrentTemplateFolder(Ctrl.CtrlExt);
							IFiles = Ctrl.CtrlIFiles;
							Str = AGPParser.GetSession(IFiles, Sess.SessValue);
						}
					}

					else if (Sess.SessType == "include")
					{
						Str = "<!--##=IncludeFile(\"" + Sess.SessValue + "\",\"" + Sess.SessParm + "\")##-->\r\n";
					}

					objScript.Add("// *** Start Session " + Sess.SessValue + " (" + Sess.SessType + ", " + DateTime.Now.ToString() + ")\r\n");
					CreateScript(Str);	// Create Script for session
					objScript.Add("// *** End Session " + Sess.SessValue + " (" + Sess.SessType + ", " + DateTime.Now.ToString() + ")\r\n");

					// On the first session error, the partial script and the error are written to
					// outfile so the failure can be inspected. ProjErr is then prefixed with the
					// source file name, and the remaining sessions are not run.
					if (!String.IsNullOrEmpty(Project.ProjErr))
					{//Fail
						objScript.Add(Project.ProjErr + "\r\n");
						s = String.Join("", objScript.ToArray());
						SaveDataToFile(outfile, s, false);
						Project.ProjErr = IFiles + ": " + Project.ProjErr;
						return;
					}
					else
					{
						script_cnt++;
					}
				}
			}
			else
			{
				CreateScript(s);
				if (!String.IsNullOrEmpty(Project.ProjErr))
				{//Fail		
					s = s + Project.ProjErr + "\r\n";
					SaveDataToFile(outfile, s, false);
					Project.ProjErr = Ctrl.CtrlIFiles + ": " + Project.ProjErr;
					return;
				}
			}

			// objContent, the array assignments, is placed before objScript, the Append calls, so
			// every ewAr element is assigned before it is read. If the generated code throws, the
			// error is logged and the process exits with code 1.
			string sfunc = ScriptFunctionName(Ctrl);
			objScriptOut.Clear();
			objScriptOut.Add("function " + sfunc + "() {\r\n");
			objScriptOut.Add("try {\r\n");
			objScriptOut.Add("var " + sArName + " = new Array();\r\n");

			objScriptOut.Add("var ewSB = new " + AGPVars.StringBuilderName + "();\r\n");
			objScriptOut.Add("ewSB.ProductVersion = \"" + AGPVars.ProductDispName + " v" + AGPVars.ProductFullMetaVersion + "\";\r\n"); // Current version 
			objScriptOut.Add("LoadCurrent();\r\n");
			objScriptOut.Add(String.Join(string.Empty, objContent.ToArray()) + "\r\n");
			objScriptOut.Add(String.Join(string.Empty, objScript.ToArray()) + "\r\n");
			objScriptOut.Add("return ewSB.ToString();\r\n");
			objScriptOut.Add("} catch (err) {\r\n"); // Error 
			objScriptOut.Add("console.log(err);\r\n");
			objScriptOut.Add("process.exit(1);\r\n");
			objScriptOut.Add("return null;\r\n");
			objScriptOut.Add("}\r\n");
			objScriptOut.Add("}\r\n");
			objScriptOut.Add("module.exports = " + sfunc + ";\r\n");
			s = String.Join(string.Empty, objScriptOut.ToArray());
			SaveDataToFile(outfile, s, false);
		}
		/// <summary>
		/// Builds the exported function name as "ewEx" plus the control ID plus the tag extension,
		/// with dots changed to underscores because dots are not allowed in JavaScript identifiers.
		/// For example, ID "web.config" gives "ewExweb_config".
		/// </summary>
		private string ScriptFunctionName(AGPControl Ctrl)
		{
			string sResult = "";
			string sPrefix = "ewEx"; // js

			sResult = sPrefix + Ctrl.CtrlID + Ctrl.CtrlTagExt;
			return sResult.Replace(".","_");
		}
		/// <summary>
		/// Parses the source into blocks and turns each one into JavaScript lines. Literal text
		/// goes into the ewAr array and is appended by index. Script blocks are copied as they are.
		/// Function blocks append a named value, and language blocks emit a PHP phrase lookup. It
		/// returns early, adding nothing, when parsing sets a project error.
		/// </summary>
		private void CreateScript(string sSrc)
		{
			sArName = "ewAr";
			string sIndentWrk = "ew_IndentWrk";
			string sl = "[";
			string sr = "]";
			string semi = ";";
			string quo2 = @"\""";
			string plusSign = @"+";
			string rnQuo = @"""\r\n""";
			AGPParser block = new AGPParser();
			block.Parse(sSrc);
			if (!String.IsNullOrEmpty(AGPVars.PROJ.ProjErr)) return;
			string sContent = string.Empty;
			string sName = string.Empty;
			// Blocks are numbered from 1. Setting BlockID selects the block whose type, value and
			// name are read below. DoEvents keeps the window responsive during long templates.
			for (int i = 1; i <= block.Count; i++)
			{
				Application.DoEvents();
				block.BlockID = i;
				switch (block.BlockType)
				{
					case AGPParser.AGBlockType.Content:
						sContent = block.BlockValue; // Always new-line				
						List<string> ar = AGPVars.ContentString(sContent);
						foreach (string s in ar)
						{
							// iArIdx is reset only in MergePhase, so indices go on across
							// sessions. If the previous content ended at ewAr[3], the next piece
							// becomes ewAr[4], and names stay unique within one generated
							// function.
							iArIdx++;
							objContent.Add(sArName + sl + iArIdx + sr + " = " + s + semi + "\r\n");
							objScript.Add("ewSB.Append(" + sArName + sl + iArIdx + sr + ")" + semi + "\r\n");
						}
						break;
					case AGPParser.AGBlockType.Script:
						sContent = block.BlockValue; // Always new-line				
						objScript.Add(sContent + "\r\n");
						break;
					case AGPParser.AGBlockType.Function:
					case AGPParser.AGBlockType.FunctionIndent:
						sName = block.BlockName;
						// With an indent, every CRLF in the appended value is followed by the
						// indent, so output of several lines lines up with the template's
						// position.
						if (!String.IsNullOrEmpty(block.BlockIndent))
						{
							objScript.Add("ewSB.Append(" + sName + ".replace(/\\r\\n/g, '\\r\\n" + block.BlockIndent +"'))" + semi + "\r\n");
						}
						else
						{
							objScript.Add("ewSB.Append(" + sName + ")" + semi + "\r\n");
						}
						break;
					case AGPParser.AGBlockType.Language:
						sName = block.BlockName;

						// The phrase name is wrapped in escaped quotes because it sits inside a
						// JavaScript string literal. For example, "Save" becomes
						// ewSB.Append("<?php echo $Language->Phrase(\"Save\") ?>").
						sName = quo2 + sName + quo2;
						objScript.Add("ewSB.Append(\"<?php echo $Language->Phrase(" + sName + ") ?>\")" + semi + "\r\n");

						break;
				}
			}

		}

		/// <summary>
		/// Sets the current template folder for the extension, then joins the contents of each
		/// comma-separated file found there, in list order. Files that are missing are skipped, so
		/// the result is an empty string when none exist.
		/// </summary>
		private string GetFileContent(string filelist, string sExtension)
		{
			AGPVars.CurrentFolder = common.GetCurrentTemplateFolder(sExtension);
			string[] files = new string[] { filelist };
			if (!(filelist.IndexOf(",") < 0))
				files = filelist.Split(new char[] { ',' });
			string ret = string.Empty;
			foreach (string f in files)
			{
				string filename = indsn(AGPVars.CurrentFolder, f);
				if (!String.IsNullOrEmpty(filename) && File.Exists(filename))
				{
					ret += common.LoadFile(filename);
				}
			}
			return ret;
		}

		/// <summary>
		/// Counts one more processed control in the shared generation counter.
		/// </summary>
		private void UpdateProgress()
		{
			AGPVars.gen_count += 1;
		}

		public void BringToFront()
		{
			Progress.BringStatusToFront();
		}

		/// <summary>
		/// Finds the first field that has an order setting. When the table has no key, all
		/// row-level operations are turned off: view, copy, edit, delete, and their inline, grid
		/// and multi-update forms.
		/// </summary>
		private void LoadTableVariables(AGPTable Tbl)
		{
			if (Tbl == null) return;
			string TblName = Tbl.TblName;
			string TblCaption = Tbl.TblCaption;
			string TblType = Tbl.TblType;
			string TblVar = Tbl.TblVar;
			string TblVar2 = TblVar;
			string TblFilter = Tbl.TblFilter;
			// Update Order By
			string OrderFldName = string.Empty;
			string OrderBy = string.Empty;
			foreach (AGPField FldInfo in Tbl._Fields)
			{
				if (!String.IsNullOrEmpty(FldInfo.FldOrder))
				{
					OrderFldName = FldInfo.FldName;
					OrderBy = FldInfo.FldOrder;
					break;
				}
			}

			string stblkey = Tbl.TblKey;
			if (String.IsNullOrEmpty(stblkey))
			{
				// Disable controls
				Tbl.TblView = false;
				Tbl.TblCopy = false;
				Tbl.TblEdit = false;
				Tbl.TblInlineEdit = false;
				Tbl.TblDelete = false;
				Tbl.TblInlineCopy = false;
				Tbl.TblInlineDelete = false;
				Tbl.TblGridEdit = false;
				Tbl.TblMultiUpdate = false;
			}
		}

		/// <summary>
		/// Calls SetTblKey on every table in the project database.
		/// </summary>
		private void SetTableKey()
		{
			foreach (AGPTable TblInfo in Project.DB._Tables)
				TblInfo.SetTblKey();
		}

		/// <summary>
		/// TblKey holds field names separated by CRLF. Each field is marked as primary key exactly
		/// when its name is in that list, compared case-sensitively. A null key clears every flag,
		/// and an unknown table name changes nothing.
		/// </summary>
		private void SetFldFromTblKey(string TblName)
		{
			AGPTable TblInfo = Project.DB.TableItem(TblName);
			if (TblInfo != null)
			{
				string s = String.IsNullOrEmpty(TblInfo.TblKey) ? string.Empty : TblInfo.TblKey;
				// Set up Table Fields
				var ar = s.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).ToList();
				foreach (AGPField FldInfo in TblInfo._Fields)
				{
					FldInfo.FldIsPrimaryKey = ar.Contains(FldInfo.FldName);
				}
			}
		}

		/// <summary>
		/// Handles every "copy" control whose condition holds and whose ControlList entry, if there
		/// is one, allows generation. In a test run it only counts them. On a real run it copies
		/// listed files, or a whole input folder, to the resolved output. It returns the number of
		/// qualifying controls, or 0 when the user cancels.
		/// </summary>
		private int CopySource(bool testrun, int totalcnt = 0)
		{
			//copy file
			int t = 0; // number of copied file
			for (int j = 1; j <= Project.ControlCount; j++)
			{
				AGPControl Ctrl = Project.ControlItem(j);
				if (Ctrl.CtrlType != "copy") continue;
				bool Copy = CheckCond(Ctrl.CtrlCond, null, null, String.IsNullOrEmpty(Ctrl.CtrlExt) ? null : Project.ExtensionItem(Ctrl.CtrlExt));
				if (Copy)
				{
					if (Project.ControlList.ItemExist(Ctrl.CtrlID)) Copy = (Project.ControlList.Item(Ctrl.CtrlID).ItemGen);
				}
				if (!Copy) continue;
				t += 1;
				if (testrun) continue;
				AGPVars.CurrentFolder = common.GetCurrentTemplateFolder(Ctrl.CtrlExt);
				// The percentage is the running count over totalcnt. For example, 3 of 12 controls
				// shows 25%.
				ShowProgress(Convert.ToInt32(Math.Round((t * 100.0 / totalcnt))));
				string outfolder = Ctrl.CtrlIFolder.Trim();
				if (outfolder.EndsWith("\\") || outfolder.EndsWith("/")) outfolder = outfolder.Substring(0, outfolder.Length - 1);

				if (!String.IsNullOrEmpty(Ctrl.CtrlIFiles))
				{
					string infolder = common.CombinePath(AGPVars.CurrentFolder, Ctrl.CtrlIFolder);
					string outtfolder = GetFolder(Ctrl.CtrlOFolderID, Ctrl.CtrlOFolder);

					if (Ctrl.CtrlIFiles == "*.*")
					{
						if (Progress.StatusIsCancelled()) return 0;
					}
					else if (Ctrl.CtrlIFiles == "*")
					{
						if (Progress.StatusIsCancelled()) return 0;
					}
					else
					{
						string[] files = Ctrl.CtrlIFiles.Split(new char[] { ',' });
						foreach (string file in files)
						{
							string inFileName = indsn(infolder, file);
							string outFileName = file;
							// When an output folder is configured, the source path is reduced to
							// its bare file name, so "js/app.js" is written as "app.js" inside
							// that folder.
							if (Ctrl.CtrlOFolderID != string.Empty || Ctrl.CtrlOFolder != string.Empty)
							{	// Filename should be strip off only for architecture output only
								outFileName = outFileName.Replace("/", @"\");
								outFileName = common.GetFileName(outFileName);
							}
							if (!string.IsNullOrEmpty(inFileName))
							{
								string outFileNameEx = outFileName;
								// Renaming through CtrlOFile applies only when the control lists
								// exactly one file.
								if (files.Length == 1)
								{
									if (!String.IsNullOrEmpty(Ctrl.CtrlOFile))
										outFileNameEx = GetFileNameByCtrl(Ctrl);
								}
								outtfolder = GetFolder(Ctrl.CtrlOFolderID, Ctrl.CtrlOFolder);
								string outFileDsn = OutDSN(outtfolder, outFileNameEx, testrun);
								if (Project.ControlList.ItemExist(Ctrl.CtrlID)) Project.ControlList.Item(Ctrl.CtrlID).ItemDest = outFileDsn;
								bool overWrite = Ctrl.CtrlOverwrite;
								if (OutputFile(outFileDsn, overWrite, false, testrun))
								{
									if (Progress.StatusIsCancelled()) return 0;
									// An existing target is deleted before copying. A failed copy
									// is reported, and the loop goes on to the next file.
									try
									{
										if (System.IO.File.Exists(outFileDsn))
										{
											Progress.SendMessage("Deleting file " + file + "...\r\n");
											System.IO.File.Delete(outFileDsn);
										}
										System.IO.File.Copy(inFileName, outFileDsn);
									}
									catch (Exception ex)
									{
										Progress.SendMessage("Copy file " + file + " failed:" + ex.Message + "\r\n", true);
									}
								}
							}
						}
					}
				}
				else if (!String.IsNullOrEmpty(Ctrl.CtrlIFolder))
				{
					string indir = indsn(AGPVars.CurrentFolder, Ctrl.CtrlIFolder);
					if (!string.IsNullOrEmpty(indir))
					{
						string outdir = string.Empty;
						if (!String.IsNullOrEmpty(Ctrl.CtrlOFolderID) || !String.IsNullOrEmpty(Ctrl.CtrlOFolder))
						{
							string outtfolder = GetFolder(Ctrl.CtrlOFolderID, Ctrl.CtrlOFolder);
							outdir = OutDSN(outtfolder, string.Empty, testrun);
						}
						else
						{
							outdir = OutDSN(Ctrl.CtrlIFolder, string.Empty, testrun);
						}

						// Trailing separators are removed so both paths end in a folder name.
						if (indir.EndsWith("\\") || indir.EndsWith("/")) indir = indir.Substring(0, indir.Length - 1);
						if (outdir.EndsWith("\\") || outdir.EndsWith("/")) outdir = outdir.Substring(0, outdir.Length - 1);
						bool overWrite = Ctrl.CtrlOverwrite;

						if (OutputFolder(outdir, overWrite, false, testrun))
						{
							if (Progress.StatusIsCancelled()) return 0;
						}
					}
				}
				UpdateProgress();
			}
			return t;
		}
		/// <summary>
		/// Sends the percentage wrapped in ANSI escape codes that switch to green and then reset.
		/// </summary>
		private void ShowProgress(int pct)
		{
			Progress.SendMessage("\u001b[32m" + pct+"%\u001b[0m");
		}

		/// <summary>
		/// Recursively copies files, overwriting existing ones, and then subfolders. The first
		/// failure at a level records ProjErr and stops that level. The parent loop does not check
		/// ProjErr after a recursive call, so sibling subfolders are still copied.
		/// </summary>
		private void CopyAllFilesAndFolders(string infolder, string outfolder, bool copySubDirs = true)
		{
			DirectoryInfo dir = new DirectoryInfo(infolder); //infolder:Source 
			if (!dir.Exists)
			{
				Project.ProjErr = "Copy folder " + infolder + " failed. Folder not exists.";
				return;
			}

			DirectoryInfo[] dirs = dir.GetDirectories();

			// If the destination directory doesn't exist, create it.
			if (!Directory.Exists(outfolder))
			{
				try
				{
					Directory.CreateDirectory(outfolder);
				}
				catch (UnauthorizedAccessException ex)
				{
					Project.ProjErr = "Create directory " + outfolder + " failed. UnauthorizedAccessException: " + ex.Message; // Indicates a failure trying to write to a read-only location.
					return;
				}
				catch (IOException ex)
				{
					Project.ProjErr = "Create directory " + outfolder + " failed. IOException: " + ex.Message; // Indicates that sourceFileName and destFileName refer to the same location, 
					return;
					// the file is in use (for example, when copying to or from a serial port), or another I/O error occurred.
				}
				catch (Exception ex)
				{
					Project.ProjErr = "Create directory " + outfolder + " failed. Exception: " + ex.Message;
					return;
				}
			}

			// Get the files in the directory and copy them to the new location.
			FileInfo[] files = dir.GetFiles();
			foreach (FileInfo file in files)
			{
				string temppath = Path.Combine(outfolder, file.Name);
				try
				{
					file.CopyTo(temppath, true);
				}
				catch (UnauthorizedAccessException ex)
				{
					Project.ProjErr = "Copy file to " + temppath + " failed. UnauthorizedAccessException: " + ex.Message; // Indicates a failure trying to write to a read-only location.
					return;
				}
				catch (IOException ex)
				{
					Project.ProjErr = "Copy file to " + temppath + " failed. IOException: " + ex.Message; // Indicates that sourceFileName and destFileName refer to the same location, 
					return;
					// the file is in use (for example, when copying to or from a serial port), or another I/O error occurred.
				}
				catch (Exception ex)
				{
					Project.ProjErr = "Copy file to " + temppath + " failed. Exception: " + ex.Message;
					return;
				}
			}

			// The wait interval comes from the registry and falls back to 1 when the value is
			// missing, not numeric, or not positive.
			string sFpw = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "ProgressBarSetWaitIntervalForFileCopy");
			int iFpw = 1;
			int iFpw2;
			if (int.TryParse(sFpw, out iFpw2))
			{
				if (iFpw2 > 0) iFpw = iFpw2;
			}

			if (AGPVars.pdlg_total_file_count > 0)
			{
				AGPVars.pdlg_file_count += files.Length;
				int progress = (AGPVars.pdlg_file_count * 100) / AGPVars.pdlg_total_file_count;
				// Shows the folder relative to the copy root, skipping the separator. For example,
				// root "C:\t" and folder "C:\t\css" show "css". The folder's own name is shown
				// when it is not under the root.
				string sFolder = infolder.StartsWith(AGPVars.pdlg_root_folder) && infolder.Length > AGPVars.pdlg_root_folder.Length ? infolder.Substring(AGPVars.pdlg_root_folder.Length + 1) : Path.GetFileName(infolder);
				AGPVars._STATUS.ShowStatus2("Copying " + sFolder + "...");
				AGPVars._STATUS.SetProgress(progress, iFpw);
			}

			// Copy subdirectories and their contents to new location.
			if (copySubDirs)
			{
				foreach (DirectoryInfo subdir in dirs)
				{
					string temppath = Path.Combine(outfolder, subdir.Name);
					CopyAllFilesAndFolders(subdir.FullName, temppath, copySubDirs);
				}
			}
		}

		/// <summary>
		/// Deletes files first and then each subfolder recursively before removing the folder
		/// itself. Every exception is swallowed, so a locked file can leave the folder partly
		/// deleted without any report.
		/// </summary>
		private void DeleteFolder(string Folder)
		{
			if (Directory.Exists(Folder))
			{
				try
				{
					DirectoryInfo d = new DirectoryInfo(Folder);

					foreach (FileInfo f in d.GetFiles())
						f.Delete();

					foreach (DirectoryInfo dr in d.GetDirectories())
					{
						DeleteFolder(dr.FullName);//Call recursively for SubFolders
						if (Directory.Exists(dr.FullName)) dr.Delete(true);//Delete SubFolders the call above left
					}
					Directory.Delete(Folder);
				}
				catch { }
			}
		}
		/// <summary>
		/// CtrlType is a comma-separated list of control types, matched case-insensitively. A
		/// control qualifies when its condition holds and its ControlList entry, looked up by
		/// CtrlItemId, allows generation. That entry also sets whether header and footer are
		/// skipped. On a real run, ComposerUpdate is set to "0" first.
		/// </summary>
		private int GenOtherScript(bool testrun, string CtrlType, bool Overwrite)
		{
			int ret = 0;
			string[] t = CtrlType.Split(new char[] { ',' });

			if (!testrun) SetV("ComposerUpdate", "0");
			for (int i = 1; i <= Project.ControlCount; i++)
			{
				AGPControl Ctrl = Project.ControlItem(i);
				// Without a related project, any existing report menu output file is deleted.
				if (Ctrl.CtrlID == "reportmenu" && string.IsNullOrEmpty(Project.AppRelatedProject))
				{
					string sFileName = GetFileNameByCtrl(Ctrl);
					string outtfolder = GetFolder(Ctrl.CtrlOFolderID, Ctrl.CtrlOFolder);
					string d = OutDSN(outtfolder, sFileName, testrun);
					if (File.Exists(d)) File.Delete(d);
				}

				bool Copy = false;
				foreach (string s2 in t)
				{
					if (s2.ToLowerInvariant() == Ctrl.CtrlType.ToLowerInvariant())
					{
						Copy = true;
						break;
					}
				}
				if (Copy) Copy = CheckCond(Ctrl.CtrlCond, null, null, String.IsNullOrEmpty(Ctrl.CtrlExt) ? null : Project.ExtensionItem(Ctrl.CtrlExt));
				string sCtrlID = CtrlItemId(Ctrl);
				if (Copy)
				{
					Ctrl.CtrlSkipHeaderFooter = false;
					if (Project.ControlList.ItemExist(sCtrlID))
					{
						Copy = Project.ControlList.Item(sCtrlID).ItemGen;
						Ctrl.CtrlSkipHeaderFooter = Project.ControlList.Item(sCtrlID).ItemSkipHeaderFooter;
					}
				}
				if (Copy)
				{
					string sCtrlOfile = Ctrl.CtrlOFile;
					// Both branches record the resolved destination in ControlList. Only a test
					// run adds to the returned count.
					if (testrun)
					{
						string FileN = GetFileNameByCtrl(Ctrl);
						string sOFolderID = Ctrl.CtrlOFolderID;
						string outfdir = GetFolder(sOFolderID, Ctrl.CtrlOFolder);
						string outdsn = OutDSN(outfdir, FileN, testrun);
						if (Project.ControlList.ItemExist(sCtrlID)) Project.ControlList.Item(sCtrlID).ItemDest = outdsn;
						if (OutputFile(outdsn, true, true, testrun)) ret += 1;
					}
					else
					{
						string FileN = GetFileNameByCtrl(Ctrl);
						string sOFolderID = Ctrl.CtrlOFolderID;
						string outfdir = GetFolder(sOFolderID, Ctrl.CtrlOFolder);
						string outdsn = OutDSN(outfdir, FileN, true);
						if (Project.ControlList.ItemExist(sCtrlID)) Project.ControlList.Item(sCtrlID).ItemDest = outdsn;
					}
				}

			}
			return ret;
		}
		/// <summary>
		/// Returns false only when the file exists and Overwrite is off. It returns true in a test
		/// run, when the file is missing, when overwriting is allowed, or when checking throws.
		/// </summary>
		private bool OutputFile(string FileName, bool Overwrite, bool prompt, bool testrun)
		{
			try
			{
				if (testrun) return true;
				if (!File.Exists(FileName)) return true;

				if (!Overwrite)
				{
					return false;
				}
				return true;
			} catch (Exception)
			{
				return true;
			}
		}

		/// <summary>
		/// Applies the same decision to a folder: false only when the folder exists and Overwrite
		/// is off.
		/// </summary>
		private bool OutputFolder(string foldername, bool Overwrite, bool prompt, bool testrun)
		{
			try
			{
				if (testrun) return true;
				if (!Directory.Exists(foldername)) return true;

				if (!Overwrite)
				{
					return false;
				}
				return true;
			}
			catch
			{
				return true;
			}
		}

	}
}

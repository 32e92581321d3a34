/*
 * These members pull a project's Git repository through LibGit2Sharp, keep numbered backups of a
 * project file, and drive script generation across databases, tables, charts, fields and
 * miscellaneous output. Failures are reported through the shared Project.ProjErr string, which
 * most methods set. GenerateScript checks it, together with Progress.StatusIsCancelled, after each
 * stage and stops early. In a test run, GenDB registers copy items in Project.ControlList; a real
 * run copies only items whose ItemGen flag is set. CheckCond evaluates condition strings with the
 * script engine held in AGPVars.ScriptEngine, and the folder helpers map control IDs to output
 * folders.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using Ookii.Dialogs.WinForms;
using LibGit2Sharp;

namespace DORLERO
{
	public partial class AGP
	{
		//
		// GIT Functions
		//
		public bool PullProjectFromGit(string projFile)
		{
			// Cleared first so that after a false return, callers read only this call's message in
			// Project.ProjErr.
			Project.ProjErr = string.Empty;
			if (!CheckGitSettings(projFile, true))
				return false;
			// With no remote URL configured, nothing is pulled and control falls through to the
			// final return false.
			if (!string.IsNullOrEmpty(Project.GitRemoteUrl))
			{
				Progress.ShowStatus2("Pulling project from Git. Please wait...");
				string repoPath = GetRepoFolder(projFile, true);
				string repoName = Path.GetFileName(repoPath);
				string FileName = common.GetFileNameWithoutExtension(projFile);
				// The branch name is always master, because GetGitBranchName ignores its argument.
				string branchName = GetGitBranchName(FileName);
				// The remote name is the last URL segment without its extension, so a URL ending
				// in /team/app.git gives the remote name app.
				string remoteName = GetGitRemoteName(Project.GitRemoteUrl);
				using (var repo = new Repository(repoPath))
				{
					var remote = repo.Network.Remotes.FirstOrDefault(r => r.Name == remoteName);
					// If no remote with that name is registered, it is added with the project URL
					// and looked up again.
					if (remote == null)
					{
						repo.Network.Remotes.Add(remoteName, Project.GitRemoteUrl);
						remote = repo.Network.Remotes.FirstOrDefault(r => r.Name == remoteName);
					}
					try
					{
						// When HasRemoteBranch reports that the remote lacks the branch, there is
						// nothing to pull, so the status is closed and success is returned.
						if (!HasRemoteBranch(repo, branchName))
						{
							Progress.CloseStatus();
							return true;
						}
						// Checkout switches the working tree to the branch, and the upstream is
						// set to refs/heads/<branch> on the remote so that TrackingDetails below
						// compares against it.
						var localBranch = Commands.Checkout(repo, branchName);
						repo.Branches.Update(localBranch, b =>
						{
							b.UpstreamBranch = "refs/heads/" + branchName;
							b.Remote = GetGitRemoteName(Project.GitRemoteUrl);
						});
						// The leading plus lets the fetched ref be updated even when the update is
						// not a fast-forward.
						var refSpec = "+refs/heads/" + branchName;
						// The credentials callback ignores the URL, user and requested types, and
						// supplies the project user name and password on every request.
						var fetchOptions = new FetchOptions
						{
							CredentialsProvider = new LibGit2Sharp.Handlers.CredentialsHandler(
							(_url, _user, _cred) => new UsernamePasswordCredentials { Username = Project.GitUserName, Password = Project.GitPassword }
							)
						};
						// Fetching first lets TrackingDetails reflect the remote state before
						// deciding whether a merge is needed.
						repo.Network.Fetch(remoteName, new[] { refSpec }, fetchOptions);

						// Merge remote branch into HEAD
						if (localBranch.TrackingDetails.BehindBy == 0)
						{
							// BehindBy is a nullable int, so only an actual count of zero skips
							// the pull; a null value goes on to the merge.
							Progress.CloseStatus();
							return true;
						}
						// With FailOnConflict set to false, the merge completes and leaves
						// conflicts in the index instead of throwing. The Merge file strategy
						// writes conflict markers into the affected files.
						var pullOptions = new PullOptions
						{
							MergeOptions = new MergeOptions
							{
								FailOnConflict = false,
								FileConflictStrategy = CheckoutFileConflictStrategy.Merge
							},
							FetchOptions = new FetchOptions
							{
								CredentialsProvider = new LibGit2Sharp.Handlers.CredentialsHandler(
								(_url, _user, _cred) => new UsernamePasswordCredentials { Username = Project.GitUserName, Password = Project.GitPassword }
								)
							}
						};
						// Pull fetches again with its own credentials and then merges. The
						// signature uses the Windows user name and domain name, stamped with the
						// current time.
						Commands.Pull(
						  repo,
						  new Signature(Environment.UserName, Environment.UserDomainName, DateTimeOffset.Now),
						  pullOptions);

						// Check conflicts
						int cnt = repo.Index?.Conflicts?.Count() ?? 0;
						// Conflicts are counted from the index, with 0 used when it is null. For
						// example, three conflicts in repository app produce the message "3
						// conflicts exists in repository 'app'..." and a false result.
						if (cnt > 0)
						{
							Project.ProjErr = cnt.ToString() + " conflicts exists in repository '" + repoName + "'. Please resolve conflicts first and then commit project.";
							Progress.CloseStatus();
							return false;
						}
						Progress.CloseStatus();
						return true;
					}
					catch (LibGit2SharpException ex)
					{
						// Only LibGit2SharpException is caught here, so other exception types, and
						// failures opening the Repository above the try, propagate to the caller.
						Project.ProjErr = "Error in repository '" + repoName + "': " + ex.Message;
						Progress.CloseStatus();
						return false;
					}
				}
			}
			// Reached only when Project.GitRemoteUrl is empty.
			return false;
		}

		// Get Git remote name from remote URL
		string GetGitRemoteName(string url)
		{
			Uri remoteUri;
			var repoName = string.Empty;
			if (Uri.TryCreate(url, UriKind.Absolute, out remoteUri))
				repoName = Path.GetFileName(remoteUri.LocalPath);
			return common.GetFileNameWithoutExtension(repoName); // Remove ".git"
		}

		// Get Git branch name
		string GetGitBranchName(string FileName)
		{
			return "master";
		}

		// Get Git relative path
		string GetGitRelPath(string projFile)
		{
			string FileName = common.GetFileNameWithoutExtension(projFile); // Use project file name
			string FileHash = common.GetMD5Hash(projFile); // File path has MD5 hash
			// The hash of the full project file path keeps two projects that share a file name in
			// different folders apart, as in Sales_<hash1> and Sales_<hash2>.
			return FileName + "_" + FileHash;
		}

		// Use branches per configuration files (instead main branch only)
		public bool UseProjectVersioning()
		{
			// Use HKCU as this is a per user settings
			string useGitBranchProjectVersioning = common.LoadRegValue("HKCU", common.reg_Section_Settings_General, "UseProjectVersioning");
			// The per-user HKCU value is read as a string and converted by
			// common.ConvertToBoolean.
			return common.ConvertToBoolean(useGitBranchProjectVersioning);
		}
		//
		// Functions
		//

		// Backup project file
		bool BackupProject(string projFile, string backupFolder, int maxCount)
		{
			// Any exception during backup sets ProjErr, closes the status and returns false. A
			// missing project file is not an error: nothing is done and true is returned.
			try
			{
				if (File.Exists(projFile))
				{
					string FileName = common.GetFileName(projFile);
					Progress.ShowStatus2("Backing up project " + FileName + ". Please wait...");
					common.ForceFolder(backupFolder);
					string fileName = common.GetFileNameWithoutExtension(projFile);
					string fileExt = common.GetFileExtension(projFile);

					// Check existence
					int iMax = 1;
					// Probes upward for the first missing slot. If Sales(1), Sales(2) and Sales(3)
					// exist, the loop stops at 4 and iMax ends as 3, the highest contiguous index.
					string backupFile = common.CombinePath(backupFolder, BackupFileName(fileName, fileExt, iMax));
					while (File.Exists(backupFile))
					{
						iMax += 1;
						backupFile = common.CombinePath(backupFolder, BackupFileName(fileName, fileExt, iMax));
					}
					iMax -= 1;

					// Re-organize
					for (int i = iMax; i > 0; i--)
					{
						// Rotation runs from the highest index down so each move targets a slot
						// that is already vacated. With maxCount 3 and backups 1 to 3, slot 3 is
						// deleted, 2 moves to 3 and 1 moves to 2; any index at or above maxCount
						// is deleted rather than moved.
						backupFile = common.CombinePath(backupFolder, BackupFileName(fileName, fileExt, i));
						if (i >= maxCount) {
							if (File.Exists(backupFile))
								File.Delete(backupFile);
						}
						else
						{
							string nextBackupFile = common.CombinePath(backupFolder, BackupFileName(fileName, fileExt, i + 1));
							if (File.Exists(backupFile))
								File.Move(backupFile, nextBackupFile);
						}
					}

					// Add current
					backupFile = common.CombinePath(backupFolder, BackupFileName(fileName, fileExt, 1));
					// The newest copy always lands in slot 1, with overwrite allowed, so at most
					// maxCount numbered backups remain in the contiguous run.
					File.Copy(projFile, backupFile, true);
					Progress.CloseStatus();
				}
				return true;
			}
			catch (Exception ex)
			{
				Project.ProjErr = ex.Message;
				Progress.CloseStatus();
				return false;
			}
		}

		/// <summary>
		/// Builds names like Sales(2).agp from ("Sales", "agp", 2), and Sales(2) when the extension
		/// is empty.
		/// </summary>
		string BackupFileName(string FileName, string FileExt, int Index)
		{
			return FileName + "(" + Index.ToString() + ")" + (string.IsNullOrEmpty(FileExt) ? string.Empty : "." + FileExt);
		}

		// Delete files
		void DelFiles(string Folder, string Ext, List<string> ExceptionList)
		{
			// Matches on the given extension, with file names compared case-sensitively against
			// ExceptionList. Directory.GetFiles also matches longer extensions when the pattern
			// extension has exactly three characters.
			string[] files = Directory.GetFiles(Folder, "*." + Ext);
			foreach (string f in files)
			{
				string filename = common.GetFileName(f);
				if (!ExceptionList.Contains(filename))
					File.Delete(f);
			}
		}

		// Generate script
		int GenerateScript(bool testrun)
		{
			int wrkcnt;
			AGPTable wrkTbl;
			AGPChart wrkChart;
			AGPField wrkFld;
			// wrkcnt accumulates the counts returned by each generation step. InitGenerateCount
			// starts it at 0, and GenerateCount returns it unchanged.
			wrkcnt = InitGenerateCount();

			// Init
			CheckProjectID();
			LoadProjectVariables(); // Load project variable
			AGPVars.gen_count_all = 0;
			// Preparation pass: fixes each table's TblGen flag and custom error state before the
			// generation count is computed.
			foreach (AGPTable loopTable in Project.DB._Tables)
			{
				if ((loopTable.TblReportType == "dashboard" || loopTable.TblReportType == "custom") && loopTable.TblCustomError != string.Empty)
					loopTable.TblCustomError = string.Empty;
				// Because && binds tighter than ||, this reads as (not dashboard or custom, and no
				// fields) or (dashboard with no dashboards).
				if (loopTable.TblReportType != "dashboard" && loopTable.TblReportType != "custom" && loopTable.FieldCount == 0 || loopTable.TblReportType == "dashboard" && loopTable.DashboardCount == 0)
					loopTable.TblGen = false;
				// Dashboard and custom tables had their errors cleared above, so only other report
				// types reach this branch. Custom views and reports with an error are skipped;
				// other types have the error and custom SQL discarded.
				if (!string.IsNullOrEmpty(loopTable.TblCustomError))
				{
					if (loopTable.TblType == "CUSTOMVIEW" || loopTable.TblType == "REPORT")
					{
						loopTable.TblGen = false;
					}
					else
					{
						loopTable.TblCustomError = string.Empty;
						loopTable.TblCustomSQL = string.Empty;
					}
				}
				Project.DB.SetTableItem(loopTable.TblName);
				LoadTableVariables(loopTable); // Load dataset variable
			}
			// The total is taken only after every TblGen flag is settled, and the running count is
			// reset.
			AGPVars.gen_count_all = GetGenCount();
			AGPVars.gen_count = 0;

			// Gen databases
			wrkcnt += GenDB(Project.DB, testrun);
			foreach (AGPLinkDatabase wrkDB in Project.LinkDBs)
				wrkcnt += GenDB(wrkDB, testrun);

			// Copy source
			if (testrun)
			{
				wrkcnt += CopySource(testrun, 0);
			} else
			{
				// A real run calls CopySource twice: first as a test to obtain a count, which is
				// then passed to the real call.
				int progressCount = CopySource(true, 0);
				wrkcnt += CopySource(testrun, progressCount);
				ShowProgress(0);
			}
			// A test run clears ProjErr and continues, so missing optional files do not stop it. A
			// real run returns as soon as an error or cancellation is seen.
			if (!string.IsNullOrEmpty(Project.ProjErr) || Progress.StatusIsCancelled()) {
				if (testrun) // Ignore errors when test run (e.g. missing conditional files)
					Project.ProjErr = string.Empty;
				else
					return GenerateCount(wrkcnt);
			}

			// Generate tables
			for (int t = 1; t <= Project.DB.TableCount; t++) {
				wrkTbl = Project.DB.TableSeq(t);
				// Tables with system generation units get their table script even when TblGen is
				// false; charts and fields below still require TblGen.
				if (wrkTbl.TblGen || !string.IsNullOrEmpty(wrkTbl.TblSysGenUnits)) {
					Project.DB.SetTableSeq(t);
					LoadTableVariables(wrkTbl); // Load dataset variable
					wrkcnt += GenTableScript(wrkTbl, testrun); // Gen table
					// In a test run, the table loop stops at the first generated table once the
					// cumulative count is nonzero, including counts added by earlier steps.
					// Execution then continues to the miscellaneous files.
					if (testrun && wrkcnt > 0) {
						break;
					}
					if (!testrun && (!string.IsNullOrEmpty(Project.ProjErr) || Progress.StatusIsCancelled()))
						return GenerateCount(wrkcnt);
				}
				if (wrkTbl.TblGen) {
					// Generate Chart
					for (int ch = 1; ch <= wrkTbl.ChartCount; ch++) {
						wrkChart = wrkTbl.ChartSeq(ch);
						bool showChart = false;
						if (wrkChart.ShowChart) {
							Project.DB.SetTableItem(wrkTbl.TblName);
							wrkTbl.SetChartItem(wrkChart.ChartName);
							showChart = true;
						}
						if (showChart) {
							// Each chart with ShowChart set is generated after its table and chart
							// are made current.
							wrkcnt += GenChartScript(wrkChart, testrun);
							if (!testrun && (!string.IsNullOrEmpty(Project.ProjErr) || Progress.StatusIsCancelled())) {
								return GenerateCount(wrkcnt);
							}
						}
					}

					// Generate field
					for (int fd = 1; fd <= wrkTbl.FieldCount; fd++) {
						wrkFld = wrkTbl.FieldSeq(fd);
						if (wrkFld.FldGenerate) {
							// Table t and field fd are made current before each field script is
							// generated.
							Project.DB.SetTableSeq(t);
							wrkTbl.SetFieldSeq(fd);
							wrkcnt += GenFieldScript(wrkFld, testrun);
							if (!testrun && (!string.IsNullOrEmpty(Project.ProjErr) || Progress.StatusIsCancelled())) {
								return GenerateCount(wrkcnt);
							}
						}
					}
				}
			}

			// Generate miscellaneous files
			wrkcnt = wrkcnt + GenMisc(testrun);
			if (!testrun && (!string.IsNullOrEmpty(Project.ProjErr) || Progress.StatusIsCancelled()))
				return GenerateCount(wrkcnt);
			// The remaining script categories are passed as one comma-separated list.
			wrkcnt = wrkcnt + GenOtherScript(testrun, "other,simple,system", true);
			if (!testrun && (!string.IsNullOrEmpty(Project.ProjErr) || Progress.StatusIsCancelled()))
				return GenerateCount(wrkcnt);
			return GenerateCount(wrkcnt);
		}

		// Init generate count
		int InitGenerateCount()
		{
			return 0;
		}

		// Generate count
		int GenerateCount(int wrkcnt)
		{
			return wrkcnt;
		}

		// Make safe TblVar
		void CheckTblVar(bool CheckCtrl = false)
		{
			var ignoreCase = StringComparison.CurrentCultureIgnoreCase;
			var matchCase = StringComparison.CurrentCulture;
			// OrderBy is stable and gives TblGen false the key 0, so non-generated tables are
			// processed first. Tables with custom report type are included only when IncludeFiles
			// is set.
			var tbls = Project.DB._Tables.FindAll(x => x.TblLoaded && (x.TblReportType != "custom" || x.IncludeFiles)).OrderBy(y => y.TblGen ? 1 : 0).ToList(); // Check TblGen first
			int i = 0;
			var sTblVar = string.Empty;
			var sTblCaption = string.Empty;
			var sCamel = string.Empty;

			// Process TblVar / TblCaption
			foreach (var Tbl in tbls)
			{
				i = 1;
				sTblVar = Tbl.TblVar;
				sTblCaption = Tbl.TblCaption;
				sCamel = common.ToPascalCase(sTblVar);
				// A clash is another table whose TblVar matches ignoring case, or whose PascalCase
				// form matches. The first processed table of a clashing pair gets renamed: with
				// A(orders, not generated) and B(Orders, generated), A becomes orders2 and B keeps
				// Orders.
				var dupTbl = tbls.Find(x => x.TblName != Tbl.TblName && (sTblVar.Equals(x.TblVar, ignoreCase) || sCamel.Equals(common.ToPascalCase(x.TblVar), ignoreCase)));
				while (dupTbl != null)
				{
					i += 1;
					sTblVar = Tbl.TblVar + i.ToString();
					sTblCaption = Tbl.TblCaption + " " + i.ToString();
					sCamel = common.ToPascalCase(sTblVar);
					dupTbl = tbls.Find(x => x.TblName != Tbl.TblName && (sTblVar.Equals(x.TblVar, ignoreCase) || sCamel.Equals(common.ToPascalCase(x.TblVar), ignoreCase)));
				}
				if (sTblVar != Tbl.TblVar)
				{
					// The caption is renamed, for example to "Orders 2", only while it still
					// equals the default caption derived from the table name.
					if (Tbl.TblCaption == common.caption(Tbl.TblName)) // Set new caption if default caption
					{
						Tbl.TblCaption = sTblCaption;
					}
					Tbl.TblVar = sTblVar;
				}
			}

			// Check TblVar cases of controls
			if (CheckCtrl)
			{
				// Collects distinct IDs of table and report controls whose output folder ID is
				// _views.
				List<string> ctlids = new List<string>();
				foreach (AGPControl ctrl in Project.Controls) {
					if ((ctrl.CtrlType == "table" || ctrl.CtrlType == "report") && ctrl.CtrlOFolderID == "_views" && !ctlids.Contains(ctrl.CtrlID))
						ctlids.Add(ctrl.CtrlID);
				}
				foreach (string ctlid in ctlids) {
					tbls = Project.DB._Tables.FindAll(x => x.TblGen && x.TblVar.EndsWith(ctlid, ignoreCase)).ToList();
					var loadedTbls = Project.DB._Tables.FindAll(x => x.TblLoaded).ToList();
					foreach (var Tbl in tbls) {
						i = 1;
						sTblVar = Tbl.TblVar;
						sCamel = common.ToPascalCase(sTblVar);
						// For generated tables whose var ends with the control ID, a clash is a
						// loaded table whose PascalCase var followed by the PascalCase ID equals
						// this table's PascalCase var. A numeric suffix is added until no such
						// table exists.
						var dupTbl = loadedTbls.Find(x => x.TblName != Tbl.TblName && sCamel.Equals(common.ToPascalCase(x.TblVar) + common.ToPascalCase(ctlid), ignoreCase));
						while (dupTbl != null) {
							i += 1;
							sTblVar = Tbl.TblVar + i.ToString();
							sCamel = common.ToPascalCase(sTblVar);
							dupTbl = loadedTbls.Find(x => x.TblName != Tbl.TblName && sCamel.Equals(common.ToPascalCase(x.TblVar) + common.ToPascalCase(ctlid), ignoreCase));
						}
						if (sTblVar != Tbl.TblVar)
							Tbl.TblVar = sTblVar;
					}
				}
			}

			// Chart var/field var
			string wrkvar = "";
			List<string> tmpVars = new List<string>();
			foreach (var Tbl in Project.DB._Tables) {
				if (Tbl.TblLoaded && (Tbl.TblGen || !string.IsNullOrEmpty(Tbl.TblSysGenUnits))) {
					// Chart vars and field params share one list per table, so a field cannot
					// reuse a chart's var. Comparison is case-sensitive, and the list is reset for
					// each table.
					i = 0;
					tmpVars.Clear();
					foreach (var chart in Tbl._Charts) {
						string str = chart.ChartVar;
						wrkvar = str;
						i = 1;
						// Duplicates gain leading underscores until unique; a second chart var c1
						// becomes _c1.
						while (tmpVars.Exists(v => v.Equals(wrkvar, matchCase))) // Vars must be unique among charts
						{
							i += 1;
							str = "_" + str;
							wrkvar = str;
						}
						if (str != chart.ChartVar)
							chart.ChartVar = str;
						wrkvar = chart.ChartVar;
						tmpVars.Add(wrkvar);
					}
					foreach (var fld in Tbl._Fields) {
						string str = fld.FldParm;
						wrkvar = str;
						i = 1;
						while (tmpVars.Exists(v => v.Equals(wrkvar, matchCase))) { // Vars must be unique among fields
							i += 1;
							str = "_" + str;
							wrkvar = str;
						}
						// For fields, the adjusted name is stored as FldVar with an x_ prefix,
						// while FldParm itself is what gets added to the list.
						if (str != fld.FldParm)
							fld.FldVar = "x_" + str;
						wrkvar = fld.FldParm;
						tmpVars.Add(wrkvar);
					}
				}
			}
		}

		// Add Control ID to TblGenUnits
		string AddSysGenUnits(string units, string id)
		{
			// Empty entries are removed and duplicates collapsed. Units "a,,b" with id "c" give
			// "a,b,c", and id "a" against "a,b" gives "a,b".
			List<string> cols = Convert.ToString(units).Split(',').ToList();
			if (!cols.Contains(id))
				cols.Add(id);
			cols = cols.Where(s => !string.IsNullOrEmpty(s)).Distinct().ToList(); // Filter
			return string.Join(",", cols);
		}

		// Check if table should be generated for control
		bool GenTableUnit(AGPTable Tbl, AGPControl Ctrl)
		{
			bool genTbl = Tbl.TblGen;
			// An exact match of the control ID in the comma list forces generation even when
			// TblGen is false.
			if (!string.IsNullOrEmpty(Tbl.TblSysGenUnits)) {
				var sysGenUnits = Tbl.TblSysGenUnits.Split(',');
				foreach (var unitsId in sysGenUnits) {
					if (unitsId == Ctrl.CtrlID) {
						genTbl = true;
						break;
					}
				}
			}
			if (genTbl) {
				// Table controls accept TABLE, VIEW, CUSTOMVIEW and LINKTABLE; report controls
				// accept only REPORT; every other pairing is rejected.
				if (Ctrl.CtrlType == "table" && (Tbl.TblType == "TABLE" || Tbl.TblType == "VIEW" || Tbl.TblType == "CUSTOMVIEW" || Tbl.TblType == "LINKTABLE"))
					genTbl = true;
				else if (Ctrl.CtrlType == "report" && Tbl.TblType == "REPORT")
					genTbl = true;
				else
					genTbl = false;
			}
			if (genTbl) {
				// The control condition is evaluated last, with the control's extension when
				// CtrlExt is set; an empty condition passes.
				genTbl = CheckCond(Ctrl.CtrlCond, Tbl, null, string.IsNullOrEmpty(Ctrl.CtrlExt) ? null : Project.ExtensionItem(Ctrl.CtrlExt));
			}
			return genTbl;
		}

		// Generate database and data (for local PHP only)
		int GenDB(AGPDatabase_base DBObj, bool testrun)
		{
			string filePath = string.IsNullOrEmpty(DBObj.DBPath) ? string.Empty : DBObj.DBPath;
			string folderPath = string.Empty;
			string destFolder = Project.AppRootFolder.Trim(); // Application folder
			string uploadPath = string.IsNullOrEmpty(Project.UploadPath) ? string.Empty : Project.UploadPath; // Upload folder

			// Remove prefix "~"
			if (uploadPath.Length >= 1 && uploadPath.Substring(0, 1) == "~")
			{
				// Strips the ~ and one following slash or backslash, so ~/uploads becomes uploads.
				uploadPath = uploadPath.Substring(1);
				if (uploadPath.Length >= 1 && (uploadPath.Substring(0, 1) == "/" || uploadPath.Substring(0, 1) == "\\"))
					uploadPath = uploadPath.Substring(1);
			}
			// The upload folder is created under the application root only when the path has no
			// "://", no colon followed by two backslashes, and no leading two backslashes.
			if (!string.IsNullOrEmpty(uploadPath) && !uploadPath.Contains("://") && !uploadPath.Contains(":\\\\") && !uploadPath.StartsWith("\\\\"))
			{
				folderPath = common.CombinePath(destFolder, uploadPath);
				common.ForceFolder(folderPath); // Make sure folder exists
			}
			string logPath = string.IsNullOrEmpty(Project.LogPath) ? string.Empty : Project.LogPath.Trim(); // Log folder
			if (logPath.Length >= 1 && logPath.Substring(0, 1) == "~")
			{
				logPath = logPath.Substring(1);
				if (logPath.Length >= 1 && (logPath.Substring(0, 1) == "/" || logPath.Substring(0, 1) == "\\"))
					logPath = logPath.Substring(1);
			}
			// Unlike the upload path, any non-empty log path is combined with the application root
			// and created.
			if (!string.IsNullOrEmpty(logPath))
			{
				folderPath = common.CombinePath(destFolder, logPath);
				common.ForceFolder(folderPath); // Make sure folder exists
			}
			string sourceFile = string.Empty;
			// The database copy goes under the application root, or under Project.Destination when
			// the database has no path.
			folderPath = destFolder;
			string destFile = string.Empty;
			if (string.IsNullOrEmpty(filePath)) // Path does not exist, use destination folder
			{
				folderPath = Project.Destination;
			}
			else
			{

				// Remove prefix "~"
				if (filePath.Length >= 1 && filePath.Substring(0, 1) == "~")
				{
					filePath = filePath.Substring(1);
					if (filePath.Length >= 1 && (filePath.Substring(0, 1) == "/" || filePath.Substring(0, 1) == "\\"))
						filePath = filePath.Substring(1);
				}
			}
			// Access and SQLite use the physical path. Otherwise the file is read from
			// AttachDbFilename, but only when the connection string also contains \SQLExpress:
			// "AttachDbFilename=C:\data\app.mdf;" yields C:\data\app.mdf, the text between the
			// first = and ; after the key.
			if (DBObj.DBType?.ToUpperInvariant() == "ACCESS" || DBObj.DBType?.ToUpperInvariant() == "SQLITE")
			{
				sourceFile = DBObj.DBPhyPath;
			}
			else if (!string.IsNullOrEmpty(DBObj.DBConnstr))
			{
				int idx = DBObj.DBConnstr.IndexOf("AttachDbFilename", StringComparison.InvariantCultureIgnoreCase);
				int idx2 = DBObj.DBConnstr.IndexOf("\\SQLExpress", StringComparison.InvariantCultureIgnoreCase);
				if (idx >= 0 && idx2 >= 0)
				{
					idx2 = DBObj.DBConnstr.IndexOf("=", idx);
					int idx3 = DBObj.DBConnstr.IndexOf(";", idx);
					if (idx2 >= 0)
					{
						if (idx3 >= 0)
							sourceFile = DBObj.DBConnstr.Substring(idx2 + 1, idx3 - idx2 - 1);
						else
							sourceFile = DBObj.DBConnstr.Substring(idx2 + 1);
					}
				}
			}
			string fileName = common.GetFileName(sourceFile);
			if (!string.IsNullOrEmpty(filePath))
			{
				folderPath = common.CombinePath(folderPath, filePath);
			}
			destFile = common.CombinePath(folderPath, fileName);
			// Databases with no local file leave sourceFile empty, which fails this check, so
			// nothing is copied.
			if (File.Exists(sourceFile)) // If name not blank
			{
				// Database paths with a UNC prefix or a colon, such as a drive letter, are left in
				// place.
				if (!filePath.StartsWith("\\\\") && filePath.IndexOf(":") < 0) // Exclude local network/drive
				{
					common.ForceFolder(folderPath); // Make sure folder exists

					// Copy database file to application folder
					bool abort = false;
					bool genOk = false;
					if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
					{
						// Nothing is copied when source and destination resolve to the same file.
						// The item key is @ plus the lowercased DBID, or @db when there is none.
						if (Path.GetFullPath(sourceFile) != Path.GetFullPath(destFile))
						{
							string msg = DBObj.DBID;
							if (string.IsNullOrEmpty(msg))
								msg = "db";
							msg = "@" + msg.ToLowerInvariant();
							// A test run only registers the copy in ControlList; a real run copies
							// only if that item exists with ItemGen set.
							if (testrun)
							{
								Project.ControlList.Add(msg, fileName, true, "Copy database");
								Project.ControlList.Item(msg).ItemHasHeaderFooter = false;
							}
							else
							{
								if (Project.ControlList.ItemExist(msg))
									genOk = Project.ControlList.Item(msg).ItemGen;
								if (genOk)
								{
									UpdateProgress();
								}
							}
						}
					}
					try
					{
						if (genOk && !abort && !testrun)
						{
							File.Copy(sourceFile, destFile, true); // Yes, copy from source to destination file
							// A .mdf copy also brings its log file, so app.mdf is accompanied by
							// app_log.ldf when that file exists.
							if (sourceFile.EndsWith(".mdf")) // SQL Server database
							{
								sourceFile = sourceFile.Substring(0, sourceFile.Length - 4) + "_log.ldf";
								destFile = destFile.Substring(0, destFile.Length - 4) + "_log.ldf";
								if (File.Exists(sourceFile))
									File.Copy(sourceFile, destFile, true);
							}
						}
					}
					catch (Exception ex)
					{
						string fname = common.GetFileName(destFile);
						Project.ProjErr = "Failed to copy file '" + fname + "'. Error: " + ex.Message + ".";
						// A failed copy returns a count of 1 with ProjErr set, which makes
						// GenerateScript stop in a real run.
						return 1;
					}
				}
			}
			return 0;
		}

		// Load project variables
		void LoadProjectVariables()
		{
			AGPVars.p_sOverwriteAll = string.Empty;
			sDefaultExt = "php";
			sDefaultPage = "index.php";
		}

		// General function to evaluate conditional expression
		// The conditional expression can be JavaScript / $name like TypeScript
		public bool EvaluateCondition(string str, AGPTable currentTable = null, AGPField currentField = null, AGPExtension ext = null)
		{
			// The field is passed as the generic current object, so CheckCond treats it as a
			// field.
			return CheckCond(str, currentTable, currentField, ext);
		}

		// Check condition (in JavaScript/$name like TypeScript)
		bool CheckCond(string str, AGPTable currentTable = null, object currentObject = null, AGPExtension ext = null)
		{
			// An empty condition always counts as true.
			if (string.IsNullOrEmpty(str))
				return true;
			bool result = true;
			// An engine is created only when none exists, and it is discarded afterwards. A caller
			// that already set AGPVars.ScriptEngine keeps its engine, with these objects added to
			// it.
			bool clear = AGPVars.ScriptEngine == null;
			if (clear)
				AGPVars.ScriptEngine = new Engine();
			// With an extension project, the extension's table, chart or field object is
			// preferred, and the core object is added with the flag true as a fallback. Charts and
			// fields are added only when the extension has the table.
			if (ext != null && ext.PROJ != null) {
				AGPVars.ScriptEngine.AddExtensionProjectObject(ext.PROJ);
				AGPExtTable xtbl = null;
				if (currentTable != null) {
					xtbl = ext.PROJ.DB.TableItem(currentTable.TblName);
					if (xtbl != null)
						AGPVars.ScriptEngine.AddExtensionTableObject(xtbl);
					else
						AGPVars.ScriptEngine.AddTableObject(currentTable, true); // Use core table properties
				}
				if (currentObject != null && xtbl != null) {
					var chart = currentObject as AGPChart;
					if (chart != null) {
						var xchart = xtbl.ChartItem(chart.ChartName);
						if (xchart != null)
							AGPVars.ScriptEngine.AddExtensionChartObject(xchart);
						else
							AGPVars.ScriptEngine.AddChartObject(chart, true); // Use core chart properties
					} else {
						var fld = currentObject as AGPField;
						if (fld != null) {
							var xfld = xtbl.FieldItem(fld.FldName);
							if (xfld != null)
								AGPVars.ScriptEngine.AddExtensionFieldObject(xfld);
							else
								AGPVars.ScriptEngine.AddFieldObject(fld, true); // Use core field properties
						}
					}
				}
			} else {
				// Without an extension, the core project, table and chart or field objects are
				// added with the flag false.
				AGPVars.ScriptEngine.AddProjectObject();
				if (currentTable != null) {
					AGPVars.ScriptEngine.AddTableObject(currentTable, false);
				}
				if (currentObject != null) {
					var chart = currentObject as AGPChart;
					if (chart != null)
						AGPVars.ScriptEngine.AddChartObject(chart, false);
					else {
						var fld = currentObject as AGPField;
						if (fld != null)
							AGPVars.ScriptEngine.AddFieldObject(fld, false);
					}
				}
			}
			var ret = AGPVars.ScriptEngine.GetResult(str);
			var retmsg = ret as string;
			// A string result is true when non-empty, so the string "false" counts as true. Other
			// values go through Convert.ToBoolean, where null gives false and a nonzero number
			// gives true.
			result = retmsg != null ? !string.IsNullOrEmpty(retmsg) : Convert.ToBoolean(ret);
			if (clear)
				AGPVars.ScriptEngine = null;
			return result;
		}

		// Create output folders
		void CreateOutputFolders()
		{
			string buff = string.Empty;
			for (int c = 1; c <= Project.ControlCount; c++) {
				AGPControl ctrl = Project.ControlItem(c);
				// Covers folder controls matched case-insensitively that have a folder name,
				// excluding _security and any whose JSON contains a brace. The value returned by
				// OutDSN is not used.
				if (ctrl.CtrlType.ToLowerInvariant() == "folder" && !string.IsNullOrEmpty(ctrl.CtrlOFolder) && ctrl.CtrlOFolder != "_security" && !ctrl.CtrlOFolderJson.Contains("{")) // Not if json user level
					buff = OutDSN(ctrl.CtrlOFolder, string.Empty, false);
			}
		}

		// Get folder (by ID, override with folder)
		string GetFolder(string Id, string Folder)
		{
			string buff = string.Empty;
			if (!string.IsNullOrEmpty(Id)) { // ID
				buff = GetFolderByID(Id, null);
				// Appends the folder with a single separator, so ID folder models plus Folder sub
				// gives models/sub. An empty ID returns Folder unchanged.
				if (Folder != "") { // Override with folder
					if (!buff.EndsWith("\\") && !buff.EndsWith("/"))
						buff += "/";
					buff += Folder;
				}
			} else {
				buff = Folder;
			}
			return buff;
		}

		// Get folder by ID
		string GetFolderByID(string Id, AGPExtension Ext = null, List<AGPControl> Controls = null)
		{
			List<AGPControl> ctrls = Controls == null ? Project.Controls : Controls;
			if (Ext != null) {
				string path = common.GetCurrentTemplateFolder(Ext.Name);
				string file = common.CombinePath(path, "control.xml");
				// For an extension, its control.xml is loaded and searched first, with the
				// application controls searched when that finds nothing. If loading fails, the
				// search below uses the supplied or application controls.
				if (Project.LoadControls(file, ref Project.ExtControls, ref Project.ExtControlFileMetaData, false)) {
					ctrls = Project.ExtControls;
					string buff = GetFolderByID(Id, null, ctrls); // Get from extension
					if (!string.IsNullOrEmpty(buff))
						return buff;
					else // Get from app
						return GetFolderByID(Id, null);
				}
			}
			for (int c = 1; c <= ctrls.Count; c++) {
				AGPControl ctrl = ctrls[c-1];
				string ctype = ctrl.CtrlType.ToLowerInvariant();
				string wrkId1 = ctrl.CtrlID.ToLowerInvariant();
				string wrkId2 = Id.ToLowerInvariant();
				// IDs match case-insensitively, either exactly or as a prefix followed by /. The
				// first match in list order wins.
				if (ctype == "folder" && (wrkId1 == wrkId2 || Regex.IsMatch(wrkId2, "^" + wrkId1 + "/"))) {
					string buff = ctrl.CtrlOFolder; // Use the folder name in control config
					// The remainder after the control ID is appended to the configured folder, so
					// Id models/sub with folder app/models gives app/models/sub.
					string wrkFolder = wrkId2.Substring(wrkId1.Length); // Check if sub-folder
					if (!string.IsNullOrEmpty(wrkFolder))
						buff += wrkFolder;
					return buff;
				}
			}
			// An empty string means no folder control matched.
			return string.Empty;
		}
	}
}

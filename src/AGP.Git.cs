/*
 * Keeps Git-backed copies of project files in step with the project's folders. CopyGitSource
 * copies a generated folder, either all of it or only the files listed in a Git cache string. The
 * template helpers turn view/edit template extensions on or off from field settings. The
 * versioning methods keep a local LibGit2Sharp repository, commit the project file into it, list
 * and restore its past versions, and fetch from or force-push to a remote over HTTP(S). They share
 * state through Project: most methods report failure by returning false, 0 or an empty string and
 * put the reason in Project.ProjErr.
 */
using Ookii.Dialogs.WinForms;
using LibGit2Sharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.XPath;
using static DORLERO.AGPVars;

namespace DORLERO
{
    public partial class AGP
    {
        // Copy from git cache
        private void CopyGitSource(string sGitCache, string sSourceFolder, string sDestFolder)
        {
            // The cache path is taken only when the cache string is non-empty, the destination
            // folder exists and already holds control.xml. If any of these fails, the whole source
            // tree is copied.
            if (!(!string.IsNullOrEmpty(sGitCache) && Directory.Exists(sDestFolder) && File.Exists(common.CombinePath(sDestFolder, "control.xml"))))
            {
                // No git cache, just copy
                CopyAllFilesAndFolders(sSourceFolder, sDestFolder, true);
            }
            else
            {
                // The relative folder is found by cutting this Git root prefix off sSourceFolder
                // by length. This assumes sSourceFolder starts with the Git path; the Length check
                // below only guards against a path that is too short.
                string sSrcDelimiter = common.GetGitPath();
                sSrcDelimiter = common.IncludeTrailingDelimiter(sSrcDelimiter);
                if (Directory.Exists(sSourceFolder) && sSourceFolder.Length > sSrcDelimiter.Length)
                {
                    string sRelFolder = sSourceFolder.Substring(sSrcDelimiter.Length);
                    // The cache stores paths with forward slashes, so the relative folder must use
                    // them too, or the regex will never match.
                    sRelFolder = sRelFolder.Replace(@"\", @"/"); // Use inner delimiter
                    // Get files
                    string pattern = EscapeRegEx(sRelFolder) + "([\\s\\S]*?)[\\||\\r]"; // Escape the RelPath
                    // The match is case-insensitive and not anchored, so the folder text may occur
                    // anywhere in the cache. For the folder "web/app" and cache text
                    // "web/app/x.js|", group 1 captures "/x.js": the shortest run up to the next
                    // '|' or carriage return.
                    var m = Regex.Matches(sGitCache, pattern, RegexOptions.IgnoreCase);
                    foreach (Match match in m)
                    {
                        string relPath = match.Groups[1].Value.Trim(); // Without leading \
                        // With the example above, "/x.js" becomes "\x.js", which is appended
                        // directly to both the source and destination folders.
                        relPath = relPath.Replace("/", @"\"); // Use windows \
                        string srcFilePath = sSourceFolder + relPath; // With leading \
                        string destFilePath = sDestFolder + relPath; // With leading \
                        // An existing destination file is deleted before the copy. A cache entry
                        // whose source file no longer exists therefore still removes the stale
                        // destination copy.
                        if (File.Exists(destFilePath))
                        {
                            try
                            {
                                File.Delete(destFilePath); // Delete dest file first
                            }
                            catch (UnauthorizedAccessException ex)
                            {
                                // The first failed delete records the error in ProjErr and stops
                                // the loop. Files handled before it stay copied or deleted.
                                Project.ProjErr = "Delete file " + relPath + " from GitPath failed. UnauthorizedAccessException: " + ex.Message;
                                return;
                            }
                            catch (IOException ex)
                            {
                                Project.ProjErr = "Delete file " + relPath + " from GitPath failed. IOException: " + ex.Message;
                                return;
                            }
                            catch (Exception ex)
                            {
                                Project.ProjErr = "Delete file " + relPath + " from GitPath failed. Exception: " + ex.Message;
                                return;
                            }
                        }
                        if (File.Exists(srcFilePath)) // Copy source file
                        {
                            try
                            {
                                // The destination subfolder may not exist yet for files in new
                                // subfolders, so it is created before File.Copy. File.Copy would
                                // fail without it.
                                string destFolder = common.GetFilePath(destFilePath);
                                if (!Directory.Exists(destFolder)) common.ForceFolder(destFolder);
                                File.Copy(srcFilePath, destFilePath, true);
                            }
                            catch (UnauthorizedAccessException ex)
                            {
                                // A copy failure is handled like a delete failure: ProjErr is set
                                // and the remaining cache entries are skipped.
                                Project.ProjErr = "Copy file " + relPath + " to GitPath failed. UnauthorizedAccessException: " + ex.Message;
                                return;
                            }
                            catch (IOException ex)
                            {
                                Project.ProjErr = "Copy file " + relPath + " to GitPath failed. IOException: " + ex.Message;
                                return;
                            }
                            catch (Exception ex)
                            {
                                Project.ProjErr = "Copy file " + relPath + " to GitPath failed. Exception: " + ex.Message;
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // This covers both a missing source folder and a path no longer than the Git
                    // root, where there is no relative part to cut off.
                    Project.ProjErr = "Incorrect source folder: " + sSourceFolder + ". Copy failed.";
                }
            }
        }

        // Escape regular expression characters in pattern
        private string EscapeRegEx(string sPattern)
        {
            // Used so that folder names are matched literally in CopyGitSource: for example "a.b"
            // becomes "a\.b", so the dot no longer matches any character.
            return Regex.Escape(sPattern);
        }

        // Set up view edit templates
        private void SetupViewEditTemplates()
        {
            // Every template extension is disabled first, so the second loop leaves enabled only
            // the templates still used by some field. Templates no longer referenced stay off.
            foreach (AGPExtension extension in Project._Extensions) // Disable all view edit templates
            {
                if (extension.IsViewTemplate) extension.Enabled = false;
                if (extension.IsEditTemplate) extension.Enabled = false;
            }
            // Only tables marked for generation count. Templates set on fields of other tables do
            // not enable anything.
            foreach (AGPTable table in Project.DB._Tables) // Enable view edit templates of fields
            {
                if (table.TblGen)
                {
                    foreach (AGPField field in table._Fields)
                    {
                        // View and edit settings are handled separately, so one field can enable
                        // two different extensions.
                        if (!string.IsNullOrEmpty(field.FldViewTemplate)) SetupViewEditTemplate(field.FldViewTemplate, true);
                        if (!string.IsNullOrEmpty(field.FldEditTemplate)) SetupViewEditTemplate(field.FldEditTemplate, false);
                    }
                }
            }
        }

        // Enable view edit template of field / add custom extension
        private void SetupViewEditTemplate(string Template, bool IsView)
        {
            try
            {
                // Get name
                dynamic template = Newtonsoft.Json.Linq.JObject.Parse(Template);
                // The template is a JSON object, and only its "name" property is read here.
                // Malformed JSON ends in the empty catch below, so that field's template is
                // silently skipped.
                string name = template["name"].ToString();
                // The name "Custom", in any letter case, is never turned into an extension.
                if (!string.IsNullOrEmpty(name) && !name.Equals("Custom", StringComparison.OrdinalIgnoreCase))
                {
                    if (Project.ExtensionExist(name))
                    {
                        // A known extension is reused: it is enabled and flagged as view or edit
                        // template, which lets RemoveViewEditTemplates find it later.
                        Extensions.Item(name).Enabled = true; // Enable existing extension
                        if (IsView) Extensions.Item(name).IsViewTemplate = true;
                        if (!IsView) Extensions.Item(name).IsEditTemplate = true;
                    }
                    else
                    {
                        // The XML file name comes from the template name without its extension,
                        // lower-cased: "MyView.js" gives "myview.xml".
                        string fileName = Path.GetFileNameWithoutExtension(name).ToLowerInvariant() + ".xml";
                        if (IsView) AddViewTemplateExtension(name, fileName); // Add custom view extension
                        if (!IsView) AddEditTemplateExtension(name, fileName); // Add custom edit extension
                    }
                }
            }
            catch (Exception) // Ignore error
            {
            }
        }

        // Remove all view edit templates
        private void RemoveViewEditTemplates()
        {
            // Names are gathered first and deleted in a second loop, because deleting inside the
            // foreach would modify Project._Extensions while it is being enumerated.
            var toRemove = new List<string>();
            foreach (AGPExtension extension in Project._Extensions)
            {
                if (extension.IsViewTemplate) toRemove.Add(extension.Name);
                if (extension.IsEditTemplate) toRemove.Add(extension.Name);
            }
            foreach (string name in toRemove) Project.DeleteExtension(name);
        }

        // Add folder and subfolders
        private string AddFolder(string TemplateName, string ItemName, bool IsExtension)
        {
            // An empty template name returns an empty string for both projects and extensions, and
            // no folder is created.
            if (string.IsNullOrEmpty(TemplateName)) return string.Empty;
            if (IsExtension)
            {
                string sExtensionFolder = string.Empty;
                AGPExtension extension = Project.ExtensionItem(ItemName);
                if (extension != null)
                {
                    // ExtensionRootFolder is set by the project/template branch below. So a call
                    // for the template must come before a call for one of its extensions, or this
                    // path is built from whatever value the field held before.
                    sExtensionFolder = ExtensionRootFolder;
                    // Each extension gets a folder named after its XML file without extension:
                    // extension "x.xml" gets "<ExtensionRootFolder>\x".
                    sExtensionFolder = common.CombinePath(sExtensionFolder, common.GetFileNameWithoutExtension(extension.XmlFile));
                    common.ForceFolder(sExtensionFolder);
                    return sExtensionFolder;
                }
                else return string.Empty;
            }
            else // Project or Template
            {
                // Builds the layout <AppDataFolder>\template\<TemplateName> with the subfolders
                // "extensions" and <ItemName>, creating each one. It also updates the shared
                // TemplateRootFolder and ExtensionRootFolder fields for later calls.
                string folder = common.CombinePath(AppDataFolder, "template");
                TemplateRootFolder = common.CombinePath(folder, TemplateName);
                common.ForceFolder(TemplateRootFolder);
                ExtensionRootFolder = common.CombinePath(TemplateRootFolder, "extensions");
                common.ForceFolder(ExtensionRootFolder);
                string sProjectFolder = common.CombinePath(TemplateRootFolder, ItemName);
                common.ForceFolder(sProjectFolder);
                return sProjectFolder;
            }
        }

        // Get project commits
        public int GetProjectCommits(string projFile, int cnt)
        {
            // Returns the number of stored commits, or 0 when versioning is off, the file is
            // missing, loading fails or any exception occurs. The commit list is kept in
            // Project._ProjectCommits.
            if (!UseProjectVersioning()) return 0;
            if (!File.Exists(projFile)) return 0;
            try
            {
                bool init = ProjInit;

                // Load project to get project commits
                if (!init)
                {
                    bool ok = LoadProject(projFile);
                    if (!ok) return 0;
                }
                // Zero or negative counts fall back to the 20 most recent commits.
                if (!(cnt > 0)) cnt = 20;

                // Show Please wait notification
                Progress.ShowStatus2("Getting project versions. Please wait...");

                string name = common.GetFileNameWithoutExtension(projFile);
                string ext = common.GetFileExtension(projFile);
                string folder = common.GetFilePath(projFile);

                // Get repository
                string repo = GetRepoFolder(projFile, true);

                // Get relative path of project
                string relPath = GetGitRelPath(projFile);

                // Get relative file path of project
                string fileName = name + "." + ext;
                string relFilePath = relPath + "/" + fileName;
                // With a remote URL, each project has its own repository (see GetRepoFolder), so
                // the file sits at the repository root and only the file name is used.
                if (!string.IsNullOrEmpty(Project.GitRemoteUrl))
                {
                    relFilePath = fileName;
                }

                // Unloading is done here, after the last read of Project.GitRemoteUrl above, which
                // needs the loaded project.
                if (!init)
                {
                    UnLoadDB();
                }

                // If the project folder is directly inside the repository, the relative path is
                // taken from the real folder. For repository "R" and folder "R\Proj" this gives
                // "Proj", so the file is looked up as "Proj/<name>.<ext>".
                if (IsSubDir(repo, folder))
                {
                    relPath = folder.Substring(common.IncludeTrailingDelimiter(repo).Length);
                    relFilePath = relPath + "/" + fileName;
                }

                // Get project's commits
                string dotgit = common.CombinePath(repo, ".git");
                // Without a .git folder there is no history, and 0 is returned after closing the
                // wait notice.
                if (!Directory.Exists(dotgit))
                {
                    Progress.CloseStatus();
                    return 0;
                }
                using (var repository = new LibGit2Sharp.Repository(repo))
                {
                    Project._ProjectCommits.Clear();
                    // QueryBy follows the history of this one file, newest first. Take(cnt) stops
                    // after cnt commits.
                    foreach (var commit in repository.Commits.QueryBy(relFilePath).Select(x => x.Commit).Take(cnt))
                    {
                        var projCommit = new AGProjectCommit();
                        projCommit.CommitId = commit.Id.ToString();
                        projCommit.Author = commit.Author.Name;
                        projCommit._CommitDate = commit.Author.When;
                        // CommitProject writes messages as "<message>|<product version>", so
                        // splitting on '|' gives the message and then the version. A message
                        // without a pipe leaves Version unset.
                        string[] arr = commit.MessageShort?.Split('|') ?? new string[] { };
                        if (arr.Length > 0) projCommit.Message = arr[0];
                        if (arr.Length > 1) projCommit.Version = arr[1];
                        Project._ProjectCommits.Add(projCommit);
                    }
                    Progress.CloseStatus();
                    return Project.CommitCount;
                }

            }
            catch (Exception ex)
            {
                Project.ProjErr = ex.Message;
                Progress.CloseStatus();
                return 0;
            }
        }

        // Check if dir2 is a sub-directory of dir1
        private bool IsSubDir(string dir1, string dir2)
        {
            // The result is true only when dir2's immediate parent is dir1. Deeper nesting or
            // equal paths give false.
            var dir = new DirectoryInfo(dir1);
            var d = new DirectoryInfo(dir2);
            return d.Parent?.FullName == dir.FullName;
        }

        // Revert/rollback project file
        public bool ResetProjectToCommit(string projFile, string commitId)
        {
            if (!UseProjectVersioning())
            {
                Project.ProjErr = "Project versioning is not enabled";
                return false;
            }
            if (!File.Exists(projFile))
            {
                Project.ProjErr = "Project file '" + projFile + "' does not exist";
                return false;
            }
            try
            {
                string name = common.GetFileNameWithoutExtension(projFile);
                string ext = common.GetFileExtension(projFile);
                string folder = common.GetFilePath(projFile);

                // Get repository
                string repo = GetRepoFolder(projFile, true);

                // Get relative file path of project
                string fileName = name + "." + ext;
                string relPath = GetGitRelPath(projFile);
                string relFilePath = relPath + "/" + fileName;
                if (!string.IsNullOrEmpty(Project.GitRemoteUrl))
                {
                    relFilePath = fileName;
                }

                var filePath = common.CombinePath(repo, relFilePath);

                bool restoreHead = false;

                // "head" matches in any letter case. It restores the branch tip without showing
                // the wait notice; any other value is treated as a full commit id.
                if (commitId?.ToLower() == "head")
                {
                    restoreHead = true;
                }

                string msgStatus = "Restoring project";

                if (!restoreHead)
                {
                    // Show Please wait notification
                    Progress.ShowStatus2(msgStatus + ". Please wait...");
                }

                // Restore project version
                using (var repository = new LibGit2Sharp.Repository(repo))
                {
                    // The repository's first branch is used both as the "head" target and as the
                    // branch to return to after restoring an older version.
                    var br = repository.Branches.ElementAt(0);
                    // Force checkout overwrites local changes in the working tree. The file in the
                    // repository can then always be replaced by the chosen version.
                    var mksWriteable = new LibGit2Sharp.CheckoutOptions()
                    {
                        CheckoutModifiers = LibGit2Sharp.CheckoutModifiers.Force,
                    };
                    if (commitId?.ToLower() == "head")
                    {
                        LibGit2Sharp.Commands.Checkout(repository, br, mksWriteable);
                    }
                    else
                    {
                        LibGit2Sharp.Commit cc = null;
                        // Only commits that touched this project file are searched. The id must
                        // equal the full string form of the commit id.
                        foreach (var commit in repository.Commits.QueryBy(relFilePath).Select(x => x.Commit))
                        {
                            if (commit.Id.ToString() == commitId)
                            {
                                cc = commit;
                                break;
                            }
                        }
                        // An unknown id returns false without setting ProjErr, and the working
                        // tree is left unchanged.
                        if (cc == null)
                        {
                            Progress.CloseStatus();
                            return false;
                        }
                        // Checking out a commit object leaves the repository detached at that
                        // commit, with the old file version in the working tree.
                        LibGit2Sharp.Commands.Checkout(repository, cc, mksWriteable);
                    }
                    try
                    {
                        // The restored version is copied over the real project file. The
                        // repository copy is only a staging place.
                        File.Copy(filePath, projFile, true);
                    }
                    finally
                    {
                        // The finally step runs even when the copy fails, so the repository goes
                        // back to its first branch and is not left detached. For "head" there is
                        // nothing to undo.
                        if (commitId?.ToLower() != "head")
                            LibGit2Sharp.Commands.Checkout(repository, br);
                    }
                }

                Progress.CloseStatus();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including from LibGit2Sharp or the copy, becomes a "Restore
                // failed" message in ProjErr.
                if (string.IsNullOrEmpty(ex.Message))
                    Project.ProjErr = "Restore failed";
                else
                    Project.ProjErr = "Restore failed. Error: " + ex.Message;
                Progress.CloseStatus();
                return false;
            }
        }

        // Check git settings
        private bool CheckGitSettings(string projFile, bool remote = false)
        {
            if (!UseProjectVersioning()) return false;
            if (!File.Exists(projFile))
            {
                Project.ProjErr = "Project file is not found";
                return false;
            }

            // Remote checks only run when a pull, push or fetch needs them. A local commit only
            // needs versioning on and an existing file.
            if (remote)
            {
                if (!UseProjectVersioning())
                {
                    Project.ProjErr = "Please enable Use project versioning";
                    return false;
                }
                if (string.IsNullOrEmpty(Project.GitRemoteUrl))
                {
                    Project.ProjErr = "Remote Git URL is empty";
                    return false;
                }
                bool result = Uri.TryCreate(Project.GitRemoteUrl, UriKind.Absolute, out Uri uriResult)
                            && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
                if (!result)
                {
                    Project.ProjErr = "Remote Git URL is invalid";
                    return false;
                }
            }
            return true;
        }

        // Commit the project file into the Git/project version directory
        public bool CommitProject(string projFile, bool copyFile = false)
        {
            // ProjErr is cleared first, so a false return with an empty ProjErr means there was
            // nothing to commit rather than an error.
            Project.ProjErr = string.Empty;

            if (!CheckGitSettings(projFile)) return false;

            try
            {
                // Commit the project file
                string name = common.GetFileNameWithoutExtension(projFile);
                string ext = common.GetFileExtension(projFile);

                // Get repository
                string repo = GetRepoFolder(projFile, true);

                // Get relative file path of project
                string fileName = name + "." + ext;
                string relPath = GetGitRelPath(projFile);
                string relFilePath = relPath + "/" + fileName;
                // Same path rule as in GetProjectCommits and ResetProjectToCommit. All three must
                // agree, or history lookups will miss the committed file.
                if (!string.IsNullOrEmpty(Project.GitRemoteUrl))
                {
                    relFilePath = fileName;
                }

                // Copy project file to repository file
                var filePath = common.CombinePath(repo, relFilePath);
                // The folder for the file inside the repository is created first. With copyFile
                // false, the caller must already have written the file there.
                common.ForceFolder(Path.GetDirectoryName(filePath));
                if (copyFile) File.Copy(projFile, filePath, true);

                using (var repository = new LibGit2Sharp.Repository(repo))
                {
                    // Switch to master branch
                    string branchName = GetGitBranchName(name);
                    // The commit goes to "master" only when such a branch exists; otherwise it
                    // goes to whatever is checked out.
                    if (repository.Branches.Any(b => b.FriendlyName == "master"))
                        LibGit2Sharp.Commands.Checkout(repository, "master");

                    // Show warning message if file checkin ignored
                    var status = repository.RetrieveStatus(relFilePath);
                    // An ignored file only triggers a warning box and is never committed, so the
                    // method returns false below.
                    if (status == LibGit2Sharp.FileStatus.Ignored)
                    {
                        string s = Path.Combine(repo, ".gitignore");
                        s = File.Exists(s) ? " '" + s + "'" : "";
                        MessageBox.Show("File status is Ignored and project version cannot be saved. Please check the .gitignore file" + s + ".",
                            "Project version cannot be saved", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1,
                            MessageBoxOptions.DefaultDesktopOnly);
                    }

                    // Commit the project file
                    if (status != LibGit2Sharp.FileStatus.Nonexistent && status != LibGit2Sharp.FileStatus.Unaltered
                        && status != LibGit2Sharp.FileStatus.Ignored)
                    {
                        // Show Please wait notification
                        Progress.ShowStatus2("Saving project version. Please wait...");

                        LibGit2Sharp.Commands.Stage(repository, relFilePath);
                        var now = DateTime.Now;
                        // The same signature is used as author and committer, with the Windows
                        // user name as name and the domain name in the email field.
                        var sig = new LibGit2Sharp.Signature(Environment.UserName, Environment.UserDomainName, now);
                        var author = sig;
                        // Seconds since midnight give a time-of-day counter. At 14:30:05 this is
                        // 14*3600 + 30*60 + 5 = 52205, so the default message is the dotted date,
                        // "52205", then the full timestamp in parentheses.
                        long secs = now.Hour * 3600 + now.Minute * 60 + now.Second;
                        string commitMsg = now.ToString("yyyy.MM.dd.") + Convert.ToString(secs) + " (" + now.ToString("yyy/MM/dd HH:mm:ss") + ")";
                        if (GetVBoolean("GitCommitMessage"))
                        {
                            // The wait notice is closed before the input dialog is shown. An empty
                            // answer keeps the generated message.
                            Progress.CloseStatus();
                            string msg = commitMsg;
                            PHPMaker.InputForm.Show("Commit project", "Please enter commit message", ref msg);
                            // Pipes are replaced because '|' separates the message from the
                            // version appended next. GetProjectCommits splits on it.
                            if (!string.IsNullOrEmpty(msg)) commitMsg = msg.Replace("|", "-"); // Prevent pipe in commit message
                        }
                        commitMsg += "|" + AGPVars.ProductFullMetaVersion; // Append version
                        var commit = repository.Commit(commitMsg, sig, author);
                        Progress.CloseStatus();
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Project.ProjErr = ex.Message;
                Progress.CloseStatus();
                return false;
            }
        }

        // Get project version repository folder
        private string GetRepoFolder(string projFile, bool init = true)
        {
            // Without a remote URL, every project shares one repository in BackupFolder. With a
            // remote, each project gets its own repository under RootFolder\Repositories.
            string repofolder = BackupFolder;
            if (!string.IsNullOrEmpty(Project.GitRemoteUrl))
            {
                repofolder = common.CombinePath(RootFolder, "Repositories");
                string folder = Path.GetDirectoryName(projFile);
                // A project folder directly inside Repositories is its own repository. Otherwise
                // the repository is Repositories\<Git relative path>.
                if (IsSubDir(repofolder, folder))
                {
                    repofolder = folder;
                }
                else
                {
                    string relPath = GetGitRelPath(projFile);
                    repofolder = common.CombinePath(repofolder, relPath);
                }
            }
            common.ForceFolder(repofolder);
            string path = common.CombinePath(repofolder, ".git");
            // With init true, a missing .git folder triggers Repository.Init. This is why the
            // callers passing true can open the repository right after.
            if (!Directory.Exists(path) & init)
            {
                // Init repository
                path = LibGit2Sharp.Repository.Init(repofolder);
            }
            return repofolder;
        }

        // Check if remote branch exists
        private bool HasRemoteBranch(LibGit2Sharp.Repository repo, string branchName)
        {
            if (!string.IsNullOrEmpty(Project.GitRemoteUrl))
            {
                // A missing remote is added to the repository configuration under
                // GetGitRemoteName's name. This lasts beyond this call and is shared with the push
                // and fetch methods.
                string remoteName = GetGitRemoteName(Project.GitRemoteUrl);
                var remote = repo.Network.Remotes.FirstOrDefault(r => r.Name == remoteName);
                if (remote == null)
                {
                    repo.Network.Remotes.Add(remoteName, Project.GitRemoteUrl);
                    remote = repo.Network.Remotes.FirstOrDefault(r => r.Name == remoteName);
                }
                var credentials = new LibGit2Sharp.UsernamePasswordCredentials
                {
                    Username = Project.GitUserName,
                    Password = Project.GitPassword
                };
                // ListReferences contacts the server with the project's stored user name and
                // password. Network or authentication errors are thrown to the caller.
                IEnumerable<LibGit2Sharp.Reference> refs = repo.Network.ListReferences(remote, (url, fromUrl, types) => credentials);
                // Only an exact branch name under refs/heads counts. Tags and other refs are
                // ignored.
                return refs.Any(r => r.CanonicalName == "refs/heads/" + branchName);
            }
            return false;
        }

        // Sync project to Git (pull + push)
        public bool SyncProjectToGit(string projFile)
        {
            Project.ProjErr = string.Empty;
            if (!CheckGitSettings(projFile, true)) return false;
            // && stops early, so nothing is pushed when the pull fails. Each step sets its own
            // ProjErr.
            return PullProjectFromGit(projFile) && PushProjectToGit(projFile);
        }

        // Push project to Git
        public bool PushProjectToGit(string projFile)
        {
            Project.ProjErr = string.Empty;
            if (!CheckGitSettings(projFile, true)) return false;

            // Unsaved changes are written to the project file first, so the push includes them. A
            // save error left in ProjErr stops the push on the next line.
            if (IsDirty()) { Save(projFile); } // Save changes to project file (to get data version)

            if (!string.IsNullOrEmpty(Project.ProjErr)) return false;

            if (!string.IsNullOrEmpty(Project.GitRemoteUrl))
            {
                // Show Please wait notification
                Progress.ShowStatus2("Pushing project to Git. Please wait...");

                string repo = GetRepoFolder(projFile, true);
                string repoName = Path.GetFileName(repo);
                string name = common.GetFileNameWithoutExtension(projFile);
                string branchName = GetGitBranchName(name);
                string remoteName = GetGitRemoteName(Project.GitRemoteUrl);
                using (var repository = new LibGit2Sharp.Repository(repo))
                {
                    try
                    {
                        bool hasRemoteBranch = HasRemoteBranch(repository, branchName);
                        var remote = repository.Network.Remotes.FirstOrDefault(r => r.Name == remoteName);
                        if (remote == null)
                        {
                            repository.Network.Remotes.Add(remoteName, Project.GitRemoteUrl);
                            remote = repository.Network.Remotes.FirstOrDefault(r => r.Name == remoteName);
                        }
                        // Checkout by branch name switches the working tree to the project's
                        // branch before its upstream is set.
                        var branch = LibGit2Sharp.Commands.Checkout(repository, branchName);

                        // Update remote
                        repository.Branches.Update(branch,
                            b => b.UpstreamBranch = "refs/heads/" + branchName,
                            b => b.Remote = GetGitRemoteName(Project.GitRemoteUrl));

                        // Force fetch
                        string fetchRefSpec = "+refs/heads/" + branchName; // Force
                        var fetchOpts = new LibGit2Sharp.FetchOptions();
                        fetchOpts.CredentialsProvider = (_url, _user, _cred) => new LibGit2Sharp.UsernamePasswordCredentials
                        {
                            Username = Project.GitUserName,
                            Password = Project.GitPassword
                        };
                        repository.Network.Fetch(remoteName, new[] { fetchRefSpec }, fetchOpts);

                        // Check if any new commits
                        if (branch.TrackingDetails.AheadBy == 0)
                        {
                            Progress.CloseStatus();
                            return true;
                        }

                        // Force push
                        var options = new LibGit2Sharp.PushOptions()
                        {
                            CredentialsProvider = (_url, _user, _cred) => new LibGit2Sharp.UsernamePasswordCredentials
                            {
                                Username = Project.GitUserName,
                                Password = Project.GitPassword
                            }
                        };
                        // The '+' forces the push, so the remote branch is overwritten with the
                        // local one even if it holds commits that are missing locally.
                        string refSpec = "+refs/heads/" + branchName; // Force
                        repository.Network.Push(remote, refSpec, options);
                    }
                    catch (LibGit2Sharp.LibGit2SharpException ex)
                    {
                        // Only LibGit2Sharp errors are turned into ProjErr here. The message names
                        // the repository folder.
                        Project.ProjErr = "Error in repository '" + repoName + "': " + ex.Message;
                        Progress.CloseStatus();
                        return false;
                    }
                }
                Progress.CloseStatus();
                return true;
            }
            else
                return false;
        }

        // Fetch project (without merge)
        public string FetchProjectFromGit(string projFile)
        {
            Project.ProjErr = string.Empty;
            if (!CheckGitSettings(projFile, true)) return string.Empty;
            // The result is a short status text: an empty string means in sync, failed or not
            // checked, and the arrow text shows commit counts. Errors only set ProjErr.
            string result = string.Empty;
            if (!string.IsNullOrEmpty(Project.GitRemoteUrl))
            {
                string repo = GetRepoFolder(projFile, true);
                string repoName = Path.GetFileName(repo);
                string name = common.GetFileNameWithoutExtension(projFile);
                string branchName = GetGitBranchName(name);
                string remoteName = GetGitRemoteName(Project.GitRemoteUrl);
                using (var repository = new LibGit2Sharp.Repository(repo))
                {
                    // The remote is added before the try block, so a failure while adding it is
                    // not turned into ProjErr here.
                    var remote = repository.Network.Remotes.FirstOrDefault(r => r.Name == remoteName);
                    if (remote == null)
                    {
                        repository.Network.Remotes.Add(remoteName, Project.GitRemoteUrl);
                        remote = repository.Network.Remotes.FirstOrDefault(r => r.Name == remoteName);
                    }

                    try
                    {
                        if (!HasRemoteBranch(repository, branchName))
                        {
                            // No remote branch means everything is local only. An up arrow without
                            // a count marks that the branch still has to be pushed.
                            result = char.ConvertFromUtf32(0x2191); // Up arrow
                        }
                        else
                        {
                            var branch = LibGit2Sharp.Commands.Checkout(repository, branchName);
                            repository.Branches.Update(branch,
                                b => b.UpstreamBranch = "refs/heads/" + branchName,
                                b => b.Remote = GetGitRemoteName(Project.GitRemoteUrl));

                            // Force fetch
                            string fetchRefSpec = "+refs/heads/" + branchName;
                            var fetchOpts = new LibGit2Sharp.FetchOptions();
                            fetchOpts.CredentialsProvider = (_url, _user, _cred) => new LibGit2Sharp.UsernamePasswordCredentials
                            {
                                Username = Project.GitUserName,
                                Password = Project.GitPassword
                            };
                            repository.Network.Fetch(remoteName, new[] { fetchRefSpec }, fetchOpts);
                            // When the branch is behind by 2 and ahead by 3, the result is "2", a
                            // down arrow, a space, "3" and an up arrow. Either part is left out
                            // when its count is null or 0.
                            if (branch.TrackingDetails.BehindBy != null && branch.TrackingDetails.BehindBy != 0)
                            {
                                result += branch.TrackingDetails.BehindBy + char.ConvertFromUtf32(0x2193); // Down arrow
                            }
                            if (branch.TrackingDetails.AheadBy != null && branch.TrackingDetails.AheadBy != 0)
                            {
                                if (!string.IsNullOrEmpty(result)) result += " ";
                                result += branch.TrackingDetails.AheadBy + char.ConvertFromUtf32(0x2191); // Up arrow
                            }
                        }
                    }
                    catch (LibGit2Sharp.LibGit2SharpException ex)
                    {
                        Project.ProjErr = "Error in repository '" + repoName + "': " + ex.Message;
                    }
                }
            }
            return result;
        }
    }
}

/*
 * With the registry switch turned on by the constructor, each Save that changes the project file
 * commits it to git. The tests then list commits, reset to one of them, and push, fetch, pull and
 * sync with a remote. SavedTwice makes a two-commit history. Git runs command-line git under a
 * different author to inspect or change a repository from outside. GitHttpServer serves bare
 * repositories over HTTP on the loopback, so remote tests need no outside network.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DORLERO;
using Xunit;

// Project versioning (registry UseProjectVersioning): Save commits, the host lists, resets, pushes, fetches and pulls.
public class GitTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this constructor and Dispose bracket every
    /// test.
    /// </summary>
    public GitTests() => TestEnv.SetReg(TestEnv.General, "UseProjectVersioning", "1");
    public void Dispose() => TestEnv.SetReg(TestEnv.General, "UseProjectVersioning", "0");

    // a project saved twice with a change between; remote: the project's remote URL (set before the first save)
    static AGP SavedTwice(out string file, out string first, string remote = null)
    {
        var agp = TestEnv.WithSqlite(out _);
        file = Path.Combine(TestEnv.TempDir(), "shop.pmp");
        if (remote != null)
        {
            AGPVars.ProjectFileName = file; // the team key is kept per project file name
            TestEnv.SetReg(@"Software\PHPMaker\TeamEncryptionKeys", "shop.pmp", "team-key");
            agp.Project.GitRemoteUrl = remote;
        }
        agp.Save(file);
        TestEnv.Ok(agp);
        // first keeps the text of the first save so a reset can be compared with it.
        first = File.ReadAllText(file);
        Thread.Sleep(1000); // git keeps commit times in seconds: a history walk by time needs them apart, as saves by hand are
        agp.Project.ProjName = "Shop";
        agp.Save(file);
        TestEnv.Ok(agp);
        return agp;
    }

    static string Git(string dir, string args)
    {
        // The -c options set the author for this call only, so commits made here have a different
        // author from the project's.
        var p = Process.Start(new ProcessStartInfo("git", "-c user.name=Other -c user.email=o@x " + args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true });
        var s = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        // A nonzero exit code fails the test right away instead of leaving a bad repository for
        // later asserts.
        Assert.Equal(0, p.ExitCode);
        // Trim drops git's trailing newline, so a count compares as "2".
        return s.Trim();
    }

    [Fact]
    public void SaveCommitsAndCommitsListNewestFirst()
    {
        var agp = SavedTwice(out var file, out var first);
        agp.Save(file); // no change, no commit
        // GetProjectCommits returns the number of commits and fills the project's commit list.
        // CommitItem counts from 1, with the newest commit first.
        Assert.Equal(2, agp.GetProjectCommits(file, 0));
        TestEnv.Ok(agp);
        var newest = agp.Project.CommitItem(1);
        Assert.Matches("^[0-9a-f]{40}$", newest.CommitId);
        Assert.Equal(Environment.UserName, newest.Author);
        Assert.Equal(AGPVars.ProductFullMetaVersion, newest.Version);
        // The commit message begins with the commit date in yyyy.MM.dd. form.
        Assert.StartsWith(newest.CommitDate.ToString("yyyy.MM.dd."), newest.Message);
        Assert.True((DateTime.Now - newest.CommitDate).TotalMinutes < 5);
        Assert.True(newest.CommitDate >= agp.Project.CommitItem(2).CommitDate);
        Assert.NotEqual(newest.CommitId, agp.Project.CommitItem(2).CommitId);
    }

    [Fact]
    public void ResetToEarlierCommit()
    {
        var agp = SavedTwice(out var file, out var first);
        Assert.Equal(2, agp.GetProjectCommits(file, 0));
        TestEnv.Ok(agp);
        // CommitItem(2) is the older commit, so resetting to it restores the text of the first
        // save.
        Assert.True(agp.ResetProjectToCommit(file, agp.Project.CommitItem(2).CommitId));
        Assert.Equal(first, File.ReadAllText(file));
        Assert.True(agp.ResetProjectToCommit(file, "HEAD"));
        // Resetting to HEAD brings back the newest save, which holds the changed name.
        Assert.Contains("ProjName=\"Shop\"", File.ReadAllText(file));
    }

    [Fact]
    public void NeverCommittedProject()
    {
        var agp = TestEnv.WithSqlite(out _);
        var file = Path.Combine(TestEnv.TempDir(), "shop.pmp");
        File.WriteAllText(file, "<Project/>");
        agp.Project.GitRemoteUrl = "http://127.0.0.1:9/shop.git"; // a repository of its own, not contacted here
        // A file that was never committed has 0 commits, and a reset to HEAD then fails with a
        // Restore failed message.
        Assert.Equal(0, agp.GetProjectCommits(file, 0));
        TestEnv.Ok(agp);
        Assert.False(agp.ResetProjectToCommit(file, "HEAD"));
        Assert.StartsWith("Restore failed. Error: ", agp.ProjErr);
        TestEnv.SetReg(TestEnv.General, "UseProjectVersioning", "0");
        // With the switch off, the reset fails with its own message.
        Assert.False(agp.ResetProjectToCommit(file, "HEAD"));
        Assert.Equal("Project versioning is not enabled", agp.ProjErr);
    }

    [Fact]
    public void PushFetchPullSyncWithRemote()
    {
        using (var server = new GitHttpServer())
        {
            var bare = Path.Combine(server.Root, "shop.git");
            // The bare repository sits in the server root, so its URL is server.Url plus shop.git.
            Git(server.Root, "init -q --bare shop.git");
            var agp = SavedTwice(out var file, out _, server.Url + "shop.git");
            Assert.True(agp.PushProjectToGit(file), agp.ProjErr);
            // Both local commits reach master in the bare repository.
            Assert.Equal("2", Git(bare, "rev-list --count master"));
            // Fetch returns an empty string when the local and remote histories match.
            Assert.Equal("", agp.FetchProjectFromGit(file));
            TestEnv.Ok(agp);

            // someone else pushes a change
            Thread.Sleep(1000);
            var other = TestEnv.TempDir();
            // A clone in another folder stands for a second user, whose commit is pushed straight
            // to the bare repository.
            Git(other, "clone -q \"" + bare + "\" w");
            File.AppendAllText(Path.Combine(other, "w", "shop.pmp"), "<!-- other -->");
            Git(Path.Combine(other, "w"), "commit -q -am other");
            Git(Path.Combine(other, "w"), "push -q origin master");
            // Fetch reports one commit behind as the count followed by a mark. A local commit
            // further down gives the same count with a different mark.
            Assert.Equal("1" + char.ConvertFromUtf32(0x2193), agp.FetchProjectFromGit(file));
            Assert.True(agp.PullProjectFromGit(file), agp.ProjErr);
            // Pull brings in the third commit, and the newest entry is the other user's commit.
            Assert.Equal(3, agp.GetProjectCommits(file, 0));
            TestEnv.Ok(agp);
            Assert.Equal("other", agp.Project.CommitItem(1).Message);

            // a local change goes up with sync
            Thread.Sleep(1000);
            agp.Project.ProjName = "Shop2";
            agp.Save(file);
            TestEnv.Ok(agp);
            Assert.Equal("1" + char.ConvertFromUtf32(0x2191), agp.FetchProjectFromGit(file));
            Assert.True(agp.SyncProjectToGit(file), agp.ProjErr);
            // Sync sends the local commit up, so the bare repository holds four commits.
            Assert.Equal("4", Git(bare, "rev-list --count master"));
        }
    }

    [Fact]
    public void MissingOrInvalidRemote()
    {
        using (var server = new GitHttpServer())
        {
            var agp = SavedTwice(out var file, out _, server.Url + "missing.git");
            Assert.Equal("", agp.FetchProjectFromGit(file));
            // The remote does not exist, so fetch returns an empty string. Fetch, pull and push
            // each set ProjErr to an error naming a repository whose name starts with shop_.
            Assert.StartsWith("Error in repository 'shop_", agp.ProjErr);
            Assert.False(agp.PullProjectFromGit(file));
            Assert.StartsWith("Error in repository 'shop_", agp.ProjErr);
            Assert.False(agp.PushProjectToGit(file));
            Assert.StartsWith("Error in repository 'shop_", agp.ProjErr);
            // A local folder path is not accepted as a remote URL, so push fails with the invalid
            // URL message.
            agp.Project.GitRemoteUrl = server.Root;
            Assert.False(agp.PushProjectToGit(file));
            Assert.Equal("Remote Git URL is invalid", agp.ProjErr);
        }
    }

    // git's smart HTTP on the loopback (git http-backend as CGI) for bare repositories in a temporary folder
    sealed class GitHttpServer : IDisposable
    {
        /// <summary>
        /// Each server gets its own temporary root. Url is set in the constructor once a free port
        /// is known.
        /// </summary>
        public readonly string Root = TestEnv.TempDir(), Url;
        readonly HttpListener listener = new HttpListener();

        public GitHttpServer()
        {
            // Port 0 lets the operating system choose a free port. The TcpListener is stopped
            // again so that HttpListener can bind to that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port + "/";
            l.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // One background thread serves requests one at a time. Closing the listener makes
            // GetContext throw, which ends the loop quietly.
            new Thread(() => { try { while (true) Serve(listener.GetContext()); } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Serve runs git http-backend as a CGI process: request data goes in through environment
        /// variables and stdin, and the CGI output's header block becomes the response headers
        /// before the rest is sent as the body.
        /// </summary>
        void Serve(HttpListenerContext ctx)
        {
            var psi = new ProcessStartInfo("git", "http-backend") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            psi.EnvironmentVariables["GIT_PROJECT_ROOT"] = Root;
            psi.EnvironmentVariables["GIT_HTTP_EXPORT_ALL"] = "1";
            psi.EnvironmentVariables["REMOTE_USER"] = "agp"; // lets receive-pack (push) through
            psi.EnvironmentVariables["REQUEST_METHOD"] = ctx.Request.HttpMethod;
            psi.EnvironmentVariables["PATH_INFO"] = ctx.Request.Url.AbsolutePath;
            psi.EnvironmentVariables["QUERY_STRING"] = ctx.Request.Url.Query.TrimStart('?');
            psi.EnvironmentVariables["CONTENT_TYPE"] = ctx.Request.ContentType ?? "";
            psi.EnvironmentVariables["HTTP_CONTENT_ENCODING"] = ctx.Request.Headers["Content-Encoding"] ?? "";
            psi.EnvironmentVariables["GIT_HTTP_MAX_REQUEST_BUFFER"] = "100M";
            var p = Process.Start(psi);
            // stdout is drained on another task while stdin is written, so neither pipe can fill
            // up and block the other.
            var output = Task.Run(() => { var ms = new MemoryStream(); p.StandardOutput.BaseStream.CopyTo(ms); return ms.ToArray(); });
            ctx.Request.InputStream.CopyTo(p.StandardInput.BaseStream);
            p.StandardInput.Close();
            var bytes = output.Result;
            p.WaitForExit();
            // The loop walks the header lines and stops at the blank line, meaning a \n at the
            // start of a line or right after a lone \r. For "Status: 200 OK\r\n\r\nX" it sets
            // status 200 and stops at the second \n, leaving i on it.
            int i = 0, start = 0;
            for (; i < bytes.Length && !(bytes[i] == '\n' && (i == start || (i == start + 1 && bytes[start] == '\r'))); i++)
            {
                if (bytes[i] != '\n') continue;
                var line = System.Text.Encoding.ASCII.GetString(bytes, start, i - start).TrimEnd('\r');
                var colon = line.IndexOf(':');
                var name = line.Substring(0, colon);
                var value = line.Substring(colon + 1).Trim();
                // Status takes its first three characters as the code. Content-Length is skipped
                // because the length is computed from the body below.
                if (name == "Status") ctx.Response.StatusCode = int.Parse(value.Substring(0, 3));
                else if (name == "Content-Type") ctx.Response.ContentType = value;
                else if (name != "Content-Length") ctx.Response.AddHeader(name, value);
                start = i + 1;
            }
            // The body is everything after the blank line's \n, which is why i + 1 is the offset.
            ctx.Response.ContentLength64 = bytes.Length - i - 1;
            ctx.Response.OutputStream.Write(bytes, i + 1, bytes.Length - i - 1);
            ctx.Response.Close();
        }

        public void Dispose() => listener.Close();
    }
}

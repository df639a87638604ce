/*
 * Each test first gets a fresh copy of the launcher tree and a listener on a free local port. A
 * background thread answers requests from served and logs each path in asked. The test fills
 * served, runs the launcher with environment variables pointing it at that listener, and judges
 * the run by the files left and the paths requested. xdotool answers message boxes. Dispose stops
 * the listener, kills processes still running from the temp tree and deletes the tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

/// <summary>
/// Runs a temp copy of the Launcher build output (with bin/patcher) under mono, as a user starts it,
/// against an HttpListener on 127.0.0.1 that serves the check document and the zips.
/// </summary>
public class EndToEndTests : IDisposable
{
    /// <summary>
    /// The launcher build is 1000000 and the Windows app is version 1.2.0, build 1020000; tests
    /// raise the launcher build to 1000001 to make the copy look outdated.
    /// </summary>
    const string Document = "{\"result\":{\"code\":0,\"message\":\"\",\"data\":{\"launcher\":{\"version\":\"1.0.0\",\"build_number\":1000000},"
        + "\"app\":{\"windows\":{\"version\":\"1.2.0\",\"build_number\":1020000}}}}}";
    /// <summary>
    /// Read once; this program writes name.started beside itself when it runs, which is the file
    /// Appears waits for.
    /// </summary>
    static readonly byte[] Client = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Study Booster.exe"));

    readonly string top = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly string launcherDir;
    readonly string bin;
    readonly string versionInfo;
    readonly HttpListener listener = new HttpListener();
    /// <summary>
    /// Response bodies by request path, filled by each test before the launcher starts.
    /// </summary>
    readonly Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();
    readonly List<string> asked = new List<string>();

    public EndToEndTests()
    {
        launcherDir = Path.Combine(top, "launcher");
        bin = Path.Combine(launcherDir, "bin");
        versionInfo = Path.Combine(launcherDir, "VersionInfo.json");
        // The source directory is the value of the test assembly's AssemblyMetadata attribute.
        Copy(typeof(EndToEndTests).Assembly.GetCustomAttribute<AssemblyMetadataAttribute>().Value, launcherDir);

        // Binding port 0 lets the system choose a free port, which the HttpListener takes once the
        // probe is stopped.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        listener.Prefixes.Add("http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/");
        probe.Stop();
        listener.Start();
        // As a background thread it does not keep the test process alive.
        new Thread(Serve) { IsBackground = true }.Start();
    }

    [Fact]
    public void FirstStartUnpacksTheClientWritesVersionInfoAndStartsTheClient()
    {
        served["/check"] = Encoding.UTF8.GetBytes(Document);
        // The nested entry checks that subdirectories in the zip are created under bin.
        served["/client/ver1.2.0.zip"] = Zip(("Study Booster.exe", Client), ("data/levels/one.txt", Encoding.UTF8.GetBytes("one")));

        RunLauncher();

        Assert.True(Appears(Path.Combine(bin, "Study Booster.started")));
        Assert.Equal("one", File.ReadAllText(Path.Combine(bin, "data", "levels", "one.txt")));
        // The downloaded archive must be gone after unpacking, and the check document is stored
        // unchanged as VersionInfo.json.
        Assert.False(File.Exists(Path.Combine(bin, "client.zip")));
        Assert.Equal(Document, File.ReadAllText(versionInfo));
    }

    [Fact]
    public void UpToDateClientStartsWithoutDownload()
    {
        served["/check"] = Encoding.UTF8.GetBytes(Document);
        // The stored and served documents match and the client is present, so /check must be the
        // only request.
        File.WriteAllText(versionInfo, Document);
        File.WriteAllBytes(Path.Combine(bin, "Study Booster.exe"), Client);

        RunLauncher();

        Assert.True(Appears(Path.Combine(bin, "Study Booster.started")));
        Assert.Equal(new[] { "/check" }, asked);
    }

    [Fact]
    public void NewerLauncherIsFetchedByThePatcherAndStarted()
    {
        served["/check"] = Encoding.UTF8.GetBytes(Document.Replace("1000000", "1000001"));
        // The zip carries the client program as Launcher.exe, so its start leaves
        // Launcher.started; the ../outside.txt entry points beside launcherDir.
        served["/launcher/ver1.0.0.zip"] = Zip(("Launcher.exe", Client), ("../outside.txt", Encoding.UTF8.GetBytes("out")));
        File.WriteAllText(versionInfo, Document);

        RunLauncher();

        Assert.True(Appears(Path.Combine(launcherDir, "Launcher.started")));
        Assert.Contains("/launcher/ver1.0.0.zip", asked);
        Assert.False(File.Exists(Path.Combine(launcherDir, "launcher.zip")));
        // The temp root must hold only launcherDir, so nothing from the ../ entry, or anything
        // else, was written beside it.
        Assert.Equal(new[] { launcherDir }, Directory.GetFileSystemEntries(top));
    }

    [Fact]
    public void FailedCheckIsShownAndTheLauncherExits()
    {
        // Nothing is served, so /check gets a 404, and the launcher must show a notice that can be
        // answered before it exits.
        RunLauncher(answerNotice: true);

        Assert.Equal(new[] { "/check" }, asked);
    }

    [Fact]
    public void FailedLauncherDownloadIsShownAndThePatcherExits()
    {
        // A newer launcher build is announced but its zip is not served, so the download gets a
        // 404.
        served["/check"] = Encoding.UTF8.GetBytes(Document.Replace("1000000", "1000001"));
        File.WriteAllText(versionInfo, Document);

        RunLauncher();

        Assert.True(AnswerNotice(), "the patcher showed no notice");
        // Waits until no process whose command line mentions the temp root is left.
        Assert.True(Eventually(() => !Left().Any()), "the patcher did not exit");
        Assert.Contains("/launcher/ver1.0.0.zip", asked);
    }

    void RunLauncher(bool answerNotice = false)
    {
        // EnvironmentVariables only take effect with UseShellExecute false; the {0} in each URI is
        // left for the launcher to fill, giving paths such as ver1.2.0.zip.
        var start = new ProcessStartInfo("mono", Path.Combine(launcherDir, "Launcher.exe")) { UseShellExecute = false };
        string url = listener.Prefixes.Single();
        start.EnvironmentVariables["SERVER_CHECK_URI"] = url + "check";
        start.EnvironmentVariables["CLIENT_URI"] = url + "client/ver{0}.zip";
        start.EnvironmentVariables["LAUNCHER_URI"] = url + "launcher/ver{0}.zip";
        using (var launcher = Process.Start(start))
        {
            if (answerNotice)
            {
                // The notice is answered while the launcher still runs, before waiting for it to
                // exit.
                Assert.True(AnswerNotice(), "the launcher showed no notice");
            }
            // Waits up to 60 seconds; a launcher still running is killed so it cannot outlive the
            // test, and the assertion then fails.
            bool exited = launcher.WaitForExit(60000);
            if (!exited)
            {
                launcher.Kill();
            }
            Assert.True(exited, "the launcher did not exit");
        }
    }

    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try
            {
                // GetContext throws once Dispose closes the listener, and that ends this thread.
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            lock (asked)
            {
                asked.Add(context.Request.Url.AbsolutePath);
            }
            byte[] body;
            // Unknown paths get an empty 404, which is how tests make a check or a download fail.
            if (!served.TryGetValue(context.Request.Url.AbsolutePath, out body))
            {
                context.Response.StatusCode = 404;
                body = new byte[0];
            }
            // Sends the body and closes the response without blocking on the flush.
            context.Response.Close(body, false);
        }
    }

    /// <summary>
    /// Presses Return in the "Notice" message box once it shows, as a user answers it.
    /// </summary>
    static bool AnswerNotice()
    {
        return Eventually(() =>
        {
            // xdotool exits with 0 only after it finds a window titled exactly Notice, focuses it
            // and presses Return; otherwise another try follows after 100 ms, up to 300 tries
            // (about 30 seconds).
            using (var xdotool = Process.Start("xdotool", "search --name ^Notice$ windowfocus key Return"))
            {
                xdotool.WaitForExit();
                return xdotool.ExitCode == 0;
            }
        }, 300);
    }

    static bool Appears(string file)
    {
        // Up to 600 tries, about a minute.
        return Eventually(() => File.Exists(file));
    }

    /// <summary>
    /// Asks done up to tries times, 100 ms apart, and stops at its first true.
    /// </summary>
    static bool Eventually(Func<bool> done, int tries = 600)
    {
        // done runs before each sleep, so a condition that is already true returns at once; the
        // total wait is tries times 100 ms plus the time done itself takes.
        for (int i = 0; i < tries; i++)
        {
            if (done())
            {
                return true;
            }
            Thread.Sleep(100);
        }
        return false;
    }

    static byte[] Zip(params (string name, byte[] data)[] entries)
    {
        var buffer = new MemoryStream();
        // Disposing the ZipOutputStream writes the central directory and closes the MemoryStream;
        // ToArray still works on a closed MemoryStream.
        using (var zip = new ZipOutputStream(buffer))
        {
            foreach (var entry in entries)
            {
                zip.PutNextEntry(new ZipEntry(entry.name));
                zip.Write(entry.data, 0, entry.data.Length);
            }
        }
        return buffer.ToArray();
    }

    /// <summary>
    /// Recursively copies the files and subdirectories into a new tree.
    /// </summary>
    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
        {
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }
        foreach (string dir in Directory.GetDirectories(from))
        {
            Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }

    /// <summary>
    /// The processes that the run left, the patcher and the programs it started among them.
    /// </summary>
    List<Process> Left()
    {
        var left = new List<Process>();
        // Each numeric /proc entry is a process, and its cmdline holds its arguments; a process
        // counts when its cmdline contains the temp root.
        foreach (string process in Directory.GetDirectories("/proc"))
        {
            try
            {
                // Entries that are not process ids, or processes that end during the scan, throw
                // and are skipped.
                if (File.ReadAllText(process + "/cmdline").Contains(top))
                {
                    left.Add(Process.GetProcessById(int.Parse(Path.GetFileName(process))));
                }
            }
            catch (Exception)
            {
            }
        }
        return left;
    }

    public void Dispose()
    {
        // Closing the listener first ends Serve, so no requests are answered during cleanup.
        listener.Close();
        // Leftover processes are killed before the tree is deleted; a process that has already
        // exited throws on Kill and is ignored.
        foreach (Process process in Left())
        {
            try
            {
                process.Kill();
            }
            catch (Exception)
            {
            }
        }
        Directory.Delete(top, true);
    }
}

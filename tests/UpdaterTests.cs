/*
 * Runs the built updater end to end, the way a user would. It starts as a child mono process, and
 * a webfsd static server on loopback acts as the update host. Fixture setup starts the server
 * once. Each test gets a fresh install root holding a copy of Updater.exe and a hand-written
 * update.xml, and remote folders are created under the served directory. Dialogs are driven by
 * xdotool, which clicks windows by title. Tests then check the exit code and the installed files.
 * Two tests call FTHelper.Instance.Download directly, inside the test process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GarroVan.API;
using NUnit.Framework;

namespace GarroVan.Tests
{
    /// <summary>
    /// 以用户的方式运行 Updater.exe (子进程 mono, MONO_IOMAP=all),更新服务器为 webfsd
    /// </summary>
    [TestFixture]
    public class UpdaterTests
    {
        private Process server;
        /// <summary>
        /// Directory webfsd serves; each remote update folder is a subdirectory of it.
        /// </summary>
        private string served;
        /// <summary>
        /// Base URL of webfsd, ending in a slash.
        /// </summary>
        private string url;
        /// <summary>
        /// Per-test install folder where the updater runs.
        /// </summary>
        private string root;
        private Process updater;

        [TestFixtureSetUp]
        public void StartServer()
        {
            served = NewDir();
            // Binding port 0 lets the OS pick an unused port. The listener is stopped right away
            // so webfsd can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            url = "http://127.0.0.1:" + port + "/";
            // -F keeps webfsd in the foreground, so this Process handle is the server itself and
            // Kill stops it.
            server = Start("webfsd", "-F -4 -i 127.0.0.1 -p " + port + " -r " + served, served);
            // Polls up to 100 times at 100 ms, about 10 seconds, until a connection is accepted.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            Assert.Fail("webfsd did not start");
        }

        [TestFixtureTearDown]
        public void StopServer()
        {
            server.Kill();
            // Waiting for exit before deleting keeps the served directory from being in use.
            server.WaitForExit();
            Directory.Delete(served, true);
        }

        [SetUp]
        public void MakeRoot()
        {
            root = NewDir();
            updater = null;
            // The assembly containing FTHelper is the updater, so root acts as the updater's own
            // install folder.
            File.Copy(typeof(FTHelper).Assembly.Location, Path.Combine(root, "Updater.exe"));
        }

        [TearDown]
        public void RemoveRoot()
        {
            // A failed assertion can leave the updater running; killing it lets root be deleted.
            if (updater != null && !updater.HasExited)
            {
                updater.Kill();
            }
            Directory.Delete(root, true);
        }

        [Test]
        public void FirstRunWritesUpdateXmlThenEndsWhenRemoteIsUnreachable()
        {
            File.WriteAllText(Path.Combine(root, "a.dll"), "a");
            File.WriteAllText(Path.Combine(root, "a.xml"), "<a/>");
            // With no update.xml in root, the updater builds one from the folder. It lists .dll
            // files and update.xml itself, but not other .xml files or Updater.exe. It still exits
            // with 0 when no remote can be reached.
            RunUpdater();
            Assert.AreEqual(0, WaitExit());
            string xml = File.ReadAllText(Path.Combine(root, "update.xml"));
            StringAssert.Contains("<path>a.dll</path>", xml);
            StringAssert.Contains("<path>update.xml</path>", xml);
            StringAssert.DoesNotContain("a.xml", xml);
            StringAssert.DoesNotContain("Updater.exe", xml);
        }

        [Test]
        public void SameVersionEndsQuietly()
        {
            // The remote here is a plain directory path, which XmlDocument.Load accepts in place
            // of a URL.
            string remote = NewDir() + "/";
            File.WriteAllText(remote + "update.xml", Xml("2.0", 1, remote, "a.dll=2"));
            string local = Xml("2.0", 0, remote, "a.dll=1");
            File.WriteAllText(Path.Combine(root, "update.xml"), local);
            // Both sides report version 2.0. Nothing is staged and the local update.xml stays
            // byte-identical, even though the remote lists a newer a.dll and is mandatory.
            RunUpdater();
            Assert.AreEqual(0, WaitExit());
            Assert.IsFalse(Directory.Exists(Path.Combine(root, "update")));
            Assert.AreEqual(local, File.ReadAllText(Path.Combine(root, "update.xml")));
            Directory.Delete(remote, true);
        }

        [Test]
        public void OptionalUpdateAnsweredNoChangesNothing()
        {
            string remote = Serve("optional", 0, "a.dll=2");
            File.WriteAllText(Path.Combine(root, "a.dll"), "old");
            File.WriteAllText(Path.Combine(root, "update.xml"), Xml("1.0", 0, remote, "a.dll=1"));
            RunUpdater();
            // isMustUpdate 0 makes the update optional; answering No must leave a.dll and root
            // untouched.
            Click("No");
            Assert.AreEqual(0, WaitExit());
            Assert.AreEqual("old", File.ReadAllText(Path.Combine(root, "a.dll")));
            Assert.IsFalse(Directory.Exists(Path.Combine(root, "update")));
        }

        [Test]
        public void MandatoryUpdateClosesMainProgramInstallsAndDeletesObsoleteDlls()
        {
            string remote = Serve("mandatory", 1, "a.dll=2", "b.dll=1", "c.dll=1");
            File.WriteAllBytes(served + "/mandatory/b.dll", RandomBytes(300000));
            File.WriteAllText(Path.Combine(root, "a.dll"), "old");
            File.WriteAllText(Path.Combine(root, "c.dll"), "same version");
            File.WriteAllText(Path.Combine(root, "old.dll"), "obsolete");
            File.WriteAllText(Path.Combine(root, "keep.txt"), "keep");
            // c.dll has version 1 on both sides, so it is not downloaded. old.dll and keep.txt
            // appear only locally: the .dll is deleted and the .txt is kept.
            File.WriteAllText(Path.Combine(root, "update.xml"), Xml("1.0", 0, remote, "a.dll=1", "c.dll=1", "old.dll=1", "keep.txt=1"));
            string xml = served + "/mandatory/update.xml";
            // Renaming the process name lets the updater find the running main program below.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace("NoSuchApp", "GvMainApp"));
            // A copy of sleep named GvMainApp, run for 120 seconds, stands in for the main program
            // the updater must end.
            File.Copy("/bin/sleep", Path.Combine(root, "GvMainApp"));
            Process main = Start(Path.Combine(root, "GvMainApp"), "120", root);
            RunUpdater();
            // OK confirms the mandatory prompt; 完成 is the FinishFrm button.
            Click("OK");
            Click("完成");
            Assert.AreEqual(0, WaitExit());
            Assert.IsTrue(main.HasExited);
            foreach (string name in new[] { "a.dll", "b.dll", "update.xml" })
            {
                // Installed files must match the served bytes exactly, including the remote
                // update.xml that replaces the local one.
                CollectionAssert.AreEqual(File.ReadAllBytes(served + "/mandatory/" + name), File.ReadAllBytes(Path.Combine(root, name)), name);
            }
            Assert.AreEqual("same version", File.ReadAllText(Path.Combine(root, "c.dll")));
            Assert.IsFalse(File.Exists(Path.Combine(root, "old.dll")));
            Assert.IsTrue(File.Exists(Path.Combine(root, "keep.txt")));
            // The staging folder "update" is removed after installing.
            Assert.IsFalse(Directory.Exists(Path.Combine(root, "update")));
        }

        [Test]
        public void FailedDownloadIsShownAndNothingIsInstalled()
        {
            string remote = Serve("failed", 1, "a.dll=2", "gone.dll=1");
            // gone.dll stays listed but now returns 404. Even though a.dll itself could be
            // fetched, nothing may be installed.
            File.Delete(served + "/failed/gone.dll");
            File.WriteAllText(Path.Combine(root, "a.dll"), "old");
            File.WriteAllText(Path.Combine(root, "update.xml"), Xml("1.0", 0, remote, "a.dll=1"));
            RunUpdater();
            Click("OK");
            Assert.AreEqual(0, WaitExit());
            Assert.AreEqual("old", File.ReadAllText(Path.Combine(root, "a.dll")));
        }

        [Test]
        public void DownloadWithoutContentLengthInstalls()
        {
            // A hand-rolled HTTP/1.0 server answers with no Content-Length, so the body ends only
            // when the connection closes.
            TcpListener raw = new TcpListener(IPAddress.Loopback, 0);
            raw.Start();
            new Thread(() =>
            {
                while (true)
                {
                    using (TcpClient client = raw.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        StreamReader request = new StreamReader(stream);
                        // Reads the request headers until the blank line before replying.
                        while (!string.IsNullOrEmpty(request.ReadLine()))
                        {
                        }
                        byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\nnew a.dll");
                        stream.Write(reply, 0, reply.Length);
                    }
                }
            }) { IsBackground = true }.Start();
            string remote = NewDir() + "/";
            string rawUrl = "http://127.0.0.1:" + ((IPEndPoint)raw.LocalEndpoint).Port + "/";
            // The remote update.xml is still read from a local path. The Replace points its
            // remotedir at the raw server, so file downloads go there.
            File.WriteAllText(remote + "update.xml", Xml("2.0", 1, remote, "a.dll=2").Replace("<remotedir>" + remote, "<remotedir>" + rawUrl));
            // The local list is empty, so a.dll is new to this install.
            File.WriteAllText(Path.Combine(root, "update.xml"), Xml("1.0", 0, remote));
            RunUpdater();
            Click("完成");
            Assert.AreEqual(0, WaitExit());
            Assert.AreEqual("new a.dll", File.ReadAllText(Path.Combine(root, "a.dll")));
            Directory.Delete(remote, true);
        }

        [Test]
        public void CancelConfirmedEndsBeforeInstall()
        {
            // big.dll gets 200,000,000 bytes so the download lasts long enough to be cancelled.
            string remote = Serve("cancel", 1, "big.dll=1");
            using (FileStream big = File.Create(served + "/cancel/big.dll"))
            {
                big.SetLength(200000000);
            }
            File.WriteAllText(Path.Combine(root, "update.xml"), Xml("1.0", 0, remote));
            RunUpdater();
            // 取消 starts the cancel and OK confirms it; the updater must end before installing
            // anything.
            Click("取消");
            Click("OK");
            Assert.AreEqual(0, WaitExit());
            Assert.IsFalse(File.Exists(Path.Combine(root, "big.dll")));
        }

        [Test]
        public void DownloadResumesPartialFileSkipsWholeFileAndReplacesOtherSize()
        {
            // No files are listed; only the folder and update.xml are needed for direct downloads.
            Serve("resume", 0);
            byte[] data = RandomBytes(100000);
            File.WriteAllBytes(served + "/resume/b.dll", data);
            string dir = Path.Combine(root, "update") + "/";
            Directory.CreateDirectory(dir);
            byte[] part = new byte[30000];
            Array.Copy(data, part, part.Length);
            // A ".tmp!" file holding the first 30,000 bytes is treated as a partial download. It
            // is resumed to all 100,000 bytes, renamed, and removed.
            File.WriteAllBytes(dir + "b.dll.tmp!", part);
            FTHelper.Instance.Download(url + "resume/b.dll", dir);
            CollectionAssert.AreEqual(data, File.ReadAllBytes(dir + "b.dll"));
            Assert.IsFalse(File.Exists(dir + "b.dll.tmp!"));

            byte[] whole = new byte[data.Length];
            // An existing file of the served length is skipped, even though its zero bytes differ
            // from the server's.
            File.WriteAllBytes(dir + "b.dll", whole);
            FTHelper.Instance.Download(url + "resume/b.dll", dir);
            CollectionAssert.AreEqual(whole, File.ReadAllBytes(dir + "b.dll"));

            // A finished file of a different length, 30,000 here, is downloaded again in full.
            File.WriteAllBytes(dir + "b.dll", part);
            FTHelper.Instance.Download(url + "resume/b.dll", dir);
            CollectionAssert.AreEqual(data, File.ReadAllBytes(dir + "b.dll"));
        }

        [Test]
        public void DownloadOfUnservedUrlThrowsAndLeavesNoFile()
        {
            string dir = Path.Combine(root, "update") + "/";
            // webfsd's 404 surfaces as a WebException, and no target file may be left behind.
            Assert.Throws<WebException>(() => FTHelper.Instance.Download(url + "nothing/none.dll", dir));
            Assert.IsFalse(File.Exists(dir + "none.dll"));
        }

        /// <summary>
        /// 在 webfsd 的目录下建立远端目录,写入远端 update.xml (版本 2.0),返回 remotedir
        /// </summary>
        private string Serve(string name, int mustUpdate, params string[] files)
        {
            // Each "name=version" entry writes a file with content "new " plus the entry. For
            // example, "a.dll=2" gives a.dll containing "new a.dll=2". update.xml=2.0 is appended
            // to the listing.
            string remote = url + name + "/";
            Directory.CreateDirectory(Path.Combine(served, name));
            foreach (string file in files)
            {
                File.WriteAllText(Path.Combine(served, name, file.Split('=')[0]), "new " + file);
            }
            string[] listed = new string[files.Length + 1];
            files.CopyTo(listed, 0);
            listed[files.Length] = "update.xml=2.0";
            File.WriteAllText(Path.Combine(served, name, "update.xml"), Xml("2.0", mustUpdate, remote, listed));
            return remote;
        }

        private static string Xml(string version, int mustUpdate, string remote, params string[] files)
        {
            // processname is NoSuchApp, so no running program matches unless a test rewrites it.
            // xmlurl is remote plus update.xml.
            StringBuilder sb = new StringBuilder("<updater><info><appname>t</appname><processname>NoSuchApp</processname>");
            sb.Append("<xmlurl>" + remote + "update.xml</xmlurl><remotedir>" + remote + "</remotedir><version>" + version + "</version>");
            sb.Append("<datetime></datetime><isMustUpdate>" + mustUpdate + "</isMustUpdate><desc></desc></info><files>");
            foreach (string file in files)
            {
                sb.Append("<file><path>" + file.Split('=')[0] + "</path><version>" + file.Split('=')[1] + "</version></file>");
            }
            return sb.Append("</files></updater>").ToString();
        }

        /// <summary>
        /// 等待文字为 text 的窗口或按钮出现,用 xdotool 单击它
        /// </summary>
        private static void Click(string text)
        {
            // Tries up to 300 times at 200 ms, about 60 seconds.
            for (int i = 0; i < 300; i++)
            {
                // Lists every visible X window with a non-empty name, one id per line. The match
                // below is on the exact trimmed name.
                foreach (string id in Output("search --onlyvisible --name .").Split('\n'))
                {
                    if (id != "" && Output("getwindowname " + id).Trim() == text)
                    {
                        // Moves the pointer 5 pixels into the window and left-clicks there.
                        Output("mousemove --window " + id + " 5 5 click 1");
                        return;
                    }
                }
                Thread.Sleep(200);
            }
            Assert.Fail("no window " + text);
        }

        private static string Output(string xdotoolArgs)
        {
            // Output is redirected and read as UTF-8 so Chinese titles compare correctly.
            Process p = Start("xdotool", xdotoolArgs, ".", true);
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }

        private static Process Start(string file, string args, string dir, bool output = false)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args);
            psi.UseShellExecute = false;
            psi.WorkingDirectory = dir;
            // Every child gets MONO_IOMAP=all, which has mono ignore case in file paths.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.RedirectStandardOutput = output;
            // Process.Start rejects an output encoding when output is not redirected, so it must
            // be null then.
            psi.StandardOutputEncoding = output ? Encoding.UTF8 : null;
            return Process.Start(psi);
        }

        private void RunUpdater()
        {
            updater = Start("mono", "Updater.exe", root);
        }

        private int WaitExit()
        {
            // Allows 120 seconds before counting the updater as hung.
            Assert.IsTrue(updater.WaitForExit(120000), "the updater did not end");
            return updater.ExitCode;
        }

        private static byte[] RandomBytes(int count)
        {
            byte[] data = new byte[count];
            // Seeding with the count gives the same bytes for a given size on every run.
            new Random(count).NextBytes(data);
            return data;
        }

        private static string NewDir()
        {
            // A GUID name keeps each test's temp folder apart.
            string dir = Path.Combine(Path.GetTempPath(), "updater-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}

/*
 * Runs an update check on a background thread that the constructor starts. It makes sure a local
 * update.xml exists under Comm.root, generating one from the startup folder when absent, reads it,
 * and loads the remote manifest named by its xmlurl into Comm.infoRemote. When the two version
 * strings differ and the update is mandatory or the user agrees, UpdateStart fills Comm.listc with
 * files to download and Comm.listClearList with local DLLs to remove, then runs ProcessFrm on this
 * same thread, and ProcessFrm reads those lists. Equal versions, a declined prompt or a manifest
 * read error end the process with Environment.Exit(0).
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;

namespace GarroVan.API
{
    public class AutoCheckUpdate
    {
        /// <summary>
        /// Worker thread that runs CheckUpdate; it is set to null only after ProcessFrm's message
        /// loop returns in UpdateStart.
        /// </summary>
        private Thread thread;
        public AutoCheckUpdate()
        {
            // CheckUpdate runs off the caller's thread, and UpdateStart later starts ProcessFrm's
            // own message loop on this thread through Application.Run.
            thread = new Thread(CheckUpdate);
            thread.Start();
        }
        private void CheckUpdate()
        {
            // The shared lists are emptied first so that a repeated check does not keep entries
            // from an earlier run; UpdateStart and ProcessFrm read them afterward.
            Comm.listc.Clear();
            Comm.listClearList.Clear();
            // With no local manifest, one is built from the files beside the executable so that
            // the remote manifest has something to be compared against.
            if (!File.Exists(Comm.root + @"\update.xml"))
            {                
                //创建共用配置文件
                StringBuilder sb = new StringBuilder();
                sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n");
                sb.Append("<updater>\r\n");
                sb.Append("<info>\r\n");
                sb.Append("<appname>示例应用</appname>\r\n");
                sb.Append("<processname>SampleApp</processname>\r\n");
                sb.Append("<xmlurl>http://updates.example/soft/sampleapp/update.xml</xmlurl>\r\n");
                sb.Append("<remotedir>http://updates.example/soft/sampleapp/</remotedir>");
                // The generated manifest carries this fixed version, and the check below compares
                // it as plain text, so any remote version written differently counts as new.
                sb.Append("<version>2.5.1.0</version>\r\n");
                sb.Append("<datetime></datetime>\r\n");
                sb.Append("<isMustUpdate>0</isMustUpdate>\r\n");
                sb.Append("<desc></desc>");
                sb.Append("</info>\r\n");
                sb.Append("<files>\r\n");
                DirectoryInfo di=new DirectoryInfo(Application.StartupPath);
                
                // Skips files whose extension is exactly ".xml" and files whose lower-cased name
                // contains "configupdatexml" or "updater"; every other file in the startup folder
                // gets an entry.
                foreach (var file in di.GetFiles())
                {
                    if (file.Extension!=".xml" && !file.Name.ToLower().Contains("configupdatexml") && ! file.Name.ToLower().Contains("updater"))
                    {
                        FileVersionInfo fi=FileVersionInfo.GetVersionInfo(file.FullName);
                        // The version is built from the file's version resource, so a file without
                        // one, such as a text file, gets 0.0.0.0.
                        string ver = string.Format("{0}.{1}.{2}.{3}", fi.FileMajorPart, fi.FileMinorPart, fi.FileBuildPart, fi.FilePrivatePart);
                        sb.Append("<file>\r\n");
                        sb.Append("<path>" + file.Name + "</path>\r\n");
                        sb.Append("<version>" + ver + "</version>\r\n");
                        sb.Append("</file>\r\n");
                    }
                    
                }
                // update.xml was skipped by the loop, so it is added here by hand; the remote list
                // can then replace it like any other file.
                sb.Append("<file>\r\n");
                sb.Append("<path>update.xml</path>\r\n");
                sb.Append("<version>2.5.1.0</version>\r\n");
                sb.Append("</file>\r\n");
                sb.Append("</files>\r\n");
                sb.Append("</updater>");
                FileHelper.WriteFile(Comm.root + @"\update.xml", sb.ToString(), "utf-8");
            }
            // The local manifest is read from disk by EncXmlToList and the remote one by XmlToList
            // from the xmlurl; each returns null only after Environment.Exit(0).
            UpdateInfo infoLocal = EncXmlToList(Comm.root + @"\update.xml");
            Comm.infoRemote = XmlToList(infoLocal.xmlurl);

            if (Comm.infoRemote.version != infoLocal.version)
            {
                // A mandatory update skips the prompt and goes straight to building the lists.
                if (Comm.infoRemote.isMustUpdate)
                {
                    //必须升级
                    UpdateStart(infoLocal);
                }
                else
                {
                    DialogResult dr = MessageBox.Show("发现有新的版本更新,是否升级?", "升级提示", MessageBoxButtons.YesNo);
                    if (dr == DialogResult.Yes)
                    {
                        UpdateStart(infoLocal);
                    }
                    else
                    {
                        // Declining the prompt ends the process without downloading anything.
                        Environment.Exit(0);
                    }
                }
            }
            else
            {
                Environment.Exit(0);
                return;
            }
            
        }
        /// <summary>
        /// Remote entries are matched to local ones by case-sensitive path. A remote entry goes
        /// into Comm.listc when the local manifest has the same path with a different version or
        /// has no such path; e.g. local {a.dll 1.0, b.dll 1.0} and remote {a.dll 1.1, b.dll 1.0,
        /// c.dll 1.0} give listc {a.dll, c.dll}.
        /// </summary>
        private void UpdateStart(UpdateInfo infoLocal)
        {
            //判断文件版本是否相同
            //remote
            List<UpdateFile> remotelist = Comm.infoRemote.UpdateFiles;
            //local
            List<UpdateFile> locallist = infoLocal.UpdateFiles;

            foreach (UpdateFile remoteitem in remotelist)
            {
                if (locallist.Exists(item => item.path == remoteitem.path && item.version != remoteitem.version))
                {
                    Comm.listc.Add(remoteitem);
                }
                else if (!locallist.Exists(item => item.path == remoteitem.path ))
                {
                    Comm.listc.Add(remoteitem);
                }
            }
            // A local entry is queued in Comm.listClearList for deletion after the copy when the
            // remote manifest no longer lists its path and its lower-cased path contains ".dll";
            // other local-only files are left in place.
            foreach (UpdateFile localitem in locallist)
            {
                if (!remotelist.Exists(item => item.path == localitem.path) && localitem.path.ToLower().Contains(".dll"))
                {
                    Comm.listClearList.Add(localitem);
                }
            }
            // Application.Run blocks this thread until ProcessFrm's loop ends; ProcessFrm reads
            // listc, listClearList and infoRemote as they were filled above.
            Application.Run(new ProcessFrm());
            thread = null;
        }
        /// <summary>
        /// 从xml配置文件读取到对象
        /// </summary>
        /// <returns></returns>
        private UpdateInfo XmlToList(string xmlfile)
        {
            // Maps the same fields as EncXmlToList, but both queries go through XMLHelper with the
            // given source, which here is the remote xmlurl. Any missing element leads to a
            // NullReferenceException, which the catch below handles.
            UpdateInfo infolocal = new UpdateInfo();
            try
            {
                XmlNode nodeInfo = XMLHelper.GetXmlNodeByXpath(xmlfile, "updater/info");

                infolocal.appname = nodeInfo.SelectSingleNode("appname").InnerText;
                infolocal.ProcessName = nodeInfo.SelectSingleNode("processname").InnerText;
                infolocal.xmlurl = nodeInfo.SelectSingleNode("xmlurl").InnerText;
                infolocal.version = nodeInfo.SelectSingleNode("version").InnerText;
                infolocal.RemoteDir = nodeInfo.SelectSingleNode("remotedir").InnerText;
                infolocal.datetime = nodeInfo.SelectSingleNode("datetime").InnerText;
                // Only the exact text "0" marks an update as optional; any other value, including
                // an empty one, makes it mandatory.
                infolocal.isMustUpdate = nodeInfo.SelectSingleNode("isMustUpdate").InnerText == "0" ? false : true;
                infolocal.desc = nodeInfo.SelectSingleNode("desc").InnerText;

                List<UpdateFile> files = new List<UpdateFile>();
                var nodelist = XMLHelper.GetXmlNodeListByXpath(xmlfile, "updater/files/file");
                foreach (XmlNode node in nodelist)
                {
                    UpdateFile item = new UpdateFile();
                    item.path = node.SelectSingleNode("path").InnerText;
                    item.version = node.SelectSingleNode("version").InnerText;
                    files.Add(item);
                }
                infolocal.UpdateFiles = files;
            }
            catch (Exception)
            {
                // A failed read ends the whole process; Environment.Exit does not return, so the
                // caller does not get this null.
                Environment.Exit(0);
                return null;
            }
            return infolocal;
        }
        /// <summary>
        /// Reads the local manifest by loading the file text into an XmlDocument whose XmlResolver
        /// is null, so external resources it refers to are not resolved. It fills the same fields
        /// as XmlToList and ends the process on any error.
        /// </summary>
        private UpdateInfo EncXmlToList(string path)
        {
            UpdateInfo infolocal = new UpdateInfo();
            try
            {
                string encxml = FileHelper.ReadFile(path, "utf-8");
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(encxml);
                //获取配置文件信息
                XmlNode nodeInfo = xmldoc.SelectSingleNode("updater/info");

                infolocal.appname = nodeInfo.SelectSingleNode("appname").InnerText;
                infolocal.ProcessName = nodeInfo.SelectSingleNode("processname").InnerText;
                infolocal.xmlurl = nodeInfo.SelectSingleNode("xmlurl").InnerText;
                infolocal.version = nodeInfo.SelectSingleNode("version").InnerText;
                infolocal.RemoteDir = nodeInfo.SelectSingleNode("remotedir").InnerText;
                infolocal.datetime = nodeInfo.SelectSingleNode("datetime").InnerText;
                infolocal.isMustUpdate = nodeInfo.SelectSingleNode("isMustUpdate").InnerText == "0" ? false : true;
                infolocal.desc = nodeInfo.SelectSingleNode("desc").InnerText;
                
                List<UpdateFile> files = new List<UpdateFile>();
                // Each file element needs both a path child and a version child; if either is
                // missing, the whole read fails.
                var nodelist = xmldoc.SelectNodes("updater/files/file");
                foreach (XmlNode node in nodelist)
                {
                    UpdateFile item = new UpdateFile();
                    item.path = node.SelectSingleNode("path").InnerText;
                    item.version = node.SelectSingleNode("version").InnerText;
                    files.Add(item);
                }
                infolocal.UpdateFiles = files;
            }
            catch (Exception)
            {
                Environment.Exit(0);
                return null;
            }
            return infolocal;
        }
    }
}

/*
 * Downloads one URL at a time into a directory over HTTP, resuming from a partial ".tmp!" file
 * when one exists. Subscribers follow progress through events raised on the downloading thread.
 * The single shared Instance holds the byte counters that subscribers read: AllBytes comes from a
 * size probe, and Downbytes is the running total. A download raises PreDownload first, then
 * DownloadProcessing after each read in the loop, then DownloadComplete once the temporary file
 * has been renamed to its final name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace GarroVan.API
{
    public class FTHelper
    {
        public static readonly FTHelper Instance = new FTHelper();
        public event EventHandler DownloadComplete;
        public event EventHandler PreDownload;
        public event EventHandler DownloadProcessing;
        public long lastlength=0;
        /// <summary>
        /// Running byte count for the current file. Download sets it to the resume offset when it
        /// resumes, and otherwise only adds to it; ProcessFrm's PreDownload handler resets it to 0.
        /// </summary>
        public long Downbytes=0;
        /// <summary>
        /// Taken from the ContentLength of the possibly ranged response, so when resuming it is the
        /// remaining byte count, not the full size.
        /// </summary>
        public long Restbytes = 1;
        /// <summary>
        /// Full size from GetFileSize: 0 when the probe throws, -1 when the server sends no length.
        /// </summary>
        public long AllBytes = 0;
        public event EventHandler UpdateComplete;
        public void Download(string url, string dir)
        {
            //url是文件的地址,dir是存储文件的目录.
            //dir+"\\",在目录后面加"\\",有些linux系统会出错.
            if (!dir.EndsWith("/"))
            {
                // The directory is made to end in "/" so that the file name can be appended
                // directly.
                dir = dir + "/";
            }
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            this.AllBytes = GetFileSize(url);//只能对连通的文件大小进行获取
            //得到文件名
            string fileName = url.Substring(url.LastIndexOf("/") + 1);
            // Data is written to name + ".tmp!" and renamed only on success, so a leftover temp
            // file marks an interrupted download; e.g. ".../soft/app.dll" gives the file name
            // "app.dll" and the temp file dir + "app.dll.tmp!".
            string file_Path = dir + fileName + ".tmp!";
            OnPreDownload(this, EventArgs.Empty);
            //上次的字节数,用来断点续传

            long startPosition=0;
            FileStream sW = null;
            Stream sR = null;
            // A finished file whose length equals the probed size is skipped without a
            // DownloadComplete event; when the probe gave 0 or -1, only a file of that length
            // matches.
            if (File.Exists(dir + fileName))
            {
                FileInfo fileinfo = new FileInfo(dir + fileName);
                if (fileinfo.Length == this.AllBytes)
                {
                    return;
                }
            }
            if (File.Exists(file_Path))
            {
                try
                {
                        // OpenWrite keeps the existing content, and its length is the resume
                        // offset; seeking from the current position, which is 0 after opening,
                        // moves to the end.
                        sW = File.OpenWrite(file_Path);
                        startPosition = sW.Length;
                    Downbytes = startPosition;
                        sW.Seek(startPosition, SeekOrigin.Current);
                    
                }
                catch
                {
                    // If the partial file cannot be opened, it is deleted and the download
                    // restarts from scratch through a recursive call.
                    File.Delete(file_Path);
                    Download(url, dir);
                    return;
                }
            }
            else
            {
                sW = new FileStream(file_Path, FileMode.Create);
                startPosition = 0;
            }
            try
            {
                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(url);
                //断点续传核心，设置请求的起始位置
                if (startPosition > 0)
                {
                    // AddRange asks the server for the bytes from this offset to the end; e.g.
                    // with 4096 bytes already saved, the request asks for "bytes=4096-".
                    myRequest.AddRange(startPosition);
                }
                sR = myRequest.GetResponse().GetResponseStream();
                this.Restbytes = myRequest.GetResponse().ContentLength;
                byte[] btArray = new byte[512];
                int contentSize = 0;
                // The first chunk is counted before the loop; each later read, including the final
                // zero-byte one, is counted and then reported.
                contentSize = sR.Read(btArray, 0, 512);
                this.Downbytes += contentSize;
                while (contentSize > 0)
                {
                    sW.Write(btArray, 0, contentSize);
                    contentSize = sR.Read(btArray, 0, 512);
                    this.Downbytes += contentSize;

                    OnDownloadProcessing(this, EventArgs.Empty);
                }
                //关闭流对象
                sW.Close();
                sR.Close();
                FileInfo fi = new FileInfo(file_Path);
                //大小不同的旧文件由新下载的替换
                File.Delete(file_Path.Replace(".tmp!", ""));
                fi.MoveTo(file_Path.Replace(".tmp!", ""));
                Console.WriteLine("下载完成");
                OnDownloadComplete(this, EventArgs.Empty);
            }
            catch (Exception)
            {
                // On failure both streams are closed, the temp file is kept for a later resume,
                // and the exception is rethrown to the caller.
                sW.Close();
                if (sR != null)
                {
                    sR.Close();
                }
                throw;
            }
        }

        private void OnDownloadProcessing(object sender, EventArgs e)
        {
            if (DownloadProcessing != null)
                DownloadProcessing(sender, EventArgs.Empty);
        }
        private void OnDownloadComplete(object sender, EventArgs e)
        {
            if (DownloadComplete != null)
                DownloadComplete(sender, EventArgs.Empty);
        }

        private void OnPreDownload(object sender, EventArgs e)
        {
            if (PreDownload != null)
                PreDownload(sender, EventArgs.Empty);
        }
        private void FTHelper_DownloadComplete(object sender, EventArgs e)
        {

        }
        //创建GetFileSize方法获取需要下载的文件大小，参数是需要下载的文件路径
        private static long GetFileSize(string url)
        {
            // Measures the size with a separate request that uses default credentials; any
            // exception gives 0, and a response without a length gives -1, which ProcessFrm treats
            // as unknown.
            HttpWebResponse myResponse = null;
            long fileSize = -1;
            try
            {
                HttpWebRequest webRequest = GetRequest(url);
                myResponse = (HttpWebResponse)webRequest.GetResponse();
                fileSize = myResponse.ContentLength;
            }
            catch
            {
                return 0;
            }
            finally
            {
                if (myResponse != null)
                {
                    myResponse.Close();
                }

            }
            return fileSize;
        }

        private static HttpWebRequest GetRequest(string url)
        {
            HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(url);
            myRequest.Credentials = CredentialCache.DefaultCredentials;
            return myRequest;
        }
    }
}

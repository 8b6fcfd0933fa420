using System;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using GarroVan.API;

namespace GarroVan
{
    public partial class ProcessFrm : Form
    {
        int TimeOut = 3000;
        private Thread threadUpdate = null;
        public ProcessFrm()
        {
            InitializeComponent();
        }

        private void ProcessFrm_Load(object sender, EventArgs e)
        {
            // Cross-thread control checks are switched off for the whole process; the handlers
            // below still use Invoke for their updates.
            Control.CheckForIllegalCrossThreadCalls = false;
            FTHelper.Instance.DownloadProcessing += new EventHandler(ft_DownloadProcessing);
            FTHelper.Instance.DownloadComplete += new EventHandler(Instance_DownloadComplete);
            FTHelper.Instance.PreDownload += new EventHandler(Instance_PreDownload);
            // The handlers are subscribed before the worker starts, so the first file's
            // PreDownload reaches this form.
            threadUpdate = new Thread(new ThreadStart(StartDownLoad));
            threadUpdate.Start();

            // The bar's 0 to 100 range matches the percentage computed in ft_DownloadProcessing.
            progressBar1.Maximum = 100;
            progressBar1.Minimum = 0;
            progressBar1.Step = 1;
        }



        void Instance_PreDownload(object sender, EventArgs e)
        {
            // Resetting the shared counter before each file means that Download adds only the
            // resume offset and this file's reads.
            FTHelper.Instance.Downbytes = 0;
            this.Invoke(new MethodInvoker(() => progressBar1.Value = 0));
        }

        void Instance_DownloadComplete(object sender, EventArgs e)
        {

        }
        /// <summary>
        ///  升级成功,显示完成窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Instance_UpdateSuccess(object sender, EventArgs e)
        {
            this.Hide();
            FinishFrm frm = new FinishFrm();
            frm.ShowDialog();
        }

        private void StartDownLoad()
        {
            // i is the 1-based index shown in the status text, e.g. "2 / 5" for the second of five
            // files; Invoke runs synchronously, so the lambda sees the current value.
            int i = 1;
            foreach (UpdateFile file in Comm.listc)
            {
                this.Invoke(new MethodInvoker(() =>
                {
                    lblFileName.Text = "正在下载：" + file.path;
                    lblstatus.Text="当前状态:正在下载" + i+" / "+Comm.listc.Count;
                }));
                try
                {
                    FTHelper.Instance.Download(Comm.infoRemote.RemoteDir+file.path, Comm.root+"\\update\\");
                }
                catch (Exception ex)
                {
                    //下载失败,不覆盖文件,退出
                    this.Invoke(new MethodInvoker(() =>
                    {
                        // Exit runs on the UI thread after the message is closed, so no later file
                        // is downloaded and the update folder is not copied.
                        MessageBox.Show("下载失败:" + ex.Message, "提示");
                        Environment.Exit(0);
                    }));
                }
                i++;
            }
            // Invoke runs the install step on the UI thread, and the worker waits for it to
            // return, including while FinishFrm is shown.
            this.Invoke(new MethodInvoker(UpdateStep2));
            
        }

        private void download_InfoReceived(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 进度条变动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ft_DownloadProcessing(object sender, EventArgs e)
        {
            this.Invoke(new MethodInvoker(() =>
            {
                //服务器未给出文件大小时不显示进度
                if (FTHelper.Instance.AllBytes <= 0)
                {
                    return;
                }
                // Integer percentage: e.g. 1,536,000 of 3,072,000 bytes gives 153,600,000 /
                // 3,072,000 = 50.
                progressBar1.Value = Convert.ToInt32(FTHelper.Instance.Downbytes * 100 / FTHelper.Instance.AllBytes);
                lblRate.Text = "进度:" + (FTHelper.Instance.Downbytes * 100 / FTHelper.Instance.AllBytes) + "%";
                // Integer division by 1024 comes before the "n" formatting, so 1,536,000 bytes
                // shows as 1500 with two decimals in the current culture's number format.
                lblNum.Text = (FTHelper.Instance.Downbytes / 1024).ToString("n") + "KB/" + (FTHelper.Instance.AllBytes / 1024).ToString("n") + "KB";
            }));
        }

        private void ProcessFrm_FormClosed(object sender, FormClosedEventArgs e)
        {
             // Closing the form in any way ends the whole process, including the checker thread
             // that called Application.Run.
             Environment.Exit(0);
        }

        private void progressBar1_Click(object sender, EventArgs e)
        {

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Confirming the cancel exits at once, leaving downloaded files in the update folder
            // and Comm.root unchanged.
            if (MessageBox.Show("你的更新尚未完成,确认退出吗?", "提示", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 当前状态升级
        /// </summary>
        private void UpdateStep2()
        {

            lblstatus.Text = "当前状态:正在升级";
            // The process name comes from the remote manifest; if the user refuses to close it,
            // the process ends before anything is copied.
            if (IsLiveProcess(Comm.infoRemote.ProcessName))
            {
                if (DialogResult.OK == MessageBox.Show("当前程序正在运行,需要关闭才能完成升级,确认关闭吗?","确认关闭程序",MessageBoxButtons.OKCancel) )
                {
                    KillProcess(Comm.infoRemote.ProcessName);
                }
                else
                {
                    Environment.Exit(0);
                    return;
                }
            }
            //判断程序是否处于运行状态
            do
            {

            } while (IsLiveProcess(Comm.infoRemote.ProcessName));
            
            //执行文件覆盖操作
            FileHelper.CopyDir(Comm.root+"\\update", Comm.root);
            
            //删除旧版本文件
            FileHelper.DeleteFolder(Comm.root + "\\update");
            // After the copy, DLLs that the remote manifest no longer lists are deleted from
            // Comm.root when they exist there.
            foreach (UpdateFile file in Comm.listClearList)
            {
                if (File.Exists(Comm.root+"\\" + file.path))
                {
                    FileHelper.FileDel(Comm.root+"\\" + file.path);
                }
            }
            //成功
            this.Hide();
            // The hidden form is made topmost and passed as the owner of FinishFrm, which is
            // itself set to topmost.
            this.WindowState = FormWindowState.Normal;
            this.TopMost = true;
            FinishFrm finishFrm = new FinishFrm { TopMost = true };
            finishFrm.ShowDialog(this);
        }
        /// <summary>
        /// 判断程序是否处于运行状态
        /// </summary>
        /// <param name="processName">程序进程名</param>
        /// <returns>运行状态</returns>
        private bool IsLiveProcess(string processName)
        {
            //Mono 按需读取进程名,枚举中已退出的进程会抛出异常,故按名称查找
            return Process.GetProcessesByName(processName).Length > 0;
        }
        /// <summary>
        /// 结束指定进程
        /// </summary>
        /// <param name="processName">进程名称</param>
        private void KillProcess(string processName)
        {
            this.WindowState = FormWindowState.Minimized;
            try
            {
                // Each matching process is first asked to close its main window; Kill is used only
                // when CloseMainWindow returns false, e.g. for a process without a main window.
                Process[] PS = Process.GetProcessesByName(processName);
                if (PS.Length > 0)
                    foreach (Process p in PS)
                    {
                        if (!p.CloseMainWindow())
                        {
                            p.Kill();
                        }

                    }
            }
            catch (Exception ex)
            {
                // Any failure, such as access being denied on Kill, is shown in full and ends the
                // process before the copy.
                MessageBox.Show(ex.ToString());
                Environment.Exit(0);
            }
        }
        
        
        /// <summary>
        /// Returns true when the file cannot be opened for writing, for example because it is
        /// locked, read-only or access is denied; a missing file is created by OpenWrite, and the
        /// result is false.
        /// </summary>
        public bool IsUsed(string fileName)
        {
            bool result = false;
            try
            {
                FileStream fs = File.OpenWrite(fileName);
                fs.Close();
            }
            catch
            {
                result = true;
            }
            return result;
        }
    }
}

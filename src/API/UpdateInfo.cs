using System.Collections.Generic;

namespace GarroVan.API
{
    /// <summary>
    /// One update.xml info block with its file list. The same type holds both the local copy and
    /// the server copy. version is compared as a string.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// 程序名
        /// </summary>
        public string appname { get; set; }
        /// <summary>
        /// 主程序进程名
        /// </summary>
        public string ProcessName { get; set; }
        /// <summary>
        /// 升级信息文件
        /// </summary>
        public string xmlurl { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public string version { get; set; }
        /// <summary>
        /// 发布日期
        /// </summary>
        public string datetime { get; set; }
        /// <summary>
        /// 是否强制更新
        /// </summary>
        public bool isMustUpdate { get; set; }
        /// <summary>
        /// 版本集合
        /// </summary>
        public List<UpdateFile> UpdateFiles { get; set; }
        /// <summary>
        /// 远端升级包目录
        /// </summary>
        public string RemoteDir { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string desc { get; set; }
    }
}

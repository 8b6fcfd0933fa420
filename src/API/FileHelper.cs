/*
 * Wraps System.IO for reading and writing text in a named encoding, copying a directory tree and
 * deleting files or directory trees. The methods share no state. Each one acts only on the paths
 * it is given.
 */
using System.IO;
using System.Text;

namespace GarroVan.API
{
    public class FileHelper
    {
        /// <summary>
        /// 以指定编码写入文本文件
        /// </summary>
        public static void WriteFile(string path, string text, string encodingName)
        {
            // Encoding.GetEncoding throws for an unknown name before anything is written. Any
            // existing file at the path is replaced.
            File.WriteAllText(path, text, Encoding.GetEncoding(encodingName));
        }
        /// <summary>
        /// 以指定编码读取文本文件
        /// </summary>
        public static string ReadFile(string path, string encodingName)
        {
            return File.ReadAllText(path, Encoding.GetEncoding(encodingName));
        }
        /// <summary>
        /// 复制目录下所有文件和子目录到目标目录,覆盖已有文件
        /// </summary>
        public static void CopyDir(string from, string to)
        {
            // CreateDirectory does nothing when the target already exists. Copying into an
            // existing folder therefore merges, and files found only in the target are left in
            // place.
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                // The overwrite flag replaces a target file of the same name instead of throwing.
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                // Recursing keeps relative layout: from/x/y.dll ends up as to/x/y.dll.
                CopyDir(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }
        /// <summary>
        /// 删除目录及其全部内容
        /// </summary>
        public static void DeleteFolder(string dir)
        {
            // The existence check makes deleting a missing directory a no-op. The recursive flag
            // removes all contents.
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        public static void FileDel(string path)
        {
            // File.Delete does not throw when the file itself is absent.
            File.Delete(path);
        }
    }
}

/*
 * Holds static state shared by the update check and the progress form: the remote manifest, the
 * download and deletion lists, and the base directory.
 */
using System;
using System.Collections.Generic;

namespace GarroVan.API
{
    public class Comm
    {
        public static UpdateInfo infoRemote=new UpdateInfo();
        public static List<UpdateFile> listc = new List<UpdateFile>();
        public static List<UpdateFile> listClearList = new List<UpdateFile>();
        public static List<UpdateFile> listother = new List<UpdateFile>();
        public static string root = AppDomain.CurrentDomain.BaseDirectory;
    }
}

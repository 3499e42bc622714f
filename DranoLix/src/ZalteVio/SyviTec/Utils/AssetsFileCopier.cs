/*
 * Copies an asset folder tree into a directory on the file system, recursing into subfolders and
 * overwriting files of the same name. It also offers two small directory helpers.
 */
using System.IO;
using Android;
using Android.App;
using Java.Util;

using Android.Content.Res;
using Android.Runtime;
using Android.OS;

using Java.Lang;

using Java.IO;
using System;

using Environment = Android.OS.Environment;
using Android.Content;

namespace ZalteVio.SyviTec.Utils
{
    public class AssetsFileCopier
    {
        private static Java.IO.File SDCard = Environment.ExternalStorageDirectory;
        private static string dirPath = SDCard.ToString() + "/";

        /// <summary>
        /// An entry counts as a folder when listing it returns children. Each file goes to
        /// targetDir + assetFolder + "/" + name, with no separator after targetDir, so
        /// SyncAssets("db", "/data/x/") writes db/a.txt to /data/x/db/a.txt.
        /// </summary>
        public static void SyncAssets(string assetFolder, string targetDir)
        {

            string[] dir = Application.Context.Assets.List(assetFolder);

            foreach (string file in dir)
            {
                if (Application.Context.Assets.List(assetFolder + "/" + file).Length > 0)
                {
                    SyncAssets(assetFolder + "/" + file, targetDir);
                }
                else
                {
                    using (var input = Application.Context.Assets.Open(assetFolder + "/" + file))
                    {
                        // The target folder is created on demand, checked once per file, before
                        // the file is created in it.
                        if (!System.IO.Directory.Exists(targetDir + assetFolder))
                            System.IO.Directory.CreateDirectory(targetDir + assetFolder);

                        using (var output = System.IO.File.Create(targetDir + assetFolder + "/" + file))
                        {
                            System.Console.WriteLine("Copying '" + (assetFolder + "/" + file) + "' to '" + (targetDir + assetFolder + "/" + file) + "'");

                            input.CopyTo(output);
                        }
                    }
                }
            }
        }

        public static bool CheckDirectoryExist(string dirPath)
        {

            return System.IO.Directory.Exists(dirPath);
        }

        //Make 文件夹
        public static bool CreateDirectory(string dirPath)
        {
            // Directory.CreateDirectory returns a DirectoryInfo, also for an existing directory,
            // or throws. So this returns true unless an exception is raised.
            if (System.IO.Directory.CreateDirectory(dirPath) != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}

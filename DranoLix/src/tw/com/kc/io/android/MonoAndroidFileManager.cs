using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using System;
using Java.IO;

namespace tw.com.kc.io.android
{
    /// <summary>
    /// Static file helpers built on System.IO. Each relative path is resolved against either the
    /// external storage root or the app's private folder.
    /// </summary>
    public class MonoAndroidFileManager
    {
        /// <summary>
        /// Both roots are read once, when the type is first used.
        /// </summary>
        private static readonly String mSDCardRootPath =
                Android.OS.Environment.ExternalStorageDirectory.ToString();

        private static string mAppPrivateRootPathStr = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);


        /// <summary>
        /// Returns the _SD root path.
        /// </summary>
        public static string SDCardRootPath
        {
            get
            {
                return mSDCardRootPath;
            }
        }

        /// <summary>
        /// Returns the App Private root path.
        /// </summary>
        public static String AppPrivateRootPath
        {
            get { return mAppPrivateRootPathStr; }
        }



        public static bool IsExternalDirExist(string dirPath)
        {
            return IsDirExist(SDCardRootPath, dirPath);
        }

        public static bool IsPrivateDirExist(string dirPath)
        {
            return IsDirExist(AppPrivateRootPath, dirPath);
        }

        public static bool IsDirInExternalPath(string dirPath)
        {
            return IsDir(SDCardRootPath, dirPath);
        }

        public static bool IsDirInPrivatePath(string dirPath)
        {
            return IsDir(AppPrivateRootPath, dirPath);
        }

        protected static bool IsDir(string rootPath, string dirPath)
        {
            bool isDir = false;
            // If dirPath is already rooted, Path.Combine returns it unchanged, so the root is not
            // applied.
            var path = System.IO.Path.Combine(rootPath, dirPath);
            // A missing or unreadable path lands in the catch, is logged, and gives false.
            try
            {
                var attr = System.IO.File.GetAttributes(path);

                if ((attr & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                {
                    isDir = true;
                }
                else
                {
                    isDir = false;
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
            }

            return isDir;
        }

        /// <summary>
        /// Both checks must be true. A missing path fails both of them.
        /// </summary>
        protected static bool IsDirExist(string rootPath, string dirPath)
        {
            bool exist = System.IO.Directory.Exists(System.IO.Path.Combine(rootPath, dirPath));
            bool isDir = IsDir(rootPath, dirPath);
            return exist && isDir;
        }

        public static bool IsExternalFileExist(string filePath)
        {
            return IsFileExist(SDCardRootPath, filePath);
        }

        public static bool IsPrivateFileExist(string filePath)
        {
            return IsFileExist(AppPrivateRootPath, filePath);
        }

        public static bool IsFileInExternalPath(string filePath)
        {
            return IsFile(SDCardRootPath, filePath);
        }

        public static bool IsFileInPrivatePath(string filePath)
        {
            return IsFile(AppPrivateRootPath, filePath);
        }

        /// <summary>
        /// Any existing entry that is not a directory counts as a file. A missing path gives false
        /// through the catch.
        /// </summary>
        protected static bool IsFile(string rootPath, string filePath)
        {
            bool isFile = false;
            var path = System.IO.Path.Combine(rootPath, filePath);
            try
            {
                var attr = System.IO.File.GetAttributes(path);

                if ((attr & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                {
                    isFile = false;
                }
                else
                {
                    isFile = true;
                }
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
            }

            return isFile;
        }

        /// <summary>
        /// True only when the path exists and is not a directory.
        /// </summary>
        protected static bool IsFileExist(string rootPath, string filePath)
        {
            bool exist = System.IO.File.Exists(System.IO.Path.Combine(rootPath, filePath));
            bool isDir = IsFile(rootPath, filePath);
            return exist && isDir;
        }


        /// <summary>
        /// Creates the private dirs. return TRUE - create succeeded. return FALSE - create failed.
        /// return TRUE - create succeeded.
        /// return FALSE - create failed.
        /// You can only write files in the _Private app folder with write permission to this folder
        /// </summary>
        /// <returns>The dirs.</returns>
        /// <param name="dirPath">Dir path.</param>
        public static bool CreatePrivateDirs(string dirPath)
        {
            return CreateDirs(AppPrivateRootPath, dirPath);
        }


        /// <summary>
        /// Creates the external dirs. return TRUE - create succeeded. return FALSE - create failed.
        /// return TRUE - create succeeded.
        /// return FALSE - create failed.
        /// </summary>
        /// <returns>The external dirs.</returns>
        /// <param name="dirPath">Dir path.</param>
        public static bool CreateExternalDirs(string dirPath)
        {
            return CreateDirs(SDCardRootPath, dirPath);
        }

        /// <summary>
        /// An existing directory returns true at once, without creating or scanning anything.
        /// </summary>
        protected static bool CreateDirs(string rootPath, string dirPath)
        {
            bool madeFlag = false;

            if (IsDirExist(rootPath, dirPath))
            {
                return true;
            }

            try
            {
                string pathTargetStr = System.IO.Path.Combine(rootPath, dirPath);
                // CreateDirectory also creates any missing parent levels.
                System.IO.Directory.CreateDirectory(pathTargetStr);

                madeFlag = true;

                if (madeFlag)
                {
                    RefreshPathTargetToVisible(pathTargetStr);
                }
            }
            catch (Exception ex)
            {
                // A failure in the scan request also lands here, so the directory can exist even
                // though false is returned.
                madeFlag = false;
            }

            return madeFlag;
        }

        /// <summary>
        /// Refreshs the path target to visible.
        /// </summary>
        /// <param name="pathTargetStr">Path target string.</param>
        public static void RefreshPathTargetToVisible(String pathTargetStr)
        {
            RefreshPathTargetToVisible(new Java.IO.File(pathTargetStr));
        }


        /// <summary>
        /// Refreshs the path target to visible.
        /// </summary>
        /// <param name="pathTarget">Path target.</param>
        public static void RefreshPathTargetToVisible(Java.IO.File pathTarget)
        {
            // Asks the media scanner to index the path. With no callback, the call returns before
            // the scan finishes and completion is never reported.
            MediaScannerConnection.ScanFile(Application.Context, new string[] { pathTarget.AbsolutePath }, null, null);
        }


        /// <summary>
        /// You can only write files in the _Private app folder with write permission to this folder
        /// </summary>
        /// <returns><c>true</c>, if private file was written, <c>false</c> otherwise.</returns>
        /// <param name="filePath">File path.</param>
        /// <param name="contents">Contents.</param>
        public static bool WritePrivateFile(string filePath, string contents)
        {
            return WriteFile(AppPrivateRootPath, filePath, contents);
        }

        /// <summary>
        /// Writes a text file below the external storage root.
        /// </summary>
        /// <returns><c>true</c>, if external file was written, <c>false</c> otherwise.</returns>
        /// <param name="filePath">File path.</param>
        /// <param name="contents">Contents.</param>
        public static bool WriteExternalFile(string filePath, string contents)
        {
            return WriteFile(SDCardRootPath, filePath, contents);
        }

        /// <summary>
        /// Writes text below rootPath and creates the parent directories first when they are
        /// missing.
        /// </summary>
        protected static bool WriteFile(string rootPath, string filePath, string contents)
        {
            bool madeFlag = false;

            string pathTargetStr = System.IO.Path.Combine(rootPath, filePath);
            // The directory part comes from filePath alone. "logs/a.txt" gives "logs", while a
            // bare "a.txt" gives an empty string, which combines to the root itself.
            string pathPartTargetStr = System.IO.Path.GetDirectoryName(filePath);

            // The result of creating the directories is only logged. The write is attempted
            // anyway, and its own failure is what returns false.
            if (!IsDirExist(rootPath, pathPartTargetStr))
            {
                bool dirsMadeOrNot = CreateDirs(rootPath, pathPartTargetStr);
                System.Console.WriteLine("{0} directories make {1}",
                    System.IO.Path.Combine(rootPath, pathPartTargetStr),
                    dirsMadeOrNot ? "Ok." : "Failed.");
            }
            else
            {
                string message_tmp = System.IO.Path.Combine(rootPath, pathPartTargetStr);
                System.Console.WriteLine("{0} directories already maked.", message_tmp);
            }

            try
            {
                // WriteAllText replaces any existing content and writes UTF-8 without a byte order
                // mark.
                System.IO.File.WriteAllText(pathTargetStr, contents);

                madeFlag = true;

                RefreshPathTargetToVisible(pathTargetStr);
            }
            catch (Exception ex)
            {
                // A missing directory, denied access or a failing scan all give false. In the last
                // case the file has already been written.
                madeFlag = false;
            }

            return madeFlag;
        }

        /// <summary>
        /// You can only write files in the _Private app folder with write permission to this folder
        /// </summary>
        /// <returns><c>true</c>, if private file was written, <c>false</c> otherwise.</returns>
        /// <param name="filePath">Path file.</param>
        /// <param name="rawBytes">Raw bytes.</param>
        public static bool WritePrivateFile(string filePath, byte[] rawBytes)
        {
            return WriteFile(AppPrivateRootPath, filePath, rawBytes);
        }

        /// <summary>
        /// Writes a binary file below the external storage root.
        /// </summary>
        /// <returns><c>true</c>, if external file was written, <c>false</c> otherwise.</returns>
        /// <param name="filePath">Path file.</param>
        /// <param name="rawBytes">Raw bytes.</param>
        public static bool WriteExternalFile(string filePath, byte[] rawBytes)
        {
            return WriteFile(SDCardRootPath, filePath, rawBytes);
        }

        /// <summary>
        /// Binary counterpart of the text write, with the same directory handling. WriteAllBytes
        /// replaces any existing content.
        /// </summary>
        protected static bool WriteFile(string rootPath, string filePath, byte[] rawBytes)
        {
            bool madeFlag = false;

            string pathTargetStr = System.IO.Path.Combine(rootPath, filePath);
            string pathPartTargetStr = System.IO.Path.GetDirectoryName(filePath);

            if (!IsDirExist(rootPath, pathPartTargetStr))
            {
                bool dirsMadeOrNot = CreateDirs(rootPath, pathPartTargetStr);
                System.Console.WriteLine("{0} directories make {1}",
                    System.IO.Path.Combine(rootPath, pathPartTargetStr),
                    dirsMadeOrNot ? "Ok." : "Failed.");
            }
            else
            {
                string message_tmp = System.IO.Path.Combine(rootPath, pathPartTargetStr);
                System.Console.WriteLine("{0} directories already maked.", message_tmp);
            }

            try
            {
                System.IO.File.WriteAllBytes(pathTargetStr, rawBytes);

                madeFlag = true;

                RefreshPathTargetToVisible(pathTargetStr);
            }
            catch (Exception ex)
            {
                madeFlag = false;
            }

            return madeFlag;
        }


        /// <summary>
        /// Reads the private file all text.
        /// </summary>
        /// <returns>The private file all text.</returns>
        /// <param name="filePath">File path.</param>
        public static string ReadPrivateFileAllText(string filePath)
        {
            return ReadFileAllText(AppPrivateRootPath, filePath);
        }


        /// <summary>
        /// Reads the external file all text.
        /// </summary>
        /// <returns>The external file all text.</returns>
        /// <param name="filePath">File path.</param>
        public static string ReadExternalFileAllText(string filePath)
        {
            return ReadFileAllText(SDCardRootPath, filePath);
        }

        /// <summary>
        /// Returns null on any failure, including a missing file. An existing empty file gives "",
        /// so null and empty mean different things.
        /// </summary>
        protected static String ReadFileAllText(string rootPath, string filePath)
        {
            string contentStr = null;

            string pathTargetStr = System.IO.Path.Combine(rootPath, filePath);
            try
            {
                contentStr = System.IO.File.ReadAllText(pathTargetStr);
            }
            catch (Exception ex)
            {
                contentStr = null;
            }

            return contentStr;
        }


        /// <summary>
        /// Reads the private file all bytes.
        /// </summary>
        /// <returns>The private file all bytes.</returns>
        /// <param name="filePath">File path.</param>
        public static byte[] ReadPrivateFileAllBytes(string filePath)
        {
            return ReadFileAllBytes(AppPrivateRootPath, filePath);
        }


        /// <summary>
        /// Reads the external file all bytes.
        /// </summary>
        /// <returns>The external file all bytes.</returns>
        /// <param name="filePath">File path.</param>
        public static byte[] ReadExternalFileAllBytes(string filePath)
        {
            return ReadFileAllBytes(SDCardRootPath, filePath);
        }

        /// <summary>
        /// Returns null on any failure. An existing empty file gives a zero-length array.
        /// </summary>
        protected static Byte[] ReadFileAllBytes(string rootPath, string filePath)
        {
            Byte[] contentBytes = null;

            string pathTargetStr = System.IO.Path.Combine(rootPath, filePath);
            try
            {
                contentBytes = System.IO.File.ReadAllBytes(pathTargetStr);
            }
            catch (Exception ex)
            {
                contentBytes = null;
            }

            return contentBytes;
        }


        /// <summary>
        /// Shows all dirs and files in external dir.
        /// </summary>
        /// <returns><c>true</c>, if all dirs and files in external dir was shown, <c>false</c> otherwise.</returns>
        /// <param name="dirPath">Dir path.</param>
        public static bool ShowAllDirsAndFilesInExternalDir(string dirPath)
        {
            return ShowAllDirsAndFiles(SDCardRootPath, dirPath);
        }

        public static bool ShowAllDirsAndFilesInPrivateDir(string dirPath)
        {
            return ShowAllDirsAndFiles(AppPrivateRootPath, dirPath);
        }

        /// <summary>
        /// Prints the full path of every file in all subdirectories, but not the directories
        /// themselves. False means only that dirPath is not an existing directory. Exceptions from
        /// GetFiles are not caught.
        /// </summary>
        protected static bool ShowAllDirsAndFiles(string rootPath, string dirPath)
        {
            if (!IsDirExist(rootPath, dirPath))
            {
                return false;
            }

            var files = System.IO.Directory.GetFiles(System.IO.Path.Combine(rootPath, dirPath), "*.*", System.IO.SearchOption.AllDirectories);
            foreach (var f in files)
            {
                System.Console.WriteLine(new System.IO.FileInfo(f).FullName);
            }

            return true;
        }
    }
}

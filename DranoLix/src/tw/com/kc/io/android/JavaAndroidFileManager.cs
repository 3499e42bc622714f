using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using System;
using Java.IO;

namespace tw.com.kc.io.android
{
	/// <summary>
	/// Same API as MonoAndroidFileManager, except that checks and directory creation go through
	/// Java.IO.File. Reads and writes still use System.IO.
	/// </summary>
	public class JavaAndroidFileManager
	{
		/// <summary>
		/// The external root is captured once, when the type is first used.
		/// </summary>
		private static readonly Java.IO.File mSDCardRootPath = Android.OS.Environment.ExternalStorageDirectory;



		private static string mAppPrivateRootPathStr = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

		private static Java.IO.File mAppPrivateRootPath = null;


		/// <summary>
		/// Returns the _SD root path.
		/// </summary>
		public static Java.IO.File SDCardRootPath
		{
			get
			{
				return mSDCardRootPath;
			}
		}


		/// <summary>
		/// Returns the App Private root path.
		/// </summary>
		public static Java.IO.File AppPrivateRootPath
		{
			get
			{
				// The private root wrapper is created on first access and then reused.
				if (mAppPrivateRootPath == null)
				{
					mAppPrivateRootPath = new Java.IO.File(mAppPrivateRootPathStr);
				}
				return mAppPrivateRootPath;
			}
		}



		public static bool IsExternalDirExist(string dirPath)
		{
			return IsDirExist(SDCardRootPath.AbsolutePath, dirPath);
		}

		public static bool IsPrivateDirExist(string dirPath)
		{
			return IsDirExist(AppPrivateRootPath.AbsolutePath, dirPath);
		}

		public static bool IsDirInExternalPath(string dirPath)
		{
			return IsDir(SDCardRootPath.AbsolutePath, dirPath);
		}

		public static bool IsDirInPrivatePath(string dirPath)
		{
			return IsDir(AppPrivateRootPath.AbsolutePath, dirPath);
		}

		/// <summary>
		/// IsDirectory is false both for a missing path and for a regular file, and throws no
		/// exception.
		/// </summary>
		protected static bool IsDir(string rootPath, string dirPath)
		{
			return (new Java.IO.File(System.IO.Path.Combine(rootPath, dirPath))).IsDirectory;
		}

		/// <summary>
		/// Both checks must be true, so a missing path or a regular file gives false.
		/// </summary>
		protected static bool IsDirExist(string rootPath, string dirPath)
		{
			bool exist = IsPathExist(rootPath, dirPath);
			bool isDir = IsDir(rootPath, dirPath);
			return exist && isDir;
		}



		public static bool IsExternalFileExist(string filePath)
		{
			return IsFileExist(SDCardRootPath.AbsolutePath, filePath);
		}

		public static bool IsPrivateFileExist(string filePath)
		{
			return IsFileExist(AppPrivateRootPath.AbsolutePath, filePath);
		}

		public static bool IsFileInExternalPath(string filePath)
		{
			return IsFile(SDCardRootPath.AbsolutePath, filePath);
		}

		public static bool IsFileInPrivatePath(string filePath)
		{
			return IsFile(AppPrivateRootPath.AbsolutePath, filePath);
		}

		/// <summary>
		/// True only for an existing normal file. A missing path or a directory gives false.
		/// </summary>
		protected static bool IsFile(string rootPath, string filePath)
		{
			return (new Java.IO.File(System.IO.Path.Combine(rootPath, filePath))).IsFile;
		}

		protected static bool IsFileExist(string rootPath, string filePath)
		{
			bool exist = IsPathExist(rootPath, filePath);
			bool isDir = IsFile(rootPath, filePath);
			return exist && isDir;
		}


		protected static bool IsPathExist(string rootPath, string targetPath)
		{
			bool result = false;
			Java.IO.File filedir = new Java.IO.File(System.IO.Path.Combine(rootPath, targetPath));
			if (filedir.Exists())
			{
				result = true;
			}

			return result;
		}


		/// <summary>
		/// Creates the private dirs. 
		/// return TRUE - create succeeded.
		/// return FALSE - create failed.
		/// You can only write files in the _Private app folder with write permission to this folder
		/// </summary>
		/// <returns>The dirs.</returns>
		/// <param name="dirPath">Dir path.</param>
		public static bool CreatePrivateDirs(string dirPath)
		{
			return CreateDirs(AppPrivateRootPath.AbsolutePath, dirPath);
		}


		/// <summary>
		/// Creates the external dirs. 
		/// return TRUE - create succeeded.
		/// return FALSE - create failed.
		/// </summary>
		/// <returns>The external dirs.</returns>
		/// <param name="dirPath">Dir path.</param>
		public static bool CreateExternalDirs(string dirPath)
		{
			return CreateDirs(SDCardRootPath.AbsolutePath, dirPath);
		}

		/// <summary>
		/// An existing directory returns true at once, without scanning.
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
				Java.IO.File dirTarget = new Java.IO.File(System.IO.Path.Combine(rootPath, dirPath));
				// Mkdirs also creates missing parents. It returns false if the directory could not
				// be made, and also if it already existed by this point.
				madeFlag = dirTarget.Mkdirs();

				// Only a directory that was actually created here is passed to the media scanner.
				if (madeFlag)
				{
					RefreshPathTargetToVisible(dirTarget);
				}

			}
			catch (Exception ex)
			{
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
			return WriteFile(AppPrivateRootPath.AbsolutePath, filePath, contents);
		}

		/// <summary>
		/// Writes a text file below the external storage root.
		/// </summary>
		/// <returns><c>true</c>, if external file was written, <c>false</c> otherwise.</returns>
		/// <param name="filePath">File path.</param>
		/// <param name="contents">Contents.</param>
		public static bool WriteExternalFile(string filePath, string contents)
		{
			return WriteFile(SDCardRootPath.AbsolutePath, filePath, contents);
		}

		/// <summary>
		/// Same flow as the System.IO version. The directory part comes from filePath alone, and
		/// its creation result is only logged.
		/// </summary>
		protected static bool WriteFile(string rootPath, string filePath, string contents)
		{
			bool madeFlag = false;

			Java.IO.File file = new Java.IO.File(System.IO.Path.Combine(rootPath, filePath));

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
				// Java.IO.File only supplies the absolute path. System.IO writes the file and
				// replaces existing content.
				System.IO.File.WriteAllText(file.AbsolutePath, contents);

				madeFlag = true;

				RefreshPathTargetToVisible(file);
			}
			catch (Exception ex)
			{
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
			return WriteFile(AppPrivateRootPath.AbsolutePath, filePath, rawBytes);
		}

		/// <summary>
		/// Writes a binary file below the external storage root.
		/// </summary>
		/// <returns><c>true</c>, if external file was written, <c>false</c> otherwise.</returns>
		/// <param name="filePath">Path file.</param>
		/// <param name="rawBytes">Raw bytes.</param>
		public static bool WriteExternalFile(string filePath, byte[] rawBytes)
		{
			return WriteFile(SDCardRootPath.AbsolutePath, filePath, rawBytes);
		}

		/// <summary>
		/// Binary counterpart of the text write, with the same directory handling and the same
		/// false on any failure.
		/// </summary>
		protected static bool WriteFile(string rootPath, string filePath, byte[] rawBytes)
		{
			bool madeFlag = false;
			Java.IO.File file = new Java.IO.File(System.IO.Path.Combine(rootPath, filePath));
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
				System.IO.File.WriteAllBytes(file.AbsolutePath, rawBytes);
				madeFlag = true;

				RefreshPathTargetToVisible(file.AbsolutePath);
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
			return ReadFileAllText(AppPrivateRootPath.AbsolutePath, filePath);
		}

		/// <summary>
		/// Reads the external file all text.
		/// </summary>
		/// <returns>The external file all text.</returns>
		/// <param name="filePath">File path.</param>
		public static string ReadExternalFileAllText(string filePath)
		{
			return ReadFileAllText(SDCardRootPath.AbsolutePath, filePath);
		}

		/// <summary>
		/// Returns null on any failure. An existing empty file gives "".
		/// </summary>
		protected static String ReadFileAllText(string rootPath, string filePath)
		{
			string contentStr = null;

			Java.IO.File file = new Java.IO.File(System.IO.Path.Combine(rootPath, filePath));
			try
			{
				contentStr = System.IO.File.ReadAllText(file.AbsolutePath);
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
			return ReadFileAllBytes(AppPrivateRootPath.AbsolutePath, filePath);
		}

		/// <summary>
		/// Reads the external file all bytes.
		/// </summary>
		/// <returns>The external file all bytes.</returns>
		/// <param name="filePath">File path.</param>
		public static byte[] ReadExternalFileAllBytes(string filePath)
		{
			return ReadFileAllBytes(SDCardRootPath.AbsolutePath, filePath);
		}

		/// <summary>
		/// Returns null on any failure. An existing empty file gives a zero-length array.
		/// </summary>
		protected static Byte[] ReadFileAllBytes(string rootPath, string filePath)
		{
			Byte[] contentBytes = null;

			Java.IO.File file = new Java.IO.File(System.IO.Path.Combine(rootPath, filePath));
			try
			{
				contentBytes = System.IO.File.ReadAllBytes(file.AbsolutePath);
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
			return ShowAllDirsAndFiles(SDCardRootPath.AbsolutePath, dirPath);
		}

		public static bool ShowAllDirsAndFilesInPrivateDir(string dirPath)
		{
			return ShowAllDirsAndFiles(AppPrivateRootPath.AbsolutePath, dirPath);
		}

		/// <summary>
		/// Prints every file path recursively, but no directories. False only when dirPath is not
		/// an existing directory, and exceptions from GetFiles propagate.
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

// Stand-in for java.io.File, FileOutputStream and IOException (Mono.Android Java.IO), over the local file system.
namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";

        public string Path { get; }

        public File(string path) { Path = path; }

        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child)) { }

        /// <summary>
        /// GetFullPath also resolves ".." and "." segments, which Java's getAbsolutePath leaves in
        /// place.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool IsFile => System.IO.File.Exists(Path);

        public bool IsDirectory => System.IO.Directory.Exists(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public bool Mkdir()
        {
            if (Exists() || !System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)))) { return false; }
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public bool CreateNewFile()
        {
            if (Exists()) { return false; }
            try { System.IO.File.Create(Path).Dispose(); }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException) { throw new IOException(e.Message); }
            return true;
        }

        public bool Mkdirs()
        {
            if (Exists()) { return false; }
            // A failing CreateDirectory throws a .NET exception here, where Java's mkdirs returns
            // false.
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public override string ToString() => Path;
    }

    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly System.IO.FileStream stream;

        public FileOutputStream(File file, bool append)
        {
            try { stream = new System.IO.FileStream(file.Path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create); }
            catch (System.IO.IOException e) { throw new FileNotFoundException(file.Path + ": " + e.Message); }
            catch (System.UnauthorizedAccessException e) { throw new FileNotFoundException(file.Path + ": " + e.Message); }
        }

        public void Write(byte[] buffer) { stream.Write(buffer, 0, buffer.Length); }

        public void Flush() { stream.Flush(); }

        public void Close() { stream.Dispose(); }
    }

    public class FileWriter : Java.Lang.Object
    {
        private readonly System.IO.StreamWriter writer;

        /// <summary>
        /// A file that cannot be opened throws the .NET exception here, not the Java.IO.IOException
        /// that Java's FileWriter throws.
        /// </summary>
        public FileWriter(File file) { writer = new System.IO.StreamWriter(file.Path); }

        public FileWriter Append(string text) { writer.Write(text); return this; }

        public void Flush() { writer.Flush(); }

        public void Close() { writer.Dispose(); }
    }

    public class InputStreamReader : Java.Lang.Object
    {
        internal readonly System.IO.StreamReader Reader;

        public InputStreamReader(System.IO.Stream stream) { Reader = new System.IO.StreamReader(stream); }
    }

    public class BufferedReader : Java.Lang.Object
    {
        private readonly System.IO.StreamReader reader;

        /// <summary>
        /// The buffer size is ignored.
        /// </summary>
        public BufferedReader(InputStreamReader input, int size) { reader = input.Reader; }

        public string ReadLine() => reader.ReadLine();
    }
}

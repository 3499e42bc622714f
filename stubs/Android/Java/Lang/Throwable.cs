// Stand-in for java.lang.Throwable and the exceptions the app catches (Mono.Android Java.Lang).
namespace Java.Lang
{
    public class Throwable : System.Exception
    {
        public Throwable() { }

        public Throwable(string message) : base(message) { }

        public void PrintStackTrace() { System.Console.Error.WriteLine(ToString()); }
    }

    public class Exception : Throwable
    {
        public Exception() { }

        public Exception(string message) : base(message) { }
    }

    public class InterruptedException : Exception { }
}

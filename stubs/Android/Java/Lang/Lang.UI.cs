// Stand-in for more of Java.Lang (Mono.Android): conversions between Java objects and .NET values, the
// live-thread table and uncaught-exception handler of Thread, Throwable.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
    public partial class Object
    {
        public static implicit operator Object(string value) => value == null ? null : new String(value);

        /// <summary>
        /// An int becomes a private boxed object here, not a Java.Lang.Integer as in Mono.Android.
        /// </summary>
        public static implicit operator Object(int value) => new Boxed(value);

        public static explicit operator string(Object value) => value?.ToString();

        public static explicit operator int(Object value) => value is Boxed b && b.Value is int i ? i : throw new InvalidCastException();

        /// <summary> A .NET value as a Java object (strings as Java strings, others boxed). </summary>
        internal static Object Wrap(object value) => value as Object ?? (value is string s ? new String(s) : value == null ? null : new Boxed(value));

        private sealed class Boxed : Object
        {
            public Boxed(object value) { Value = value; }

            public object Value { get; }

            public override string ToString() => Value.ToString();

            public override bool Equals(object obj) => obj is Boxed b && Equals(b.Value, Value);

            public override int GetHashCode() => Value.GetHashCode();
        }
    }

    public interface ICharSequence { }

    public sealed class String : Object, ICharSequence
    {
        private readonly string value;

        public String(string value) { this.value = value; }

        public override string ToString() => value;

        public override bool Equals(object obj) => obj is String s && s.value == value;

        /// <summary>
        /// This is .NET's string hash, not Java's hashCode formula, so the values differ from those
        /// on a device.
        /// </summary>
        public override int GetHashCode() => value.GetHashCode();
    }

    public partial class Thread
    {
        public interface IUncaughtExceptionHandler
        {
            void UncaughtException(Thread thread, Throwable ex);
        }

        public enum State { New, Runnable, Blocked, Waiting, TimedWaiting, Terminated }

        private static readonly List<Thread> live = new List<Thread>();
        private static IUncaughtExceptionHandler defaultHandler;
        private System.Threading.Thread running;

        private Thread(System.Threading.Thread running) { this.running = running; }

        public long Id => running?.ManagedThreadId ?? 0;

        /// <summary>
        /// Before Start, Id is 0 and the name is "Thread-0", whereas Java gives each thread its own
        /// id and name when it is constructed.
        /// </summary>
        public string Name => running?.Name ?? "Thread-" + Id;

        /// <summary> Threads started through this class that are still alive (no stacks are taken). </summary>
        public static IDictionary<Thread, StackTraceElement[]> AllStackTraces
        {
            get
            {
                var map = new Dictionary<Thread, StackTraceElement[]>();
                lock (live)
                {
                    live.RemoveAll(t => !t.running.IsAlive);
                    foreach (Thread t in live) map[t] = new StackTraceElement[0];
                }
                return map;
            }
        }

        public State GetState()
        {
            if (running == null) return State.New;
            if (!running.IsAlive) return State.Terminated;
            // A live thread only ever reports Waiting or Runnable here, never Blocked or
            // TimedWaiting as Java can.
            return (running.ThreadState & System.Threading.ThreadState.WaitSleepJoin) != 0 ? State.Waiting : State.Runnable;
        }

        partial void Started(System.Threading.Thread t)
        {
            running = t;
            lock (live) { live.Add(this); }
        }

        /// <summary> Gets the exceptions no code caught, as the Java runtime passes them. </summary>
        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler
        {
            get => defaultHandler;
            set
            {
                if (defaultHandler == null && value != null)
                {
                    // The handler gets a new Thread wrapping the current thread, not the Java
                    // Thread object that threw, and .NET still ends the process afterwards.
                    AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                        defaultHandler?.UncaughtException(new Thread(System.Threading.Thread.CurrentThread),
                            e.ExceptionObject as Throwable ?? new Throwable(e.ExceptionObject.ToString()));
                }
                defaultHandler = value;
            }
        }
    }

    public sealed class StackTraceElement : Object { }

}

namespace Java.Lang
{
    public sealed class StringBuilder : Object
    {
        private readonly System.Text.StringBuilder sb = new System.Text.StringBuilder();

        public StringBuilder Append(char c) { sb.Append(c); return this; }

        public override string ToString() => sb.ToString();
    }

    public static class Character
    {
        public static bool IsLetter(char c) => char.IsLetter(c);

        public static bool IsWhitespace(char c) => char.IsWhiteSpace(c);

        public static char ToUpperCase(char c) => char.ToUpperInvariant(c);
    }
}

namespace Java.Lang
{
    /// <summary> Runs a program of this machine; one that is not there gives an IOException, as on a device. </summary>
    public class Runtime : Object
    {
        private static readonly Runtime runtime = new Runtime();

        public static Runtime GetRuntime() => runtime;

        public Process Exec(string command) => Exec(command.Split(' ', System.StringSplitOptions.RemoveEmptyEntries));

        public Process Exec(string[] command)
        {
            var psi = new System.Diagnostics.ProcessStartInfo(command[0]) { RedirectStandardOutput = true };
            for (int i = 1; i < command.Length; i++) psi.ArgumentList.Add(command[i]);
            try { return new Process(System.Diagnostics.Process.Start(psi)); }
            catch (System.ComponentModel.Win32Exception e) { throw new Java.IO.IOException(e.Message); }
        }
    }

    public class Process : Object
    {
        private readonly System.Diagnostics.Process process;

        internal Process(System.Diagnostics.Process process) { this.process = process; }

        public System.IO.Stream InputStream => process.StandardOutput.BaseStream;

        public int WaitFor() { process.WaitForExit(); return process.ExitCode; }
    }
}

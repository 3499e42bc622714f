// Stand-in for java.util.Date (Mono.Android Java.Util.Date): an instant in milliseconds since 1970.
using System;

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public long Time { get; }

        public Date() : this(DateTimeOffset.Now.ToUnixTimeMilliseconds()) { }

        public Date(long date) { Time = date; }

        internal DateTime ToLocalDateTime() => DateTimeOffset.FromUnixTimeMilliseconds(Time).LocalDateTime;
    }
}

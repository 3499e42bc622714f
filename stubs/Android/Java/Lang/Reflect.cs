// Stand-in for java.lang.Class, java.lang.reflect.Method and java.lang.Boolean (Mono.Android):
// looks a method up by its Java name on the stand-in's .NET type and calls it.
using System.Reflection;

namespace Java.Lang
{
    public partial class Object
    {
        public Class Class => new Class(GetType());
    }

    public sealed class Class : Object
    {
        private readonly System.Type type;

        internal Class(System.Type type) { this.type = type; }

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            // The parameter types are ignored and non-public methods are found too, unlike Java's
            // getMethod, which matches parameter types and public members only.
            MethodInfo m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) { throw new Exception("NoSuchMethodException: " + name); }
            return new Reflect.Method(m);
        }
    }

    public sealed class Boolean : Object
    {
        private readonly bool value;

        public Boolean(bool value) { this.value = value; }

        public bool BooleanValue() => value;
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Java.Lang.Object
    {
        private readonly MethodInfo method;

        internal Method(MethodInfo method) { this.method = method; }

        public Java.Lang.Object Invoke(Java.Lang.Object receiver, params Java.Lang.Object[] args)
        {
            object result = method.Invoke(receiver, args);
            return result is bool b ? new Java.Lang.Boolean(b) : result as Java.Lang.Object;
        }
    }
}

// Stand-in for Android.Runtime (Mono.Android): the binding attributes the app's code carries, and the
// designer's ResourceIdManager (ids are fixed here, so updating them does nothing).
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

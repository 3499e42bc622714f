// Stand-in for Android.Views.LayoutInflater (Mono.Android): builds a view tree from the app's
// Resources/layout/<name>.xml. Element names are Android widget classes or full names of the app's
// own views; android:id="@+id/x" takes the app's Resource.Id.x; text, checked, enabled and
// visibility are read; <include layout="@layout/x"/> and <merge> are followed; a <fragment> is made when
// its manager first looks it up by id.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace A = "http://schemas.android.com/apk/res/android";

        public LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var r = ResourceTable.Lookup(resource);
            if (r.kind != "layout") throw new Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
            XElement top = Load(r.name);
            if (top.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(root, top);
                return root;
            }
            View view = Build(top);
            Android.App.Fragment.Inflated(view);
            // When root is given but attachToRoot is false, this stub sets no layout params from
            // root on the view, whereas Android has root generate layout params and applies them
            // to the returned view.
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            return view;
        }

        private static XElement Load(string name)
        {
            string file = ResourceTable.ResourcePath("layout", name + ".xml");
            if (!File.Exists(file)) throw new Resources.NotFoundException("layout " + name + " (" + file + ")");
            return XDocument.Load(file).Root;
        }

        /// <summary>
        /// Only id, visibility, enabled, text, textOn, textOff and checked are read here; Android
        /// also applies sizes, margins, padding and each view's other attributes, which this stub
        /// ignores.
        /// </summary>
        private View Build(XElement e)
        {
            if (e.Name.LocalName == "include")
            {
                XElement inc = Load(((string)e.Attribute("layout")).Substring("@layout/".Length));
                View v = Build(inc);
                string incId = (string)e.Attribute(A + "id");
                if (incId != null) v.Id = IdOf(incId);
                return v;
            }
            View view = e.Name.LocalName == "fragment" ? new Android.App.FragmentHolder(Context, (string)e.Attribute(A + "name") ?? (string)e.Attribute("class"))
                : Create(e.Name.LocalName, e.HasElements);
            string id = (string)e.Attribute(A + "id");
            if (id != null) view.Id = IdOf(id);
            string vis = (string)e.Attribute(A + "visibility");
            if (vis == "gone") view.Visibility = ViewStates.Gone;
            else if (vis == "invisible") view.Visibility = ViewStates.Invisible;
            if ((string)e.Attribute(A + "enabled") == "false") view.Enabled = false;
            if (view is Android.Widget.TextView tv)
            {
                string text = (string)e.Attribute(A + "text");
                if (text != null) tv.Text = ResourceTable.Text(text);
            }
            if (view is Android.Widget.ToggleButton tb) { tb.TextOn = (string)e.Attribute(A + "textOn"); tb.TextOff = (string)e.Attribute(A + "textOff"); }
            if (view is Android.Widget.CompoundButton cb && (string)e.Attribute(A + "checked") == "true") cb.Checked = true;
            if (view is ViewGroup group) AddChildren(group, e);
            return view;
        }

        private void AddChildren(ViewGroup group, XElement e)
        {
            foreach (XElement child in e.Elements()) group.AddView(Build(child));
        }

        private static int IdOf(string value)
        {
            string name = value.Substring(value.IndexOf('/') + 1);
            int id = ResourceTable.IdOf("id", name);
            if (id == 0) throw new InflateException("no Resource.Id." + name);
            return id;
        }

        private View Create(string name, bool hasChildren)
        {
            Type type = null;
            if (name.Contains('.'))
            {
                string last = name.Substring(name.LastIndexOf('.') + 1);
                type = FindType(t => typeof(View).IsAssignableFrom(t) && string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
                    ?? FindType(t => typeof(View).IsAssignableFrom(t) && t.Name == last);
            }
            else
            {
                foreach (string ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
                {
                    type ??= typeof(View).Assembly.GetType(ns + name);
                }
            }
            if (type == null || !typeof(View).IsAssignableFrom(type))
            {
                // An element that names no known view class becomes a plain ViewGroup or View in
                // this stub, whereas Android throws an InflateException for an unknown class.
                return hasChildren ? new ViewGroup(Context) : new View(Context);
            }
            var ctor = type.GetConstructor(new[] { typeof(Context) });
            if (ctor != null) return (View)ctor.Invoke(new object[] { Context });
            return (View)Activator.CreateInstance(type, Context, null);
        }

        internal static Type FindType(Func<Type, bool> match)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                Type t = types.FirstOrDefault(match);
                if (t != null) return t;
            }
            return null;
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }
}

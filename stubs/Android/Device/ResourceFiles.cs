// Stand-in for the Android resource system (aapt's tables and the framework's inflaters): reads the app's
// Resources folder (values*/ for strings, bools, colors, dimens, integers; layout/ and menu/ XML) and its generated
// Resource class, fills the Resources tables, and builds views and menus from the XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Device
{
    internal sealed class ResourceFiles
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private static readonly string[] FrameworkNamespaces = { "Android.Widget", "Android.Views", "Android.Webkit" };

        private readonly Assembly app;
        private readonly string folder;
        private readonly Dictionary<int, (string Type, string Name)> names = new Dictionary<int, (string, string)>();
        private readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>();
        private int nextId = 0x7F200000;

        public ResourceFiles(Assembly app, string folder)
        {
            this.app = app;
            this.folder = folder;
            var resource = app.GetType("Resource");
            foreach (var nested in resource?.GetNestedTypes() ?? Type.EmptyTypes)
            {
                var type = TypeName(nested.Name);
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    var id = (int)field.GetRawConstantValue();
                    names[id] = (type, field.Name);
                    ids[type + "/" + field.Name] = id;
                }
            }
        }

        /// <summary>The resource name of an id ("TabItem_News"), or null.</summary>
        public string NameOf(int id) => names.TryGetValue(id, out var name) ? name.Name : null;

        /// <summary>The id of a resource, made up (as aapt would) for a name the Resource class lacks.</summary>
        public int IdOf(string type, string name)
        {
            var key = type + "/" + name;
            if (!ids.TryGetValue(key, out var id))
            {
                id = nextId++;
                ids[key] = id;
                names[id] = (type, name);
            }

            return id;
        }

        /// <summary>Fills the resources' tables from values*/ (the folders whose qualifiers the screen meets, plainest first).</summary>
        public void Load(Resources resources)
        {
            foreach (var pair in ids)
            {
                resources.Identifiers[pair.Key] = pair.Value;
            }

            var configuration = resources.Configuration;
            var valueFolders = Directory.Exists(folder) ? Directory.GetDirectories(folder, "values*") : new string[0];
            // Every matching values folder is read, fewest qualifiers first, so a later folder
            // overrides values from earlier ones; Android instead picks the single best-matching
            // value for each resource.
            foreach (var valueFolder in valueFolders.Where(f => Applies(Path.GetFileName(f), configuration))
                .OrderBy(f => Path.GetFileName(f).Count(c => c == '-')).ThenBy(f => f, StringComparer.Ordinal))
            {
                foreach (var file in Directory.GetFiles(valueFolder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                {
                    foreach (var element in XDocument.Load(file).Root.Elements())
                    {
                        var type = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                        var value = Value(type, element, resources.DisplayMetrics);
                        if (value != null)
                        {
                            var id = IdOf(type, (string)element.Attribute("name"));
                            resources.Identifiers[type + "/" + (string)element.Attribute("name")] = id;
                            resources.Values[id] = value;
                        }
                    }
                }
            }
        }

        /// <summary>The view tree of a layout (LayoutInflater's reader).</summary>
        public View Inflate(Context context, int layoutId)
        {
            var root = Read(layoutId, "layout").Root;
            return Build(context, root, null);
        }

        /// <summary>Adds a menu resource's items to the menu (MenuInflater's reader).</summary>
        public void InflateMenu(Context context, int menuId, IMenu menu)
        {
            foreach (var item in Read(menuId, "menu").Root.Descendants("item"))
            {
                var title = Text(context, (string)item.Attribute(AndroidNs + "title"));
                var added = menu.Add(0, Id((string)item.Attribute(AndroidNs + "id")), menu.Size(), title);
                if ((string)item.Attribute(AndroidNs + "visible") == "false")
                {
                    added.SetVisible(false);
                }
            }
        }

        private static string TypeName(string className) => className switch
        {
            "Attribute" => "attr",
            "Boolean" => "bool",
            "Dimension" => "dimen",
            "Animation" => "anim",
            _ => className.ToLowerInvariant()
        };

        /// <summary>Whether a values folder's qualifiers (-swNNNdp, -land, -port) hold for the configuration.</summary>
        private static bool Applies(string folderName, Configuration configuration)
        {
            // Only land, port and swNNNdp can hold here. Any other qualifier, such as a language,
            // night mode or -v21, makes the whole folder be skipped, whereas Android uses such a
            // folder when the device matches it.
            foreach (var qualifier in folderName.Split('-').Skip(1))
            {
                var landscape = configuration.ScreenWidthDp > configuration.ScreenHeightDp;
                var holds = qualifier == "land" ? landscape
                    : qualifier == "port" ? !landscape
                    : qualifier.StartsWith("sw", StringComparison.Ordinal) && qualifier.EndsWith("dp", StringComparison.Ordinal)
                        && int.TryParse(qualifier.Substring(2, qualifier.Length - 4), out var width) && configuration.SmallestScreenWidthDp >= width;
                if (!holds)
                {
                    return false;
                }
            }

            return true;
        }

        private static object Value(string type, XElement element, DisplayMetrics metrics)
        {
            var text = element.Value.Trim();
            switch (type)
            {
                case "string":
                    return text.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
                case "bool":
                    return text == "true";
                case "integer":
                    return int.Parse(text, CultureInfo.InvariantCulture);
                case "color":
                    var hex = text.TrimStart('#');
                    var argb = Convert.ToUInt32(hex, 16);
                    // Short forms are not expanded here. "#F00" becomes 0xFF000F00, while Android
                    // reads it as #FF0000, which is 0xFFFF0000.
                    return unchecked((int)(hex.Length <= 6 ? 0xFF000000 | argb : argb));
                case "dimen":
                    return Pixels(text, metrics) ?? float.Parse(text, CultureInfo.InvariantCulture);
                default:
                    return null;
            }
        }

        /// <summary>A dimension in px ("16dp", "14sp", "2px"), or null for a plain number.</summary>
        private static float? Pixels(string text, DisplayMetrics metrics)
        {
            // Only dp, dip, sp and px are known here. A dimension in pt, in or mm, which Android
            // accepts, throws in Value because float.Parse gets the unit too, and becomes 0 as a
            // layout size.
            foreach (var (unit, scale) in new[] { ("dp", metrics.Density), ("dip", metrics.Density), ("sp", metrics.ScaledDensity), ("px", 1f) })
            {
                if (text.EndsWith(unit, StringComparison.Ordinal))
                {
                    return float.Parse(text.Substring(0, text.Length - unit.Length), CultureInfo.InvariantCulture) * scale;
                }
            }

            return null;
        }

        private XDocument Read(int id, string expectedType)
        {
            if (!names.TryGetValue(id, out var name))
            {
                throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (" + expectedType + ")");
            }

            var path = Path.Combine(folder, name.Type, name.Name + ".xml");
            if (!File.Exists(path))
            {
                throw new Resources.NotFoundException("No " + name.Type + "/" + name.Name + ".xml in " + folder);
            }

            return XDocument.Load(path);
        }

        private View Build(Context context, XElement element, ViewGroup parent)
        {
            if (element.Name.LocalName == "include")
            {
                var included = Build(context, Read(Reference((string)element.Attribute("layout")), "layout").Root, parent);
                var includedId = (string)element.Attribute(AndroidNs + "id");
                if (includedId != null)
                {
                    // Only the include's id is carried over to the included root; layout_width and
                    // layout_height set on the include tag, which Android applies to that root,
                    // are ignored here.
                    included.Id = Id(includedId);
                }

                return included;
            }

            // A merge root has no view class, so Create throws for it here, while Android adds the
            // children of a merge straight to the parent.
            var view = Create(context, element.Name.LocalName);
            Apply(context, view, element, parent);
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    var childView = Build(context, child, group);
                    group.AddView(childView);
                }
            }

            return view;
        }

        private View Create(Context context, string elementName)
        {
            if (!viewTypes.TryGetValue(elementName, out var type))
            {
                var candidates = typeof(View).Assembly.GetTypes().Concat(app.GetTypes()).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract);
                type = elementName.Contains('.')
                    ? candidates.FirstOrDefault(t => string.Equals(t.GetCustomAttribute<Runtime.RegisterAttribute>()?.Name?.Replace('/', '.'), elementName, StringComparison.OrdinalIgnoreCase))
                        ?? candidates.FirstOrDefault(t => string.Equals(t.FullName, elementName, StringComparison.OrdinalIgnoreCase))
                    : candidates.FirstOrDefault(t => t.Name == elementName && FrameworkNamespaces.Contains(t.Namespace));
                viewTypes[elementName] = type ?? throw new InvalidOperationException("Binary XML: error inflating class " + elementName);
            }

            var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var withAttributes = type.GetConstructor(flags, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
            return withAttributes != null
                ? (View)withAttributes.Invoke(new object[] { context, new XmlAttributes() })
                : (View)Activator.CreateInstance(type, flags, null, new object[] { context }, null);
        }

        private void Apply(Context context, View view, XElement element, ViewGroup parent)
        {
            string Attribute(string name) => (string)element.Attribute(AndroidNs + name);

            if (Attribute("id") is string id)
            {
                view.Id = Id(id);
            }

            if (Attribute("text") is string text && view is TextView textView)
            {
                textView.Text = Text(context, text);
            }

            if (Attribute("visibility") is string visibility)
            {
                view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            }

            if (Attribute("orientation") is string orientation && view is LinearLayout linearLayout)
            {
                linearLayout.Orientation = orientation == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
            }

            var metrics = context?.Resources.DisplayMetrics ?? new DisplayMetrics();
            var width = Size(Attribute("layout_width"), metrics);
            var height = Size(Attribute("layout_height"), metrics);
            view.LayoutParameters = parent switch
            {
                LinearLayout _ => new LinearLayout.LayoutParams(width, height),
                FrameLayout _ => new FrameLayout.LayoutParams(width, height),
                AndroidX.ConstraintLayout.Widget.ConstraintLayout _ => new AndroidX.ConstraintLayout.Widget.ConstraintLayout.LayoutParams(width, height),
                _ => new ViewGroup.MarginLayoutParams(width, height)
            };
        }

        private static int Size(string value, DisplayMetrics metrics)
        {
            // A missing layout_width or layout_height counts as wrap_content here, while Android's
            // inflater throws for it.
            return value == null || value == "wrap_content" ? ViewGroup.LayoutParams.WrapContent
                : value == "match_parent" || value == "fill_parent" ? ViewGroup.LayoutParams.MatchParent
                : (int)(Pixels(value, metrics) ?? 0f);
        }

        private int Id(string reference) => IdOf("id", reference.Substring(reference.IndexOf('/') + 1));

        private int Reference(string reference)
        {
            var slash = reference.IndexOf('/');
            return IdOf(reference.Substring(1, slash - 1).TrimStart('+'), reference.Substring(slash + 1));
        }

        private string Text(Context context, string value)
        {
            if (value == null || !value.StartsWith("@string/", StringComparison.Ordinal))
            {
                return value;
            }

            return context?.Resources.GetText(Reference(value), value) ?? value;
        }

        /// <summary>The attributes handed to a view's constructor; views read none here (ObtainStyledAttributes gives defaults).</summary>
        private sealed class XmlAttributes : Java.Lang.Object, IAttributeSet
        {
        }
    }
}

// Stand-in of the phone's resource system: finds the app's Resource class through [assembly: ResourceDesigner],
// names ids through its nested classes, reads the values (bools, colours, dimensions, strings) from the app's
// embedded Resources/values/*.xml and inflates the app's embedded Resources/layout/<Name>.xml: an element is a
// widget class (short name for android.widget / android.view, full name for support or the app's own views, which
// are made with their (Context, IAttributeSet) constructor).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android
{
    public sealed partial class Phone
    {
        internal sealed class AppResources
        {
            static readonly Dictionary<string, string> ClassOfType = new Dictionary<string, string>
            {
                ["bool"] = "Boolean", ["dimen"] = "Dimension", ["color"] = "Color"
            };

            readonly Assembly app;
            readonly Dictionary<string, Dictionary<int, string>> names = new Dictionary<string, Dictionary<int, string>>();
            readonly Dictionary<string, int> ids = new Dictionary<string, int>();
            readonly Dictionary<string, int> layouts = new Dictionary<string, int>();
            readonly Dictionary<(string type, string name), string> values = new Dictionary<(string, string), string>();
            readonly Dictionary<string, string> layoutFiles = new Dictionary<string, string>();
            readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>();
            readonly HashSet<string> warned = new HashSet<string>();

            internal AppResources(Assembly app)
            {
                this.app = app;
                Values = new Content.Res.Resources(this);
                if (app == null) return;
                var designer = app.GetCustomAttribute<Runtime.ResourceDesignerAttribute>();
                var resource = designer != null ? app.GetType(designer.FullName) : null;
                foreach (var nested in resource?.GetNestedTypes() ?? new Type[0])
                {
                    var map = names[nested.Name] = new Dictionary<int, string>();
                    foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        int value = (int)field.GetValue(null);
                        map.TryAdd(value, field.Name);
                        if (nested.Name == "Id") ids[field.Name] = value;
                        if (nested.Name == "Layout") layouts[field.Name] = value;
                    }
                }
                foreach (var file in app.GetManifestResourceNames())
                {
                    var layout = Regex.Match(file, @"(?:^|[./\\])layout[./\\]([^./\\]+)\.xml$");
                    if (layout.Success) layoutFiles[layout.Groups[1].Value] = file;
                    if (Regex.IsMatch(file, @"(?:^|[./\\])values[./\\][^./\\]+\.xml$")) ReadValues(Load(file));
                }
                foreach (var assembly in new[] { typeof(Phone).Assembly, app }.Concat(app.GetReferencedAssemblies().Select(TryLoad)).Where(a => a != null).Distinct())
                    foreach (var type in TypesOf(assembly).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsNested))
                        viewTypes.TryAdd(type.FullName.ToLowerInvariant(), type);
            }

            internal Content.Res.Resources Values { get; }

            static Assembly TryLoad(AssemblyName name)
            {
                try { return Assembly.Load(name); } catch { return null; }
            }

            static IEnumerable<Type> TypesOf(Assembly assembly)
            {
                try { return assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
            }

            XDocument Load(string file)
            {
                using var stream = app.GetManifestResourceStream(file);
                return XDocument.Load(stream);
            }

            void ReadValues(XDocument document)
            {
                foreach (var element in document.Root.Elements())
                {
                    var name = (string)element.Attribute("name");
                    if (name == null) continue;
                    var type = element.Name.LocalName == "item" ? (string)element.Attribute("type") : element.Name.LocalName;
                    values[(type, name)] = element.Value.Trim();
                }
            }

            /// <summary>The name of an id in the app's Resource class, searched in every kind.</summary>
            internal string Name(int id)
            {
                foreach (var kind in new[] { "Drawable", "Mipmap", "Raw", "Id", "Layout", "Color", "Style", "String" })
                    if (names.TryGetValue(kind, out var map) && map.TryGetValue(id, out var name)) return name;
                return "#" + id;
            }

            internal string IdName(int id) => names.TryGetValue("Id", out var map) && map.TryGetValue(id, out var name) ? name : null;

            internal int? Id(string name) => ids.TryGetValue(name, out var id) ? id : (int?)null;

            internal string Value(int id, string type)
            {
                if (!names.TryGetValue(ClassOfType[type], out var map) || !map.TryGetValue(id, out var name))
                    throw new Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x} is not a {type} of the app's Resource class");
                return Resolve(type, name);
            }

            string Resolve(string type, string name)
            {
                if (!values.TryGetValue((type, name), out var raw))
                    throw new Content.Res.Resources.NotFoundException($"{type}/{name} is not in the app's Resources/values");
                return Reference(raw);
            }

            /// <summary>Follows "@type/name" references; "@android:color/x" are the platform's colours.</summary>
            string Reference(string raw)
            {
                if (raw.StartsWith("@android:color/"))
                    return raw.Substring(15) switch { "white" => "#FFFFFFFF", "black" => "#FF000000", "transparent" => "#00000000", _ => "#FF888888" };
                var match = Regex.Match(raw, @"^@(\w+)/(\w+)$");
                return match.Success && match.Groups[1].Value != "drawable" ? Resolve(match.Groups[1].Value, match.Groups[2].Value) : raw;
            }

            internal int Color(string raw)
            {
                var hex = raw.TrimStart('#');
                if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
                if (hex.Length == 6) hex = "FF" + hex;
                return unchecked((int)uint.Parse(hex, NumberStyles.HexNumber));
            }

            internal float Dimension(string raw)
            {
                var match = Regex.Match(raw.Trim(), @"^(-?[\d.]+)\s*(dp|dip|sp|px|pt)?$");
                if (!match.Success) throw new FormatException("not a dimension: " + raw);
                float value = float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                // Only px and a bare number are taken as pixels, and every other unit is
                // multiplied by the display density, so sp ignores the user's font scale and pt is
                // treated like dp; Android scales sp by the scaled density and pt by xdpi/72.
                return match.Groups[2].Value == "px" || match.Groups[2].Value == "" ? value : value * Values.DisplayMetrics.Density;
            }

            internal string Text(string raw) => raw != null && raw.StartsWith("@string/") ? Resolve("string", raw.Substring(8)) : raw?.Replace("\\n", "\n");

            internal int Size(string raw) => raw switch
            {
                null => ViewGroup.LayoutParams.WrapContent,
                "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
                "wrap_content" => ViewGroup.LayoutParams.WrapContent,
                _ => (int)Dimension(Reference(raw))
            };

            // ---- layouts ----

            internal View Inflate(Context context, int layoutId, ViewGroup root, bool attachToRoot)
            {
                var name = names.TryGetValue("Layout", out var map) && map.TryGetValue(layoutId, out var n) ? n : throw new Content.Res.Resources.NotFoundException($"Resource ID #0x{layoutId:x} is not a layout of the app's Resource class");
                var element = LayoutRoot(name);
                if (element.Name.LocalName == "merge")
                {
                    // Android's inflater raises an InflateException with this message, while this
                    // stub raises an InvalidOperationException.
                    if (root == null || !attachToRoot) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                    AddChildren(element, context, root);
                    return root;
                }
                var view = Create(element, context);
                if (root != null) view.LayoutParameters = Params(element, root);
                if (root != null && attachToRoot) { root.AddView(view, view.LayoutParameters); return root; }
                return view;
            }

            XElement LayoutRoot(string name)
            {
                if (!layoutFiles.TryGetValue(name, out var file))
                    throw new Content.Res.Resources.NotFoundException($"layout {name} is not embedded in the app (Resources/layout/{name}.xml)");
                return Load(file).Root;
            }

            ViewGroup.LayoutParams Params(XElement element, ViewGroup parent)
            {
                var attrs = new AttributeSet(element, this);
                float.TryParse(attrs.Get("layout_weight"), NumberStyles.Float, CultureInfo.InvariantCulture, out var weight);
                return parent.GenerateLayoutParams(Size(attrs.Get("layout_width")), Size(attrs.Get("layout_height")), weight);
            }

            void AddChildren(XElement element, Context context, ViewGroup parent)
            {
                foreach (var child in element.Elements())
                {
                    if (child.Name.LocalName == "include")
                    {
                        var layout = new AttributeSet(child, this).Get("layout") ?? (string)child.Attribute("layout");
                        var included = LayoutRoot(layout.Substring(layout.IndexOf('/') + 1));
                        if (included.Name.LocalName == "merge") { AddChildren(included, context, parent); continue; }
                        var view = Create(included, context);
                        var attrs = new AttributeSet(child, this);
                        if (attrs.IdName != null) { view.IdName = attrs.IdName; view.Id = attrs.Id; }
                        parent.AddView(view, Params(attrs.Get("layout_width") != null ? child : included, parent));
                        continue;
                    }
                    parent.AddView(Create(child, context), Params(child, parent));
                }
            }

            View Create(XElement element, Context context)
            {
                var type = ViewType(element);
                var attrs = new AttributeSet(element, this);
                // The inflater also accepts a three-parameter constructor whose second parameter
                // is the attribute set, and passes 0 as the third argument; Android's
                // LayoutInflater uses only the (Context, AttributeSet) constructor and fails
                // without it.
                var ctor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(Context), typeof(IAttributeSet) }))
                    ?? type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 3 && c.GetParameters()[1].ParameterType == typeof(IAttributeSet))
                    ?? throw new MissingMethodException($"{type.FullName} has no (Context, IAttributeSet) constructor");
                View view;
                try { view = (View)ctor.Invoke(ctor.GetParameters().Length == 2 ? new object[] { context, attrs } : new object[] { context, attrs, 0 }); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
                if (view.IdName == null && attrs.IdName != null) { view.IdName = attrs.IdName; view.Id = attrs.Id; }
                if (view is ViewGroup group) AddChildren(element, context, group);
                return view;
            }

            Type ViewType(XElement element)
            {
                var name = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
                var candidates = name.Contains('.') ? new[] { name } : new[] { "Android.Widget." + name, "Android.Views." + name };
                foreach (var candidate in candidates)
                    if (viewTypes.TryGetValue(candidate.ToLowerInvariant(), out var type)) return type;
                // An element naming no known view class becomes a FrameLayout if it has children,
                // else a plain View, and is reported once on standard error; Android's inflater
                // throws an InflateException for a class it cannot find.
                var fallback = element.HasElements ? typeof(FrameLayout) : typeof(View);
                if (warned.Add(name)) Console.Error.WriteLine($"phone: no view class {name}; shown as {fallback.Name}");
                return fallback;
            }
        }
    }
}

namespace Android.Util
{
    /// <summary>The attributes of one layout element, as a view's constructor gets them.</summary>
    internal sealed class AttributeSet : IAttributeSet
    {
        const string AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly XElement element;
        readonly Phone.AppResources resources;

        internal AttributeSet(XElement element, Phone.AppResources resources)
        {
            this.element = element;
            this.resources = resources;
            var id = Get("id");
            if (id != null)
            {
                IdName = id.Substring(id.IndexOf('/') + 1);
                Id = resources.Id(IdName) ?? 0;
            }
        }

        internal string IdName { get; }
        internal int Id { get; }

        internal string Get(string name) => (string)element.Attribute(XName.Get(name, AndroidNs)) ?? (string)element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);

        internal string Text(string name) => resources.Text(Get(name));

        internal Graphics.Drawables.Drawable Drawable(string name)
        {
            var value = Get(name);
            return value == null ? null : new Graphics.Drawables.Drawable(value.Substring(value.IndexOf('/') + 1));
        }

        internal Android.Text.InputTypes InputType()
        {
            var types = Android.Text.InputTypes.Null;
            foreach (var token in (Get("inputType") ?? "").Split('|'))
                types |= token switch
                {
                    "text" => Android.Text.InputTypes.ClassText,
                    "textPassword" => Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword,
                    "textEmailAddress" => Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationEmailAddress,
                    "textMultiLine" => Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagMultiLine,
                    "number" => Android.Text.InputTypes.ClassNumber,
                    "numberPassword" => Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberVariationPassword,
                    "phone" => Android.Text.InputTypes.ClassPhone,
                    _ => Android.Text.InputTypes.Null
                };
            return types;
        }
    }
}

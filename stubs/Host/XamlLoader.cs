// Stand-in for the phone's XAML loading (Application.LoadComponent): reads the embedded .xaml and
// builds plain stand-in objects from it; x:Name registers for FindName, x:Key goes into
// Resources, simple attributes set properties, event attributes join the component's methods.
// Markup extensions are skipped; DataTemplate contents are not built; a Storyboard keeps the page
// that holds it, to find its animations' targets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace PhoneHost
{
    public static class XamlLoader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static Dictionary<string, Type> pages;

        static XDocument Read(Assembly asm, string resource)
        {
            string name = asm.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, resource, StringComparison.OrdinalIgnoreCase));
            if (name == null) return null;
            using (var s = asm.GetManifestResourceStream(name)) return XDocument.Load(s);
        }

        /// <summary>The page class whose XAML is at path ("/X.xaml"), or null.</summary>
        public static Type PageType(string path)
        {
            if (pages == null)
            {
                pages = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                    foreach (var res in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        var cls = (string)Read(asm, res).Root.Attribute(X + "Class");
                        var t = cls == null ? null : asm.GetType(cls);
                        if (t != null && typeof(Microsoft.Phone.Controls.PhoneApplicationPage).IsAssignableFrom(t)) pages["/" + res] = t;
                    }
            }
            Type type;
            return pages.TryGetValue(path, out type) ? type : null;
        }

        public static void Load(object component, Uri locator)
        {
            // "/assembly;component/file.xaml"
            string s = locator.OriginalString.TrimStart('/');
            string asmName = s.Substring(0, s.IndexOf(';'));
            string file = s.Substring(s.IndexOf("component/") + 10);
            var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == asmName) ?? Assembly.Load(asmName);
            var doc = Read(asm, file);
            if (doc == null) throw new IOException("No XAML at " + locator.OriginalString);
            new Builder(component).Fill(component, doc.Root);
        }

        class Builder
        {
            readonly object component;
            readonly FrameworkElement names;
            public Builder(object c) { component = c; names = c as FrameworkElement; }

            void Register(string name, object o)
            {
                if (names != null) names.RegisterName(name, o);
                var p = o.GetType().GetProperty("Name");
                if (p != null && p.PropertyType == typeof(string) && p.CanWrite) p.SetValue(o, name);
            }

            object Create(XElement e)
            {
                Type t = TypeOf(e.Name);
                if (t == typeof(string)) return e.Value;
                if (t.IsEnum) return Enum.Parse(t, e.Value);
                var o = Activator.CreateInstance(t);
                if (o is Storyboard) ((Storyboard)o).Scope = names;
                Fill(o, e);
                return o;
            }

            static Type TypeOf(XName name)
            {
                string ns = name.NamespaceName;
                if (ns.StartsWith("clr-namespace:"))
                {
                    string clr = ns.Substring(14).Split(';')[0];
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        var t = asm.GetType(clr + "." + name.LocalName);
                        if (t != null) return t;
                    }
                }
                var host = typeof(XamlLoader).Assembly.GetTypes().Where(t => t.IsPublic && t.Name == name.LocalName && t.Namespace.StartsWith("System.Windows")).ToList();
                if (host.Count > 0) return host.OrderBy(t => t.Namespace.Length).First();
                throw new NotSupportedException("The phone stand-in has no element " + name);
            }

            public void Fill(object o, XElement e)
            {
                foreach (var a in e.Attributes())
                {
                    if (a.IsNamespaceDeclaration || a.Name == X + "Class" || a.Name == X + "Key") continue;
                    if (a.Name == X + "Name") { Register(a.Value, o); continue; }
                    if (o is Timeline && a.Name.LocalName.StartsWith("Storyboard.")) { SetMember(o, a.Name.LocalName.Substring(11), a.Value); continue; }
                    // Attached properties written as attributes, such as Grid.Row, are dropped
                    // here, apart from the Storyboard ones above; Silverlight's parser applies
                    // them.
                    if (a.Value.StartsWith("{") || a.Name.LocalName.Contains('.')) continue;
                    SetMember(o, a.Name.LocalName, a.Value);
                }
                if (o is DataTemplate) return;
                foreach (var child in e.Elements())
                {
                    string local = child.Name.LocalName;
                    int dot = local.IndexOf('.');
                    if (dot > 0) { PropertyElement(o, TypeOf(child.Name.Namespace + local.Substring(0, dot)), local.Substring(dot + 1), child); continue; }
                    AddContent(o, Create(child));
                }
                if (!e.HasElements && !string.IsNullOrWhiteSpace(e.Value) && o.GetType().GetProperty("Text") != null) SetMember(o, "Text", e.Value);
            }

            void PropertyElement(object o, Type owner, string prop, XElement e)
            {
                var p = o.GetType().GetProperty(prop);
                if (p == null || !owner.IsAssignableFrom(o.GetType()))
                {
                    // an attached property: Owner.SetProp(o, value)
                    var setter = owner.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static);
                    var value = e.Elements().Select(Create).FirstOrDefault();
                    if (setter != null && value != null) setter.Invoke(null, new[] { o, value });
                    return;
                }
                var current = p.GetValue(o);
                foreach (var child in e.Elements())
                {
                    var value = Create(child);
                    var key = (string)child.Attribute(X + "Key") ?? (string)child.Attribute(X + "Name");
                    if (current is ResourceDictionary) ((ResourceDictionary)current)[key] = value;
                    else if (current is IList && !(value is IList)) ((IList)current).Add(value);
                    else if (p.CanWrite) p.SetValue(o, value);
                }
            }

            static void AddContent(object o, object child)
            {
                foreach (var name in new[] { "Children", "Buttons", "Items", "KeyFrames" })
                {
                    var p = o.GetType().GetProperty(name);
                    if (p != null && p.GetValue(o) is IList) { ((IList)p.GetValue(o)).Add(child); return; }
                }
                foreach (var name in new[] { "Content", "Child" })
                {
                    var p = o.GetType().GetProperty(name);
                    if (p != null && p.CanWrite && p.PropertyType.IsInstanceOfType(child)) { p.SetValue(o, child); return; }
                }
                throw new NotSupportedException(o.GetType().Name + " takes no content " + child.GetType().Name);
            }

            void SetMember(object o, string name, string text)
            {
                var ev = o.GetType().GetEvent(name);
                if (ev != null)
                {
                    var m = component.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
                    if (m == null) throw new MissingMethodException(component.GetType().Name, text);
                    ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, component, m));
                    return;
                }
                var p = o.GetType().GetProperty(name);
                // An unknown or read-only attribute is skipped silently, where Silverlight's XAML
                // parser raises a parse error.
                if (p == null || !p.CanWrite) return;
                object value = Convert(p.PropertyType, text);
                if (value != null) p.SetValue(o, value);
            }

            static object Convert(Type t, string s)
            {
                t = Nullable.GetUnderlyingType(t) ?? t;
                var inv = CultureInfo.InvariantCulture;
                if (t == typeof(string) || t == typeof(object)) return s;
                if (t == typeof(bool)) return bool.Parse(s);
                if (t == typeof(int)) return int.Parse(s, inv);
                if (t == typeof(double)) return s == "Auto" ? double.NaN : double.Parse(s, inv);
                if (t.IsEnum) return Enum.Parse(t, s);
                if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
                if (t == typeof(Thickness))
                {
                    var n = s.Split(',').Select(x => double.Parse(x, inv)).ToArray();
                    return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
                }
                if (t == typeof(PointCollection))
                {
                    var pc = new PointCollection();
                    foreach (var pt in s.Split(' ', StringSplitOptions.RemoveEmptyEntries)) { var xy = pt.Split(','); pc.Add(new Point(double.Parse(xy[0], inv), double.Parse(xy[1], inv))); }
                    return pc;
                }
                // Only the eight-digit #AARRGGBB form becomes a brush. #RRGGBB and named colours,
                // which Silverlight accepts, give no value and leave the property unset.
                if (t == typeof(Brush) && s.StartsWith("#") && s.Length == 9)
                    return new SolidColorBrush { Color = Color.FromArgb(System.Convert.ToByte(s.Substring(1, 2), 16), System.Convert.ToByte(s.Substring(3, 2), 16), System.Convert.ToByte(s.Substring(5, 2), 16), System.Convert.ToByte(s.Substring(7, 2), 16)) };
                if (t == typeof(ImageSource)) return new System.Windows.Media.Imaging.BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
                // Any property type not handled above is left at its default instead of being
                // converted as the Silverlight parser would.
                return null;
            }
        }
    }
}

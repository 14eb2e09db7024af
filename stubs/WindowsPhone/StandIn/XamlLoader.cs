// Stand-in for Silverlight's XAML parser (Application.LoadComponent): builds the elements whose types the stand-in
// or the app has, registers x:Name, hooks events to the component's methods and sets plain values. Bindings and
// static resources are left unevaluated; DataTemplate content is not built.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace StandIn
{
    internal static class XamlLoader
    {
        private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static XElement Read(Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                    throw new InvalidOperationException("No XAML resource " + path);
                return XElement.Load(stream);
            }
        }

        /// <summary>
        /// Creates the x:Class of the XAML resource at the given path.
        /// </summary>
        internal static object Create(Assembly assembly, string path)
        {
            var type = assembly.GetType((string)Read(assembly, path).Attribute(X + "Class"), true);
            try
            {
                return Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Loads "/Assembly;component/path" into the component.
        /// </summary>
        internal static void Load(object component, Uri uri)
        {
            var text = uri.OriginalString;
            var root = Read(component.GetType().Assembly, text.Substring(text.IndexOf(";component/", StringComparison.Ordinal) + 11));
            var element = component as FrameworkElement;
            if (element != null)
                element.Xaml = root;
            Fill(component, root, component);
        }

        internal static void Hook(object target, EventInfo info, object component, string method)
        {
            var handler = component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info.AddEventHandler(target, Delegate.CreateDelegate(info.EventHandlerType, component, handler));
        }

        private static void Fill(object target, XElement xml, object component)
        {
            foreach (var attribute in xml.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == X + "Name")
                {
                    var scope = component as FrameworkElement;
                    if (scope != null)
                        scope.Names[attribute.Value] = target;
                }
                else if (attribute.Name.Namespace == XNamespace.None && !attribute.Name.LocalName.Contains("."))
                    Set(target, attribute.Name.LocalName, attribute.Value, component);
            }
            foreach (var child in xml.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot >= 0)
                    SetProperty(target, child.Name.LocalName.Substring(dot + 1), child, component);
                else
                {
                    var built = Build(child, component);
                    if (built != null)
                        AddChild(target, built);
                }
            }
        }

        private static void Set(object target, string name, string value, object component)
        {
            var info = target.GetType().GetEvent(name);
            if (info != null)
            {
                Hook(target, info, component, value);
                return;
            }
            var property = target.GetType().GetProperty(name);
            // A name that is neither an event nor a writable property is skipped here, whereas
            // Silverlight's XAML parser throws a XamlParseException for an unknown attribute.
            if (property == null || !property.CanWrite || value.StartsWith("{"))
                return;
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            // Only strings, enums, URIs and primitives are converted. Other property types such as
            // Thickness or Brush stay unset, whereas Silverlight converts their text through type
            // converters.
            if (type == typeof(string) || type == typeof(object))
                property.SetValue(target, value);
            else if (type.IsEnum)
                property.SetValue(target, Enum.Parse(type, value));
            else if (type == typeof(Uri))
                property.SetValue(target, new Uri(value, UriKind.RelativeOrAbsolute));
            else if (type.IsPrimitive)
                property.SetValue(target, Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }

        private static void SetProperty(object target, string name, XElement xml, object component)
        {
            var property = target.GetType().GetProperty(name);
            if (property == null)
                return;
            var values = xml.Elements().Select(e => Build(e, component)).Where(v => v != null).ToList();
            var list = property.GetValue(target) as IList;
            if (list != null)
                values.ForEach(v => list.Add(v));
            else if (values.Any())
                property.SetValue(target, values[0]);
        }

        private static object Build(XElement xml, object component)
        {
            var type = TypeOf(xml.Name, component.GetType().Assembly);
            // An element whose namespace or type is not found is dropped together with its
            // content, whereas Silverlight's parser throws for an unknown type.
            if (type == null)
                return null;
            var built = Activator.CreateInstance(type);
            if (!(built is DataTemplate))
                Fill(built, xml, component);
            return built;
        }

        private static Type TypeOf(XName name, Assembly app)
        {
            var space = name.NamespaceName;
            string[] prefixes;
            if (space == Presentation)
                prefixes = new[] { "System.Windows.Controls.", "System.Windows." };
            else if (space.StartsWith("clr-namespace:"))
                prefixes = new[] { space.Substring(14).Split(';')[0] + "." };
            else
                return null;
            return prefixes.SelectMany(p => new[] { typeof(XamlLoader).Assembly.GetType(p + name.LocalName), app.GetType(p + name.LocalName) })
                .FirstOrDefault(t => t != null);
        }

        private static void AddChild(object parent, object child)
        {
            var bar = parent as ApplicationBar;
            var panel = parent as Panel;
            if (bar != null)
                (child is ApplicationBarIconButton ? bar.Buttons : bar.MenuItems).Add(child);
            else if (panel != null)
                panel.Children.Add((UIElement)child);
            else
            {
                var content = parent.GetType().GetProperty("Content");
                if (content != null)
                    content.SetValue(parent, child);
            }
        }
    }
}

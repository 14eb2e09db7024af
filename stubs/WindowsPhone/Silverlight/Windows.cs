// Stand-in for Silverlight for Windows Phone (System.Windows): plain classes with the members the app calls;
// no layout, rendering or data binding.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;
using StandIn;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum TextWrapping
    {
        NoWrap,
        Wrap
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    public struct Size
    {
        public Size(double width, double height) : this()
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public class PropertyPath
    {
        public PropertyPath(string path)
        {
        }
    }

    public class DependencyObject
    {
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        // The names that the XAML loaded into this element registers, and that XAML itself.
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();
        internal XElement Xaml;

        public object DataContext { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>
        /// ActualWidth and ActualHeight just echo Width and Height, which start at 0 here. In
        /// Silverlight they come from layout, and Width and Height default to NaN.
        /// </summary>
        public double ActualWidth { get { return Width; } }
        public double ActualHeight { get { return Height; } }

        public event RoutedEventHandler Loaded;

        internal void RaiseLoaded()
        {
            if (Loaded != null)
                Loaded(this, new RoutedEventArgs());
        }

        public object FindName(string name)
        {
            object element;
            Names.TryGetValue(name, out element);
            return element;
        }
    }

    public class DataTemplate
    {
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Settings
    {
        /// <summary>
        /// Setting this has no effect here; on the phone it turns on the frame-rate counter
        /// overlay.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
            // The phone's theme resources that the app reads.
            Resources = new ResourceDictionary { { "PhoneForegroundBrush", new SolidColorBrush(Colors.White) } };
        }

        public static Application Current { get; private set; }

        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; private set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public SilverlightHost Host { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Raises UnhandledException and tells whether a handler set Handled.
        /// </summary>
        internal bool RaiseUnhandledException(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(e, false);
            if (UnhandledException != null)
                UnhandledException(this, args);
            return args.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>
        /// Content files lie at the root of the app's output folder.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var path = Path.Combine(AppContext.BaseDirectory, uriResource.OriginalString.TrimStart('/'));
            return File.Exists(path) ? new StreamResourceInfo(File.OpenRead(path)) : null;
        }
    }

    public class Deployment
    {
        private static readonly Deployment _current = new Deployment();

        private Deployment()
        {
            Dispatcher = new Dispatcher();
        }

        public static Deployment Current { get { return _current; } }

        public Dispatcher Dispatcher { get; private set; }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        /// <summary>
        /// Answered with Phone.MessageBoxAnswer, which then returns to OK.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Nothing waits for a user here: the call returns at once, whereas the phone's
            // MessageBox.Show blocks until the box is dismissed. An OK-only box answers OK without
            // using MessageBoxAnswer, but MessageBoxAnswer is still reset to OK.
            var answer = button == MessageBoxButton.OK ? MessageBoxResult.OK : Phone.MessageBoxAnswer;
            Phone.MessageBoxAnswer = MessageBoxResult.OK;
            Phone.Show(string.Format("message box: {0} | {1} -> {2}", caption, messageBoxText, answer));
            return answer;
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

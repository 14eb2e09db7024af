// Stand-in for the Silverlight toolkit for Windows Phone (Microsoft.Phone.Controls): plain classes; transitions
// are kept, not played.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Microsoft.Phone.Controls
{
    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    public static class TiltEffect
    {
        /// <summary>
        /// The value is discarded here, while the toolkit stores it as an attached property that
        /// turns on the tilt animation.
        /// </summary>
        public static void SetIsTiltEnabled(DependencyObject source, bool value)
        {
        }
    }

    public interface ITransition
    {
        void Begin();
    }

    public class Transition : ITransition
    {
        public Transition(UIElement element, Storyboard storyboard)
        {
        }

        public void Begin()
        {
        }
    }

    public abstract class TransitionElement
    {
        public abstract ITransition GetTransition(UIElement element);
    }

    public class NavigationInTransition
    {
        public TransitionElement Forward { get; set; }
        public TransitionElement Backward { get; set; }
    }

    public class NavigationOutTransition
    {
        public TransitionElement Forward { get; set; }
        public TransitionElement Backward { get; set; }
    }

    public static class TransitionService
    {
        public static void SetNavigationInTransition(UIElement element, NavigationInTransition value)
        {
        }

        public static void SetNavigationOutTransition(UIElement element, NavigationOutTransition value)
        {
        }
    }

    public class MenuItem : FrameworkElement
    {
        public object Header { get; set; }

        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null)
                Click(this, new RoutedEventArgs());
        }
    }

    public class LongListSelector : Selector
    {
    }
}

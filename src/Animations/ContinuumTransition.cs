/*
 * Fades one element for a page transition: the two "out" storyboard modes animate its Opacity to
 * 0, and every other mode animates it to 1. GetTransition builds a one-animation Storyboard and
 * wraps it with the element passed in. The storyboard targets the element given to the
 * constructor, or the passed-in element when none was given. With no From set, the fade starts at
 * whatever opacity the element already has.
 */
using System.Windows;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace metrOWE.Animations
{
    /// <summary>
    /// Continuum transition tied to the tapped element: the element fades out going forward and
    /// back in coming back.
    /// </summary>
    public class ContinuumTransition : TransitionElement
    {
        private readonly ContinuumTransitionMode _mode;
        private readonly FrameworkElement _element;

        public ContinuumTransition(ContinuumTransitionMode mode, FrameworkElement element)
        {
            _mode = mode;
            _element = element;
        }

        public override ITransition GetTransition(UIElement element)
        {
            bool fadeOut = _mode == ContinuumTransitionMode.ContinuumForwardOutStoryboard
                || _mode == ContinuumTransitionMode.ContinuumBackwardOutStoryboard;
            var fade = new DoubleAnimation { To = fadeOut ? 0 : 1 };
            Storyboard.SetTarget(fade, _element ?? element);
            Storyboard.SetTargetProperty(fade, new PropertyPath("Opacity"));

            var storyboard = new Storyboard();
            storyboard.Children.Add(fade);
            return new Transition(element, storyboard);
        }
    }
}

/*
 * Names four continuum transition storyboards: forward and backward directions, each with out and
 * in phases.
 */
using System.Windows.Media.Animation;

namespace metrOWE.Animations
{
    public enum ContinuumTransitionMode
    {
        ContinuumForwardOutStoryboard,

        ContinuumForwardInStoryboard,

        ContinuumBackwardOutStoryboard,

        ContinuumBackwardInStoryboard
    }
}

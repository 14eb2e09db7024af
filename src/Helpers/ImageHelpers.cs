/*
 * Declares an empty public class with no members or behaviour.
 */
using System.Net.NetworkInformation;
using System.Windows;

namespace metrOWE.Helpers
{
    public class ImageHelpers
    {
    }
}

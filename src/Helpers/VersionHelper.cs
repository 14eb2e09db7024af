/*
 * Reads the app version once from the WMAppManifest.xml resource by scanning its lines for the
 * first Version attribute, caching the result in a static field for later calls.
 */
using System;
using System.IO;
using System.Windows;

namespace metrOWE.Helpers
{
    public class VersionHelper
    {
        private static string _version;

        public static string GetVersion()
        {
            // Only a non-empty cached value short-circuits, so an empty result is looked up again
            // next time.
            if (!String.IsNullOrEmpty(_version))
                return _version;

            Uri manifest = new Uri("WMAppManifest.xml", UriKind.Relative);

            var info = Application.GetResourceStream(manifest);

            if (info != null)
            {
                using (StreamReader reader = new StreamReader(info.Stream))
                {
                    // The platform attribute's name also ends in Version=", so the first line
                    // holding AppPlatformVersion=" is cut just past that text before searching;
                    // otherwise the platform version would be returned.
                    bool isPlatformSkipped = false;
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();

                        if (!isPlatformSkipped)
                        {
                            int indexOfPlatform = line.IndexOf("AppPlatformVersion=\"", StringComparison.InvariantCulture);

                            if (indexOfPlatform >= 0)
                            {
                                isPlatformSkipped = true;

                                // 20 is the length of AppPlatformVersion=" so the remaining text
                                // starts after its opening quote.
                                line = line.Substring(indexOfPlatform + 20);
                            }
                        }

                        int indexOfVersion = line.IndexOf("Version=\"", StringComparison.InvariantCulture);

                        if (indexOfVersion >= 0)
                        {
                            // 9 is the length of Version=" so the search for the closing quote
                            // begins at the value's first character.
                            int indexOfEndQuote = line.IndexOf("\"", indexOfVersion + 9, StringComparison.InvariantCulture);

                            if (indexOfEndQuote >= 0)
                            {
                                _version = line.Substring(indexOfVersion + 9,
                                    indexOfEndQuote - indexOfVersion - 9);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                _version = "Unknown";
            }
            return _version;
        }
    }
}

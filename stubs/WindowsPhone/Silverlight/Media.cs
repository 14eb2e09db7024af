// Stand-in for Silverlight's System.Windows.Media, .Media.Imaging, .Media.Animation and .Shapes: plain classes;
// nothing is drawn or animated.
using System.Collections.Generic;
using System.IO;
using StandIn;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
    }

    public class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        /// <summary>
        /// The color is dropped and the brush has no Color property, unlike Silverlight's
        /// SolidColorBrush, which keeps the color in Color.
        /// </summary>
        public SolidColorBrush(Color color)
        {
        }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
        }
    }

    public class Transform
    {
    }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions
    {
        None
    }

    public class BitmapSource : ImageSource
    {
        public void SetSource(Stream streamSource)
        {
            // The stream is read to its end and the bytes are thrown away, whereas Silverlight's
            // BitmapSource decodes them into the image's pixels.
            streamSource.CopyTo(Stream.Null);
        }
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        /// <summary>
        /// An app-relative image is read from the app's output folder; ImageOpened or ImageFailed is raised
        /// through the dispatcher.
        /// </summary>
        public BitmapImage(Uri uriSource)
        {
            // Only whether the file exists decides which event is raised, and its bytes are never
            // read. Silverlight also raises ImageFailed for a file it cannot decode.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                var path = Path.Combine(AppContext.BaseDirectory, uriSource.OriginalString.TrimStart('/'));
                if (File.Exists(path))
                {
                    if (ImageOpened != null)
                        ImageOpened(this, new RoutedEventArgs());
                }
                else if (ImageFailed != null)
                    ImageFailed(this, new ExceptionRoutedEventArgs());
            });
        }

        public BitmapCreateOptions CreateOptions { get; set; }

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
        }

        /// <summary>
        /// This does nothing here, whereas Silverlight's WriteableBitmap.Render draws the element
        /// into the bitmap, so this bitmap never gets any content.
        /// </summary>
        public void Render(UIElement element, Transform transform)
        {
        }

        public void Invalidate()
        {
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Writes a blank (grey) baseline JPEG of the given size: each 8x8 block holds no difference and no
        /// detail, coded in two bits.
        /// </summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            // The bitmap's pixels, orientation and quality are not used, whereas the phone's
            // SaveJpeg encodes the bitmap's content at the given quality.
            var jpeg = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0, 67, 0 };
            for (int i = 0; i < 64; i++)
                jpeg.Add(1);
            jpeg.AddRange(new byte[] { 0xFF, 0xC0, 0, 11, 8, (byte)(targetHeight >> 8), (byte)targetHeight,
                (byte)(targetWidth >> 8), (byte)targetWidth, 1, 1, 0x11, 0 });
            foreach (byte table in new byte[] { 0x00, 0x10 })
            {
                jpeg.AddRange(new byte[] { 0xFF, 0xC4, 0, 20, table, 1 });
                jpeg.AddRange(new byte[16]);
            }
            jpeg.AddRange(new byte[] { 0xFF, 0xDA, 0, 8, 1, 1, 0, 0, 63, 0 });
            int bits = (targetWidth + 7) / 8 * ((targetHeight + 7) / 8) * 2;
            var data = new byte[(bits + 7) / 8];
            if (bits % 8 != 0)
                data[data.Length - 1] = (byte)(0xFF >> (bits % 8));
            jpeg.AddRange(data);
            jpeg.AddRange(new byte[] { 0xFF, 0xD9 });
            targetStream.Write(jpeg.ToArray(), 0, jpeg.Count);
        }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline
    {
    }

    public class DoubleAnimation : Timeline
    {
        public double? To { get; set; }
    }

    public class Storyboard : Timeline
    {
        public Storyboard()
        {
            Children = new List<Timeline>();
        }

        public List<Timeline> Children { get; private set; }

        public static void SetTarget(Timeline timeline, DependencyObject target)
        {
        }

        public static void SetTargetProperty(Timeline element, PropertyPath path)
        {
        }
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
        public Media.Brush Fill { get; set; }
    }
}

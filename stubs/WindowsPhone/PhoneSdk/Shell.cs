// Stand-in for the Windows Phone SDK's Microsoft.Phone.Shell: lifetime events, the app bar, the system tray and
// the app's one tile, whose updates show on the screen log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        /// <summary>
        /// Only stored here, whereas on the phone Disabled lets the app keep running under the lock
        /// screen.
        /// </summary>
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            if (Launching != null)
                Launching(this, new LaunchingEventArgs());
        }

        internal void RaiseActivated()
        {
            if (Activated != null)
                Activated(this, new ActivatedEventArgs());
        }

        internal void RaiseDeactivated()
        {
            if (Deactivated != null)
                Deactivated(this, new DeactivatedEventArgs());
        }

        internal void RaiseClosing()
        {
            StandIn.Phone.Show("closing");
            if (Closing != null)
                Closing(this, new ClosingEventArgs());
        }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public ApplicationBar()
        {
            IsVisible = true;
            Buttons = new ArrayList();
            MenuItems = new ArrayList();
        }

        public bool IsVisible { get; set; }
        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
        }

        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton()
        {
        }

        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }

    public class ProgressIndicator
    {
        public bool IsIndeterminate { get; set; }
        public bool IsVisible { get; set; }
        public string Text { get; set; }
    }

    public static class SystemTray
    {
        public static ProgressIndicator ProgressIndicator { get; set; }

        /// <summary>
        /// The element is ignored and one static indicator is kept, so setting it for one page
        /// replaces it for every page; the SDK attaches an indicator to each page.
        /// </summary>
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator value)
        {
            ProgressIndicator = value;
        }
    }

    public abstract class ShellTileData
    {
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }

    public class ShellTile
    {
        private static readonly ShellTile[] _tiles = { new ShellTile() };

        /// <summary>
        /// The app's one tile.
        /// </summary>
        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return _tiles; }
        }

        public void Update(ShellTileData data)
        {
            // Tile data of any type other than StandardTileData throws InvalidCastException here.
            var tile = (StandardTileData)data;
            StandIn.Phone.Show(string.Format("tile: front {0}, back {1}", tile.BackgroundImage, tile.BackBackgroundImage));
        }
    }
}

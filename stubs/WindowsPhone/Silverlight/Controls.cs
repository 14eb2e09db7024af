// Stand-in for Silverlight's System.Windows.Controls: plain elements with the members the app calls; lists
// hold no items of their own, since nothing is bound.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public class Control : FrameworkElement
    {
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null)
                Click(this, new RoutedEventArgs());
        }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class UserControl : Control
    {
        public UIElement Content { get; set; }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new List<UIElement>();
        }

        public List<UIElement> Children { get; private set; }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public FontFamily FontFamily { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class ItemContainerGenerator
    {
        /// <summary>
        /// Nothing is rendered, so there are no containers.
        /// </summary>
        public DependencyObject ContainerFromIndex(int index)
        {
            return null;
        }
    }

    public class ItemsControl : Control
    {
        public ItemsControl()
        {
            ItemContainerGenerator = new ItemContainerGenerator();
        }

        public IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public ItemContainerGenerator ItemContainerGenerator { get; private set; }
    }

    public class Selector : ItemsControl
    {
        private object _selectedItem;

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Setting a new item raises SelectionChanged, as the platform does.
        /// </summary>
        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                var removed = _selectedItem == null ? new object[0] : new[] { _selectedItem };
                _selectedItem = value;
                if (SelectionChanged != null)
                    SelectionChanged(this, new SelectionChangedEventArgs(removed, value == null ? new object[0] : new[] { value }));
            }
        }

        public int SelectedIndex
        {
            // SelectedIndex is read-only here, unlike Silverlight's Selector, where it can be set.
            // It is looked up only in ItemsSource, and only when that is an IList; otherwise it is
            // -1.
            get
            {
                var items = ItemsSource as IList;
                return items == null ? -1 : items.IndexOf(_selectedItem);
            }
        }
    }

    public class ListBox : Selector
    {
    }
}

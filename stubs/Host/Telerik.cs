// Stand-in for the Telerik phone controls the app uses (Telerik.Windows.*): plain lists and
// selection, check mode, context menu, jump list, slide view and the virtualizing collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class VirtualizationStrategyDefinition { public Orientation Orientation { get; set; } }
    public class WrapVirtualizationStrategyDefinition : VirtualizationStrategyDefinition { }
    public class StackVirtualizationStrategyDefinition : VirtualizationStrategyDefinition { }

    /// <summary>
    /// Types added here change nothing in this stub. In Telerik's library, this list picks the
    /// element types that show the press (tilt) effect.
    /// </summary>
    public static class InteractionEffectManager { public static List<Type> AllowedTypes { get; } = new List<Type>(); }

    public class IsCheckModeActiveChangedEventArgs : EventArgs { public bool CheckBoxesVisible { get; internal set; } }
    public class ItemCheckedStateChangedEventArgs : EventArgs { public object Item { get; internal set; } public bool IsChecked { get; internal set; } }

    public class RadDataBoundListBoxItem : ContentControl { }

    public class RadDataBoundListBox : Selector
    {
        bool checkMode;
        public DataTemplate ItemLoadingTemplate { get; set; }
        public object EmptyContent { get; set; }
        public bool IsCheckModeEnabled { get; set; }
        public VirtualizationStrategyDefinition VirtualizationStrategyDefinition { get; set; } = new WrapVirtualizationStrategyDefinition();
        public ObservableCollection<object> CheckedItems { get; } = new ObservableCollection<object>();
        public event EventHandler<IsCheckModeActiveChangedEventArgs> IsCheckModeActiveChanged;
        public event EventHandler<ItemCheckedStateChangedEventArgs> ItemCheckedStateChanged;
        public bool IsCheckModeActive
        {
            get { return checkMode; }
            set
            {
                if (checkMode == value) return;
                checkMode = value;
                if (!value) CheckedItems.Clear();
                if (IsCheckModeActiveChanged != null) IsCheckModeActiveChanged(this, new IsCheckModeActiveChangedEventArgs { CheckBoxesVisible = value });
            }
        }
        /// <summary>The user's check (or uncheck) of an item's box.</summary>
        public void SetItemChecked(object item, bool isChecked)
        {
            if (isChecked) CheckedItems.Add(item); else CheckedItems.Remove(item);
            if (ItemCheckedStateChanged != null) ItemCheckedStateChanged(this, new ItemCheckedStateChangedEventArgs { Item = item, IsChecked = isChecked });
        }
    }

    public class ContextMenuItemSelectedEventArgs : EventArgs { public object SelectedItem { get; internal set; } }

    public class RadContextMenu : ItemsControl
    {
        /// <summary>The attached menu (XAML); the page finds it by its name.</summary>
        public static void SetContextMenu(DependencyObject element, RadContextMenu menu) { }
        /// <summary>The item container the menu was opened on (by a long press).</summary>
        public FrameworkElement FocusedElement { get; private set; }
        public event EventHandler<ContextMenuItemSelectedEventArgs> ItemTapped;
        /// <summary>The user's long press on a data item, then the tap on one of the menu's items.</summary>
        public void Open(object dataItem, object menuItem)
        {
            FocusedElement = new RadDataBoundListBoxItem { Content = dataItem, DataContext = dataItem };
            if (ItemTapped != null) ItemTapped(this, new ContextMenuItemSelectedEventArgs { SelectedItem = menuItem });
        }
    }

    public class RadNumericUpDown : Control { public double Value { get; set; } public double Minimum { get; set; } public double Maximum { get; set; } = 100; public double SmallChange { get; set; } = 1; }
    public class RadListPicker : Selector { }
    public class RadToggleSwitch : System.Windows.Controls.ToggleButtonBase { }

    public class GroupPickerItemTapEventArgs : EventArgs
    {
        public object DataItemToNavigate { get; set; }
        public bool ClosePicker { get; set; }
    }

    public class RadJumpList : RadDataBoundListBox
    {
        public IEnumerable GroupPickerItemsSource { get; set; }
        public List<object> GroupDescriptors { get; } = new List<object>();
        public event EventHandler<GroupPickerItemTapEventArgs> GroupPickerItemTap;
        /// <summary>The items grouped by the first group descriptor.</summary>
        public IEnumerable<DataGroup> Groups
        {
            get
            {
                var g = GroupDescriptors.OfType<IGroupKey>().FirstOrDefault();
                if (g == null || ItemsSource == null) return new DataGroup[0];
                return ItemsSource.Cast<object>().GroupBy(g.KeyOf).Select(x => new DataGroup(x.Key, x.ToList())).ToList();
            }
        }
        public GroupPickerItemTapEventArgs TapGroupPickerItem(object item)
        {
            var e = new GroupPickerItemTapEventArgs { DataItemToNavigate = item };
            if (GroupPickerItemTap != null) GroupPickerItemTap(this, e);
            return e;
        }
    }

    public static class ElementTreeHelper
    {
        public static T FindVisualDescendant<T>(this DependencyObject element) where T : class { return FindVisualDescendant<T>(element, null); }
        public static T FindVisualDescendant<T>(DependencyObject element, Func<DependencyObject, bool> condition) where T : class
        {
            foreach (var child in Children(element))
            {
                if (child is T && (condition == null || condition(child))) return child as T;
                var found = FindVisualDescendant<T>(child, condition);
                if (found != null) return found;
            }
            return null;
        }
        static IEnumerable<DependencyObject> Children(DependencyObject e)
        {
            // Follows only these content properties, so elements made by templates and the item
            // containers of lists are never searched. Telerik's helper, by contrast, walks the
            // visual tree.
            if (e is Panel) return ((Panel)e).Children;
            if (e is SlideView.PanAndZoomImage) return new[] { ((SlideView.PanAndZoomImage)e).Image };
            if (e is UserControl) return new[] { ((UserControl)e).Content }.Where(c => c != null);
            if (e is ContentControl) return new[] { ((ContentControl)e).Content as DependencyObject }.Where(c => c != null);
            if (e is Border) return new[] { ((Border)e).Child }.Where(c => c != null);
            return new DependencyObject[0];
        }
    }
}

namespace Telerik.Windows.Controls.SlideView
{
    /// <summary>Shows its Source through an inner Image whose transform is the pan and zoom.</summary>
    public class PanAndZoomImage : FrameworkElement
    {
        /// <summary>
        /// Nothing here handles pinch or drag, so the transform keeps its identity values.
        /// Telerik's control pans and zooms the image in response to those gestures.
        /// </summary>
        internal readonly Image Image = new Image { RenderTransform = new CompositeTransform() };
        public ImageSource Source { get { return Image.Source; } set { Image.Source = value; } }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>The slide view: it always has a current item (the first, when its items are set); the
    /// current item's container holds a PanAndZoomImage showing the item's "image", and follows
    /// the item's PropertyChanged("image"), as the binding does.</summary>
    public class RadSlideView : Selector
    {
        public ContentControl SelectedItemContainer { get; private set; }
        public override IEnumerable ItemsSource
        {
            get { return base.ItemsSource; }
            set { base.ItemsSource = value; if (value != null) SelectedItem = value.Cast<object>().FirstOrDefault(); }
        }
        protected override void OnSelectionChanged(object old, object now)
        {
            if (old is INotifyPropertyChanged) ((INotifyPropertyChanged)old).PropertyChanged -= ImageChanged;
            SelectedItemContainer = null;
            if (now != null)
            {
                SelectedItemContainer = new ContentControl { Content = new SlideView.PanAndZoomImage { Source = ImageOf(now) }, DataContext = now };
                if (now is INotifyPropertyChanged) ((INotifyPropertyChanged)now).PropertyChanged += ImageChanged;
            }
            base.OnSelectionChanged(old, now);
        }
        static ImageSource ImageOf(object item)
        {
            var p = item.GetType().GetProperty("image");
            return p == null ? null : p.GetValue(item) as ImageSource;
        }
        void ImageChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "image" && SelectedItemContainer != null && SelectedItemContainer.DataContext == sender)
                ((SlideView.PanAndZoomImage)SelectedItemContainer.Content).Source = ImageOf(sender);
        }
    }
}

namespace Telerik.Windows.Controls.Animation { internal class PlaceHolder { } }

namespace Telerik.Windows.Data
{
    public interface IGroupKey { object KeyOf(object item); }
    public class GenericGroupDescriptor<TElement, TKey> : IGroupKey
    {
        readonly Func<TElement, TKey> key;
        public GenericGroupDescriptor(Func<TElement, TKey> keySelector) { key = keySelector; }
        public object KeyOf(object item) { return key((TElement)item); }
    }

    public class DataGroup
    {
        public DataGroup(object key, IList<object> items) { Key = key; Items = items; }
        public object Key { get; private set; }
        public IEnumerable<object> Items { get; private set; }
    }

    public class VirtualizingDataCollectionItemsLoadingEventArgs : EventArgs
    {
        public int StartIndex { get; internal set; }
        public int Count { get; internal set; }
    }

    /// <summary>A list of Count slots filled a page at a time; an empty slot asks for its page through ItemsLoading.</summary>
    public class VirtualizingDataCollection : IEnumerable
    {
        object[] slots;
        readonly int pageSize;
        public int PageSize { get { return pageSize; } }
        public VirtualizingDataCollection(int count, int pageSize) { slots = new object[count]; this.pageSize = pageSize; }
        public event EventHandler<VirtualizingDataCollectionItemsLoadingEventArgs> ItemsLoading;
        public int Count { get { return slots.Length; } }
        public object this[int index] { get { return slots[index]; } }
        public void LoadItems(int startIndex, IEnumerable items)
        {
            int i = startIndex;
            foreach (var item in items) { if (i < slots.Length) slots[i] = item; i++; }
        }
        public void Clear() { slots = new object[0]; }
        /// <summary>What the list control does when the user scrolls to slot index: asks for its page if it is empty.</summary>
        public void RequestPage(int index)
        {
            if (index >= slots.Length || slots[index] != null) return;
            int start = index / pageSize * pageSize;
            if (ItemsLoading != null) ItemsLoading(this, new VirtualizingDataCollectionItemsLoadingEventArgs { StartIndex = start, Count = pageSize });
        }
        public IEnumerator GetEnumerator() { return slots.Where(s => s != null).GetEnumerator(); }
    }
}

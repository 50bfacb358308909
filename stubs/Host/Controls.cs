// Stand-in for the phone's Silverlight controls, media, shapes, input and animation types:
// properties keep their values, collections are lists, no drawing or layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public new bool Focus() { return base.Focus(); }
    }
    public class ContentControl : Control { public object Content { get; set; } }
    public class UserControl : Control { public UIElement Content { get; set; } }
    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;
        public void PerformClick() { PerformTap(); if (IsEnabled && Click != null) Click(this, new RoutedEventArgs()); }
    }
    public class ToggleButtonBase : ContentControl
    {
        bool? isChecked = false;
        public event RoutedEventHandler Checked, Unchecked, Click;
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                bool changed = isChecked != value;
                isChecked = value;
                if (!changed) return;
                // Null raises Unchecked in this stub, whereas Silverlight's ToggleButton raises
                // Indeterminate when IsChecked becomes null.
                if (value == true) { if (Checked != null) Checked(this, new RoutedEventArgs()); }
                else if (Unchecked != null) Unchecked(this, new RoutedEventArgs());
            }
        }
        /// <summary>The user's tap: toggles, then raises Click and Tap.</summary>
        public void Toggle() { IsChecked = IsChecked != true; if (Click != null) Click(this, new RoutedEventArgs()); PerformTap(); }
    }
    public class CheckBox : ToggleButtonBase { }

    public class Panel : FrameworkElement
    {
        public UIElementCollection Children { get; } = new UIElementCollection();
        public Brush Background { get; set; }
    }
    public class UIElementCollection : Collection<UIElement> { }
    public class Grid : Panel { }
    public class StackPanel : Panel { public Orientation Orientation { get; set; } }
    public class Border : FrameworkElement { public UIElement Child { get; set; } public Brush Background { get; set; } }
    public class ScrollViewer : ContentControl { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public TextWrapping TextWrapping { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
    }
    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public TextWrapping TextWrapping { get; set; }
        /// <summary>
        /// Does nothing in this stub, unlike Silverlight, where it selects all of the box's text.
        /// </summary>
        public void SelectAll() { }
    }
    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
        /// <summary>With no size set, its picture scaled uniformly to fit the 480x800 screen.</summary>
        public override double ActualWidth { get { return Laid(Width, true); } }
        public override double ActualHeight { get { return Laid(Height, false); } }
        double Laid(double set, bool width)
        {
            var picture = Source as System.Windows.Media.Imaging.BitmapSource;
            if (!double.IsNaN(set) || picture == null || picture.PixelWidth == 0) return width ? base.ActualWidth : base.ActualHeight;
            double scale = Math.Min(480.0 / picture.PixelWidth, 800.0 / picture.PixelHeight);
            return (width ? picture.PixelWidth : picture.PixelHeight) * scale;
        }
    }
    public class ProgressBar : Control { public bool IsIndeterminate { get; set; } public double Value { get; set; } }

    public class ItemsControl : Control
    {
        public List<object> Items { get; } = new List<object>();
        public virtual IEnumerable ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
    }

    public class Selector : ItemsControl
    {
        int selectedIndex = -1;
        object selectedItem;
        public event SelectionChangedEventHandler SelectionChanged;
        protected IList<object> Current() { return (ItemsSource ?? Items).Cast<object>().ToList(); }
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { SelectedItem = value < 0 ? null : Current()[value]; }
        }
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (Equals(selectedItem, value)) return;
                var old = selectedItem;
                selectedItem = value;
                selectedIndex = value == null ? -1 : Current().IndexOf(value);
                OnSelectionChanged(old, value);
            }
        }
        protected virtual void OnSelectionChanged(object old, object now)
        {
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, now == null ? new object[0] : new[] { now }));
        }
        public override IEnumerable ItemsSource { get { return base.ItemsSource; } set { base.ItemsSource = value; selectedItem = null; selectedIndex = -1; } }
    }
    public class ListBox : Selector { }
}

namespace System.Windows.Controls.Primitives { internal class PlaceHolder { } }

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }
    public struct Color
    {
        public byte A, R, G, B;
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
    }
    public class Brush : DependencyObject { }
    public class SolidColorBrush : Brush { public Color Color { get; set; } }
    public class ImageSource : DependencyObject { }
    public class Transform : DependencyObject { }
    public class TranslateTransform : Transform { public double X { get; set; } public double Y { get; set; } }
    public class CompositeTransform : Transform
    {
        public double ScaleX { get; set; } = 1;
        public double ScaleY { get; set; } = 1;
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
    }
    public class PointCollection : List<Point> { }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement { public Media.Brush Fill { get; set; } }
    public class Rectangle : Shape { public double RadiusX { get; set; } public double RadiusY { get; set; } }
    public class Polygon : Shape
    {
        public PointCollection Points { get; set; } = new PointCollection();
    }
}

namespace System.Windows.Media.Animation
{
    public struct RepeatBehavior
    {
        public static RepeatBehavior Forever { get { return new RepeatBehavior { IsForever = true }; } }
        public bool IsForever { get; private set; }
    }
    /// <summary>An animation of one property of a named element; Storyboard.Begin sets it to its end value.</summary>
    public abstract class Timeline : DependencyObject
    {
        public string TargetName { get; set; }
        public string TargetProperty { get; set; }
        internal abstract object EndValue { get; }
    }
    public class DoubleAnimation : Timeline
    {
        public double? To { get; set; }
        internal override object EndValue { get { return To; } }
    }
    public class DiscreteObjectKeyFrame : DependencyObject { public object Value { get; set; } }
    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        public List<DiscreteObjectKeyFrame> KeyFrames { get; } = new List<DiscreteObjectKeyFrame>();
        internal override object EndValue { get { return KeyFrames.Count == 0 ? null : KeyFrames[KeyFrames.Count - 1].Value; } }
    }
    /// <summary>No animation runs: Begin marks it running and sets each animated property to its
    /// end value, in the page that holds it; Stop and Seek keep state the code reads back.</summary>
    public class Storyboard : DependencyObject
    {
        public bool AutoReverse { get; set; }
        public RepeatBehavior RepeatBehavior { get; set; }
        public bool IsRunning { get; private set; }
        public int BeginCount { get; private set; }
        public event EventHandler Completed;
        public List<Timeline> Children { get; } = new List<Timeline>();
        internal FrameworkElement Scope;
        /// <summary>
        /// Unlike Silverlight, Begin here never raises Completed. It writes each end value even
        /// when AutoReverse is set, where a reversed run ends at its start value. It skips an
        /// unresolved TargetName, where Silverlight throws.
        /// </summary>
        public void Begin()
        {
            IsRunning = true; BeginCount++;
            foreach (var animation in Children)
            {
                var target = Scope == null ? null : Scope.FindName(animation.TargetName);
                var property = target == null ? null : target.GetType().GetProperty(animation.TargetProperty);
                if (property != null && animation.EndValue != null) property.SetValue(target, animation.EndValue);
            }
        }
        /// <summary>
        /// Only clears IsRunning. Silverlight's Stop also returns the animated properties to their
        /// values from before Begin, while here they keep their end values.
        /// </summary>
        public void Stop() { IsRunning = false; }
        /// <summary>
        /// The offset is ignored here, whereas Silverlight moves the storyboard to that point; only
        /// AutoReverse decides IsRunning.
        /// </summary>
        public void SeekAlignedToLastTick(TimeSpan offset) { IsRunning = AutoReverse; }
    }
}

namespace System.Windows.Input
{
    public enum Key { None, Enter, Back }
    public class GestureEventArgs : RoutedEventArgs { public bool Handled { get; set; } }
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public class MouseButtonEventArgs : RoutedEventArgs { }
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);
    public class KeyEventArgs : RoutedEventArgs { public Key Key { get; set; } }
    public class ManipulationDelta { public Point Translation { get; set; } }
    public class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        public ManipulationDeltaEventArgs(double x, double y) { DeltaManipulation = new ManipulationDelta { Translation = new Point(x, y) }; }
        public ManipulationDelta DeltaManipulation { get; private set; }
    }
    public class ManipulationCompletedEventArgs : RoutedEventArgs { }
}

namespace System.Windows.Ink { internal class PlaceHolder { } }
namespace System.Windows.Documents { internal class PlaceHolder { } }
namespace System.Windows.Resources { internal class PlaceHolder { } }

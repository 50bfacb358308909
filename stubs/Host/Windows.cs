// Stand-in for the phone's Silverlight runtime (System.Windows): plain objects that keep their
// values, one UI dispatcher queue, XAML loading and output printed to the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Collections.Concurrent;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public Point(double x, double y) { X = x; Y = y; }
    }

    public struct Rect
    {
        public double X, Y, Width, Height;
        public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public class RoutedEventArgs : EventArgs { }

    public class DependencyObject
    {
        public Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }

    public class DataTemplate : DependencyObject { }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
        public bool IsHitTestVisible { get; set; } = true;
        public System.Windows.Media.Transform RenderTransform { get; set; }
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
        public event KeyEventHandler KeyDown;
        public event RoutedEventHandler GotFocus;
        /// <summary>The user's tap, as the phone raises it.</summary>
        public void PerformTap() { if (Tap != null) Tap(this, new GestureEventArgs()); if (MouseLeftButtonDown != null) MouseLeftButtonDown(this, new MouseButtonEventArgs()); if (MouseLeftButtonUp != null) MouseLeftButtonUp(this, new MouseButtonEventArgs()); }
        public void PerformDoubleTap() { if (DoubleTap != null) DoubleTap(this, new GestureEventArgs()); }
        public void PerformManipulationDelta(double x, double y) { if (ManipulationDelta != null) ManipulationDelta(this, new ManipulationDeltaEventArgs(x, y)); if (ManipulationCompleted != null) ManipulationCompleted(this, new ManipulationCompletedEventArgs()); }
        public void PerformKeyDown(Key key) { if (KeyDown != null) KeyDown(this, new KeyEventArgs { Key = key }); }
        public bool Focus() { if (GotFocus != null) GotFocus(this, new RoutedEventArgs()); return true; }
    }

    public class FrameworkElement : UIElement
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        /// <summary>
        /// ActualWidth and ActualHeight fall back to a fixed 480 by 800 when Width or Height is
        /// unset, and otherwise echo those values; in Silverlight they come from the layout pass.
        /// </summary>
        public virtual double ActualWidth { get { return double.IsNaN(Width) ? 480 : Width; } }
        public virtual double ActualHeight { get { return double.IsNaN(Height) ? 800 : Height; } }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public object DataContext { get; set; }
        public object Tag { get; set; }
        public event RoutedEventHandler Loaded;
        public object FindName(string name) { object o; return names.TryGetValue(name, out o) ? o : null; }
        internal void RegisterName(string name, object o) { names[name] = o; }
        internal void RaiseLoaded() { if (Loaded != null) Loaded(this, new RoutedEventArgs()); }
    }

    public class Application
    {
        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public UIElement RootVisual { get; set; }
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        public Application()
        {
            Current = this;
            // Theme resources that the phone itself provides.
            Resources["PhoneBackgroundColor"] = System.Windows.Media.Color.FromArgb(255, 0, 0, 0);
            Resources["PhoneForegroundColor"] = System.Windows.Media.Color.FromArgb(255, 255, 255, 255);
            Resources["PhoneAccentColor"] = System.Windows.Media.Color.FromArgb(255, 27, 161, 226);
            PhoneHost.Host.Start();
        }
        public static void LoadComponent(object component, Uri resourceLocator) { PhoneHost.XamlLoader.Load(component, resourceLocator); }
        internal bool RaiseUnhandled(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(e);
            if (UnhandledException != null) UnhandledException(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception e) { ExceptionObject = e; }
        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public static class MessageBox
    {
        /// <summary>The answer the user gives to the next message boxes; OK unless the host sets another.</summary>
        public static Queue<MessageBoxResult> NextAnswers = new Queue<MessageBoxResult>();
        public static MessageBoxResult Show(string text) { return Show(text, "", MessageBoxButton.OK); }
        /// <summary>
        /// No dialog is shown and nothing blocks. The text is printed, and the next queued answer,
        /// or OK, is returned. An OK-only box always gives OK. Silverlight's MessageBox waits for
        /// the user.
        /// </summary>
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            var answer = NextAnswers.Count > 0 ? NextAnswers.Dequeue() : MessageBoxResult.OK;
            if (button == MessageBoxButton.OK) answer = MessageBoxResult.OK;
            PhoneHost.Host.Print("MessageBox: " + (string.IsNullOrEmpty(caption) ? "" : "[" + caption + "] ") + text + " -> " + answer);
            return answer;
        }
    }
}

namespace System.Windows.Threading
{
    public class DispatcherOperation { }

    /// <summary>The one UI thread: work is queued and run in order by Run.</summary>
    public class Dispatcher
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        Thread uiThread;
        /// <summary>
        /// Queued work runs only while Run is executing, on the thread that called it, and
        /// CheckAccess is false until Run has been called. Silverlight's dispatcher runs work on
        /// its own UI thread continuously.
        /// </summary>
        public DispatcherOperation BeginInvoke(Action a) { queue.Add(a); return new DispatcherOperation(); }
        public DispatcherOperation BeginInvoke(Delegate d, params object[] args) { queue.Add(() => d.DynamicInvoke(args)); return new DispatcherOperation(); }
        public bool CheckAccess() { return Thread.CurrentThread == uiThread; }

        /// <summary>Runs queued work on the calling thread until the time is up or the app has exited.</summary>
        public void Run(TimeSpan time) { Run(() => false, time); }

        /// <summary>Runs queued work until done() is true (checked between items), the time is up or the app has exited.</summary>
        public bool Run(Func<bool> done, TimeSpan time)
        {
            uiThread = Thread.CurrentThread;
            var old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            var end = DateTime.UtcNow + time;
            try
            {
                while (!PhoneHost.Host.Exited)
                {
                    if (done()) return true;
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return false;
                    Action a;
                    if (!queue.TryTake(out a, left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50))) continue;
                    try { a(); }
                    catch (Exception e)
                    {
                        if (e is Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                        if (Application.Current == null || !Application.Current.RaiseUnhandled(e)) PhoneHost.Host.Exit(e);
                    }
                }
                return done();
            }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
        }
    }

    public class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher dispatcher;
        public DispatcherSynchronizationContext(Dispatcher d) { dispatcher = d; }
        public override void Post(SendOrPostCallback d, object state) { dispatcher.BeginInvoke(() => d(state)); }
        public override SynchronizationContext CreateCopy() { return this; }
    }
}

/*
 * Stand-in for Silverlight 5's runtime and browser host (System.Windows and the namespaces below it), which
 * can't run here: only the members that the project calls, and Raise methods through which a host raises
 * the events that the plug-in raises. InitializeComponent, which Silverlight's build generates from the
 * XAML, reads the class's own .xaml from its assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Xml.Linq;
using StbImageSharp;

namespace System.Windows
{
    public class StartupEventArgs : EventArgs
    {
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }

        public ApplicationUnhandledExceptionEventArgs(Exception exception) { ExceptionObject = exception; }
    }

    public struct Point
    {
        public double X, Y;

        public Point(double x, double y) { X = x; Y = y; }
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public UIElement RootVisual { get; set; }

        public Application() { Current = this; }

        protected void InitializeComponent() { Xaml.Load(this); }

        /// <summary>
        /// Opens "/Assembly;component/path" as that assembly's resource of that path, and any other
        /// path as a file of the application's folder.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = uriResource.OriginalString;
            int component = path.IndexOf(";component/");
            if (component < 0)
                return new StreamResourceInfo(File.OpenRead(Path.Combine(AppContext.BaseDirectory, path)));
            Stream stream = Assembly.Load(path.Substring(1, component - 1)).GetManifestResourceStream(path.Substring(component + 11));
            return stream == null ? null : new StreamResourceInfo(stream);
        }

        public void RaiseStartup() { if (Startup != null) Startup(this, new StartupEventArgs()); }
        public void RaiseExit() { if (Exit != null) Exit(this, EventArgs.Empty); }

        /// <summary>
        /// Raises UnhandledException and says whether a handler marked the exception handled.
        /// </summary>
        public bool RaiseUnhandledException(Exception exception)
        {
            ApplicationUnhandledExceptionEventArgs e = new ApplicationUnhandledExceptionEventArgs(exception);
            if (UnhandledException != null)
                UnhandledException(this, e);
            return e.Handled;
        }
    }

    public class Deployment
    {
        public static readonly Deployment Current = new Deployment();

        public readonly Dispatcher Dispatcher = new Dispatcher();
    }

    public class UIElement
    {
        public event EventHandler<KeyEventArgs> KeyDown, KeyUp;
        public event EventHandler<MouseButtonEventArgs> MouseLeftButtonDown, MouseLeftButtonUp, MouseRightButtonDown, MouseRightButtonUp;
        public event EventHandler<MouseEventArgs> MouseMove;

        public void RaiseKey(Key key, bool down) { Raise(down ? KeyDown : KeyUp, new KeyEventArgs(key)); }

        public void RaiseMouseButton(bool left, bool down, Point position)
        {
            Raise(left ? (down ? MouseLeftButtonDown : MouseLeftButtonUp) : (down ? MouseRightButtonDown : MouseRightButtonUp), new MouseButtonEventArgs(position));
        }

        public void RaiseMouseMove(Point position) { Raise(MouseMove, new MouseEventArgs(position)); }

        protected void Raise<T>(EventHandler<T> handler, T e)
        {
            if (handler != null)
                handler(this, e);
        }
    }

    public class FrameworkElement : UIElement
    {
        public event EventHandler<RoutedEventArgs> Loaded, Unloaded;

        public void RaiseLoaded(bool loaded) { Raise(loaded ? Loaded : Unloaded, new RoutedEventArgs()); }
    }

    static class Xaml
    {
        /// <summary>
        /// Creates the elements that the component's XAML names below its root and attaches the handlers
        /// that their event attributes name to the component's methods.
        /// </summary>
        internal static void Load(object component)
        {
            Type type = component.GetType();
            using (Stream stream = type.Assembly.GetManifestResourceStream(type.Name + ".xaml"))
                foreach (XElement child in XElement.Load(stream).Elements())
                    Create(component, component, child);
        }

        static void Create(object component, object parent, XElement element)
        {
            // A property element, such as Application.Resources, is no element of the tree.
            if (element.Name.LocalName.Contains("."))
                return;
            UIElement created = (UIElement)Activator.CreateInstance(typeof(Xaml).Assembly.GetType("System.Windows.Controls." + element.Name.LocalName));
            foreach (XAttribute attribute in element.Attributes())
            {
                EventInfo e = created.GetType().GetEvent(attribute.Name.LocalName);
                if (e != null)
                    e.AddEventHandler(created, Delegate.CreateDelegate(e.EventHandlerType, component, attribute.Value));
            }
            if (parent is UserControl)
                ((UserControl)parent).Content = created;
            else
                ((Grid)parent).Children.Add(created);
            foreach (XElement child in element.Elements())
                Create(component, created, child);
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public Stream Stream { get; private set; }

        public StreamResourceInfo(Stream stream) { Stream = stream; }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        readonly Queue<Action> _Queue = new Queue<Action>();

        /// <summary>
        /// Only queues the action, whereas Silverlight's BeginInvoke later runs it on the UI thread
        /// by itself, with no RunQueued call.
        /// </summary>
        public void BeginInvoke(Action action) { _Queue.Enqueue(action); }

        /// <summary>
        /// Runs what was queued, as the plug-in does between its events.
        /// </summary>
        public void RunQueued()
        {
            while (_Queue.Count > 0)
                _Queue.Dequeue()();
        }
    }
}

namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
        public UIElement Content { get; set; }

        protected void InitializeComponent() { Xaml.Load(this); }
    }

    public class Grid : FrameworkElement
    {
        public readonly List<UIElement> Children = new List<UIElement>();
    }

    public class TextBlock : FrameworkElement
    {
    }

    public class DrawingSurface : FrameworkElement
    {
        public event EventHandler<DrawEventArgs> Draw;

        public void RaiseDraw(DrawEventArgs e) { Raise(Draw, e); }
    }

    public class DrawEventArgs : EventArgs
    {
        public TimeSpan DeltaTime { get; private set; }
        public TimeSpan TotalTime { get; private set; }
        public bool Invalidated { get; private set; }

        public DrawEventArgs(TimeSpan deltaTime, TimeSpan totalTime)
        {
            DeltaTime = deltaTime;
            TotalTime = totalTime;
        }

        /// <summary>
        /// Only sets Invalidated, whereas Silverlight's InvalidateSurface asks the DrawingSurface
        /// to raise Draw again for another frame.
        /// </summary>
        public void InvalidateSurface() { Invalidated = true; }
    }
}

namespace System.Windows.Input
{
    /// <summary>
    /// Holds only four keys, where Silverlight's Key lists the whole keyboard starting from None at
    /// zero, so these numeric values differ from Silverlight's too.
    /// </summary>
    public enum Key { A, J, K, S }

    public class KeyEventArgs : EventArgs
    {
        public Key Key { get; private set; }

        public KeyEventArgs(Key key) { Key = key; }
    }

    public class MouseEventArgs : EventArgs
    {
        readonly Point _Position;

        public MouseEventArgs(Point position) { _Position = position; }

        /// <summary>
        /// Ignores relativeTo and gives the raised position as it is, whereas Silverlight gives the
        /// position relative to that element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return _Position; }
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs(Point position) : base(position)
        {
        }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static readonly HtmlWindow Window = new HtmlWindow();
    }

    public class HtmlWindow
    {
        /// <summary>
        /// Writes the script to standard error, where a browser's console would show it.
        /// </summary>
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            // Always null, whereas Silverlight runs the script in the page and returns its result.
            return null;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
        public int PixelWidth { get; private set; }
        public int PixelHeight { get; private set; }

        public void SetSource(Stream streamSource)
        {
            // Keeps only the decoded size, whereas Silverlight's BitmapImage keeps the image
            // itself for display.
            ImageResult image = ImageResult.FromStream(streamSource, ColorComponents.RedGreenBlueAlpha);
            PixelWidth = image.Width;
            PixelHeight = image.Height;
        }
    }
}

/*
 * Stand-in for the Silverlight plug-in that hosts the Demo in a browser page, which can't run here. It does
 * the plug-in's part and no more: it creates Demo.App, raises Startup and the root visual's Loaded, calls the
 * DrawingSurface's Draw at 60 frames a second in real time while the game invalidates the surface, raises
 * KeyDown and KeyUp on the root visual, runs what the Dispatcher queued, raises UnhandledException for an
 * exception that escapes a handler, and at the end raises Unloaded and Exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Graphics;
using System.Windows.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Host
{
    public class PluginHost
    {
        public static readonly TimeSpan FrameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        readonly Stopwatch _Clock = new Stopwatch();
        HashSet<Key> _Held = new HashSet<Key>();
        bool _Invalidated = true;

        public Application App { get; private set; }
        public int Frame { get; private set; }
        public GraphicsDevice Device { get { return GraphicsDeviceManager.Current.GraphicsDevice; } }

        public void Start()
        {
            App = new Demo.App();
            Run(App.RaiseStartup);
            foreach (FrameworkElement element in Elements(App.RootVisual))
                Run(() => element.RaiseLoaded(true));
            _Clock.Start();
        }

        /// <summary>
        /// Raises KeyDown and KeyUp for the keys held in this frame, then draws the frame if the game
        /// invalidated the surface in the last one; says whether it drew.
        /// </summary>
        public bool Step(params Key[] held)
        {
            foreach (Key key in held.Except(_Held))
                Run(() => App.RootVisual.RaiseKey(key, true));
            foreach (Key key in _Held.Except(held))
                Run(() => App.RootVisual.RaiseKey(key, false));
            _Held = new HashSet<Key>(held);
            if (!_Invalidated)
                return false;
            Frame++;
            Device.DrawCalls.Clear();
            DrawEventArgs e = new DrawEventArgs(FrameTime, TimeSpan.FromTicks(FrameTime.Ticks * Frame));
            foreach (DrawingSurface surface in Elements(App.RootVisual).OfType<DrawingSurface>())
                Run(() => surface.RaiseDraw(e));
            _Invalidated = e.Invalidated;
            TimeSpan wait = TimeSpan.FromTicks(FrameTime.Ticks * Frame) - _Clock.Elapsed;
            if (wait > TimeSpan.Zero)
                Thread.Sleep(wait);
            return true;
        }

        public void Stop()
        {
            foreach (FrameworkElement element in Elements(App.RootVisual))
                Run(() => element.RaiseLoaded(false));
            Run(App.RaiseExit);
        }

        /// <summary>
        /// Runs a handler as the plug-in does: an exception that escapes it is raised as UnhandledException,
        /// and thrown on if no handler handles it; then what the Dispatcher queued runs.
        /// </summary>
        public void Run(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                if (!App.RaiseUnhandledException(ex))
                    throw;
            }
            Deployment.Current.Dispatcher.RunQueued();
        }

        static IEnumerable<FrameworkElement> Elements(UIElement element)
        {
            IEnumerable<UIElement> children = element is UserControl ? new[] { ((UserControl)element).Content } : element is Grid ? ((Grid)element).Children : Enumerable.Empty<UIElement>();
            return new[] { (FrameworkElement)element }.Concat(children.SelectMany(Elements));
        }

        /// <summary>
        /// Host frames every [key script]: runs the Demo for that many frames and prints every Nth frame. The
        /// key script says which keys are held in which frames, as in "A:1-150,J:151-180,S:200".
        /// </summary>
        static void Main(string[] args)
        {
            PluginHost host = new PluginHost();
            var script = (args.Length > 2 ? args[2] : "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(token =>
            {
                string[] range = token.Split(':')[1].Split('-');
                return new { Key = Enum.Parse<Key>(token.Split(':')[0]), From = int.Parse(range[0]), To = int.Parse(range[range.Length - 1]) };
            }).ToList();
            int frames = int.Parse(args[0]), every = int.Parse(args[1]);
            Microsoft.Xna.Framework.Audio.SoundEffectInstance.Started += sound =>
                Console.WriteLine("frame {0}: sound started, {1:0.00} s", host.Frame, sound.SoundEffect.Duration.TotalSeconds);

            host.Start();
            for (int frame = 1; frame <= frames; frame++)
            {
                Key[] held = script.Where(s => s.From <= frame && frame <= s.To).Select(s => s.Key).ToArray();
                if (!host.Step(held))
                    break;
                if (frame % every == 0)
                {
                    List<DrawCall> calls = host.Device.DrawCalls;
                    Console.WriteLine("frame {0}: {1} draws, {2} primitives, keys {3}, camera {4}, player {5}", frame, calls.Count, calls.Sum(c => c.PrimitiveCount),
                        string.Concat(held), Translation(calls[0]), Translation(calls.First(c => !c.Indexed)));
                }
            }
            host.Stop();
        }

        /// <summary>
        /// The translation of the world matrix in vertex shader registers 0 to 3 when the call was made.
        /// </summary>
        static string Translation(DrawCall call)
        {
            return string.Format("({0:0.0}, {1:0.0}, {2:0.0})", call.VertexShaderConstants[12], call.VertexShaderConstants[13], call.VertexShaderConstants[14]);
        }
    }
}

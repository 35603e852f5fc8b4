/*
 * Drives the Demo through PluginHost one frame at a time with chosen keys held, and checks what
 * the game handed the recording device. Positions are read from vertex shader constants: register
 * 3 of the first draw call, the sky, serves as the camera, and registers 3 and 2 of the first
 * non-indexed call, the player, serve as its position and facing. xUnit builds a fresh instance,
 * and so a fresh started host, for each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Host;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Demo as the plug-in's stand-in runs it: positions are those that the game handed the device.
    /// </summary>
    public class DemoTests
    {
        /// <summary>
        /// About 0.7071, each component of a unit vector at 45 degrees in the XZ plane.
        /// </summary>
        static readonly float H = (float)Math.Sqrt(0.5);

        readonly PluginHost _Host = new PluginHost();

        public DemoTests() { _Host.Start(); }

        void Steps(int frames, params Key[] keys)
        {
            for (int i = 0; i < frames; i++)
                Assert.True(_Host.Step(keys));
        }

        /// <summary>
        /// Four floats a register, so register 3 is entries 12 to 14; the fourth float is dropped.
        /// </summary>
        static Vector3 Row(DrawCall call, int register)
        {
            return new Vector3(call.VertexShaderConstants[register * 4], call.VertexShaderConstants[register * 4 + 1], call.VertexShaderConstants[register * 4 + 2]);
        }

        Vector3 Camera { get { return Row(_Host.Device.DrawCalls[0], 3); } }
        Vector3 Player { get { return Row(_Host.Device.DrawCalls.First(c => !c.Indexed), 3); } }
        /// <summary>
        /// Halved so that it matches the unit vectors the tests expect.
        /// </summary>
        Vector3 Facing { get { return Row(_Host.Device.DrawCalls.First(c => !c.Indexed), 2) * 0.5f; } }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).Length() < 0.1f, "expected " + expected.X + ", " + expected.Y + ", " + expected.Z + " but was " + actual.X + ", " + actual.Y + ", " + actual.Z);
        }

        static Vector3 Turned(Vector3 v, float radians) { return Vector3.TransformNormal(v, Matrix.CreateRotationY(radians)); }

        [Fact]
        public void FirstFrameDrawsSkyPlayerEveryMapBatchAndSevenHelpLines()
        {
            Steps(1);
            var calls = _Host.Device.DrawCalls;
            // Sky, player, then the two map batches, 12 triangles each.
            Assert.Equal(new[] { true, false, true, true }, calls.Take(4).Select(c => c.Indexed));
            Assert.All(calls.Take(4), c => Assert.Equal(12, c.PrimitiveCount));
            var letters = calls.Skip(4).Select(c => ((VertexPositionTexture[])c.Vertices)[0].Position).ToList();
            Assert.Equal(118, letters.Count);
            Assert.Equal(new float[] { 8, 24, 40, 56, 72, 88, 104 }, letters.Select(p => p.Y).Distinct());
            // One frame in, the player is 100/60 units below the start height of 200.
            Near(new Vector3(-500, 200 - 100 / 60f, 500), Player);
        }

        [Fact]
        public void AWalksAlongTheFacingAndJAndKTurnThePlayerAndTheCameraWithIt()
        {
            Steps(90);
            Vector3 start = Player, offset = Camera - Player;
            Near(new Vector3(H, 0, -H), Facing);
            // 30 frames of J make a quarter turn: (H, 0, -H) turned pi/2 about Y is (-H, 0, -H),
            // and the camera's offset from the player turns with it.
            Steps(30, Key.J);
            Near(new Vector3(-H, 0, -H), Facing);
            Near(Turned(offset, MathHelper.Pi / 2), Camera - Player);
            Steps(30, Key.K);
            Near(new Vector3(H, 0, -H), Facing);
            Near(offset, Camera - Player);
            // 60 frames of A move 300 units along the facing, 5 a frame.
            Steps(60, Key.A);
            Near(start + new Vector3(H, 0, -H) * 300, Player);
        }

        [Fact]
        public void SJumpsOnceAPressAndOnlyFromTheGround()
        {
            Steps(30);
            float peak = 0;
            // The increment reads Player.Y after each frame, so peak is the highest point seen.
            for (int i = 0; i < 90; i++, peak = Math.Max(peak, Player.Y))
                Steps(1, Key.S);
            Assert.InRange(peak, 15 + 280, 15 + 300);
            Assert.Equal(15, Player.Y, 1);

            // This frame without S releases the key, so the next S is a new press.
            Steps(1);
            float second = 0;
            for (int i = 0; i < 90; i++, second = Math.Max(second, Player.Y))
                Steps(1, i < 1 || i > 5 ? new[] { Key.S } : new Key[0]);
            Assert.Equal(peak, second, 1);
            Assert.Equal(15, Player.Y, 1);
        }

        [Fact]
        public void PlayerLandsOnTheFloorAndIsStoppedByTheBoxAndTheCameraIsPushedUpOutOfIt()
        {
            Steps(30);
            Assert.Equal(15, Player.Y, 1);
            Steps(15, Key.J);
            Near(new Vector3(0, 0, -1), Facing);
            Steps(120, Key.A);
            // Unstopped, 120 frames at 5 a frame would reach z = -100; the box holds the player at
            // z = 375.
            Near(new Vector3(-500, 15, 375), Player);

            Steps(60, Key.J);
            Assert.InRange(Camera.Y, 200 - 0.01f, 201);
        }

        [Fact]
        public void CameraClosesInWhileFartherThan300Units()
        {
            Steps(20);
            float gap = (Camera - Player).Length();
            Steps(1);
            Assert.Equal(gap - 5, (Camera - Player).Length(), 1);
            Steps(60);
            gap = (Camera - Player).Length();
            Assert.InRange(gap, 295, 300);
            Steps(10);
            // Once within 300, the gap no longer shrinks.
            Assert.Equal(gap, (Camera - Player).Length(), 3);
        }

        [Fact]
        public void AFallOfMoreThan1000PlaysTheTriggerFreezesUntilItEndsAndResets()
        {
            SoundEffectInstance started = null;
            Action<SoundEffectInstance> heard = sound => started = sound;
            // Started is static, so the handler is detached in the finally block whatever the
            // outcome.
            SoundEffectInstance.Started += heard;
            try
            {
                for (int i = 0; i < 400 && started == null; i++)
                    Steps(1, Key.A);
                Assert.NotNull(started);
                Vector3 fallen = Player;
                Assert.True(fallen.Y < 15 - 1000);

                Stopwatch clock = Stopwatch.StartNew();
                while (Player.Equals(fallen))
                    Steps(1, Key.A);
                // The player stays put, with A held, for the sound's duration, less two frames of
                // slack.
                Assert.True(clock.Elapsed >= started.SoundEffect.Duration - TimeSpan.FromSeconds(2 / 60.0));
                Assert.Equal(new Vector3(-500, 200, 500), Player);
            }
            finally
            {
                SoundEffectInstance.Started -= heard;
            }
        }

        [Fact]
        public void AnUnhandledExceptionReachesThePageAsOneScriptError()
        {
            TextWriter console = Console.Error;
            StringWriter page = new StringWriter();
            // HtmlWindow.Eval here writes the script to standard error, so swapping the writer
            // captures what the page would run.
            Console.SetError(page);
            try
            {
                _Host.Run(() => { throw new InvalidOperationException("a \"quoted\" failure"); });
            }
            finally
            {
                Console.SetError(console);
            }
            string script = page.ToString().TrimEnd();
            // Double quotes become single ones and line breaks become a literal backslash and n,
            // which keeps the script on one line.
            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight Application a 'quoted' failure   at ", script);
            Assert.Contains("\\n   at Host.PluginHost.Run", script);
            Assert.DoesNotContain("\n", script);
        }

        [Fact]
        public void UnloadingTheSurfaceDisposesTheGame()
        {
            Steps(1);
            _Host.Stop();
            Assert.True(_Host.Device.VertexShader.IsDisposed);
            Assert.True(_Host.Device.PixelShader.IsDisposed);
            Assert.True(_Host.Device.Textures[0].IsDisposed);
        }
    }
}

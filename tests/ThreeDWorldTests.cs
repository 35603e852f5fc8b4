/*
 * Tests the ThreeDWorld game loop, content loading, camera, collision helpers, orientation,
 * animations, sprite batches and input. Several tests draw on the one static GraphicsDevice from
 * GraphicsDeviceManager.Current, whose recorded DrawCalls build up across tests, so checks read
 * the last call or clear the list first. TestGame lets a test supply Update and Draw as delegates,
 * and ReadMesh builds a tiny key-frame mesh in memory for the animation test.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Graphics;
using System.Windows.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using ThreeDWorld;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A game that hands its Update and Draw calls to the test.
    /// </summary>
    public class TestGame : Game
    {
        /// <summary>
        /// Both default to doing nothing, so a test sets only the one it checks.
        /// </summary>
        public Action<float, float> Updated = (e, t) => { }, Drawn = (e, t) => { };

        protected override void Update(float elapsedTime, float totalTime) { Updated(elapsedTime, totalTime); }
        protected override void Draw(float elapsedTime, float totalTime) { Drawn(elapsedTime, totalTime); }
    }

    public class ThreeDWorldTests
    {
        /// <summary>
        /// Shared by all tests here; its DrawCalls keep growing, hence the Last() and Clear() calls
        /// below.
        /// </summary>
        static readonly GraphicsDevice Device = GraphicsDeviceManager.Current.GraphicsDevice;

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(expected.X, actual.X, 3);
            Assert.Equal(expected.Y, actual.Y, 3);
            Assert.Equal(expected.Z, actual.Z, 3);
        }

        [Fact]
        public void GameUpdatesRecalculatesTheCameraDrawsInvalidatesAndDisposes()
        {
            TestGame game = new TestGame();
            Matrix viewInDraw = Matrix.Identity;
            // OnDraw must pass on the DrawEventArgs times as seconds: 0.5 elapsed and 2 in total.
            game.Updated = (elapsed, total) => { Assert.Equal(0.5f, elapsed); Assert.Equal(2f, total); game.Camera.Position = new Vector3(0, 0, 10); };
            game.Drawn = (elapsed, total) => { viewInDraw = game.Camera.View; game.SkyBox.Draw(); };
            DrawEventArgs e = new DrawEventArgs(TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(2));
            // Update moves the camera to z = 10 and Draw then sees a view translated by -10, so
            // the camera is recalculated between Update and Draw.
            game.OnDraw(e);
            Assert.True(e.Invalidated);
            Near(new Vector3(0, 0, -10), viewInDraw.Translation);

            // An ObjectDisposedException from Update must not escape OnDraw, and the surface is
            // still invalidated.
            game.Updated = (elapsed, total) => { throw new ObjectDisposedException("device"); };
            e = new DrawEventArgs(TimeSpan.Zero, TimeSpan.Zero);
            game.OnDraw(e);
            Assert.True(e.Invalidated);

            Texture2D skin = game.Content.Load<Texture2D>("Meshes/SmileySkin");
            // Disposing the game disposes the device's vertex shader and the textures its content
            // loaded.
            game.Dispose();
            Assert.True(Device.VertexShader.IsDisposed);
            Assert.True(skin.IsDisposed);
        }

        [Fact]
        public void ContentManagerLoadsEveryContentTypeOnceAndUnloads()
        {
            ContentManager content = new TestGame().Content;
            Assert.Equal(4, content.Load<TextureCube>("CubeMaps/Sky1").Size);
            Assert.Equal(new Vector2(20, 16), content.Load<SpriteFont>("Fonts/fontcourier").MeasureText("Hi"));
            foreach (string name in new[] { "LightVertex", "DualTextureVertex", "SkyVertex" })
                Assert.IsType<VertexShader>(content.Load<VertexShader>(name));
            foreach (string name in new[] { "LightPixel", "DualTexturePixel", "SkyPixel" })
                Assert.IsType<PixelShader>(content.Load<PixelShader>(name));
            Map map = content.Load<Map>("DeleD/Map1");
            Assert.Equal(2, map.BatchCount);
            Assert.True(map.BatchIsDualTextured(0));
            Assert.False(map.BatchIsDualTextured(1));
            Assert.Equal(new[] { "Floor", "Box" }, map.Primitives.Select(p => p.Name));
            Assert.Equal(19, content.Load<KeyFrameMesh>("Meshes/Smiley").KeyFrames.Length);
            Assert.Equal(TimeSpan.FromSeconds(0.5), content.Load<SoundEffect>("Sounds/Trigger").Duration);

            Texture2D skin = content.Load<Texture2D>("Meshes/SmileySkin");
            // A second load of the same name returns the cached instance.
            Assert.Same(skin, content.Load<Texture2D>("Meshes/SmileySkin"));
            Texture2D floor = content.Load<Texture2D>("DeleD/Textures/Floor");
            // Unloading by name disposes only that asset, and a later load reads a new instance.
            content.Unload("Meshes/SmileySkin");
            Assert.True(skin.IsDisposed);
            Assert.False(floor.IsDisposed);
            Assert.NotSame(skin, content.Load<Texture2D>("Meshes/SmileySkin"));
            content.Unload();
            Assert.True(floor.IsDisposed);
        }

        [Fact]
        public void CameraTransformsMovesRelativeToItsFacingAndTurns()
        {
            Camera camera = new Camera();
            camera.Position = new Vector3(0, 0, 10);
            // View moves points by -10 along Z, the opposite of the position.
            camera.CalcTransform();
            Near(new Vector3(0, 0, -10), camera.View.Translation);
            // An M34 of -1 marks a right-handed perspective projection, and M11 is M22 divided by
            // the aspect ratio.
            Assert.Equal(-1, camera.Projection.M34);
            Assert.Equal(camera.Projection.M22 / camera.AspectRatio, camera.Projection.M11, 4);

            camera.Position = Vector3.Zero;
            camera.Target = new Vector3(0, 5, 10);
            // Facing +Z with the target 5 higher, the arguments go along right (-X), world up and
            // the forward flattened onto XZ, so (1, 2, 3) gives (-1, 2, 3).
            Near(new Vector3(-1, 2, 3), camera.CalcMovementVector(1, 2, 3));
            camera.Target = new Vector3(0, 0.05f, 0);
            // A target straight above the position leaves no horizontal facing, and the whole
            // movement, up part included, comes out zero.
            Near(Vector3.Zero, camera.CalcMovementVector(1, 2, 3));

            camera.Position = new Vector3(0, 0, 10);
            camera.Target = Vector3.Zero;
            // A yaw of pi/2 swings (0, 0, 10) about the target to (10, 0, 0); a pitch of pi/2 then
            // takes it to (0, -10, 0).
            camera.RotateAroundTarget(new Vector2(MathHelper.Pi / 2, 0));
            Near(new Vector3(10, 0, 0), camera.Position);
            camera.RotateAroundTarget(new Vector2(0, MathHelper.Pi / 2));
            Near(new Vector3(0, -10, 0), camera.Position);

            camera = new Camera();
            camera.Position = new Vector3(0, 0, 10);
            camera.Target = Vector3.Zero;
            // The position stays and the facing (0, 0, -1) turns to (-1, 0, 0); the target is set
            // one unit from the position, not the former 10.
            camera.RotateAroundPosition(new Vector2(MathHelper.Pi / 2, 0));
            Near(new Vector3(-1, 0, 10), camera.Target);
            Near(new Vector3(0, 0, 10), camera.Position);
        }

        [Fact]
        public void BoundsHelperFindsTheShortestSeparationAndTransformsBoxes()
        {
            BoundingBox floor = new BoundingBox(new Vector3(-100, -50, -100), new Vector3(100, 0, 100));
            int axis;
            float direction, distance;
            // The box dips 2 below the floor's top, the shortest way out, giving axis 1 (Y),
            // direction +1 and distance 2; going out along X would take 125.
            Assert.True(BoundsHelper.Collide(new BoundingBox(new Vector3(-25, -2, -25), new Vector3(25, 28, 25)), floor, out axis, out direction, out distance));
            Assert.Equal(new object[] { 1, 1f, 2f }, new object[] { axis, direction, distance });
            // The shortest way out is 3 along +Z, past the floor's edge at 100, for a box starting
            // at 97.
            Assert.True(BoundsHelper.Collide(new BoundingBox(new Vector3(-10, -40, 97), new Vector3(10, -10, 140)), floor, out axis, out direction, out distance));
            Assert.Equal(new object[] { 2, 1f, 3f }, new object[] { axis, direction, distance });
            // The box reaches 4 past the floor's -X edge (-96 against -100), so it goes out along
            // -X.
            Assert.True(BoundsHelper.Collide(new BoundingBox(new Vector3(-140, -40, -10), new Vector3(-96, -10, 10)), floor, out axis, out direction, out distance));
            Assert.Equal(new object[] { 0, -1f, 4f }, new object[] { axis, direction, distance });
            // Starting at z = 101, past the floor's edge at 100, the box doesn't overlap.
            Assert.False(BoundsHelper.Collide(new BoundingBox(new Vector3(-10, -40, 101), new Vector3(10, -10, 140)), floor, out axis, out direction, out distance));

            BoundingBox box = new BoundingBox(new Vector3(0, 0, 0), new Vector3(1, 2, 3));
            // A quarter turn about Y maps (x, y, z) to (z, y, -x), so the box spans x 0 to 3 and z
            // -1 to 0 before moving 10 along X.
            BoundingBox turned = BoundsHelper.Transform(box, Matrix.CreateRotationY(MathHelper.Pi / 2) * Matrix.CreateTranslation(new Vector3(10, 0, 0)));
            Near(new Vector3(10, 0, -1), turned.Min);
            Near(new Vector3(13, 2, 0), turned.Max);
            // Scales by (2, 2, 2) and then offsets by (5, 5, 5): max (1, 2, 3) becomes (7, 9, 11).
            BoundingBox moved = BoundsHelper.Transform(box, new Vector3(2, 2, 2), new Vector3(5, 5, 5));
            Near(new Vector3(5, 5, 5), moved.Min);
            Near(new Vector3(7, 9, 11), moved.Max);
            Near(new Vector3(1.5f, 2.5f, 3.5f), BoundsHelper.Buffer(box, 0.5f).Max);
        }

        [Fact]
        public void OrientationFacesAndTurnsAboutTheUpAxis()
        {
            Orientation o = Orientation.Create();
            o.Position = new Vector3(1, 2, 3);
            // Forward is normalised, and right (-H, 0, -H) equals up crossed with forward: (0, 1,
            // 0) x (H, 0, -H).
            o.Forward = new Vector3(1, 0, -1);
            float h = (float)Math.Sqrt(0.5);
            Near(new Vector3(h, 0, -h), o.Forward);
            Near(new Vector3(-h, 0, -h), o.Right);
            Near(Vector3.UnitY, o.Up);
            // Rotate turns forward by pi/2 about Y onto the former right and leaves the position
            // alone.
            o.Rotate(MathHelper.Pi / 2);
            Near(new Vector3(-h, 0, -h), o.Forward);
            Near(new Vector3(1, 2, 3), o.Position);

            // With forward along Y itself, the test expects right along Z and up along X.
            o.Forward = Vector3.UnitY;
            Near(Vector3.UnitZ, o.Right);
            Near(Vector3.UnitX, o.Up);
        }

        /// <summary>
        /// A one-triangle mesh of three key frames, frame k being k + 1 units tall.
        /// </summary>
        static KeyFrameMesh ReadMesh(Game game)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            // BinaryWriter writes the reader's type name length-prefixed, ahead of the mesh data.
            w.Write("ThreeDWorld.KeyFrameMeshReader, ThreeDWorld");
            w.Write(3);
            foreach (short i in new short[] { 0, 1, 2 })
                w.Write(i);
            for (int i = 0; i < 6; i++)
                w.Write(0f);
            w.Write(3);
            for (int k = 1; k <= 3; k++)
            {
                w.Write(3);
                // The vertices are (0, 0, 0), (1, 0, 0) and (0, k, 0), so the third vertex sets
                // the frame's height.
                foreach (float f in new float[] { 0, 0, 0, 1, 0, 0, 0, k, 0 })
                    w.Write(f);
            }
            stream.Position = 0;
            return new ContentReader(game.Content, stream).ReadObject<KeyFrameMesh>();
        }

        [Fact]
        public void AnimationLoopsOrEndsAndDrawsInterpolatedFrames()
        {
            KeyFrameMesh mesh = ReadMesh(new TestGame());
            Animation animation = new Animation();
            animation.Sequence = new Sequence(0, 2, 10, true);
            // At 10 frames a second a frame lasts 0.1 s, so 0.05 s is halfway from height 1 to
            // height 2, hence 1.5.
            animation.Update(mesh, 0.05f);
            Assert.Equal(1.5f, animation.Bounds.Max.Y, 4);
            animation.Draw(mesh);
            DrawCall call = Device.DrawCalls.Last();
            Assert.False(call.Indexed);
            Assert.Equal(1, call.PrimitiveCount);
            // The drawn vertices are interpolated too: the third one sits at 1.5.
            Assert.Equal(1.5f, ((VertexPositionNormalTexture[])call.Vertices)[2].Position.Y, 4);
            animation.Update(mesh, 0.05f);
            animation.Update(mesh, 0.1f);
            Assert.Equal(3f, animation.Bounds.Max.Y, 4);
            animation.Update(mesh, 0.1f);
            // At 0.2 s the mesh reaches frame 2, height 3; at 0.3 s it wraps back to frame 0,
            // height 1, without ending.
            Assert.Equal(1f, animation.Bounds.Max.Y, 4);
            Assert.False(animation.Done);

            animation.Sequence = new Sequence(0, 2, 10, false);
            for (int i = 0; i < 2; i++)
                animation.Update(mesh, 0.1f);
            Assert.True(animation.Done);
            // Not looping, the animation ends on the last frame, height 3, and stays there.
            Assert.Equal(3f, animation.Bounds.Max.Y, 4);
            animation.Update(mesh, 0.1f);
            Assert.Equal(3f, animation.Bounds.Max.Y, 4);
        }

        [Fact]
        public void SpriteBatchDrawsTextureAndTextQuadsInScreenSpace()
        {
            TestGame game = new TestGame();
            SpriteFont font = game.Content.Load<SpriteFont>("Fonts/fontcourier");
            // The tab adds no width: "H\ti" measures the same as "Hi".
            Assert.Equal(new Vector2(20, 16), font.MeasureText("H\ti"));
            Device.DrawCalls.Clear();
            game.SpriteBatch.Begin();
            game.SpriteBatch.DrawText(font, "H\ti", new Vector2(8, 8), Vector3.One, 1);
            game.SpriteBatch.Draw(new Texture2D(Device, 4, 2, false, SurfaceFormat.Color), new Vector2(1, 1), Vector3.One, 1);
            game.SpriteBatch.End();

            VertexPositionTexture[][] quads = Device.DrawCalls.Select(c => (VertexPositionTexture[])c.Vertices).ToArray();
            // Three quads: H, i and the texture; the tab draws nothing.
            Assert.Equal(3, quads.Length);
            Near(new Vector3(8, 8, 0), quads[0][0].Position);
            // H's quad spans 10 by 16 from (8, 8), and i starts right after it at x = 18.
            Near(new Vector3(18, 24, 0), quads[0][2].Position);
            Assert.Equal(new Vector2(80 / 160f, 32 / 96f), quads[0][0].TextureCoordinate);
            Near(new Vector3(18, 8, 0), quads[1][0].Position);
            // The 4 by 2 texture at (1, 1) ends at (5, 3), so it is drawn at its pixel size.
            Near(new Vector3(5, 3, 0), quads[2][2].Position);
        }

        [Fact]
        public void SpriteAnimationStepsThroughItsSheetFacingTheCamera()
        {
            TestGame game = new TestGame();
            game.Camera.Position = new Vector3(0, 0, 10);
            Texture2D sheet = new Texture2D(Device, 4, 4, false, SurfaceFormat.Color);
            SpriteAnimation looping = new SpriteAnimation(game, sheet, 2, 2, 2, 2, 10, true) { Size = new Vector2(2, 4) };
            SpriteAnimation once = new SpriteAnimation(game, sheet, 2, 2, 2, 2, 10, false);
            Func<SpriteAnimation, VertexPositionTexture[]> draw = a => { a.Draw(); return (VertexPositionTexture[])Device.DrawCalls.Last().Vertices; };

            game.Sprite3DBatch.Begin();
            // A size of 2 by 4 centres the quad on its position, giving a first corner of (-1, -2,
            // 0) in the plane facing the camera on +Z.
            Near(new Vector3(-1, -2, 0), draw(looping)[0].Position);
            Vector2[] cells = new Vector2[5];
            // Each 0.1 s update at 10 a second moves one cell through the 2 by 2 grid, row by row,
            // and the looping one wraps to (0, 0) after four cells.
            for (int i = 0; i < 5; i++)
            {
                cells[i] = draw(looping)[1].TextureCoordinate;
                looping.Update(0.1f);
                once.Update(0.1f);
            }
            Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0.5f, 0), new Vector2(0, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0, 0) }, cells);
            // The non-looping one stops on its last cell, (0.5, 0.5).
            Assert.True(once.Done);
            Assert.Equal(new Vector2(0.5f, 0.5f), draw(once)[1].TextureCoordinate);
            game.Sprite3DBatch.End();
        }

        [Fact]
        public void InputKeepsKeyAndMouseStateFromTheElementsEvents()
        {
            UIElement element = new UIElement();
            // Input keeps static state that the element's key and mouse events feed.
            Input.SetSource(element);
            element.RaiseKey(Key.A, true);
            Assert.True(Input.IsKeyDown(Key.A));
            Assert.False(Input.IsKeyDown(Key.J));
            element.RaiseKey(Key.A, false);
            Assert.False(Input.IsKeyDown(Key.A));

            element.RaiseMouseButton(true, true, new Point());
            element.RaiseMouseButton(false, true, new Point());
            Assert.True(Input.LeftMouseDown && Input.RightMouseDown);
            element.RaiseMouseButton(true, false, new Point());
            Assert.False(Input.LeftMouseDown);
            element.RaiseMouseMove(new Point(3, 4));
            Assert.Equal(new Vector2(3, 4), Input.MousePosition);
        }
    }
}

/*
 * Runs the demo itself. Content is loaded once in the constructor. Each frame, Update reads keys,
 * applies jump and fall speed, pushes the camera and player out of map primitives, trails the
 * camera behind the player and checks for a fall, while Draw renders the sky, player, level and
 * help text. The collision pass is the only place that sets _OnGround or zeroes the vertical
 * speed. A drop of more than 1000 units below the last ground height freezes Update until the
 * trigger sound stops, and then Reset returns everything to the spawn point.
 */
namespace Demo
{
   using System.Windows.Input;
   using Microsoft.Xna.Framework;
   using Microsoft.Xna.Framework.Audio;
   using Microsoft.Xna.Framework.Graphics;
   using ThreeDWorld;

   public class Game1 : Game
   {
      private SpriteFont _Font;

      private VertexShader _LightVertex;
      private PixelShader _LightPixel;
      private VertexShader _DualTextureVertex;
      private PixelShader _DualTexturePixel;

      private Map _Map;
      private KeyFrameMesh _PlayerMesh;
      private Animation _PlayerAnimation;
      private Texture2D _PlayerSkin;
      private Orientation _PlayerOrientation;

      private SoundEffectInstance _TriggerSound;

      /// <summary>
      /// Signed vertical speed in units per second; positive values move the player up.
      /// </summary>
      private float _VerticalSpeed;
      /// <summary>
      /// Player height as last recorded while grounded; the fall check measures against it.
      /// </summary>
      private float _GroundY;
      /// <summary>
      /// Remaining jump impulse, added into _VerticalSpeed and reduced by 100 on every update.
      /// </summary>
      private float _UpForce;
      private bool _Reset;

      /// <summary>
      /// Latches a held S key, so one press gives at most one jump.
      /// </summary>
      private bool _SDown;
      private bool _OnGround;

      public Game1()
      {
         // Load resources.
         this.Load();
      }

      private void Load()
      {
         // Skybox.
         this.SkyBox.Texture = this.Content.Load<TextureCube>("CubeMaps/Sky1");

         // Font.
         _Font = this.Content.Load<SpriteFont>("Fonts/fontcourier");

         // Shaders.
         _LightVertex = this.Content.Load<VertexShader>("LightVertex");
         _LightPixel = this.Content.Load<PixelShader>("LightPixel");
         _DualTextureVertex = this.Content.Load<VertexShader>("DualTextureVertex");
         _DualTexturePixel = this.Content.Load<PixelShader>("DualTexturePixel");

         // Map.
         _Map = this.Content.Load<Map>("DeleD/Map1");

         // Player.
         _PlayerMesh = this.Content.Load<KeyFrameMesh>("Meshes/Smiley");
         _PlayerAnimation = new Animation();
         // Starts with the idle sequence; Update replaces the sequence on every frame.
         _PlayerAnimation.Sequence = new Sequence(0, 10, 6, true);
         _PlayerSkin = this.Content.Load<Texture2D>("Meshes/SmileySkin");

         // Sounds.
         _TriggerSound = this.Content.Load<SoundEffect>("Sounds/Trigger").CreateInstance();

         this.Reset();
      }

      protected override void Update(float elapsedTime, float totalTime)
      {
         // While a reset is pending, all movement is frozen, and the restart waits until the
         // trigger sound has finished playing.
         if (_Reset)
         {
            if (_TriggerSound.State == SoundState.Stopped)
            {
               this.Reset();
            }

            return;
         }

         bool walking = false;

         // A jump fires only on the press edge while grounded. _OnGround here still holds the
         // previous frame's collision result.
         if (Input.IsKeyDown(Key.S) && !_SDown && _OnGround)
         {
            _UpForce = 600;
            _SDown = true;
         }
         else if (!Input.IsKeyDown(Key.S))
         {
            _SDown = false;
         }

         if (Input.IsKeyDown(Key.J))
         {
            // Turns half a revolution per second, and the camera is given the same angle so the
            // view turns with the player.
            _PlayerOrientation.Rotate(MathHelper.Pi * elapsedTime);
            this.Camera.Rotate(0, MathHelper.Pi * elapsedTime);
            walking = true;
         }
         else if (Input.IsKeyDown(Key.K))
         {
            _PlayerOrientation.Rotate(-MathHelper.Pi * elapsedTime);
            this.Camera.Rotate(0, -MathHelper.Pi * elapsedTime);
            walking = true;
         }

         if (Input.IsKeyDown(Key.A))
         {
            // Moves 300 units per second along the player's facing.
            _PlayerOrientation.Position += _PlayerOrientation.Forward * 300.0f * elapsedTime;
            walking = true;
         }

         // Gravity.
         _VerticalSpeed = System.Math.Max(-5000.0f, _VerticalSpeed - 100.0f + _UpForce);
         _UpForce = System.Math.Max(0, _UpForce - 100.0f);
         // Rising also plays the moving animation.
         if (_VerticalSpeed > 1.0f)
         {
            walking = true;
         }

         if (walking)
         {
            _PlayerAnimation.Sequence = new Sequence(11, 18, 9, true);
         }
         else
         {
            _PlayerAnimation.Sequence = new Sequence(0, 10, 6, true);
         }

         _PlayerOrientation.Position += Vector3.UnitY * _VerticalSpeed * elapsedTime;
         // _GroundY follows the player only on frames that began grounded, so it stays at the take-off
         // height during a jump or fall.
         if (_OnGround)
         {
            _GroundY = _PlayerOrientation.Position.Y;
         }

         // Cleared before collision, so that only an upward push out of a primitive in this frame
         // marks the player as grounded.
         _OnGround = false;

         this.ResolveCameraCollision();
         this.ResolvePlayerCollision();

         // While the camera is farther than 300 units away, the gap shrinks by 300 units per
         // second. For example, a 400-unit gap with 0.02 s elapsed becomes 394. Within 300 units
         // the camera stays put.
         Vector3 offset = this.Camera.Position - _PlayerOrientation.Position;
         if (offset.Length() > 300.0f)
         {
            offset = Vector3.Normalize(offset) * (offset.Length() - 300.0f * elapsedTime);
            this.Camera.MoveTo(_PlayerOrientation.Position + offset);
         }

         this.Camera.LookAt(_PlayerOrientation.Position);

         // Once the player is more than 1000 units below _GroundY, the sound starts and the early return
         // at the top of Update waits for it to stop.
         if (_PlayerOrientation.Position.Y - _GroundY < -1000.0f)
         {
            _Reset = true;
            _TriggerSound.Play();
         }

         _PlayerAnimation.Update(_PlayerMesh, elapsedTime);             
      }               

      protected override void Draw(float elapsedTime, float totalTime)
      {
         Matrix view = this.Camera.View;
         Matrix projection = this.Camera.Projection;

         // The mesh is drawn at twice its size in the player's pose. The inverse transpose keeps
         // normals correct under that scaled transform.
         Matrix world = Matrix.CreateScale(2,2,2) * _PlayerOrientation.World;
         Matrix worldInverseTranspose = Matrix.Transpose(Matrix.Invert(world));

         // The light hangs 400 units above the player.
         Vector3 lightPosition = _PlayerOrientation.Position + Vector3.UnitY * 400;
         Vector3 ambient = new Vector3(0.25f, 0.25f, 0.25f);
         Vector3 diffuse = Vector3.One;

         // Text to be drawn.                     
         string[] text = new string[] { 
            "<<< Click to Activate >>>", "-------------------------", " ",
            "    A - Move Forward",
            "    J - Turn Left",
            "    K - Turn Right",
            "    S - Jump"
         };

         Vector2 textPosition = new Vector2(8, 8);
         
         // Clear to the back buffer.
         this.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

         // Skybox.
         this.SkyBox.Draw();

         // Draw our model.
         this.GraphicsDevice.SetVertexShader(_LightVertex);
         this.GraphicsDevice.SetPixelShader(_LightPixel);
         this.GraphicsDevice.Textures[0] = _PlayerSkin;
         // Each matrix fills four float4 registers, so world, world inverse transpose, view and
         // projection sit at 0, 4, 8 and 12. Pixel registers 0 to 2 hold the light position,
         // ambient and diffuse colours.
         this.GraphicsDevice.SetVertexShaderConstantFloat4<Matrix>(8, ref view);
         this.GraphicsDevice.SetVertexShaderConstantFloat4<Matrix>(12, ref projection);
         this.GraphicsDevice.SetPixelShaderConstantFloat4<Vector3>(0, ref lightPosition);
         this.GraphicsDevice.SetPixelShaderConstantFloat4<Vector3>(1, ref ambient);
         this.GraphicsDevice.SetPixelShaderConstantFloat4<Vector3>(2, ref diffuse);
         this.GraphicsDevice.SetVertexShaderConstantFloat4<Matrix>(0, ref world);
         this.GraphicsDevice.SetVertexShaderConstantFloat4<Matrix>(4, ref worldInverseTranspose);
         _PlayerAnimation.Draw(_PlayerMesh);

         // Draw our level.
         this.GraphicsDevice.SetVertexShader(_DualTextureVertex);
         this.GraphicsDevice.SetPixelShader(_DualTexturePixel);
         // These writes overwrite registers 0 and 4, which hold the player's matrices, so the
         // player must be drawn before the level.
         this.GraphicsDevice.SetVertexShaderConstantFloat4<Matrix>(0, ref view);
         this.GraphicsDevice.SetVertexShaderConstantFloat4<Matrix>(4, ref projection);
         for (int i = 0; i < _Map.BatchCount; ++i)
         {
            _Map.DrawBatch(i);
         }

         // Draw text.
         this.SpriteBatch.Begin();
         foreach (string line in text)
         {
            this.SpriteBatch.DrawText(_Font, line, textPosition, Vector3.Zero, 1.0f);
            // Each line is placed below the previous one by that line's measured height.
            textPosition.Y += _Font.MeasureText(line).Y;
         }
         this.SpriteBatch.End();
      }

      private void Reset()
      {
         _PlayerOrientation = Orientation.Create();
         _PlayerOrientation.Position = new Vector3(-500, 200, 500);
         _PlayerOrientation.Forward = new Vector3(1, 0, -1);

         this.Camera.MoveTo(new Vector3(-800, 500, 800));
         this.Camera.LookAt(_PlayerOrientation.Position);
         _VerticalSpeed = 0.0f;
         // Starting _GroundY at spawn height makes the fall check measure from the start point until the
         // first landing.
         _GroundY = _PlayerOrientation.Position.Y;
         _UpForce = 0.0f;
         _SDown = false;
         _Reset = false;
      }

      private void ResolveCameraCollision()
      {
         // Camera collision resolution.
         Vector3 size = new Vector3(100, 100, 100);

         // The camera's box is rebuilt for every primitive, so each test sees earlier pushes. An
         // overlap moves the camera only along Y by the reported distance, whatever axis is
         // reported.
         foreach (Primitive primitive in _Map.Primitives)
         {
            // Get camera and primitive bounds.
            BoundingBox cameraBounds = new BoundingBox(this.Camera.Position - size, this.Camera.Position + size);
            BoundingBox primitiveBounds = primitive.Bounds;

            // See if we collide with the primitive.
            int axis;
            float direction;
            float distance;
            if (BoundsHelper.Collide(cameraBounds, primitiveBounds, out axis, out direction, out distance))
            {
               this.Camera.MoveTo(this.Camera.Position + Vector3.UnitY * distance);
            }
         }

         // Re-aims the camera at the player after any push.
         this.Camera.LookAt(_PlayerOrientation.Position);
      }

      private void ResolvePlayerCollision()
      {
         // Player collision resolution.
         Vector3 size = new Vector3(25, 15, 25);

         // The player's box is 50 wide, 30 tall and 50 deep, rebuilt for every primitive, so
         // corrections build up across primitives.
         foreach (Primitive primitive in _Map.Primitives)
         {
            // Get player and primitive bounds.
            BoundingBox playerBounds = new BoundingBox(_PlayerOrientation.Position - size, _PlayerOrientation.Position + size);
            BoundingBox primitiveBounds = primitive.Bounds;

            // See if we collide with the primitive.
            int axis;
            float direction;
            float distance;
            if (BoundsHelper.Collide(playerBounds, primitiveBounds, out axis, out direction, out distance))
            {
               Vector3 position = _PlayerOrientation.Position;

               // Axis 0, 1 and 2 map to X, Y and Z, and direction gives the sign of the push.
               if (axis == 0)
               {
                  position.X += direction * distance;
               }
               else if (axis == 1)
               {
                  position.Y += direction * distance;
                  // An upward push means the player landed on top of the primitive.
                  if (direction > 0)
                  {
                     _OnGround = true;
                  }
                  // Any vertical contact, with a floor or a ceiling, cancels both the jump impulse
                  // and the vertical speed.
                  _UpForce = 0;
                  _VerticalSpeed = 0;
               }
               else
               {
                  position.Z += direction * distance;
               }

               _PlayerOrientation.Position = position;
            }
         }
      }
   }
}

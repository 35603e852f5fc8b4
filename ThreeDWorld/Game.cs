/*
 * Provides an abstract game base that creates a Camera, SpriteBatch, Sprite3DBatch, ContentManager
 * and SkyBox, passing itself to each. Every frame OnDraw runs the derived Update, recomputes the
 * camera matrices and then runs the derived Draw, so Draw sees the camera exactly as Update left
 * it. Dispose releases the batches and sky box and unloads content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xna.Framework;
using System.Windows.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace ThreeDWorld
{
    /// <summary>
    /// A base Game class that allows you to create 2D and 3D games
    /// </summary>
    public abstract class Game : IDisposable
    {
        /// <summary>
        /// The graphics device (interface to hardware graphics device)
        /// </summary>
        public GraphicsDevice GraphicsDevice { get { return GraphicsDeviceManager.Current.GraphicsDevice; } }
        public SpriteBatch SpriteBatch { get; private set; }
        public Camera Camera { get; private set; }
        public SkyBox SkyBox { get; private set; }
        public Sprite3DBatch Sprite3DBatch { get; private set; }
        public ContentManager Content { get; private set; }
        /// <summary>
        /// Constructor
        /// </summary>
        public Game()
        {
            this.Camera = new Camera();
            this.SpriteBatch = new SpriteBatch(this);
            this.Sprite3DBatch = new Sprite3DBatch(this);
            this.Content = new ContentManager(this);
            this.SkyBox = new SkyBox(this);
        }
        protected abstract void Update(float elapsedTime, float totalTime);
        protected abstract void Draw(float elapsedTime, float totalTime);
        public void OnDraw(DrawEventArgs e)
        {
            // An ObjectDisposedException ends the frame quietly instead of propagating.
            try
            {
                // The event's TimeSpans are converted to seconds for both the per-frame delta and
                // the running total.
                Update((float)e.DeltaTime.TotalSeconds, (float)e.TotalTime.TotalSeconds);
                // Recomputing here, between Update and Draw, lets Update move the camera freely
                // without calling CalcTransform itself.
                Camera.CalcTransform();
                Draw((float)e.DeltaTime.TotalSeconds, (float)e.TotalTime.TotalSeconds);
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                // Invalidating the surface requests the next draw event; because it sits in
                // finally, the loop keeps going even after an exception.
                e.InvalidateSurface();
            }
        }
        /// <summary>
        /// Releases the game's resources
        /// </summary>
        public void Dispose()
        {
            this.SpriteBatch.Dispose();
            this.Sprite3DBatch.Dispose();
            this.SkyBox.Dispose();
            this.Content.Unload();
        }
    }
}

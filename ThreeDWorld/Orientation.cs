/*
 * Treats a world matrix as an object's placement, exposing its position and basis axes and letting
 * callers aim or yaw it. Setting Forward rebuilds an orthonormal basis but leaves the translation
 * alone, and Rotate yaws about world Y through that setter.
 */
using System;
using Microsoft.Xna.Framework;

namespace ThreeDWorld
{
    public struct Orientation
    {
        public Matrix World;

        public static Orientation Create()
        {
            return new Orientation() { World = Matrix.Identity };
        }

        public Vector3 Position
        {
            get { return World.Translation; }
            set { World.Translation = value; }
        }

        public Vector3 Right
        {
            get { return World.Right; }
        }

        public Vector3 Up
        {
            get { return World.Up; }
        }

        public Vector3 Forward
        {
            // Forward is kept in the matrix's Backward (+Z) row, so reads and writes stay
            // consistent.
            get { return World.Backward; }
            set
            {
                Vector3 forward = Vector3.Normalize(value);
                Vector3 up = Vector3.UnitY;

                float dot = Vector3.Dot(forward, up);
                if (dot < -0.9999 || dot > 0.9999)
                {
                    // forward and up are parallel, use a different up
                    up = Vector3.UnitX;
                }

                // Example: forward (0,0,1) with up UnitY gives right (1,0,0), then up (0,1,0).
                Vector3 right = Vector3.Normalize(Vector3.Cross(up, forward));

                up = Vector3.Normalize(Vector3.Cross(forward, right));

                World.Right = right;
                World.Up = up;
                World.Backward = forward;
            }
        }

        public void Rotate(float upAxisRadians)
        {
            Vector3 forward = Forward;
            Matrix rotation = Matrix.CreateRotationY(upAxisRadians);
            // Going through the setter rebuilds up from world Y, so any roll is discarded.
            Forward = Vector3.TransformNormal(forward, rotation);
        }
    }
}

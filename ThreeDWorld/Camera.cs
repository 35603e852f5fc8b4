using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace ThreeDWorld
{
    /// <summary>
    /// Defines how the player looks and moves
    /// </summary>
    public class Camera
    {
        /// <summary>
        /// The eye postion of the arcball camera
        /// </summary>
        public Vector3 Position;
        /// <summary>
        /// The target point for the arcball camera to look at
        /// </summary>
        public Vector3 Target;
        /// <summary>
        /// The directino the camera is orientated
        /// </summary>
        public Vector3 Up;
        /// <summary>
        /// The camera's view matrix
        /// </summary>
        public Matrix View { get; private set; }
        /// <summary>
        /// The camera's projection matrix
        /// </summary>
        public Matrix Projection { get; private set; }
        /// <summary>
        /// Bounding frustum of the camera
        /// </summary>
        public BoundingFrustum Frustum { get; private set; }
        /// <summary>
        /// FOV value in degrees
        /// </summary>
        public float FieldOfView;
        /// <summary>
        /// Normally set to width/height
        /// </summary>
        public float AspectRatio;
        /// <summary>
        /// Closest point to the camera that will be rendered. No less than 1 please
        /// </summary>
        public float NearPlane;
        /// <summary>
        /// Farthest point from the camera that will be rendered
        /// </summary>
        public float FarPlane;
        /// <summary>
        /// Constructor
        /// </summary>
        public Camera()
        {
            Position = Vector3.Zero;
            Target = Vector3.UnitZ;
            Up = Vector3.UnitY;
            FieldOfView = 60f;
            AspectRatio = 4f / 3f;
            NearPlane = 1f;
            FarPlane = 5000f;
            CalcTransform();
        }
        /// <summary>
        /// Calcultate view and projection matrices
        /// </summary>
        public void CalcTransform()
        {
            View = Matrix.CreateLookAt(Position, Target, Vector3.Normalize(Up));
            Projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(FieldOfView), AspectRatio, NearPlane, FarPlane);
            Frustum = new BoundingFrustum(View * Projection);
        }
        /// <summary>
        /// Calculates a movement vector on the x, y and z axis in relationship to the camera's orientation
        /// </summary>
        /// <param name="xdist"></param>
        /// <param name="ydist"></param>
        /// <param name="zdist"></param>
        /// <returns></returns>
        public Vector3 CalcMovementVector(float xdist, float ydist, float zdist)
        {
            Vector3 direction = Target - Position;
            if (direction.Length() > .1)
            {
                Vector3 cameraUp = Vector3.UnitY;
                direction.Y = 0;
                direction.Normalize();
                Vector3 cameraRight = Vector3.Normalize(Vector3.Cross(direction, cameraUp));
                return (xdist * cameraRight + ydist * cameraUp + zdist * direction);
            }
            else return Vector3.Zero;
        }
        /// <summary>
        /// Rotates the camera so that it looks at a certain target
        /// </summary>
        /// <param name="target"></param>
        public void UpdateTarget(Vector3 target)
        {
            Vector3 direction = Position - Target;
            Target = target;
            Position = target + direction;
        }
        /// <summary>
        /// Moves the camera to a new position but doesn't change the position it looks at
        /// </summary>
        /// <param name="position"></param>
        public void UpdatePosition(Vector3 position)
        {
            Vector3 direction = Target - Position;
            Position = position;
            Target = position + direction;
        }
        /// <summary>
        /// Places the camera at a position
        /// </summary>
        /// <param name="position"></param>
        public void MoveTo(Vector3 position)
        {
            UpdatePosition(position);
        }
        /// <summary>
        /// Aims the camera at a point without moving it
        /// </summary>
        /// <param name="target"></param>
        public void LookAt(Vector3 target)
        {
            Target = target;
        }
        /// <summary>
        /// Turns the camera about the point it looks at, pitch about its right axis and yaw about the up axis
        /// </summary>
        /// <param name="pitch"></param>
        /// <param name="yaw"></param>
        public void Rotate(float pitch, float yaw)
        {
            RotateAroundTarget(new Vector2(yaw, pitch));
        }
        /// <summary>
        /// Rotates the camera pos around the target using arcball controls
        /// </summary>
        /// <param name="delta"></param>
        public void RotateAroundTarget(Vector2 delta)
        {
            Vector3 direction = Position - Target;
            Vector3 normalDirection = Vector3.Normalize(direction);
            Vector3 cameraUp = Vector3.Normalize(Up);
            Vector3 cameraRight = Vector3.Normalize(Vector3.Cross(normalDirection, cameraUp));
            Matrix transform = Matrix.CreateRotationY(delta.X);
            normalDirection = Vector3.TransformNormal(normalDirection, transform);
            cameraRight = Vector3.TransformNormal(cameraRight, transform);
            cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, normalDirection));
            transform = Matrix.CreateFromAxisAngle(cameraRight, -delta.Y);
            normalDirection = Vector3.TransformNormal(normalDirection, transform);
            cameraUp = Vector3.TransformNormal(cameraUp, transform);
            Position = Target + normalDirection * direction.Length();
            Up = cameraUp;
        }
        /// <summary>
        /// Rotates the camera target around the position using arcball controls
        /// </summary>
        /// <param name="delta"></param>
        public void RotateAroundPosition(Vector2 delta)
        {
            Vector3 direction = Vector3.Normalize(Target - Position);
            Vector3 cameraUp =Vector3.Normalize(Up);
            Vector3 cameraRight = Vector3.Normalize(Vector3.Cross(direction, cameraUp));
            Matrix transform = Matrix.CreateRotationY(delta.X);
            direction = Vector3.TransformNormal(direction, transform);
            cameraRight = Vector3.TransformNormal(cameraRight, transform);
            cameraUp = Vector3.Normalize(Vector3.Cross(cameraRight, direction));
            transform = Matrix.CreateFromAxisAngle(cameraRight, delta.Y);
            direction = Vector3.TransformNormal(direction, transform);
            cameraUp = Vector3.TransformNormal(cameraUp, transform);
            Target = Position + direction;
            Up = cameraUp;
        }
    }
}

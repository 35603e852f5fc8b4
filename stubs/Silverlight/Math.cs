/*
 * Stand-in for Silverlight 5's XNA math (Microsoft.Xna.Framework), which no registry serves: only the
 * types and members that the project calls. XNA's conventions (row vectors, translation in M41-M43,
 * right-handed view and projection) are the ones System.Numerics keeps, so the math is handed on to it.
 */
using System;
using System.Runtime.CompilerServices;
using SN = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;

        public static float ToRadians(float degrees) { return degrees * Pi / 180f; }
    }

    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero { get { return new Vector2(); } }

        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
        public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.X * f, a.Y * f); }
        public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.X / b.X, a.Y / b.Y); }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 One { get { return new Vector3(1, 1, 1); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }

        internal static SN.Vector3 Num(Vector3 v) { return Unsafe.As<Vector3, SN.Vector3>(ref v); }
        internal static Vector3 Xna(SN.Vector3 v) { return Unsafe.As<SN.Vector3, Vector3>(ref v); }

        public float Length() { return Num(this).Length(); }
        public void Normalize() { this = Normalize(this); }

        public static Vector3 Normalize(Vector3 v) { return Xna(SN.Vector3.Normalize(Num(v))); }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return Xna(SN.Vector3.Cross(Num(a), Num(b))); }
        public static float Dot(Vector3 a, Vector3 b) { return SN.Vector3.Dot(Num(a), Num(b)); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float amount) { return Xna(SN.Vector3.Lerp(Num(a), Num(b), amount)); }
        public static Vector3 TransformNormal(Vector3 v, Matrix m) { return Xna(SN.Vector3.TransformNormal(Num(v), Matrix.Num(m))); }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return Xna(Num(a) + Num(b)); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return Xna(Num(a) - Num(b)); }
        public static Vector3 operator *(Vector3 a, Vector3 b) { return Xna(Num(a) * Num(b)); }
        public static Vector3 operator *(Vector3 a, float f) { return Xna(Num(a) * f); }
        public static Vector3 operator *(float f, Vector3 a) { return Xna(Num(a) * f); }
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            this = Xna(new SN.Matrix4x4(m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, m41, m42, m43, m44));
        }

        internal static SN.Matrix4x4 Num(Matrix m) { return Unsafe.As<Matrix, SN.Matrix4x4>(ref m); }
        internal static Matrix Xna(SN.Matrix4x4 m) { return Unsafe.As<SN.Matrix4x4, Matrix>(ref m); }

        public static Matrix Identity { get { return Xna(SN.Matrix4x4.Identity); } }

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }
        public Vector3 Right
        {
            get { return new Vector3(M11, M12, M13); }
            set { M11 = value.X; M12 = value.Y; M13 = value.Z; }
        }
        public Vector3 Up
        {
            get { return new Vector3(M21, M22, M23); }
            set { M21 = value.X; M22 = value.Y; M23 = value.Z; }
        }
        public Vector3 Backward
        {
            get { return new Vector3(M31, M32, M33); }
            set { M31 = value.X; M32 = value.Y; M33 = value.Z; }
        }

        public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up)
        {
            return Xna(SN.Matrix4x4.CreateLookAt(Vector3.Num(position), Vector3.Num(target), Vector3.Num(up)));
        }
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float near, float far)
        {
            return Xna(SN.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, near, far));
        }
        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float near, float far)
        {
            return Xna(SN.Matrix4x4.CreateOrthographicOffCenter(left, right, bottom, top, near, far));
        }
        public static Matrix CreateRotationY(float radians) { return Xna(SN.Matrix4x4.CreateRotationY(radians)); }
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle) { return Xna(SN.Matrix4x4.CreateFromAxisAngle(Vector3.Num(axis), angle)); }
        public static Matrix CreateScale(float x, float y, float z) { return Xna(SN.Matrix4x4.CreateScale(x, y, z)); }
        public static Matrix CreateTranslation(Vector3 position) { return Xna(SN.Matrix4x4.CreateTranslation(Vector3.Num(position))); }
        public static Matrix Transpose(Matrix m) { return Xna(SN.Matrix4x4.Transpose(Num(m))); }
        public static Matrix Invert(Matrix m)
        {
            SN.Matrix4x4 result;
            SN.Matrix4x4.Invert(Num(m), out result);
            return Xna(result);
        }

        public static Matrix operator *(Matrix a, Matrix b) { return Xna(Num(a) * Num(b)); }
    }

    public struct BoundingBox
    {
        public Vector3 Min, Max;

        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }

        public static BoundingBox CreateFromPoints(Vector3[] points)
        {
            BoundingBox box = new BoundingBox(points[0], points[0]);
            foreach (Vector3 p in points)
            {
                box.Min = Vector3.Xna(SN.Vector3.Min(Vector3.Num(box.Min), Vector3.Num(p)));
                box.Max = Vector3.Xna(SN.Vector3.Max(Vector3.Num(box.Max), Vector3.Num(p)));
            }
            return box;
        }
    }

    public class BoundingFrustum
    {
        /// <summary>
        /// The matrix is ignored here, where XNA builds the frustum's six planes from it.
        /// </summary>
        public BoundingFrustum(Matrix value)
        {
        }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }

    public struct Color
    {
        /// <summary>
        /// This Color has no components, so Black carries no value, unlike XNA's opaque black.
        /// </summary>
        public static Color Black { get { return new Color(); } }
    }
}

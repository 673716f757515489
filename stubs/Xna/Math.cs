// Stand-in for the XNA framework: the maths types, with XNA's conventions (row vectors, A * B applies A first).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>Which player a device belongs to.</summary>
    public enum PlayerIndex
    {
        /// <summary>
        /// Only player One is defined in this stub, whereas XNA's PlayerIndex also has Two, Three
        /// and Four, so the four-slot GamePad array is reached only at index 0.
        /// </summary>
        One
    }

    /// <summary>Scalar helpers.</summary>
    public static class MathHelper
    {
        /// <summary>Linear interpolation from value1 to value2 by amount.</summary>
        public static float Lerp(float value1, float value2, float amount)
        {
            return value1 + (value2 - value1) * amount;
        }
    }

    /// <summary>A two-component vector.</summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float value) { this.X = value; this.Y = value; }
        public Vector2(float x, float y) { this.X = x; this.Y = y; }

        public static Vector2 Zero { get { return new Vector2(0f); } }
        public static Vector2 One { get { return new Vector2(1f); } }
        public static Vector2 UnitX { get { return new Vector2(1f, 0f); } }
        public static Vector2 UnitY { get { return new Vector2(0f, 1f); } }

        public float Length() { return (float)Math.Sqrt(this.LengthSquared()); }
        public float LengthSquared() { return this.X * this.X + this.Y * this.Y; }

        public static float Dot(Vector2 value1, Vector2 value2) { return value1.X * value2.X + value1.Y * value2.Y; }
        public static Vector2 Min(Vector2 value1, Vector2 value2) { return new Vector2(Math.Min(value1.X, value2.X), Math.Min(value1.Y, value2.Y)); }
        public static Vector2 Max(Vector2 value1, Vector2 value2) { return new Vector2(Math.Max(value1.X, value2.X), Math.Max(value1.Y, value2.Y)); }

        /// <summary>Cubic interpolation; amount is clamped to 0..1 and the ends are exact.</summary>
        public static Vector2 SmoothStep(Vector2 value1, Vector2 value2, float amount)
        {
            amount = Math.Max(0f, Math.Min(1f, amount));
            if (amount == 0f) return value1;
            if (amount == 1f) return value2;
            float t = amount * amount * (3f - 2f * amount);
            return value1 + (value2 - value1) * t;
        }

        public static Vector2 Transform(Vector2 position, Matrix matrix)
        {
            return new Vector2(
                position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M41,
                position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M42);
        }

        public static void Transform(ref Vector2 position, ref Matrix matrix, out Vector2 result)
        {
            result = Transform(position, matrix);
        }

        /// <summary>Transforms a direction: the matrix without its translation.</summary>
        public static Vector2 TransformNormal(Vector2 normal, Matrix matrix)
        {
            return new Vector2(
                normal.X * matrix.M11 + normal.Y * matrix.M21,
                normal.X * matrix.M12 + normal.Y * matrix.M22);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.X / b.X, a.Y / b.Y); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.X / d, a.Y / d); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return this.X.GetHashCode() ^ (this.Y.GetHashCode() * 397); }
    }

    /// <summary>A three-component vector.</summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z) { this.X = x; this.Y = y; this.Z = z; }
        public Vector3(Vector2 value, float z) { this.X = value.X; this.Y = value.Y; this.Z = z; }

        public static Vector3 Zero { get { return new Vector3(0f, 0f, 0f); } }
    }

    /// <summary>A four-component vector.</summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w) { this.X = x; this.Y = y; this.Z = z; this.W = w; }
        public Vector4(Vector3 value, float w) { this.X = value.X; this.Y = value.Y; this.Z = value.Z; this.W = w; }
    }

    /// <summary>A rotation; only the identity is named.</summary>
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public static Quaternion Identity { get { return new Quaternion { W = 1f }; } }
    }

    /// <summary>An integer point.</summary>
    public struct Point
    {
        public int X;
        public int Y;

        public Point(int x, int y) { this.X = x; this.Y = y; }

        public static Point Zero { get { return new Point(0, 0); } }
    }

    /// <summary>An integer rectangle: Right = X + Width, Bottom = Y + Height.</summary>
    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height) { this.X = x; this.Y = y; this.Width = width; this.Height = height; }

        public static Rectangle Empty { get { return new Rectangle(); } }

        public int Left { get { return this.X; } }
        public int Right { get { return this.X + this.Width; } }
        public int Top { get { return this.Y; } }
        public int Bottom { get { return this.Y + this.Height; } }

        /// <summary>True when the two overlap; touching edges do not intersect.</summary>
        public bool Intersects(Rectangle value)
        {
            return value.Left < this.Right && this.Left < value.Right && value.Top < this.Bottom && this.Top < value.Bottom;
        }

        public void Offset(int offsetX, int offsetY)
        {
            this.X += offsetX;
            this.Y += offsetY;
        }
    }

    /// <summary>A 4x4 matrix for row vectors.</summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity
        {
            get { return new Matrix { M11 = 1f, M22 = 1f, M33 = 1f, M44 = 1f }; }
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            Matrix m = Identity;
            m.M41 = position.X;
            m.M42 = position.Y;
            m.M43 = position.Z;
            return m;
        }

        public static Matrix CreateScale(Vector3 scales)
        {
            return new Matrix { M11 = scales.X, M22 = scales.Y, M33 = scales.Z, M44 = 1f };
        }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians);
            float s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M11 = c;
            m.M12 = s;
            m.M21 = -s;
            m.M22 = c;
            return m;
        }

        private float[] toArray()
        {
            return new float[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        }

        private static Matrix fromArray(float[] a)
        {
            return new Matrix
            {
                M11 = a[0], M12 = a[1], M13 = a[2], M14 = a[3],
                M21 = a[4], M22 = a[5], M23 = a[6], M24 = a[7],
                M31 = a[8], M32 = a[9], M33 = a[10], M34 = a[11],
                M41 = a[12], M42 = a[13], M43 = a[14], M44 = a[15]
            };
        }

        /// <summary>The inverse, by Gauss-Jordan elimination with partial pivoting.</summary>
        public static Matrix Invert(Matrix matrix)
        {
            float[] a = matrix.toArray();
            float[] inv = Identity.toArray();
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                {
                    if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col])) pivot = row;
                }
                for (int k = 0; k < 4; k++)
                {
                    float t = a[col * 4 + k]; a[col * 4 + k] = a[pivot * 4 + k]; a[pivot * 4 + k] = t;
                    t = inv[col * 4 + k]; inv[col * 4 + k] = inv[pivot * 4 + k]; inv[pivot * 4 + k] = t;
                }
                float d = a[col * 4 + col];
                for (int k = 0; k < 4; k++)
                {
                    a[col * 4 + k] /= d;
                    inv[col * 4 + k] /= d;
                }
                for (int row = 0; row < 4; row++)
                {
                    if (row == col) continue;
                    float f = a[row * 4 + col];
                    for (int k = 0; k < 4; k++)
                    {
                        a[row * 4 + k] -= f * a[col * 4 + k];
                        inv[row * 4 + k] -= f * inv[col * 4 + k];
                    }
                }
            }
            return fromArray(inv);
        }

        /// <summary>Splits the matrix into scale, rotation and translation; false when a scale is zero.</summary>
        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            translation = new Vector3(M41, M42, M43);
            scale = new Vector3(
                (float)Math.Sqrt(M11 * M11 + M12 * M12 + M13 * M13),
                (float)Math.Sqrt(M21 * M21 + M22 * M22 + M23 * M23),
                (float)Math.Sqrt(M31 * M31 + M32 * M32 + M33 * M33));
            if (scale.X == 0f || scale.Y == 0f || scale.Z == 0f)
            {
                rotation = Quaternion.Identity;
                return false;
            }

            float r11 = M11 / scale.X, r12 = M12 / scale.X, r13 = M13 / scale.X;
            float r21 = M21 / scale.Y, r22 = M22 / scale.Y, r23 = M23 / scale.Y;
            float r31 = M31 / scale.Z, r32 = M32 / scale.Z, r33 = M33 / scale.Z;
            float trace = r11 + r22 + r33;
            Quaternion q = new Quaternion();
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                q.W = 0.25f * s;
                q.X = (r23 - r32) / s;
                q.Y = (r31 - r13) / s;
                q.Z = (r12 - r21) / s;
            }
            else if (r11 > r22 && r11 > r33)
            {
                float s = (float)Math.Sqrt(1f + r11 - r22 - r33) * 2f;
                q.W = (r23 - r32) / s;
                q.X = 0.25f * s;
                q.Y = (r12 + r21) / s;
                q.Z = (r13 + r31) / s;
            }
            else if (r22 > r33)
            {
                float s = (float)Math.Sqrt(1f + r22 - r11 - r33) * 2f;
                q.W = (r31 - r13) / s;
                q.X = (r12 + r21) / s;
                q.Y = 0.25f * s;
                q.Z = (r23 + r32) / s;
            }
            else
            {
                float s = (float)Math.Sqrt(1f + r33 - r11 - r22) * 2f;
                q.W = (r12 - r21) / s;
                q.X = (r13 + r31) / s;
                q.Y = (r23 + r32) / s;
                q.Z = 0.25f * s;
            }
            rotation = q;
            return true;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            float[] x = a.toArray();
            float[] y = b.toArray();
            float[] r = new float[16];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++) sum += x[i * 4 + k] * y[k * 4 + j];
                    r[i * 4 + j] = sum;
                }
            }
            return fromArray(r);
        }
    }

    /// <summary>An RGBA colour of four bytes.</summary>
    public struct Color
    {
        private byte r, g, b, a;

        public Color(int r, int g, int b) : this(r, g, b, 255) { }

        /// <summary>Each component is clamped to 0..255.</summary>
        public Color(int r, int g, int b, int alpha)
        {
            this.r = clampByte(r);
            this.g = clampByte(g);
            this.b = clampByte(b);
            this.a = clampByte(alpha);
        }

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        /// <summary>Each component is scaled from 0..1 to 0..255, rounded and clamped.</summary>
        public Color(float r, float g, float b, float alpha)
            : this(scale(r), scale(g), scale(b), scale(alpha)) { }

        public Color(Vector3 vector) : this(vector.X, vector.Y, vector.Z) { }
        public Color(Vector4 vector) : this(vector.X, vector.Y, vector.Z, vector.W) { }

        private static byte clampByte(int value) { return (byte)Math.Max(0, Math.Min(255, value)); }
        private static int scale(float value) { return (int)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255f); }

        public byte R { get { return this.r; } set { this.r = value; } }
        public byte G { get { return this.g; } set { this.g = value; } }
        public byte B { get { return this.b; } set { this.b = value; } }
        public byte A { get { return this.a; } set { this.a = value; } }

        public Vector3 ToVector3() { return new Vector3(this.r / 255f, this.g / 255f, this.b / 255f); }
        public Vector4 ToVector4() { return new Vector4(this.r / 255f, this.g / 255f, this.b / 255f, this.a / 255f); }

        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color DarkGray { get { return new Color(169, 169, 169); } }
        public static Color DimGray { get { return new Color(105, 105, 105); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color LightGray { get { return new Color(211, 211, 211); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Transparent { get { return new Color(0, 0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color WhiteSmoke { get { return new Color(245, 245, 245); } }

    }
}

/*
 * Static 2D math helpers for angle and vector conversion, a Gaussian weight, fraction reduction
 * and polar coordinates, with the PolarCoordinate struct they produce and consume; angles are
 * radians from the positive X axis.
 */
using System;
using Microsoft.Xna.Framework;
using FlexNA.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Framework
{
    public static class MathHelperEx
    {
        public static float GetAngleFromVector(Vector2 vector)
        {
            // Atan2 returns -π to π; (0, 1) gives π/2 and the zero vector gives 0.
            return (float)Math.Atan2(vector.Y, vector.X);
        }

        public static Vector2 GetVectorFromAngle(float angle)
        {
            // A unit vector; for a unit-length input this undoes GetAngleFromVector.
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public static float ComputeGaussian(float point, float radius)
        {
            // Normal density with mean 0 and standard deviation radius; point 0 with radius 1
            // gives about 0.399.
            return (float)((1.0 / (Math.Sqrt(2.0 * Math.PI) * radius)) * Math.Exp(-(point * point) / (2 * radius * radius)));
        }

        public static int GCD(int a, int b)
        {
            // Euclid's remainder loop: GCD(12, 18) runs (18, 12), (12, 6), (6, 0) and returns 6.
            while (b != 0)
            {
                int temp = b;
                b = a % b;
                a = temp;
            }
            return a;
        }

        public static void ReduceFraction(int numerator, int denominator, out int num_result, out int den_result)
        {
            // Ensure positive denominator.
            if (denominator < 0)
            {
                // The sign moves to the numerator so the result's denominator is positive: (3, -6)
                // becomes (-3, 6), the GCD is 3, and the result is (-1, 2).
                denominator = -denominator;
                numerator = -numerator;
            }

            // Create integers with with reduced values.
            int gcd = GCD(Math.Abs(numerator), denominator);
            numerator /= gcd;
            denominator /= gcd;
            num_result = numerator;
            den_result = denominator;
        }

        public static Vector2 PolarToVector2(PolarCoordinate coord)
        {
            return new Vector2((float)Math.Cos(coord.Angle) * coord.Radius, (float)Math.Sin(coord.Angle) * coord.Radius);
        }

        public static PolarCoordinate Vector2ToPolar(Vector2 point, bool invertYaxis = false, bool invertXaxis = false, float angleOffset = 0f)
        {
            // Invert side to display a different quadrant in standard coordinate systems.

            if (invertXaxis)
            {
                point.X = -point.X;
            }

            if (invertYaxis)
            {
                point.Y = -point.Y;
            }
           
            // Axis flips are applied first, and the offset is subtracted after Atan2 without
            // wrapping, so the angle can leave -π to π: (-1, 0) with offset -π/2 gives 3π/2.
            float angle = (float)Math.Atan2(point.Y, point.X) - angleOffset;
            float radius = (float)Math.Sqrt((point.X * point.X) +  (point.Y * point.Y));
 
            return new PolarCoordinate(angle, radius);
        }

    }

    public struct PolarCoordinate
    {
        public float Angle;
        public float Radius;

        public PolarCoordinate(float angle, float radius)
        {
            Angle = angle;
            Radius = radius;
        }
    }

}

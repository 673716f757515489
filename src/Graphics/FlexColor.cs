using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace FlexNA.Framework.Graphics
{
    /// <summary>
    /// Represents the RGBA components of a color.  Each color component
    /// can be retrieved/specified either as an int or float, or the entire
    /// color can be retrieved/specified as an XNA.Framework.Color or Vector4.
    /// </summary>
    public class FlexColor
    {
        #region Properties

        /// <summary>
        /// The single stored XNA Color is the only state; every float and int property reads and
        /// rewrites it, so each component is held as a byte and a float written in is rounded to
        /// the nearest of 256 steps.
        /// </summary>
        private Color color;

        /// <summary>
        /// Gets or sets the red component of the color as a float value from 0.0f to 1.0f.
        /// </summary>
        public float R_Float
        {
            get
            {
                return color.ToVector4().X;
            }
            set
            {
                // Each float setter rebuilds the whole Color from a Vector4, so the other three
                // components pass through a float round trip; a byte value maps back to the same
                // byte, so they are kept unchanged.
                color = new Color(new Vector4(value, color.ToVector4().Y, color.ToVector4().Z, color.ToVector4().W));
            }
        }

        /// <summary>
        /// Gets or sets the green component of the color as a float value from 0.0f to 1.0f.
        /// </summary>
        public float G_Float
        {
            get
            {
                return color.ToVector4().Y;
            }
            set
            {
                color = new Color(new Vector4(color.ToVector4().X, value, color.ToVector4().Z, color.ToVector4().W));
            }
        }

        /// <summary>
        /// Gets or sets the blue component of the color as a float value from 0.0f to 1.0f.
        /// </summary>
        public float B_Float
        {
            get
            {
                return color.ToVector4().Z;
            }
            set
            {
                color = new Color(new Vector4(color.ToVector4().X, color.ToVector4().Y, value, color.ToVector4().W));
            }
        }

        /// <summary>
        /// Gets or sets the alpha component of the color as a float value from 0.0f to 1.0f.
        /// </summary>
        public float A_Float
        {
            get
            {
                return color.ToVector4().W;
            }
            set
            {
                color = new Color(new Vector4(color.ToVector4().X, color.ToVector4().Y, color.ToVector4().Z, value));
            }
        }

        /// <summary>
        /// Gets or sets the red component of the color as an integer value from 0 to 255.
        /// </summary>
        public int R_Int
        {
            get
            {
                return color.R;
            }
            set
            {
                // The int Color constructor clamps to 0..255, so writing 300 stores 255 and
                // writing -5 stores 0.
                color = new Color(value, color.G, color.B, color.A);
            }
        }

        /// <summary>
        /// Gets or sets the green component of the color as an integer value from 0 to 255.
        /// </summary>
        public int G_Int
        {
            get
            {
                return color.G;
            }
            set
            {
                color = new Color(color.R, value, color.B, color.A);
            }
        }

        /// <summary>
        /// Gets or sets the blue component of the color as as integer value from 0 to 255.
        /// </summary>
        public int B_Int
        {
            get
            {
                return color.B;
            }
            set
            {
                color = new Color(color.R, color.G, value, color.A);
            }
        }

        /// <summary>
        /// Gets or sets the alpha component of the color as an integer value from 0 to 255.
        /// </summary>
        public int A_Int
        {
            get
            {
                return color.A;
            }
            set
            {
                color = new Color(color.R, color.G, color.B, value);
            }
        }

        /// <summary>
        /// Gets or sets the color as an XNA.Framework.Color.
        /// </summary>
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        /// <summary>
        /// Gets or sets the color as an XNA.Framework.Vector4, where X == R (red), Y == G (green), Z == B (blue), and W == A (alpha)
        /// </summary>
        public Vector4 Vector4
        {
            get
            {
                return color.ToVector4();
            }
            set
            {
                // XNA clamps each Vector4 component to 0..1 when packing, so out-of-range values
                // saturate instead of wrapping.
                color = new Color(value);
            }
        }

        /// <summary>
        /// Gets or sets the color as an XNA.Framework.Vector3, where X == R (red), Y == G (green), and Z == B (blue)
        /// </summary>
        public Vector3 Vector3
        {
            get
            {
                return color.ToVector3();
            }
            set
            {
                // Building from a Vector3 gives full alpha (255), so the old alpha is dropped, not
                // kept.
                color = new Color(value);
            }
        }

        #endregion

        #region Public Interface
        /// <summary>
        /// Gets the color as an XNA.Framework.Vector3, where X == R (red), Y == G (green), and Z == B (blue)
        /// </summary>
        /// <returns>An XNA.Framework.Vector3 instance describing the color's RGB color components.</returns>
        public Vector3 ToVector3()
        {
            return color.ToVector3();
        }

        /// <summary>
        /// Gets the color as an XNA.Framework.Vector4, where X == R (red), Y == G (green), Z == B (blue), and W == A (alpha)
        /// </summary>
        /// <returns>An XNA.Framework.Vector4 instance describing the color's RGBA color components.</returns>
        public Vector4 ToVector4()
        {
            return color.ToVector4();
        }

        #endregion

        #region Cast Operators

        /// <summary>
        /// Casts a Color instance to a FlexColor instance.
        /// </summary>
        /// <param name="color">The Color instance to cast to a FlexColor instance.</param>
        /// <returns>A FlexColor instance representing the Color instance.</returns>
        public static implicit operator FlexColor(Color color)
        {
            // Building from ToVector4 goes through the Vector4 constructor, which packs the values
            // back into the same bytes.
            return new FlexColor(color.ToVector4());
        }

        /// <summary>
        /// Casts a FlexColor instance to a Color instance.
        /// </summary>
        /// <param name="flexColor">
        /// The FlexColor instance to cast to a Color instance.
        /// If null, an exception is thrown.
        /// </param>
        /// <returns>A Color instance representing the FlexColor instance.</returns>
        /// <exception cref="System.ArgumentException">
        /// Thrown if <paramref name="flexColor"/> is null.
        /// </exception>
        public static implicit operator Color(FlexColor flexColor)
        {
            // Color is a struct and cannot hold null, so the conversion throws instead of
            // returning a default colour.
            if (flexColor == null)
            {
                throw new System.ArgumentException(
                    "Error creating Color object.  The argument 'flexColor' cannot be null.");
            }
            return flexColor.Color;
        }

        #endregion

        #region Operator Overrides

        /// <summary>
        /// Int arithmetic is clamped by the Color constructor, so 10 - 20 gives 0 rather than
        /// wrapping to 246.
        /// </summary>
        public static FlexColor operator -(FlexColor a, FlexColor b)
        {
            return new FlexColor(
                a.R_Int - b.R_Int,
                a.G_Int - b.G_Int,
                a.B_Int - b.B_Int,
                a.A_Int - b.A_Int);
        }

        /// <summary>
        /// The float offset applies to alpha as well, so subtracting 0.5f from opaque white gives a
        /// half-transparent grey.
        /// </summary>
        public static FlexColor operator -(FlexColor a, float b)
        {
            return new FlexColor(
                a.R_Float - b,
                a.G_Float - b,
                a.B_Float - b,
                a.A_Float - b);
        }

        /// <summary>
        /// The integer offset changes alpha too, and each result is clamped to 0..255.
        /// </summary>
        public static FlexColor operator -(FlexColor a, int b)
        {
            return new FlexColor(
                a.R_Int - b,
                a.G_Int - b,
                a.B_Int - b,
                a.A_Int - b);
        }

        /// <summary>
        /// Sums over 255 saturate, so 200 + 100 gives 255 in that channel.
        /// </summary>
        public static FlexColor operator +(FlexColor a, FlexColor b)
        {
            return new FlexColor(
                a.R_Int + b.R_Int,
                a.G_Int + b.G_Int,
                a.B_Int + b.B_Int,
                a.A_Int + b.A_Int);
        }

        public static FlexColor operator +(FlexColor a, float b)
        {
            return new FlexColor(
                a.R_Float + b,
                a.G_Float + b,
                a.B_Float + b,
                a.A_Float + b);
        }

        public static FlexColor operator +(FlexColor a, int b)
        {
            return new FlexColor(
                a.R_Int + b,
                a.G_Int + b,
                a.B_Int + b,
                a.A_Int + b);
        }

        /// <summary>
        /// Component-wise float product is a modulate: multiplying by white (1,1,1,1) returns the
        /// same colour.
        /// </summary>
        public static FlexColor operator *(FlexColor a, FlexColor b)
        {
            return new FlexColor(
                a.R_Float * b.R_Float,
                a.G_Float * b.G_Float,
                a.B_Float * b.B_Float,
                a.A_Float * b.A_Float);
        }

        /// <summary>
        /// Scaling also multiplies alpha; a factor above 1 saturates at 1.0f.
        /// </summary>
        public static FlexColor operator *(FlexColor a, float b)
        {
            return new FlexColor(
                a.R_Float * b,
                a.G_Float * b,
                a.B_Float * b,
                a.A_Float * b);
        }

        /// <summary>
        /// Integer division: any zero component in b throws DivideByZeroException, and results
        /// truncate, e.g. 200 / 3 gives 66.
        /// </summary>
        public static FlexColor operator /(FlexColor a, FlexColor b)
        {
            return new FlexColor(
                a.R_Int / b.R_Int,
                a.G_Int / b.G_Int,
                a.B_Int / b.B_Int,
                a.A_Int / b.A_Int);
        }

        /// <summary>
        /// These mutate and return the operand itself, so the variable and any other reference to
        /// the same instance all see the change; each channel clamps at 255.
        /// </summary>
        public static FlexColor operator ++(FlexColor a)
        {
            a.A_Int += 1;
            a.R_Int += 1;
            a.G_Int += 1;
            a.B_Int += 1;
            return a;
        }

        /// <summary>
        /// Like ++, this changes the instance in place; components already at 0 stay at 0.
        /// </summary>
        public static FlexColor operator --(FlexColor a)
        {
            a.A_Int -= 1;
            a.R_Int -= 1;
            a.G_Int -= 1;
            a.B_Int -= 1;
            return a;
        }

        public static FlexColor operator -(FlexColor a)
        {
            // Copy first so negation, unlike ++ and --, leaves the operand unchanged. Alpha is
            // inverted too, so opaque black (0,0,0,255) becomes transparent white (255,255,255,0).
            a = new FlexColor(a);
            a.A_Int = 255 - a.A_Int;
            a.R_Int = 255 - a.R_Int;
            a.G_Int = 255 - a.G_Int;
            a.B_Int = 255 - a.B_Int;
            return a;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new FlexColor instance.
        /// </summary>
        public FlexColor()
        {
            this.color = new Color();
        }

        /// <summary>
        /// Creates a new FlexColor instance from an XNA.Framework.Color.
        /// </summary>
        /// <param name="color">
        /// The XNA.Framework.Color instance from which the values of
        /// this FlexColor instance will be derived.
        /// </param>
        public FlexColor(Color color)
        {
            // Uses the property setter, which stores a copy built from the argument's Vector4; the
            // result is equal to the argument.
            this.Color = new Color(color.ToVector4());
        }

        /// <summary>
        /// Creates a new FlexColor instance from an existing FlexColor instance.
        /// </summary>
        /// <param name="flexColor">
        /// The FlexColor instance from which the values of this new instance
        /// will be copied.
        /// </param>
        public FlexColor(FlexColor flexColor)
        {
            this.color = new Color(flexColor.color.ToVector4());
        }

        /// <summary>
        /// Creates a new FlexColor instance from an XNA.Framework.Color, with an alpha value of a.
        /// </summary>
        /// <param name="color">
        /// The XNA.Framework.Color instance from which the values of the new instance will be derived.
        /// </param>
        /// <param name="a">
        /// The alpha component of the new instance.
        /// </param>
        public FlexColor(Color color, int a)
        {
            // Only alpha is replaced, and it is clamped to 0..255 like the other int overloads.
            this.color = new Color(color.R, color.G, color.B, a);
        }

        /// <summary>
        /// Creates a new FlexColor from an XNA.Framework.Color, with an alpha value of a.
        /// </summary>
        /// <param name="color">
        /// The XNA.Framework.Color instance from which the RGB components of the new instance will be derived.
        /// </param>
        /// <param name="a">
        /// The value of the alpha component of the new instance.
        /// </param>
        public FlexColor(Color color, float a)
        {
            // The RGB part is taken from ToVector3, so the byte values are kept and only alpha
            // comes from the 0..1 float.
            this.color = new Color(new Vector4(color.ToVector3(), a));
        }

        /// <summary>
        /// Creates a new FlexColor instance with the specified integer RGB components.
        /// </summary>
        /// <param name="r">The red component of the new instance.</param>
        /// <param name="g">The green component of the new instance.</param>
        /// <param name="b">The blue component of the new instance.</param>
        public FlexColor(int r, int g, int b)
        {
            // The three-component overloads give full alpha.
            this.color = new Color(r, g, b);
        }

        /// <summary>
        /// Creates a new FlexColor instance with the specified float RGB components.
        /// </summary>
        /// <param name="r">The red component of the new instance.</param>
        /// <param name="g">The green component of the new instance.</param>
        /// <param name="b">The blue component of the new instance.</param>
        public FlexColor(float r, float g, float b)
        {
            this.color = new Color(r, g, b);
        }

        /// <summary>
        /// Creates a new FlexColor instance with the specified integer RGBA components.
        /// </summary>
        /// <param name="r">The red component of the new instance.</param>
        /// <param name="g">The green component of the new instance.</param>
        /// <param name="b">The blue component of the new instance.</param>
        /// <param name="a">The alpha component of the new instance.</param>
        public FlexColor(int r, int g, int b, int a)
        {
            this.color = new Color(r, g, b, a);
        }

        /// <summary>
        /// Creates a new FlexColor instance with the specified float RGBA components.
        /// </summary>
        /// <param name="r">The red component of the new instance.</param>
        /// <param name="g">The green component of the new instance.</param>
        /// <param name="b">The blue component of the new instance.</param>
        /// <param name="a">The alpha component of the new instance.</param>
        public FlexColor(float r, float g, float b, float a)
        {
            this.color = new Color(r, g, b, a);
        }

        /// <summary>
        /// Creates a new FlexColor instance from a Vector3 representing RGB color components.
        /// </summary>
        /// <param name="color">
        /// A Vector3 instance representing RGB color components.
        /// X == R (red), Y == G (green), and Z == B (blue)
        /// </param>
        public FlexColor(Vector3 color)
        {
            this.color = new Color(color);
        }

        /// <summary>
        /// Creates a new FlexColor instance from a Vector4 representing RGBA color components.
        /// </summary>
        /// <param name="color">
        /// A Vector4 instance representing RGBA color components.
        /// X == R (red), Y == G (green), Z == B (blue), and W == A (alpha)
        /// </param>
        public FlexColor(Vector4 color)
        {
            this.color = new Color(color);
        }

        /// <summary>
        /// Creates a new FlexColor instance based on an HTML-styled RGB color string.
        /// </summary>
        /// <param name="htmlColor">
        /// An HTML-styled RGB color string.
        /// Examples: "FF0000" for red, "00FF00" for green, "0000FF" for blue.
        /// </param>
        /// <exception cref="System.ArgumentException">
        /// Thrown if <paramref name="htmlColor"/> is not in the correct format.
        /// </exception>
        public FlexColor(String htmlColor)
        {
            this.color = FlexColor.GetColorFromHTML(htmlColor);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets alpha as well, so SetAll(0) gives transparent black and SetAll(1.0f) opaque white.
        /// </summary>
        public void SetAll(float value)
        {
            this.color = new Color(value, value, value, value);
        }

        public void SetAll(int value)
        {
            this.color = new Color(value, value, value, value);
        }

        public void SetAlpha(float value)
        {
            this.A_Float = value;
        }

        public void SetAlpha(int value)
        {
            this.A_Int = value;
        }

        /// <summary>
        /// Unlike SetAll, keeps the current alpha and writes one grey value into R, G and B.
        /// </summary>
        public void SetColor(float value)
        {
            this.color = new Color(value, value, value, this.A_Float);
        }

        public void SetColor(int value)
        {
            this.color = new Color(value, value, value, this.A_Int);
        }

        public void MakeTransparent()
        {
            this.color = Color.Transparent;
        }

        /// <summary>
        /// Gets a color from an HTML-styled RGB color string argument.  For example, the string "FF0000"
        /// would return the color red.  The string "44FF22" would return a brand green.
        /// </summary>
        /// <param name="htmlColor">An HTML-styled RGB color string.</param>
        /// <returns>
        /// An XNA.Framework.Color instance representing the RGB value of the HTML-styled parameter.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// Thrown if <paramref name="htmlColor"/> is not in the correct format.
        /// </exception>
        public static Color GetColorFromHTML(String htmlColor)
        {
            // Only the first six characters are read. Extra characters are ignored, and a leading
            // '#' makes the parse fail. Alpha is always 255.
            String first_byte_str, second_byte_str, third_byte_str;
            byte r, g, b;

            // Shorter strings, a null string, or non-hex digits all end in the catch below, so
            // callers only see ArgumentException, with the cause as the inner exception.
            try
            {
                first_byte_str = htmlColor.Substring(0, 2);
                second_byte_str = htmlColor.Substring(2, 2);
                third_byte_str = htmlColor.Substring(4, 2);

                r = byte.Parse(first_byte_str, System.Globalization.NumberStyles.HexNumber);
                g = byte.Parse(second_byte_str, System.Globalization.NumberStyles.HexNumber);
                b = byte.Parse(third_byte_str, System.Globalization.NumberStyles.HexNumber);
            }
            catch (Exception e)
            {
                throw new System.ArgumentException("The html color format is invalid", "htmlColor", e);
            }

            // Hex pairs are read as red, green, blue, so "FF8000" gives R=255, G=128, B=0.
            return new Color(r, g, b);
        }

        #endregion
    }
}

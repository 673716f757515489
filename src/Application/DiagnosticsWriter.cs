using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FlexNA.Framework.Application.Interactive;

namespace FlexNA.Framework.Application
{
    /// <summary>
    /// A static class to be used as a quick and easy means of displaying diagnostics
    /// information onscreen.  The class contains a list of entries (which are simply
    /// a string pair) and writes each pair as "key: value" to a special string buffer.
    /// You can flush this buffer by calling the Flush method.
    /// </summary>
    public static class DiagnosticsWriter
    {
        /// <summary>
        /// A list of key-value pairs that are iterated over in the Draw method
        /// in order to output the correct text to the screen.
        /// </summary>
        private static List<KeyValuePair<String, StringBuilder>> entries = new List<KeyValuePair<String, StringBuilder>>();

        /// <summary>
        /// The buffer that stores all of the text to be rendered as diagnostics to the screen.
        /// </summary>
        private static StringBuilder text = new StringBuilder();

        /// <summary>
        /// The font used in rendering the diagnostics text.
        /// </summary>
        private static SpriteFont _font;

        /// <summary>
        /// The background rectangle's width.
        /// </summary>
        private static int backgroundWidth;

        /// <summary>
        /// The background rectangle's height.
        /// </summary>
        private static int backgroundHeight;

        #region Properties

        /// <summary>
        /// Gets or sets the font used in rendering the diagnostics text.
        /// </summary>
        public static SpriteFont Font
        {
            get
            {
                return _font;
            }
            set
            {
                if (value == null)
                {
                    throw new InvalidOperationException("Cannot assign property.  The specified font is null");
                }
                _font = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the diagnostics text.
        /// </summary>
        public static Color ForeColor { get; set; }
        
        /// <summary>
        /// Gets or sets the color of the background area.
        /// </summary>
        public static Color BackColor { get; set; }
        
        /// <summary>
        /// Gets or sets the (X, Y) coordinates of
        /// where the diagnostics will be rendered to the screen.
        /// </summary>
        public static Vector2 Position { get; set; }
        
        /// <summary>
        /// Gets or sets the alignment of the text
        /// in relation to the render position.
        /// </summary>
        public static Alignment TextAlignment { get; set; }

        /// <summary>
        /// Gets or sets whether or not the DiagnosticsWriter
        /// should draw its text to the screen.
        /// </summary>
        public static bool Enabled { get; set; }

        /// <summary>
        /// Gets the width of the DiagnosticsWriter,
        /// based upon the length of the text
        /// and the current font.
        /// </summary>
        public static int Width
        {
            get
            {
                // A single space is measured when there is no text, so the panel is never
                // zero-sized. The 10 extra pixels are a 5-pixel margin on each side.
                return (int)Font.MeasureString((text.Length > 0 ? text : new StringBuilder(" "))).X + 10;
            }
        }

        /// <summary>
        /// Gets the height of the DiagnosticsWriter,
        /// based upon the length of the text
        /// and the current font.
        /// </summary>
        public static int Height
        {
            get
            {
                return (int)Font.MeasureString((text.Length > 0 ? text : new StringBuilder(" "))).Y + 10;
            }
        }

        #endregion Properties

        /// <summary>
        /// The text alignment options for diagnostics text on the screen.
        /// </summary>
        public enum Alignment
        {
            /// <summary>
            /// Draws text such that the left bounds of the
            /// writer's position is at its left.
            /// The text grows to the right as the length increases.
            /// </summary>
            Left,
            /// <summary>
            /// Draws text such that the right bounds of the
            /// writer's position is at its right.
            /// The text grows to the left as the length increases.
            /// </summary>
            Right
        }

        /// <summary>
        /// Clears all current entries in the writer.
        /// </summary>
        public static void Flush()
        {
            entries.Clear();
            text.Clear();
        }

        /// <summary>
        /// Writes a new, or overwrites an existing, entry in
        /// the writer.  The key_label parameter provides a starting
        /// label in a key-value format, while the value parameter
        /// provides the object output of the label.
        /// </summary>
        /// <param name="key_label">The label to this entry in the text writer.</param>
        ///<param name="value">The object output of the label.</param>
        public static void WriteLine(String key_label, StringBuilder value)
        {
            if (!Enabled)
            {
                return;
            }

            bool matchFound = false;

            foreach (KeyValuePair<String, StringBuilder> kvpair in entries)
            {
                if (kvpair.Key.Equals(key_label))
                {
                    // The stored StringBuilder is the writer's own copy. It is cleared and
                    // refilled in place because KeyValuePair is immutable.
                    kvpair.Value.Remove(0, kvpair.Value.Length);
                    kvpair.Value.Insert(0, value);
                    matchFound = true;
                }
            }

            // A new key is added as its own line; keys keep the order they were first written in.
            if (!matchFound)
            {
                KeyValuePair<String, StringBuilder> kvpair =
                    new KeyValuePair<String, StringBuilder>(key_label, new StringBuilder(value.ToString()));
                entries.Add(kvpair);
                text.AppendLine(kvpair.Key + kvpair.Value);
            }
            else
            {
                // The buffer is rebuilt from the entries, so only the updated entry's line changes.
                text.Clear();
                foreach (KeyValuePair<String, StringBuilder> kvpair in entries)
                {
                    text.AppendLine(kvpair.Key + kvpair.Value);
                }
            }
        }

        public static void WriteLine(String key_label, String value)
        {
            if (!Enabled)
            {
                return;
            }
            WriteLine(key_label, new StringBuilder(value));
        }

        /// <summary>
        /// Internal method used by the Screen class in order to render all of the
        /// text at the end of every frame in FlexNA.
        /// </summary>
        /// <param name="screen">
        /// The screen to which rendering has been requested through this class.
        /// It is assumed that this screen will be the one being drawn.
        /// </param>
        internal static void Draw(Screen screen)
        {
            if (!Enabled)
            {
                return;
            }

            screen.Renderer2D.BeginRendering();
            // These fields are set on each draw but not read in the drawing code below, which uses
            // Width and Height.
            backgroundWidth = (int)Font.MeasureString(text).X + 10;
            backgroundHeight = (int)Font.MeasureString(text).Y;

            if (TextAlignment == Alignment.Left)
            {
                // Height is reduced by 10 again, so the rectangle is the text height only, while
                // the text is drawn 5 pixels down.
                screen.Renderer2D.RenderFillRectangle(
                    new Rectangle((int)Position.X, (int)Position.Y, Width, Height - 10),
                    null,
                    BackColor);
                screen.Renderer2D.RenderString(Font, text, new Vector2(Position.X + 5, Position.Y + 5), ForeColor, 0.0f, Vector2.Zero, Vector2.One, SpriteEffects.None);
            }
            else // TextAlignment == Alignment.Right
            {
                screen.Renderer2D.RenderFillRectangle(
                    new Rectangle((int)Position.X - Width, (int)Position.Y, Width, Height - 10),
                    null,
                    BackColor);
                // With the origin at (Width, 0), the text's right edge lines up with Position.X +
                // 5, matching the rectangle that ends at Position.X.
                screen.Renderer2D.RenderString(Font, text, new Vector2(Position.X + 5, Position.Y + 5), ForeColor, 0.0f,
                    new Vector2(Width, 0), Vector2.One, SpriteEffects.None, 1.0f);
            }
            screen.Renderer2D.End();
        }
    }
}

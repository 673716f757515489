/*
 * Holds a font, a string, a position and the string's measured size, and converts implicitly to
 * the string. Size is measured only in the constructor, so later changes to Text or Font leave it
 * as it was.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace FlexNA.Framework.Graphics
{
    public class FlexText
    {
        #region Properties
        public SpriteFont Font
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }

        public Vector2 Size
        {
            get;
            protected set;
        }

        public Vector2 Position
        {
            get;
            set;
        }

        /// <summary>
        /// Example: Position (100, 50) with Size (40, 20) gives (80, 40).
        /// </summary>
        public Vector2 CenteredPosition
        {
            get { return this.Position - (this.Size / 2f); }
        }
        #endregion

        public FlexText(SpriteFont font, string text)
        {
            this.Font = font;
            this.Text = text;
            this.Size = font.MeasureString(text);
        }

        public static implicit operator string(FlexText spriteText)
        {
            return spriteText.Text;
        }
    }
}

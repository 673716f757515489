/*
 * Draws a horizontal bar whose filled width tracks a current value against a maximum, with a text
 * readout and a border image beneath it. Setting Value, directly or through Reset, recomputes the
 * percentage and the fill width once, and Draw only reads those cached numbers. Draw takes a view
 * matrix but keeps only its translation, rounded up, plus its scale applied to the bar's position.
 * The bar therefore moves with the view and its position follows the zoom, while the sprites
 * themselves draw at their natural size.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FlexNA.Framework.Graphics;

namespace FlexNA.Framework.Application.Gaming
{
    public class ProgressIndicator
    {
        float maxValue;
        float curValue;
        float percentage;
        Texture2D progressBarTexture;
        Texture2D fillTexture;
        Texture2D borderTexture;

        Vector2 position;
        public Vector2 Origin;
        Color fillTint;

        float curFillWidth;

        SpriteFont statusTextFont;

        string labelTitle;

        public float Value
        {
            get
            {
                return curValue;
            }
            set
            {
                this.curValue = value;
                // With a zero maximum, the float division gives infinity or NaN rather than
                // throwing, and that value flows into the fill width and the percent text.
                this.percentage = curValue / maxValue;
                // Three pixels of the background width are left out of the fill; for example, a
                // 103-pixel background at 50 of 100 gives (103 - 3) * 0.5 = 50 pixels.
                this.curFillWidth = (progressBarTexture.Width - 3) * percentage;
            }
        }

        public Vector2 Position
        {
            get
            {
                return position;
            }
            set
            {
                this.position = value;
            }
        }

        public Color FillBarTint
        {
            get
            {
                return this.fillTint;
            }
            set
            {
                this.fillTint = value;
            }
        }

        public float Percentage
        {
            get
            {
                return this.percentage;
            }
        }

        public string LabelTitle
        {
            get
            {
                return labelTitle;
            }
            set
            {
                //labelTitle: The title of the progress indicator ex. "Player Health"
                this.labelTitle = value;
            }
        }

        public void Reset(float newMaxDamage)
        {
            // The value and the maximum get the same number, and Value recomputes the percentage
            // and fill width.
            this.maxValue = newMaxDamage;
            this.Value = newMaxDamage;
        }

        public ProgressIndicator(Texture2D progressBarBG, float maxDamage, Vector2 position, Color fillTint, SpriteFont statusTextFont)
        {
            // progressBarTexture has to be assigned before Value, because the Value setter reads
            // its width.
            this.curValue = this.maxValue = maxDamage;
            this.progressBarTexture = progressBarBG;
            this.Value = maxDamage;
            this.position = position;
            // A one-pixel white texture, stretched to the fill rectangle and tinted by fillTint in
            // Draw, paints the fill.
            this.fillTexture = new Texture2D(progressBarBG.GraphicsDevice, 1, 1);
            this.fillTexture.SetData(new[] { Color.White });
            this.fillTint = fillTint;
            this.statusTextFont = statusTextFont;
            this.labelTitle = "";
            // Each call after the first hands the previous borderTexture back to FromRectangle
            // with a smaller square and another color; only the last result is kept.
            this.borderTexture = TextureCreationMethods.FromRectangle(progressBarBG.GraphicsDevice, false, new Rectangle(0, 0, 50, 50), Color.White, null);
            this.borderTexture = TextureCreationMethods.FromRectangle(progressBarBG.GraphicsDevice, false, new Rectangle(0, 0, 48, 48), Color.Red, borderTexture);
            this.borderTexture = TextureCreationMethods.FromRectangle(progressBarBG.GraphicsDevice, false, new Rectangle(0, 0, 46, 46), Color.Blue, borderTexture);
        }

        public void Draw(SpriteBatch spriteBatch, Matrix transform)
        {
            Vector3 scale = Vector3.Zero;
            Quaternion orientation = Quaternion.Identity;
            Vector3 translation = Vector3.Zero;

            transform.Decompose(out scale, out orientation, out translation);
            // Rounding up keeps the drawn position on whole pixels; a translation of (3.2, -4.7)
            // becomes (4, -4).
            translation = new Vector3((float)Math.Ceiling(translation.X), (float)Math.Ceiling(translation.Y), (float)Math.Ceiling(translation.Z));

            // The view's scale affects only where the bar goes: with scale 2, a position of (10,
            // 5) becomes (20, 10).
            Vector2 scaledPosition = position * new Vector2(scale.X, scale.Y);

            scale = new Vector3(1, 1, 1);

            // Rebuilding the matrix with unit scale drops the zoom so the textures are not
            // enlarged.
            transform = Matrix.CreateScale(scale) * Matrix.CreateTranslation(translation); 

            Vector2 drawPos = new Vector2((float)Math.Ceiling(scaledPosition.X), (float)Math.Ceiling(scaledPosition.Y));

            // Draw opens and closes its own batch, so it has to be called outside any other
            // Begin/End pair on the same SpriteBatch.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, null, null, transform);

			// The fill is drawn first so the background texture drawn next sits over it; the fill
			// starts 2 pixels in and is one pixel shorter than the background.
			spriteBatch.Draw(this.fillTexture, new Rectangle((int)drawPos.X + 2, (int)drawPos.Y, (int)this.curFillWidth, this.progressBarTexture.Height - 1), this.fillTint);
            spriteBatch.Draw(this.progressBarTexture, drawPos, Color.White);

            Vector2 textPos = new Vector2(0, 10);
            Vector2 labelPos = drawPos + textPos;
            // With title "HP ", value 50 and maximum 100, this prints "HP 50/100 (50%)".
            spriteBatch.DrawString(this.statusTextFont, this.labelTitle + Value.ToString() + "/" + maxValue.ToString() + " (" + percentage.ToString("0%") + ")", labelPos, Color.White);
            spriteBatch.DrawString(statusTextFont, labelPos.ToString(), labelPos + new Vector2(0, 10), Color.White);
            // The border image goes 50 pixels below the bar's top, at its own size.
            spriteBatch.Draw(this.borderTexture, new Rectangle((int)drawPos.X, (int)drawPos.Y + 50, this.borderTexture.Width, this.borderTexture.Height), Color.White);

            spriteBatch.End();
        }
    }
}

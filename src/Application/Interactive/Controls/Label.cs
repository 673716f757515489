/*
 * Renders a single string inside a control, with nine alignment positions, an optional pixel
 * offset and scale, and an optional brightness pulse. Setting Text or Font rebuilds the measured
 * FlexText, and with AutoSize on, the control is resized to fit that measurement; setting Text
 * also raises TextChanged. Update advances the pulse color once per call. OnPaintBackground picks
 * the text position from TextAlign, takes the alpha from the control's Tint, and draws the text
 * before the base background painting.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Resources;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    public class Label : Control
    {
        /// <summary>
        /// Direction of the pulse: true brightens, false dims; it starts false, so the pulse first
        /// dims.
        /// </summary>
        bool pulsatingIn;

        FlexColor currentPulseColor;

        protected string text;
        protected SpriteFont font;

        private bool autoSize;

        protected FlexText SpriteText
        {
            get;
            set;
        }

        public SpriteFont Font
        {
            get
            {
                return font;
            }
            set
            {
                this.font = value;
                // The FlexText is rebuilt with the current text so its measured size matches the
                // new font.
                this.SpriteText = new FlexText(value, this.text);
                if (AutoSize)
                {
                    setAutoSizeDimensions();
                }
            }
        }

        public Vector2 FontScale
        {
            get;
            set;
        }

        /// <summary>
        /// Defines an offset that allows you to more precisely position the text, such as for icon fonts like Webdings and Wingdings
        /// </summary>
        public Vector2 FontOffset
        {
            get;
            set;
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                this.text = value;
                this.SpriteText = new FlexText(this.font, value);
                if(autoSize)
                {
                    setAutoSizeDimensions();
                }

                // TextChanged is raised on every assignment, even when the new text equals the old
                // one.
                OnTextChanged(EventArgs.Empty);
            }
        }

        public FlexColor ForeColor
        {
            get;
            set;
        }

        public ContentAlignment TextAlign
        {
            get;
            set;
        }

        /// <summary>
        /// Determines whether or not the text pulsates between two colors
        /// </summary>
        public bool Pulsating
        {
            get;
            set;
        }

        /// <summary>
        /// Determines how quickly the pulse fades in and out, if Pulsating is enabled
        /// </summary>
        public float PulseSpeed
        {
            get;
            set;
        }

        public float PulseMaxIntensity
        {
            get;
            set;
        }

        public float PulseMinIntensity
        {
            get;
            set;
        }

        public bool FontSmoothing
        {
            get;
            set;
        }

        public bool AutoSize
        {
            get
            {
                return autoSize;
            }
            // Setting this to true recomputes the size; false keeps the current size. SpriteText
            // must already exist when it is set.
            set
            {
                autoSize = value;
                if (autoSize)
                    setAutoSizeDimensions();
            }
        }

        private void setAutoSizeDimensions()
        {
            // Width is the measured width times the horizontal scale, truncated, plus one; height
            // is truncated with no extra pixel. Text measuring 40.6 × 13 at scale 1 gives 41 × 13.
            Width = (int)(this.SpriteText.Size.X * this.FontScale.X) + 1;
            Height = (int)(this.SpriteText.Size.Y * this.FontScale.Y);
        }

        public Label(Screen screen, string text = "Untitled")
            : base(screen, null)
        {
            // text is stored before Font is set, because the Font setter builds SpriteText from
            // it.
            this.text = text;
            this.Font = Fonts.TahomaRegular8pt;
            SpriteText = new FlexText(Font, text);
            ForeColor = Color.Black;
            this.currentPulseColor = Color.White;
            this.PulseMaxIntensity = 1.0f;
            this.PulseMinIntensity = 0.0f;
            this.TextAlign = ContentAlignment.TopLeft;

            // FontScale must be One before AutoSize is switched on below; while it is still zero,
            // a size calculation would give a width of 1 and a height of 0.
            this.FontScale = Vector2.One;
            this.FontOffset = Vector2.Zero;

            AutoSize = true;
        }

        internal override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);

            // The step is applied once per Update call, not scaled by elapsed time, so how fast
            // the pulse runs depends on how often Update is called.
            if (Pulsating)
            {

                if (pulsatingIn)
                {
                    this.currentPulseColor.R_Float += this.PulseSpeed;
                    this.currentPulseColor.G_Float += this.PulseSpeed;
                    this.currentPulseColor.B_Float += this.PulseSpeed;
                }
                else
                {
                    this.currentPulseColor.R_Float -= this.PulseSpeed;
                    this.currentPulseColor.G_Float -= this.PulseSpeed;
                    this.currentPulseColor.B_Float -= this.PulseSpeed;
                }

                // Only the red channel is tested, and since all three channels move together, this
                // flips direction for all of them. With min 0, max 1 and speed 0.25, starting at
                // 1, red goes 0.75, 0.5, 0.25, 0, then rises again.
                if (this.currentPulseColor.R_Float >= this.PulseMaxIntensity)
                    this.pulsatingIn = false;
                if (this.currentPulseColor.R_Float <= this.PulseMinIntensity)
                    this.pulsatingIn = true;
            }
        }

        protected internal override void OnPaintBackground(PaintEventArgs e)
        {
            // Empty text returns early, which also skips base.OnPaintBackground.
            if (this.SpriteText.Text == "") return;

            e.Renderer2D.BeginRendering();

            // X is a fixed 3-pixel horizontal inset; Y is the height of a "|" glyph, used as the
            // line height for bottom alignment.
            Vector2 charHeight = new Vector2(3, this.SpriteText.Font.MeasureString("|").Y);
            Vector2 textPos = this.client_draw_position;

            switch(this.TextAlign)
            {
                case ContentAlignment.TopLeft:
                    textPos = new Vector2((int)(textPos.X + charHeight.X), textPos.Y);
                    break;
                case ContentAlignment.TopCenter:
                    // Centering adds half the inset plus half the width, minus half the scaled
                    // text width. With width 100, text 40 wide and scale 1, that is 1.5 + 50 - 20
                    // = 31.5, truncated to 31 past the client position.
                    textPos = new Vector2((int)(textPos.X + charHeight.X / 2 + this.Width / 2f - (SpriteText.Size.X / 2 * this.FontScale.X)), textPos.Y);
                    break;
                case ContentAlignment.TopRight:
                    textPos = new Vector2((int)(textPos.X + Width - (SpriteText.Size.X * this.FontScale.X)), textPos.Y);
                    break;
                case ContentAlignment.MiddleLeft:
                    // The middle rows add one pixel after truncation.
                    textPos = new Vector2((int)(textPos.X + charHeight.X), (int)(textPos.Y + this.Height / 2f - (SpriteText.Size.Y / 2 * this.FontScale.Y)) + 1);
                    break;
                case ContentAlignment.MiddleCenter:
                    textPos = new Vector2((int)(textPos.X + charHeight.X / 2 + this.Width / 2f - (SpriteText.Size.X / 2 * this.FontScale.X)), (int)(textPos.Y + Height / 2f - (SpriteText.Size.Y / 2 * this.FontScale.Y)) + 1);
                    break;
                case ContentAlignment.MiddleRight:
                    textPos = new Vector2((int)(textPos.X + Width - (SpriteText.Size.X * FontScale.X)), (int)(textPos.Y + Height / 2f - (SpriteText.Size.Y / 2 * FontScale.Y)) + 1);
                    break;
                case ContentAlignment.BottomLeft:
                    // The bottom rows place the text one scaled "|" height above the bottom edge,
                    // then 3 pixels lower.
                    textPos = new Vector2((int)(textPos.X + charHeight.X), (int)(textPos.Y + Height - charHeight.Y * FontScale.Y + 3));
                    break;
                case ContentAlignment.BottomCenter:
                    textPos = new Vector2((int)(textPos.X + charHeight.X / 2 + Width / 2f - (SpriteText.Size.X / 2 * this.FontScale.X)), (int)(textPos.Y + Height - charHeight.Y * FontScale.Y + 3));
                    break;
                case ContentAlignment.BottomRight:
                    textPos = new Vector2((int)(textPos.X + Width - (SpriteText.Size.X * this.FontScale.X)), (int)(textPos.Y + Height - charHeight.Y * this.FontScale.Y + 3));
                    break;
            }

			FlexColor foreColor ;
			if(Pulsating){
				foreColor = currentPulseColor; }
			else { 
				foreColor = ForeColor;
			}
			// Alpha comes from the control's Tint in both branches, so fading the control fades
			// its text; the pulse color or ForeColor supplies only the color channels.
			foreColor.A_Float = this.Tint.A_Float;

            if (this.FontSmoothing)
            {
                // With smoothing on, the text is nudged 0.01 down and 0.8 is passed where the
                // other branch passes Vector2.One.
                e.Renderer2D.RenderString(this.SpriteText.Font, this.SpriteText, textPos + this.FontOffset + new Vector2(0, 0.01f), foreColor, 0, new Vector2(0.8f), this.FontScale, SpriteEffects.None, 1);
            }
            else
            {
				e.Renderer2D.RenderString(this.SpriteText.Font, this.SpriteText, textPos + this.FontOffset, foreColor, 0, Vector2.One, this.FontScale, SpriteEffects.None, 1);
            }
            e.Renderer2D.End();
            base.OnPaintBackground(e);
        }

        public event EventHandler TextChanged;

        protected virtual void OnTextChanged(EventArgs e)
        {
            EventHandler handler = TextChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}

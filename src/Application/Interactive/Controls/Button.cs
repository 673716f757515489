/*
 * Implements a clickable control with a centred caption label that animates tint, image,
 * saturation and spatial transitions on hover and press. The mouse handlers call Highlight,
 * DeHighlight, Press and Release, and these only start or reverse transitions held by
 * HighlightEffect and PressEffect. Update then steps those transitions each frame and copies their
 * current values into Tint, Saturation, Position, Scale and Origin, and OnPaintBackground draws
 * any image transitions. ButtonState is the shared state that decides which transitions move, and
 * ProcessMessage drops it back to Released when the mouse button comes up away from the control.
 * In ToggleMode a click flips IsToggled, swaps the colours and raises Toggled.
 */
using System;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Graphics;

namespace FlexNA.Framework.Application.Interactive.Controls
{
	/// <summary>
	/// A Control with button like functionality and transition animation
	/// </summary>
	public class Button : Control
	{
		#region Enums

		/// <summary>
		/// A button becomes Pressed through a mouse-down or Press. It goes back to Released through
		/// Release, through a mouse-up, or through ProcessMessage seeing the left button come up
		/// while the pointer is outside.
		/// </summary>
		public enum States { Pressed, Released }

		#endregion

		#region Constructors

		// Constructor without background
		public Button(Screen screen, string caption_text = "Untitled")	: base(screen, null)
		{
			// Both constructors run the same setup; this one passes a null background to the base
			// control.
			createButton(caption_text);
		}

        public Button(Screen screen, Texture2D background, string caption_text = "Untitled") : base(screen, background)
		{
			createButton(caption_text);
		}

        /// <summary>
        /// Sets the default colours, builds the caption child and both default effects, and leaves
        /// the button Released. Highlight, DeHighlight, Press, Release and Update read
        /// HighlightEffect and PressEffect without null checks, so both must stay assigned.
        /// </summary>
        private void createButton(string captionText)
        {
            BackColor = new FlexColor(200, 200, 200);
            ToggledBackColor = new FlexColor(60, 60, 80);
            ToggledForeColor = -ToggledBackColor;

            // create caption
            this.captionLabel = new Label(MyScreen, captionText);
            // The caption is sized to the button here, and Button_SizeChanged, subscribed at the
            // end of this method, keeps it matched afterwards.
            this.captionLabel.Width = this.Width;
            this.captionLabel.Height = this.Height;
            this.captionLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.captionLabel.BackColor = Color.Transparent;
            this.captionLabel.ForeColor = -BackColor;
            this.captionLabel.PassThroughInput = true;
            this.captionLabel.Visible = true;
            this.captionLabel.AutoSize = false;
            this.Controls.Add(this.captionLabel);

            // set default highlight animation
            HighlightEffect = new TransitionEffect();
            // Hovering fades the tint from white towards (200, 200, 230). PressEffect starts at
            // that same colour, so a press carries on from where the highlight ends.
            HighlightEffect.TintTransition = new ColorTransition(
                Color.White,
                new Color(200, 200, 230),
                new FlexColor(.05f, .05f, .05f, 0));
            HighlightEffect.Enabled = true;

            // set default press animation
            PressEffect = new TransitionEffect();
            // A channel whose rate is 0 is left alone by TransitionOn and TransitionOff, so only
            // the three channels with a 0.05 rate animate.
            PressEffect.TintTransition = new ColorTransition(
                new Color(200, 200, 230),
                new Color(150, 150, 180),
                new FlexColor(.05f, .05f, .05f, 0));
            PressEffect.Enabled = true;

            ButtonState = States.Released;

            // This is subscribed after the caption exists, so the handler's null check only
            // matters if CaptionLabel is later set to null.
            this.SizeChanged += Button_SizeChanged;
        }

		#endregion

        #region Event Handlers

        private void Button_SizeChanged(object sender, EventArgs e)
        {
            // The CaptionLabel setter accepts null, and in that case the resize is skipped.
            if (captionLabel != null )
            {
                captionLabel.Width = Width;
                captionLabel.Height = Height;
            }
        }

		#endregion

		#region Properties

		/// <summary>
		/// OnMouseEnter sets this and OnMouseLeave clears it. OnClick, ProcessMessage and Update
		/// use it to tell whether the pointer is over the button when a click or release happens.
		/// </summary>
		internal bool MouseEntered { get; set; }

		internal States ButtonState { get; set; }

        protected override int DefaultHeight
		{
			get { return 25; }
		}

        /// <summary>
        /// When this is true, each click that ends over the button calls Toggle with no argument,
        /// which flips IsToggled.
        /// </summary>
        public bool ToggleMode { get; set; }

        /// <summary>
        /// Only Toggle changes this; IsToggled exposes it read-only.
        /// </summary>
        private bool toggled;
        public bool IsToggled
        {
            get { return toggled; }
        }

        private TransitionEffect highlightEffect;
        public TransitionEffect HighlightEffect
        {
            get { return highlightEffect; }
            set { highlightEffect = value; }
        }

        public TransitionEffect PressEffect { get; set; }

        private Label captionLabel;
        public Label CaptionLabel
        {
            get { return captionLabel; }
            set { captionLabel = value; }
        }

        private Control effectCapturer;
        public Control EffectCapturer
        {
            get { return effectCapturer; }
            set 
            {
                // The old capturer is let go first, because the PassThroughInput override refuses
                // changes while a capturer is present. Input passes through while one is set.
                effectCapturer = null;
                this.PassThroughInput = value != null;
                effectCapturer = value;
            }
        }

        /// <summary>
        /// set_toggle applies these when the button is toggled on. The colours in place just before
        /// that are saved, and they are restored when it is toggled off.
        /// </summary>
        public FlexColor ToggledBackColor { get; set; }
        public FlexColor ToggledForeColor { get; set; }

        /// <summary>
        /// This hides the base property with a guard, so only assignments made through a Button
        /// reference are checked. The EffectCapturer setter clears the capturer first so that its
        /// own assignment gets past the guard.
        /// </summary>
        public new bool PassThroughInput
        {
            get { return base.PassThroughInput; }
            set
            {
                if (effectCapturer != null)
                {
                    throw (new InvalidOperationException("The PassThroughInput property can only be changed if the EffectCapturer property is null."));
                }
                base.PassThroughInput = value;
            }
        }

		#endregion

        #region Other Stuff

        /// <summary>
        /// Both are recomputed at the end of every Update. Each is true when every transition of
        /// that effect was either not stepped this frame or was stepped and now reports Current
        /// equal to End. OnMouseLeave reads highlightEffectFinished.
        /// </summary>
        bool highlightEffectFinished, pressEffectFinished;

        #endregion

		#region Event Declarations

        /// <summary>
        /// Toggle raises this on every call, even when IsToggled does not change, for example
        /// Toggle(false) on a button that is already off.
        /// </summary>
        public event EventHandler Toggled;

		#endregion

		#region Input Event Handling

        /// <summary>
        /// Without a capturer, the button highlights only while the screen has no MouseDownOwner.
        /// With a capturer, it highlights unless the capturer reports the pointer as entered.
        /// </summary>
        protected internal override void OnMouseEnter(EventArgs e)
        {
            if (EffectCapturer is null)
            {
                base.OnMouseEnter(e);
                if (MyScreen.MouseDownOwner is null)
                {
                    Highlight();
                }
                MouseEntered = true;
            }
            else
            {
                base.OnMouseEnter(e);
                MouseEntered = true;
                if (EffectCapturer != null && EffectCapturer.mouseEntered)
                    return;
                Highlight();
            }
        }

        /// <summary>
        /// Turns on every non-null highlight transition. While Pressed it also turns on the press
        /// transitions, so entering a held button brings the pressed look back. A transition that
        /// is partway through continues from its current value instead of restarting.
        /// </summary>
        public void Highlight()
        {
            if (ButtonState == States.Released)
            {
                if (HighlightEffect.Enabled)
                {
                    if (HighlightEffect.TintTransition != null) { HighlightEffect.TintTransition.TransitionOn(); }
                    if (HighlightEffect.ImageTransition != null) { HighlightEffect.ImageTransition.TransitionOn(); }
                    if (HighlightEffect.SaturationTransition != null) { HighlightEffect.SaturationTransition.TransitionOn(); }
                    if (HighlightEffect.WorldTransition != null) { HighlightEffect.WorldTransition.TransitionOn(); }
                }
            }

            if (ButtonState == States.Pressed)
            {
                if (HighlightEffect.Enabled)
                {
                    if (HighlightEffect.TintTransition != null) { HighlightEffect.TintTransition.TransitionOn(); }
                    if (HighlightEffect.ImageTransition != null) { HighlightEffect.ImageTransition.TransitionOn(); }
                    if (HighlightEffect.SaturationTransition != null) { HighlightEffect.SaturationTransition.TransitionOn(); }
                    if (HighlightEffect.WorldTransition != null) { HighlightEffect.WorldTransition.TransitionOn(); }
                }
                if (PressEffect.Enabled)
                {
                    if (PressEffect.TintTransition != null) { PressEffect.TintTransition.TransitionOn(); }
                    if (PressEffect.ImageTransition != null) { PressEffect.ImageTransition.TransitionOn(); }
                    if (PressEffect.SaturationTransition != null) { PressEffect.SaturationTransition.TransitionOn(); }
                    if (PressEffect.WorldTransition != null) { PressEffect.WorldTransition.TransitionOn(); }
                }
            }
        }

        /// <summary>
        /// Without a capturer, MouseEntered is cleared before DeHighlight and the base handler run.
        /// With a capturer, nothing is reversed while the capturer reports the pointer as entered.
        /// </summary>
        protected internal override void OnMouseLeave(EventArgs e)
        {
            if (EffectCapturer is null)
            {
                MouseEntered = false;
                DeHighlight();
                base.OnMouseLeave(e);
            }
            else
            {
                base.OnMouseLeave(e);
                if (EffectCapturer != null && EffectCapturer.mouseEntered)
                    return;
                if (this.EffectCapturer is null)
                {
                    if (mouseEntered && !highlightEffectFinished)
                        DeHighlight();
                }
                else if (mouseEntered)
                {
                    DeHighlight();
                }
                MouseEntered = false;
            }
        }

        /// <summary>
        /// Mirrors Highlight: it reverses the same transitions towards their start values, and
        /// includes the press transitions only while Pressed.
        /// </summary>
        public void DeHighlight()
        {
            if (ButtonState == States.Released)
            {
                if (HighlightEffect.Enabled)
                {
                    if (HighlightEffect.TintTransition != null) { HighlightEffect.TintTransition.TransitionOff(); }
                    if (HighlightEffect.ImageTransition != null) { HighlightEffect.ImageTransition.TransitionOff(); }
                    if (HighlightEffect.SaturationTransition != null) { HighlightEffect.SaturationTransition.TransitionOff(); }
                    if (HighlightEffect.WorldTransition != null) { HighlightEffect.WorldTransition.TransitionOff(); }
                }
            }

            if (ButtonState == States.Pressed)
            {
                if (HighlightEffect.Enabled)
                {
                    if (HighlightEffect.TintTransition != null) { HighlightEffect.TintTransition.TransitionOff(); }
                    if (HighlightEffect.ImageTransition != null) { HighlightEffect.ImageTransition.TransitionOff(); }
                    if (HighlightEffect.SaturationTransition != null) { HighlightEffect.SaturationTransition.TransitionOff(); }
                    if (HighlightEffect.WorldTransition != null) { HighlightEffect.WorldTransition.TransitionOff(); }
                }
                if (PressEffect.Enabled)
                {
                    if (PressEffect.TintTransition != null) { PressEffect.TintTransition.TransitionOff(); }
                    if (PressEffect.ImageTransition != null) { PressEffect.ImageTransition.TransitionOff(); }
                    if (PressEffect.SaturationTransition != null) { PressEffect.SaturationTransition.TransitionOff(); }
                    if (PressEffect.WorldTransition != null) { PressEffect.WorldTransition.TransitionOff(); }
                }
            }
        }

		/// <summary>
		/// If EffectCapturer is still set after the base handler runs, Press is not called from
		/// here.
		/// </summary>
		public override void OnMouseDown(MouseEventArgs e)
		{
            if (EffectCapturer is null)
            {
                base.OnMouseDown(e);
                Press();
            }
            else
            {
                base.OnMouseDown(e);
                if (this.EffectCapturer != null)
                    return;
                Press();
            }
		}

        /// <summary>
        /// Does nothing when already Pressed, so repeated mouse-downs do not restart the press
        /// animation. The highlight transitions are left as they are, and Update stops applying the
        /// highlight tint while Pressed, so the press tint takes over.
        /// </summary>
        public void Press()
        {
            if (ButtonState != States.Pressed)
            {
                ButtonState = States.Pressed;

                if (PressEffect.Enabled)
                {
                    if (PressEffect.TintTransition != null) { PressEffect.TintTransition.TransitionOn(); }
                    if (PressEffect.ImageTransition != null) { PressEffect.ImageTransition.TransitionOn(); }
                    if (PressEffect.SaturationTransition != null) { PressEffect.SaturationTransition.TransitionOn(); }
                    if (PressEffect.WorldTransition != null) { PressEffect.WorldTransition.TransitionOn(); }
                }
            }
        }

		/// <summary>
		/// With a capturer, a mouse-up on a button that is already Released returns early; Release
		/// would ignore that case anyway.
		/// </summary>
		public override void OnMouseUp(MouseEventArgs e)
		{
            if (EffectCapturer is null)
            {
                base.OnMouseUp(e);
                Release();
            }
            else
            {
                base.OnMouseUp(e);
                if (ButtonState == States.Released)
                    return;
                Release();
            }
		}

        /// <summary>
        /// Acts only when Pressed. The press tint reverses towards its start colour, which by
        /// default equals the highlight's end colour, so a release over the button falls back to
        /// the highlighted look.
        /// </summary>
        public void Release()
        {
            if (ButtonState == States.Pressed)
            {
                if (PressEffect.Enabled)
                {
                    if (PressEffect.TintTransition != null) { PressEffect.TintTransition.TransitionOff(); }
                    if (PressEffect.ImageTransition != null) { PressEffect.ImageTransition.TransitionOff(); }
                    if (PressEffect.SaturationTransition != null) { PressEffect.SaturationTransition.TransitionOff(); }
                    if (PressEffect.WorldTransition != null) { PressEffect.WorldTransition.TransitionOff(); }
                }
                ButtonState = States.Released;
            }
        }

		/// <summary>
		/// Toggles only when ToggleMode is on and the pointer is still over the button as the click
		/// ends.
		/// </summary>
		public override void OnClick(EventArgs e)
		{
			base.OnClick(e);
            if (MouseEntered && ToggleMode)
            {
                Toggle(null);
            }
		}

        #endregion

        #region Toggle Support

        /// <summary>
        /// These hold the back colour and the caption fore colour from just before the button was
        /// last turned on.
        /// </summary>
        private Color savedBackColor;
        private Color savedForeColor;

        /// <summary>
        /// Turning on applies the toggled colours; turning off restores the colours Toggle saved
        /// before the first turn-on.
        /// </summary>
        private void set_toggle(bool state)
        {
            if (state == false)
            {
                BackColor = savedBackColor;
                captionLabel.ForeColor = savedForeColor;
            }
            else if (state == true)
            {
                BackColor = ToggledBackColor;
                captionLabel.ForeColor = ToggledForeColor;
            }
        }

        /// <summary>
        /// A null argument flips the state, and a value sets it. Example: with back colour (200,
        /// 200, 200), Toggle() saves that colour and applies (60, 60, 80). Toggle(true) then skips
        /// the save, and Toggle() restores (200, 200, 200).
        /// </summary>
        public void Toggle(bool? state = null)
        {
            // The colours are saved only while off, so turning on twice keeps the untoggled ones.
            if (!toggled)
            {
                savedBackColor = BackColor;
                savedForeColor = captionLabel.ForeColor;
            }
            if (state.HasValue)
            {
                toggled = state.Value;
            }
            else
            {
                toggled = !toggled;
            }

            set_toggle(toggled);

            OnToggled(EventArgs.Empty);
        }

		protected virtual void OnToggled(EventArgs e)
		{
            // Copying the delegate to a local before the null test means that a handler removed
            // between the test and the call cannot lead to invoking null.
            EventHandler toggled = Toggled;
            if (toggled != null)
                toggled(this, e);
		}

        #endregion

		#region Method Overrides

		/// <summary>
		/// On a mouse-up, or on a polled state with the left button released, the button goes back
		/// to Released if the pointer is not over it. This sets ButtonState directly instead of
		/// calling Release, so the press transitions are not reversed here. The message is always
		/// passed on to the base class afterwards.
		/// </summary>
		internal override bool ProcessMessage(InputMessage message)
		{
			if (message is WindowsMouseEventMessage)
			{
				WindowsMouseEventMessage winMessage = (WindowsMouseEventMessage)message;

				if (winMessage.MouseButtonEventType == MouseButtonEventTypes.MouseUp)
				{
					if (!MouseEntered)
						ButtonState = States.Released;
				}
			}

			if (message is MousePollingInputMessage)
			{
				MousePollingInputMessage pollingMessage = (MousePollingInputMessage)message;

				if (pollingMessage.CurrentMouseState.LeftButton == Microsoft.Xna.Framework.Input.ButtonState.Released)
				{
					if (!MouseEntered)
						ButtonState = States.Released;
				}
			}

			return base.ProcessMessage(message);
		}

		/// <summary>
		/// Called once per frame. It places the caption, then steps the highlight effect and then
		/// the press effect. When both set the same property, the press value is written last and
		/// is the one that stays.
		/// </summary>
		internal override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

            // adjust caption position based on outer frame size
            if (Frame.Visible)
            {
                // Example: a visible frame with left edge size 3 and top edge size 2 puts the
                // caption at (-3, -1). An edge that is disabled counts as 0.
                int leftOffset= 0;
                int topOffset = 0;

                if (Frame.LeftEdgeEnabled)
                    leftOffset = Frame.LeftEdgeSize;
                if (Frame.TopEdgeEnabled)
                    topOffset = Frame.TopEdgeSize;

                this.captionLabel.Position = new Vector2(
                    -leftOffset, 
                    -topOffset + 1);
            }
            else // no overframe
            {
                this.captionLabel.Position = Vector2.Zero;
            }

            // update highlight tranition animation
            bool spatialFinished = false, tintFinished = false,
                imageFinished = false, saturationFinished = false;

			// The highlight is stepped while it is enabled and animating and the button is
			// Released or the pointer is outside. It is also always stepped while the button is
			// Pressed with the pointer inside; that case skips the tint and ignores Enabled.
			if ((HighlightEffect.Enabled && HighlightEffect.IsTransitioning &&
				(ButtonState == States.Released || !MouseEntered)) ||
				(ButtonState == States.Pressed && MouseEntered))
            {
                if (HighlightEffect.WorldTransition != null)
                {
                    HighlightEffect.WorldTransition.Update();

                    Position = HighlightEffect.WorldTransition.Current.Position;
                    Scale = HighlightEffect.WorldTransition.Current.Scale;
                    SetOrigin(HighlightEffect.WorldTransition.Current.Origin);

                    if (HighlightEffect.WorldTransition.Current == HighlightEffect.WorldTransition.End)
                    {
                        spatialFinished = true;
                    }
                }
                else { spatialFinished = true; }

                // Don't update highlight color if it is pressed
                if (HighlightEffect.TintTransition != null && ButtonState == States.Released)
                {
                    HighlightEffect.TintTransition.Update();

                    Tint = HighlightEffect.TintTransition.Current;

                    if (HighlightEffect.TintTransition.Current == HighlightEffect.TintTransition.End)
                    {
                        tintFinished = true;
                    }
                }
                else { tintFinished = true; }

                if (HighlightEffect.ImageTransition != null)
                {
                    HighlightEffect.ImageTransition.Update();

                    if (HighlightEffect.ImageTransition.Current == HighlightEffect.ImageTransition.End)
                    {
                        imageFinished = true;
                    }
                }
                else { imageFinished = true; }

                if (HighlightEffect.SaturationTransition != null)
                {
                    HighlightEffect.SaturationTransition.Update();

                    Saturation = HighlightEffect.SaturationTransition.Current;

                    if (HighlightEffect.SaturationTransition.Current == HighlightEffect.SaturationTransition.End)
                    {
                        saturationFinished = true;
                    }
                }
                else { saturationFinished = true; }
            }
            else 
            {
                // An effect that is not stepped this frame counts as finished.
                spatialFinished = true;
                tintFinished = true;
                imageFinished = true;
                saturationFinished = true;
            }

            highlightEffectFinished = (spatialFinished && tintFinished &&
                imageFinished && saturationFinished);

            // update press transition animation

            spatialFinished = false;
            tintFinished = false;
            imageFinished = false;
            saturationFinished = false;

			// Unlike the highlight, the press effect is stepped only while it is enabled and
			// animating, whatever the pointer or ButtonState.
			if (PressEffect.Enabled && PressEffect.IsTransitioning)
			{
                if (PressEffect.WorldTransition != null)
                {
                    PressEffect.WorldTransition.Update();

                    Position = PressEffect.WorldTransition.Current.Position;
                    Scale = PressEffect.WorldTransition.Current.Scale;
                    SetOrigin(PressEffect.WorldTransition.Current.Origin);

                    if (PressEffect.WorldTransition.Current == PressEffect.WorldTransition.End)
                    {
                        spatialFinished = true;
                    }
                }
                else { spatialFinished = true; }

                if (PressEffect.TintTransition != null)
                {
                    PressEffect.TintTransition.Update();

                    // This is written after the highlight tint, so while both animate the press
                    // colour is the one drawn.
                    Tint = PressEffect.TintTransition.Current;

                    if (PressEffect.TintTransition.Current == PressEffect.TintTransition.End)
                    {
                        tintFinished = true;
                    }
                }
                else { tintFinished = true; }

                if (PressEffect.ImageTransition != null)
                {
                    PressEffect.ImageTransition.Update();

                    if (PressEffect.ImageTransition.Current == PressEffect.ImageTransition.End)
                    {
                        imageFinished = true;
                    }
                }
                else { imageFinished = true; }

                if (PressEffect.SaturationTransition != null)
                {
                    PressEffect.SaturationTransition.Update();

                    Saturation = PressEffect.SaturationTransition.Current;

                    if (PressEffect.SaturationTransition.Current == PressEffect.SaturationTransition.End)
                    {
                        saturationFinished = true;
                    }
                }
                else { saturationFinished = true; }
			}
            else
            {
                spatialFinished = true;
                tintFinished = true;
                imageFinished = true;
                saturationFinished = true;
            }

            pressEffectFinished = (spatialFinished && tintFinished &&
                imageFinished && saturationFinished);
		}

        /// <summary>
        /// After the base background, each image transition whose Current is above 0 draws its
        /// DestinationImage over the client area, using Current as the opacity. The highlight image
        /// is drawn first and the press image on top of it. Example: Current 0.4 draws at opacity
        /// 0.4, and Current 0 skips the draw.
        /// </summary>
        protected internal override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

            if (HighlightEffect.ImageTransition != null &&
                HighlightEffect.ImageTransition.Current > 0)
            {
                renderer2D.BeginControlRendering(BlendState,
                    new Matrix?(Matrix.Identity));

                float effectiveOpacity = HighlightEffect.ImageTransition.Current;

                Rectangle destinationRectangle = FlexMethods.GetScaledRectangle(
                        client_draw_position,
                        client_bounds.Width,
                        client_bounds.Height,
                        Vector2.One,
                        Vector2.Zero);

                renderer2D.RenderSetLayoutMode(BackgroundImageLayout);
                renderer2D.RenderSetDestinationRectangle(destinationRectangle);
                renderer2D.RenderSetOpacity(effectiveOpacity);
                renderer2D.RenderSetTint(Tint);
                renderer2D.RenderSetSaturation(Saturation);
                renderer2D.RenderSetHorizontalTileMode(HorizontalTileMode);
                renderer2D.RenderSetVerticalTileMode(VerticalTileMode);
                renderer2D.RenderTexture(HighlightEffect.ImageTransition.DestinationImage, null);

                renderer2D.End();
            }

            if (PressEffect.ImageTransition != null &&
                PressEffect.ImageTransition.Current > 0)
            {
                renderer2D.BeginControlRendering(BlendState,
                    new Matrix?(Matrix.Identity));

                float effectiveOpacity = PressEffect.ImageTransition.Current;

                Rectangle destinationRectangle = FlexMethods.GetScaledRectangle(
                        client_draw_position,
                        client_bounds.Width,
                        client_bounds.Height,
                        Vector2.One,
                        Vector2.Zero);

                renderer2D.RenderSetLayoutMode(BackgroundImageLayout);
                renderer2D.RenderSetDestinationRectangle(destinationRectangle);
                renderer2D.RenderSetOpacity(effectiveOpacity);
                renderer2D.RenderSetTint(Tint);
                renderer2D.RenderSetSaturation(Saturation);
                renderer2D.RenderSetHorizontalTileMode(HorizontalTileMode);
                renderer2D.RenderSetVerticalTileMode(VerticalTileMode);
                renderer2D.RenderTexture(PressEffect.ImageTransition.DestinationImage, null);

                renderer2D.End();
            }
        }

        public override void Dispose()
        {
            // The EffectCapturer is disposed together with this button. It is let go first, so a
            // capturer that holds this button returns when its Dispose comes back here.
            base.Dispose();

            if (effectCapturer != null)
            {
                Control capturer = effectCapturer;
                effectCapturer = null;
                capturer.Dispose();
            }
        }

		#endregion
    }
}

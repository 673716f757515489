using FlexNA.Framework.Application.Interactive.Controls;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FlexNA.Framework.Application.Interactive
{
    public class FlexWindow : ContainerControl
    {
        #region Variables
        //update variables
        TitleBarDragger titleBarDragger;
        bool previousFrameLeftEdgeEnabled;
        bool previousFrameRightEdgeEnabled;
        bool previousFrameTopEdgeEnabled;
        bool previousFrameBottomEdgeEnabled;
        Vector2 previousPosition;
        Vector2 previousScale;
        int previousTitleBarHeight;
        Vector2 previousOrigin;
        Origins previousOriginOption;
        int previousWidth;
        int previousHeight;
        bool doMaximize;
        bool doRestore;
        bool restoreInProcess;
        #endregion

        #region Properties
        /// <summary>
        /// This hides the base Scale. Outside side the Normal state, assignments are silently
        /// ignored, so a maximized window keeps a scale of 1.
        /// </summary>
        public new Vector2 Scale
        {
            get
            {
                return base.Scale;
            }

            set
            {
                if (flexWindowState == FlexWindowStates.Normal)
                    base.Scale = value;
            }
        }
        //called from Maximize() to forcefully change the scale
        private void forceScale(Vector2 value)
        {
            base.Scale = value;
        }
        #region Normal Properties
        /// <summary>
        /// <para>Gets or sets whether this window has been loaded.</para>
        /// </summary>
        public bool IsLoaded
        {
            get;
            set;
        }
        /// <summary>
        /// Gets whether the window has been shown at least once.
        /// </summary>
        public bool ShownOnce
        {
            get;
            protected set;
        }
        /// <summary>
        /// <para>Gets or sets the current state of the keyboard in this control. (Not Used)</para>
        /// </summary>
        public KeyboardState CurrentKeyboardState
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets or sets the previous state of the keyboard in this control. (Not Used)</para>
        /// </summary>
        public KeyboardState PreviousKeyboardState
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets which keys are pressed.(Not Used)</para>
        /// </summary>
        public Keys[] PressedKeys
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets or sets the opacity fader. Set it to null to not use the fader.</para>
        /// </summary>
        public RangeSlider OpacityFader
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets or sets the speed friction apllied to this control. (Not Used) NORMAL USE VALUE .93F</para>
        /// </summary>
        public float SpaceFriction
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets or sets a space connection to the child controls.</para>
        /// <para>Not Used</para>
        /// </summary>
        public EntityWorld2D Camera
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/sets whether this dialog box should stay on top of other controls.
        /// </summary>
        public bool TopMost
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets the default width of a window.</para>
        /// </summary>
        protected override int DefaultWidth
        {
            // A window's default size is the full viewport.
            get
            {
                return FlexApp.CurrentGraphicsDevice.Viewport.Width;
            }
        }

        /// <summary>
        /// <para>Gets the default height of a window.</para>
        /// </summary>
        protected override int DefaultHeight
        {
            get
            {
                return FlexApp.CurrentGraphicsDevice.Viewport.Height;
            }
        }
        #endregion

        #region FlexWindow Properties
        /// <summary>
        /// <para>Gets the window state of this FlexWindow.</para>
        /// </summary>
        public FlexWindowStates WindowState
        {
            get
            {
                return flexWindowState;
            }
        }

        /// <summary>
        /// <para>Changes the window state of this FlexWindow and also changes the buttons appropriately.</para>
        /// </summary>
        internal void ChangeFlexWindowState(FlexWindowStates value)
        {
            flexWindowState = value;

            switch (value)
            {
                case FlexWindowStates.Maximized:
                    {
                        if (MaximizeButton != null)
                            MaximizeButton.Visible = false;
                        if (RestoreButton != null)
                            RestoreButton.Visible = true;
                        break;
                    }
                case FlexWindowStates.Minimized:
                    {
                        break;
                    }
                case FlexWindowStates.Normal:
                    {
                        if (MaximizeButton != null)
                            MaximizeButton.Visible = true;
                        if (RestoreButton != null)
                            RestoreButton.Visible = false;
                        break;
                    }
            }
        }
        #endregion
        FlexWindowStates flexWindowState;        

        /// <summary>
        /// <para>Gets or sets whether this window will be visible or not.</para>
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            // The first time the window is made visible after loading, the call goes through
            // Show(). That sets ShownOnce, enables the window and raises Shown. Hiding never does.
            // Before Load, only Focused changes and Visible stays as it was.
            set
            {
                if (value && !ShownOnce && IsLoaded)
                {
                    // Show() sets ShownOnce before it sets Visible again, so this branch is not
                    // re-entered.
                    Show();
                    base.Visible = value;
                }
                else if (IsLoaded)
                    base.Visible = value;

                Focused = value;
            }
        }
        /// <summary>
        /// <para>Determines whether the Title Bar should be drawn (Even when the frame is off).</para>
        /// </summary>
        public bool ShowTitleBar
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Determines if the maximize and restore buttons or visible and eneabled.</para>
        /// </summary>
        public bool MaximizeEnabled
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets or sets the icon control to be used in the Title Bar.</para>
        /// <para>At the moment only its texture will be used.</para>
        /// </summary>
        public Control IconControl
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets/sets the texture of the icon used in the Title Bar.</para>
        /// </summary>
        public Texture2D IconTexture
        {
            get
            {
                if (IconControl != null)
                    return IconControl.BackgroundImage;
                return null;
            }
            set
            {
                if (IconControl == null)
                    IconControl = new Control(MyScreen,value);
                else
                    IconControl.BackgroundImage = value;
            }
        }
        /// <summary>
        /// <para>Gets the close button on the title bar.</para>
        /// </summary>
        internal Button CloseButton
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets the maximize button on the title bar.</para>
        /// </summary>
        internal Button MaximizeButton
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets the restore button on the title bar.</para>
        /// </summary>
        internal Button RestoreButton
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets or sets the text that will be displayed in the Title Bar.</para>
        /// </summary>
        public string TitleText
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets or sets the color of the text that will be displayed in the Title Bar.</para>
        /// </summary>
        public Color TitleTextColor
        {
            get;
            set;
        }
        /// <summary>
        /// <para>Gets or sets the font used for the text to be displayed in the Title Bar.</para>
        /// </summary>
        public SpriteFont TitleFont
        {
            get;
            set;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// <para>Creates an instance of the FlexWindow class.</para>
        /// </summary>
        public FlexWindow(Screen screen)
            : this(screen, FlexApp.CurrentGraphicsDevice.Viewport.Width, FlexApp.CurrentGraphicsDevice.Viewport.Height, "Untitled")
        {
            Frame = Frame.None;
            ShowTitleBar = false;
        }
        /// <summary>
        /// <para>Creates an instance of the FlexWindow class.</para>
        /// </summary>
        /// <param name="width"><para>The width in pixels of this control.</para></param>
        /// <param name="height"><para>The height in pixels of this control.</para></param>
        public FlexWindow(Screen screen, int width, int height, string title_text = "Untitled", SpriteFont title_font = null)
            : base(screen)
        {
            initialize(title_font);

            ShowTitleBar = true;
            Frame = Frames.SimpleDialogFrame;
            previousFrameLeftEdgeEnabled = Frame.LeftEdgeEnabled;
            previousFrameRightEdgeEnabled = Frame.RightEdgeEnabled;
            previousFrameTopEdgeEnabled = Frame.TopEdgeEnabled;
            previousFrameBottomEdgeEnabled = Frame.BottomEdgeEnabled;

            ChangeFlexWindowState(FlexWindowStates.Normal);
            // The window is not loaded yet, so this only clears Focused. It does not touch the
            // base visibility.
            Visible = false;
            Enabled = false;
            Opacity = 1.0F;
            this.Width = width;
            this.Height = height;
            TitleTextColor = Color.Black;
            TitleText = title_text;

            CloseButton = new Button(screen, "Untitled");
            MaximizeButton = new Button(screen, "Untitled");
            RestoreButton = new Button(screen, "Untitled");
            // The title bar handlers are attached once here, so reloading does not add them again.
            CloseButton.Click += new EventHandler(CloseButton_Click);
            MaximizeButton.Click += new EventHandler(MaximizeButton_Click);
            RestoreButton.Click += new EventHandler(RestoreButton_Click);

            CanReceiveFocus = true;
            Click += new EventHandler(FlexWindow_Click);
        }

        /// <summary>
        /// A click on the window takes focus away from every child and gives it to the window
        /// itself.
        /// </summary>
        void FlexWindow_Click(object sender, EventArgs e)
        {
            foreach (Control child in this.Controls)
                child.Focused = false;
            Focus();
        }
        #endregion

        #region Initiailization
        /// <summary>
        /// <para>Initializes the standard properties of this control. This method is called automatically by the constructor.</para>
        /// </summary>
        /// <param name="title_font"><para>The font of the Title Bar text, or null for the default font.</para></param>
        private void initialize(SpriteFont title_font)
        {
            titleBarDragger = new TitleBarDragger();
            // IconControl is never null when Load reaches this point, so the else branch keeps the
            // current icon texture.
            Camera = new EntityWorld2D();
            // The window's controls dispose their images with it, so they get their own copies
            // of the built-in textures, which every window shares.
            if (IconControl == null)
                IconControl = new Control(MyScreen, ScreenElement2D.TextureCopy(Textures.FlexNA_Icon));
            else
                IconControl = new Control(MyScreen, IconTexture);
            if (title_font == null)
                TitleFont = Fonts.TahomaBold8pt;
            else
                TitleFont = title_font;
        }
        /// <summary>
        /// <para>Prepares this class for display. This method is called automatically when the screen's Load method is called.</para>
        /// </summary>
        public void Load()
        {
            if (MyScreen == null)
                throw new InvalidOperationException("Screen is null.");
            // The window is added to both lists. Unload removes it only from ManagedFlexWindows.
            MyScreen.RegisteredFlexWindows.Add(this);
            MyScreen.ManagedFlexWindows.Add(this);

            // This runs initialize again. It recreates the dragger and camera and builds a new
            // IconControl from the current IconTexture. The current TitleFont is passed so a
            // custom font survives.
            initialize(TitleFont);

            //------Close Button
            CloseButton.BlendState = BlendState.AlphaBlend;
            CloseButton.BackgroundImage = ScreenElement2D.TextureCopy(Textures.FlexNA_Close_Button_Off);
            CloseButton.BackColor = Color.Transparent;
            CloseButton.Width = CloseButton.BackgroundImage.Width;
            CloseButton.Height = CloseButton.BackgroundImage.Height;
            CloseButton.BackgroundImageLayout = ImageLayoutModes.Stretch;
            CloseButton.HighlightEffect.ImageTransition = new ImageTransition(Textures.FlexNA_Close_Button_On, 0.0F, 1.0F, 0.2F);
            CloseButton.HighlightEffect.TintTransition = null;
            CloseButton.HighlightEffect.Enabled = true;
            CloseButton.PressEffect.TintTransition = new ColorTransition(Color.White, new Color(180, 180, 180), new FlexColor(0.2F, 0.2F, 0.2F, 0.0F));
            CloseButton.PressEffect.Enabled = true;
            CloseButton.Visible = true;
            CloseButton.CanPaintOutsideClientArea = true;
            CloseButton.CaptionLabel.Visible = false;
            CloseButton.Manager = this;
            // The title bar buttons go into FrameControls, not Controls. ProcessMessage therefore
            // forwards mouse input to them itself, and Unload's Controls.Clear does not remove
            // them.
            FrameControls.Add(CloseButton);

            //----Maximize Button
            MaximizeButton.Width = CloseButton.Width;
            MaximizeButton.Height = CloseButton.Height;
            MaximizeButton.BackgroundImage = ScreenElement2D.TextureCopy(Textures.FlexNA_Maximize_Button_Off);
            MaximizeButton.BackColor = Color.Transparent;
            MaximizeButton.BackgroundImageLayout = ImageLayoutModes.Stretch;
            MaximizeButton.HighlightEffect.ImageTransition = new ImageTransition(Textures.FlexNA_Maximize_Button_On, 0.0F, 1.0F, 0.2F);
            MaximizeButton.HighlightEffect.TintTransition = null;
            MaximizeButton.HighlightEffect.Enabled = true;
            MaximizeButton.PressEffect.TintTransition = new ColorTransition(Color.White, new Color(180, 180, 180), new FlexColor(0.2F, 0.2F, 0.2F, 0.0F));
            MaximizeButton.PressEffect.Enabled = true;
            // The initial button visibility follows the current state, so a window loaded while
            // maximized shows Restore rather than Maximize.
            if (flexWindowState == FlexWindowStates.Normal)
                MaximizeButton.Visible = true;
            else
                MaximizeButton.Visible = false;
            MaximizeButton.CanPaintOutsideClientArea = true;
            MaximizeButton.CaptionLabel.Visible = false;
            MaximizeButton.Manager = this;
            FrameControls.Add(MaximizeButton);

            //----Restore Button
            RestoreButton.Width = MaximizeButton.Width;
            RestoreButton.Height = MaximizeButton.Height;
            RestoreButton.BackgroundImage = ScreenElement2D.TextureCopy(Textures.FlexNA_Restore_Button_Off);
            RestoreButton.BackColor = Color.Transparent;
            RestoreButton.BackgroundImageLayout = ImageLayoutModes.Stretch;
            RestoreButton.HighlightEffect.ImageTransition = new ImageTransition(Textures.FlexNA_Restore_Button_On, 0.0F, 1.0F, 0.2F);
            RestoreButton.HighlightEffect.TintTransition = null;
            RestoreButton.HighlightEffect.Enabled = true;
            RestoreButton.PressEffect.TintTransition = new ColorTransition(Color.White, new Color(180, 180, 180), new FlexColor(0.2F, 0.2F, 0.2F, 0.0F));
            RestoreButton.PressEffect.Enabled = true;
            if (flexWindowState == FlexWindowStates.Maximized)
                RestoreButton.Visible = true;
            else
                RestoreButton.Visible = false;
            RestoreButton.CanPaintOutsideClientArea = true;
            RestoreButton.CaptionLabel.Visible = false;
            RestoreButton.Manager = this;
            FrameControls.Add(RestoreButton);

            IsLoaded = true;

            OnLoaded(EventArgs.Empty);
        }
        /// <summary>
        /// <para>Prepares this class for removal.</para>
        /// </summary>
        public void Unload()
        {
            if (!IsLoaded)
                return;
            MyScreen.ManagedFlexWindows.Remove(this);

            Controls.Clear();
            Enabled = false;
            Visible = false;
            IsLoaded = false;

            // The modal slot is released so that other windows can be shown again.
            if (MyScreen.ModalFlexWindow == this)
                MyScreen.ModalFlexWindow = null;
        }

        /// <summary>
        /// <para>Cleans up the resources used by this class.</para>
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            if (IconControl != null) IconControl.Dispose();
            if (IconTexture != null) IconTexture.Dispose();
        }
        #endregion

        #region Close Methods
        /// <summary>
        /// <para>Closes this FlexWindow.</para>
        /// </summary>
        public void Close()
        {
            Hide();
            Enabled = false;
            OnClosed(EventArgs.Empty);
        }
        void RestoreButton_Click(object sender, EventArgs e)
        {
            Restore();
        }

        void MaximizeButton_Click(object sender, EventArgs e)
        {
            Maximize();
        }

        void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region Maximize/Restore Methods
        /// <summary>
        /// <para>Puts this FlexWindow into a maximized state.</para>
        /// </summary>
        public void Maximize()
        {
            doMaximize = true;
            doRestore = false;
            Focused = true;
        }
        //Called when its Update method is called
        private void _maximize()
        {
            // This only acts from the Normal state, so maximizing twice never overwrites the saved
            // normal layout.
            if (flexWindowState == FlexWindowStates.Normal)
            {
                // The state changes before the snapshot is taken. The Scale getter is unaffected,
                // but from here on the public Scale setter is blocked, so forceScale is used
                // further down.
                ChangeFlexWindowState(FlexWindowStates.Maximized);
                previousFrameLeftEdgeEnabled = Frame.LeftEdgeEnabled;
                previousFrameRightEdgeEnabled = Frame.RightEdgeEnabled;
                previousFrameTopEdgeEnabled = Frame.TopEdgeEnabled;
                previousFrameBottomEdgeEnabled = Frame.BottomEdgeEnabled;
                // Everything changed below is saved first, so _restore can put the window back
                // exactly: frame edges, position, scale, size, origin and title bar height.
                previousPosition = Position;
                previousScale = Scale;
                previousWidth = Width;
                previousHeight = Height;
                previousOrigin = Origin;
                previousOriginOption = OriginOption;
                previousTitleBarHeight = Frame.BasePart.TopEdgeSize;
                Frame.LeftEdgeEnabled = false;
                Frame.RightEdgeEnabled = false;
                Frame.TopEdgeEnabled = true;
                Frame.BottomEdgeEnabled = false;
                // The title bar height is fitted to the close button plus 2 px of margin. For
                // example, a 16 px button gives an 18 px top edge.
                Frame.BasePart.TopEdgeSize = (CloseButton.Height + 2);
                SetOrigin(Origins.TopLeft);
                Position = Vector2.Zero;
                forceScale(Vector2.One);
                // The right edge size is added to the viewport width, and the bottom edge size to
                // the height. With an 800 px viewport and a 4 px right edge, the width becomes
                // 804.
                Width = FlexApp.CurrentGraphicsDevice.Viewport.Width + Frame.RightEdgeSize;
                Height = FlexApp.CurrentGraphicsDevice.Viewport.Height + Frame.BottomEdgeSize;
            }
        }
        /// <summary>
        /// <para>Puts this FlexWindow into a normal state.</para>
        /// </summary>
        public void Restore()
        {
            restoreInProcess = true;
            doRestore = true;
            doMaximize = false;
            Focused = true;
        }
        //Called from its update method
        internal void _restore()
        {
            // The body runs only when restoreInProcess is false. Update clears the flag just
            // before calling this method. A call made while a restore request is pending only
            // clears the flag.
            if (!restoreInProcess)
            {
                if (flexWindowState == FlexWindowStates.Maximized)
                {
                    // The state must go back to Normal before "Scale = previousScale" below. The
                    // Scale setter ignores every value unless the state is Normal.
                    ChangeFlexWindowState(FlexWindowStates.Normal);
                    Frame.LeftEdgeEnabled = previousFrameLeftEdgeEnabled;
                    Frame.RightEdgeEnabled = previousFrameRightEdgeEnabled;
                    Frame.TopEdgeEnabled = previousFrameTopEdgeEnabled;
                    Frame.BottomEdgeEnabled = previousFrameBottomEdgeEnabled;
                    Frame.BasePart.TopEdgeSize = previousTitleBarHeight;
                    // The saved position is used unless the current position is off the viewport.
                    // Off the left or top edge it clamps to 0. Past the right or bottom edge it
                    // moves back by the saved size. With an 800 px viewport and previousWidth 300,
                    // x becomes 500.
                    float x = previousPosition.X;
                    float y = previousPosition.Y;
                    if (Position.X < 0)
                        x = 0;
                    if (Position.X > FlexApp.CurrentGraphicsDevice.Viewport.Width)
                        x = FlexApp.CurrentGraphicsDevice.Viewport.Width - previousWidth;

                    if (Position.Y < 0)
                        y = 0;
                    if (Position.Y > FlexApp.CurrentGraphicsDevice.Viewport.Height)
                        y = FlexApp.CurrentGraphicsDevice.Viewport.Height - previousHeight;
                    Position = new Vector2(x, y);

                    Scale = previousScale;
                    Width = previousWidth;

                    Height = previousHeight;

                    // The origin is restored last, after position and size, so it is applied to
                    // the final dimensions.
                    SetOrigin(previousOriginOption, previousOrigin);
                }
            }
            restoreInProcess = false;
        }
        #endregion

        #region Events
        /// <summary>
        /// <para>Occurs when the window is first displayed.</para>
        /// </summary>
        public event EventHandler Shown;
        /// <summary>
        /// <para>Raises the Shown event.</para>
        /// </summary>
        protected virtual void OnShown(EventArgs e)
        {
            if (Shown != null)
                Shown(this, e);
        }

        /// <summary>
        /// <para>Occurs when this window is loaded.</para>
        /// </summary>
        public event EventHandler Loaded;
        /// <summary>
        /// <para>Raises the Loaded event.</para>
        /// </summary>
        protected virtual void OnLoaded(EventArgs e)
        {
            if (Loaded != null)
                Loaded(this, e);
        }
        #endregion

        #region Normal Methods
        /// <summary>
        /// <para>Hides this window.</para>
        /// </summary>
        public void Hide()
        {
            Visible = false;
            Focused = false;
            if (MyScreen.ModalFlexWindow == this)
                MyScreen.ModalFlexWindow = null;
            OnMouseLeave(EventArgs.Empty);
            foreach (Control child in Controls)
                child.OnMouseLeave(EventArgs.Empty);
        }
        /// <summary>
        /// <para>Shows this window as a modal dialog.</para>
        /// </summary>
        public void ShowModal()
        {
            if (MyScreen.ModalFlexWindow == null)
                MyScreen.ModalFlexWindow = this;
            Show();
        }
        /// <summary>
        /// <para>Shows this window.</para>
        /// </summary>
        public void Show(KeyboardState previous)
        {
            if (MyScreen.ModalFlexWindow == null || MyScreen.ModalFlexWindow == this)
            {
                if (!Visible)
                {
                    // The first Show loads the window lazily. This means Load does not need to be
                    // called before showing.
                    if (!IsLoaded)
                        Load();
                    PreviousKeyboardState = previous;
                    ShownOnce = true;
                    Enabled = true;
                    Visible = true;
                    Focused = true;
                    OnShown(EventArgs.Empty);
                }
            }
        }
        public void Show()
        {
            Show(new KeyboardState());
        }
        /// <summary>
        /// <para>Processes a message sent to this control.</para>
        /// </summary>
        internal override bool ProcessMessage(InputMessage message)
        {
            if (ShowTitleBar)
            {
                if (message is WindowsMouseEventMessage)
                {
                    WindowsMouseEventMessage mouseMessage = (WindowsMouseEventMessage)message;
                    if (CloseButton.Enabled && CloseButton.Visible)
                        if (FlexMethods.IsPointWithin(CloseButton.GetMouseEnterRegion(), new Point(mouseMessage.MouseEventArgs.X, mouseMessage.MouseEventArgs.Y)))
                        {
                            CloseButton.ProcessMessage(message);
                        }
                    if (MaximizeEnabled)
                    {
                        if (flexWindowState == FlexWindowStates.Normal && MaximizeButton.Enabled && MaximizeButton.Visible)
                            if (FlexMethods.IsPointWithin(MaximizeButton.GetMouseEnterRegion(), new Point(mouseMessage.MouseEventArgs.X, mouseMessage.MouseEventArgs.Y)))
                            {
                                MaximizeButton.ProcessMessage(message);
                            }
                        if (flexWindowState == FlexWindowStates.Maximized && RestoreButton.Enabled && RestoreButton.Visible)
                            if (FlexMethods.IsPointWithin(RestoreButton.GetMouseEnterRegion(), new Point(mouseMessage.MouseEventArgs.X, mouseMessage.MouseEventArgs.Y)))
                            {
                                RestoreButton.ProcessMessage(message);
                            }
                    }
                }
                if (message is MousePollingInputMessage)
                {
                    MousePollingInputMessage mouseMessage = (MousePollingInputMessage)message;
                    if (CloseButton.Enabled && CloseButton.Visible)
                        if (FlexMethods.IsPointWithin(CloseButton.GetMouseEnterRegion(), new Point(mouseMessage.CurrentMouseState.X, mouseMessage.CurrentMouseState.Y)))
                        {
                            CloseButton.ProcessMessage(message);
                        }
                    if (MaximizeEnabled)
                    {
                        if (flexWindowState == FlexWindowStates.Normal && MaximizeButton.Enabled && MaximizeButton.Visible)
                            if (FlexMethods.IsPointWithin(MaximizeButton.GetMouseEnterRegion(), new Point(mouseMessage.CurrentMouseState.X, mouseMessage.CurrentMouseState.Y)))
                            {
                                MaximizeButton.ProcessMessage(message);
                            }
                        if (flexWindowState == FlexWindowStates.Maximized && RestoreButton.Enabled && RestoreButton.Visible)
                            if (FlexMethods.IsPointWithin(RestoreButton.GetMouseEnterRegion(), new Point(mouseMessage.CurrentMouseState.X, mouseMessage.CurrentMouseState.Y)))
                            {
                                RestoreButton.ProcessMessage(message);
                            }
                    }
                }
            }
            // Dragging by the title bar only applies to polled mouse input, and only while the
            // frame and title bar are shown.
            if (message is MousePollingInputMessage && Frame.Visible && ShowTitleBar)
            {
                MousePollingInputMessage mouseMessage = (MousePollingInputMessage)message;
                titleBarDragger.ProcessMessage(mouseMessage, this);
            }
            return base.ProcessMessage(message);
        }
        /// <summary>
        /// <para>Updates the logic of this window.</para>
        /// </summary>
        internal override void Update(GameTime gameTime)
        {
            // Maximize and Restore only set flags, so the actual resize happens here, once per
            // frame. Maximize runs first, so if both flags were set, restore would still get its
            // chance in the same frame.
            if (doMaximize)
            {
                _maximize();
                doMaximize = false;
            }
            if (doRestore)
            {
                // Restore() sets restoreInProcess to true. It must be cleared here, or _restore()
                // would skip its work and only reset the flag. This means a restore takes effect
                // only when it goes through Update.
                restoreInProcess = false;
                _restore();
                doRestore = false;
            }
            base.Update(gameTime);
            // Without a visible title bar, all three buttons are disabled and hidden every frame.
            // This overrides whatever updateFrameButtons set before.
            if (ShowTitleBar && Frame.Visible)
            {
                updateFrameButtons(gameTime);
            }
            else
            {
                CloseButton.Visible = false;
                CloseButton.Enabled = false;
                MaximizeButton.Visible = false;
                MaximizeButton.Enabled = false;
                RestoreButton.Visible = false;
                RestoreButton.Enabled = false;
            }
            //FlexWindow
            updateFlexWindow();
        }




        private void updateFlexWindow()
        {
            if (OpacityFader != null)
            {
                OpacityFader.Update();
                Opacity = OpacityFader.Value;
            }
        }

        /// <summary>
        /// The buttons are repositioned every frame so they follow resizes and state changes.
        /// </summary>
        private void updateFrameButtons(GameTime gameTime)
        {
            //Update Close button, maximize button, restore button, and icon
            //use frame to position the button correctly
            CloseButton.mouseCanEnter = true;
            // The close button is right-aligned to the client bounds and sits 2 px below the top
            // of the frame, above the client area. When maximized, it moves left by the right edge
            // size plus 2 px.
            CloseButton.Position = new Vector2(client_bounds.Width - CloseButton.Width, -Frame.TopEdgeSize + 2);
            if (flexWindowState == FlexWindowStates.Maximized)
                CloseButton.Position -= new Vector2(Frame.RightEdgeSize + 2, 0);
            CloseButton.Enabled = true;
            CloseButton.Visible = true;
            CloseButton.Update(gameTime);

            if (MaximizeEnabled)
            {
                MaximizeButton.Enabled = true;
                RestoreButton.Enabled = true;
                MaximizeButton.mouseCanEnter = true;
                MaximizeButton.Position = CloseButton.Position - new Vector2(MaximizeButton.Width, 0);
                MaximizeButton.Update(gameTime);

                RestoreButton.mouseCanEnter = true;
                // Restore shares the Maximize button's slot. Only one of the two is visible,
                // depending on the state.
                RestoreButton.Position = MaximizeButton.Position;
                RestoreButton.Update(gameTime);

                if (flexWindowState == FlexWindowStates.Normal)
                {
                    MaximizeButton.Visible = true;
                    RestoreButton.Visible = false;
                }
                if (flexWindowState == FlexWindowStates.Maximized)
                {
                    MaximizeButton.Visible = false;
                    RestoreButton.Visible = true;
                }
            }
            else
            {
                MaximizeButton.Enabled = false;
                MaximizeButton.Visible = false;

                RestoreButton.Enabled = false;
                RestoreButton.Visible = false;
            }
        }

        /// <summary>
        /// Each component wraps back to 0 once its magnitude reaches the texture size in either
        /// direction. For example, with a 64 px texture, 60 + 5 = 65 becomes 0.
        /// </summary>
        private void moveScrollPosition(ref Vector2 position, Vector2 textureSize, Vector2 amount)
        {
            position += amount;
            if (position.X >= textureSize.X)
                position.X = 0;
            if (position.Y >= textureSize.Y)
                position.Y = 0;
            if (position.X <= -textureSize.X)
                position.X = 0;
            if (position.Y <= -textureSize.Y)
                position.Y = 0;
        }

        /// <summary>
        /// <para>Draws the frame of this control. If this function remains unimplemented, it will still automatically draw the Title Bar if ShowTitleBar is true.</para>
        /// </summary>
        protected internal override void OnPaintFrame(PaintEventArgs e)
        {
            if (ShowTitleBar && Frame.Visible)
            {
                // The icon and the title text are both drawn only when there is an icon texture.
                if (IconTexture != null)
                {
                    // The icon is 6 px smaller than the title bar, or 4 px smaller when maximized,
                    // and is centred vertically with a 1 px offset. For example, an 18 px bar
                    // gives 12 px, and when maximized 14 px at top 18/2 - 14/2 + 1 = 3.
                    int icon_size = Frame.BasePart.TopEdgeSize - 6;
                    if (flexWindowState == FlexWindowStates.Maximized)
                        icon_size += 2;
                    int topRect = Frame.BasePart.TopEdgeSize / 2 - icon_size / 2 + 1;
                    int topText = Frame.BasePart.TopEdgeSize / 2 - (int)TitleFont.MeasureString(TitleText).Y / 2 + 2;
                    e.Renderer2D.BeginRendering(BlendState.AlphaBlend);
                    e.Renderer2D.RenderSetLayoutMode(ImageLayoutModes.Stretch);
                    // When maximized, the icon and text shift 3 px left, in step with the disabled
                    // side edges.
                    e.Renderer2D.RenderSetDestinationRectangle(new Rectangle(Frame.LeftEdgeSize - (flexWindowState == FlexWindowStates.Maximized ? 3 : 0), topRect, icon_size, icon_size));
                    MyScreen.Renderer2D.RenderTexture(IconTexture);
                    // The text starts 7 px after the icon.
                    MyScreen.Renderer2D.RenderString(TitleFont, TitleText, new Vector2(Frame.LeftEdgeSize + icon_size + 7 - (flexWindowState == FlexWindowStates.Maximized ? 3 : 0), topText), TitleTextColor, 0.0F, Vector2.One, Vector2.One, SpriteEffects.None, 1.0F);
                    e.Renderer2D.End();
                }
            }
            base.OnPaintFrame(e);
        }

        /// <summary>
        /// This invokes the given handler only if one is attached.
        /// </summary>
        private void OnEnableVisibleChanged(EventHandler h, EventArgs e)
        {
            if (h != null)
                h(this, e);
        }

        protected virtual void OnEnabledChanged(EventHandler h, EventArgs e)
        {
            OnEnableVisibleChanged(h, e);
        }

        protected virtual void OnVisibleChanged(EventHandler h, EventArgs e)
        {
            OnEnableVisibleChanged(h, e);
        }

        /// <summary>
        /// <para>Occurs when this window is closed. Note the difference with Close.</para>
        /// </summary>
        public event EventHandler Closed;
        /// <summary>
        /// <para>Raises the Closed event.</para>
        /// </summary>
        protected virtual void OnClosed(EventArgs e)
        {
            if (Closed != null)
                Closed(this, e);
        }
        #endregion
    }
}

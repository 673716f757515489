using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;
using FlexNA.Framework.Resources;

namespace FlexNA.Framework.Application
{
    /// <summary>
    /// The single most important class in the library.
    /// This is the main Game subtype from which the FlexNA framework is coordinated.
    /// </summary>
    public abstract class FlexApp : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Created in the constructor because XNA needs the GraphicsDeviceManager to exist before
        /// the game runs Initialize.
        /// </summary>
        protected GraphicsDeviceManager GraphicsDeviceManager { get; set; }

        /// <summary>
        /// gets/sets the current Windows Form of the application.
        /// </summary>
        public static System.Windows.Forms.Form WindowsForm { get; set; }


        /// <summary>
        /// Gets/Sets the current window handle of the application
        /// </summary>
        public static IntPtr WindowHandle { get; set; }

        /// <summary>
        /// Gets/Sets the current graphics device of the app
        /// </summary>
        public static GraphicsDevice CurrentGraphicsDevice { get; set; }

        /// <summary>
        /// Gets/Sets the current back color of this app's window
        /// </summary>
        public Microsoft.Xna.Framework.Color BackColor { get; set; }

        /// <summary>
        /// Gets if the resource content for this application has been initialized.
        /// Resource content will load as this property changes from false to true.
        /// </summary>
        public bool ContentLoaded { get; private set; }

        #region Constructor
        public FlexApp()
        {
            this.GraphicsDeviceManager = new GraphicsDeviceManager(this);

            BackColor = Color.Black;
            this.Window.Title = "FlexNA Application";

            // Device resets not started by SetDisplayMode also raise BeforeDisplayModeReset and
            // AfterDisplayModeReset. SetDisplayMode raises both itself as well, so a handler can
            // run more than once for one call if ApplyChanges resets the device.
            GraphicsDeviceManager.DeviceReset += new EventHandler<EventArgs>(GraphicsDeviceManager_DeviceReset);
            GraphicsDeviceManager.DeviceResetting += new EventHandler<EventArgs>(GraphicsDeviceManager_DeviceResetting);
        }

        private void GraphicsDeviceManager_DeviceResetting(object sender, EventArgs e)
        {
            OnBeforeDisplayModeReset(EventArgs.Empty);
        }

        private void GraphicsDeviceManager_DeviceReset(object sender, EventArgs e)
        {
            OnAfterDisplayModeReset(EventArgs.Empty);
        }
        #endregion Constructor


        #region Initialization and graphics handling
        protected override void Initialize()
        {
            // About this first line - for internal resources we want to limit to the framework assembly to maintain security.
            // The ResourceContentManager does not load "external" resources that well
            this.Content = new ResourceContentManager(Services, BuiltInContent.ResourceManager);

            // These statics are filled before base.Initialize, which calls LoadContent, so content
            // loading can already read them. Being static, they hold the values of the most
            // recently initialized FlexApp.
            IntPtr windowHandle = this.Window.Handle;
            FlexApp.WindowHandle = windowHandle;
            FlexApp.CurrentGraphicsDevice = this.GraphicsDevice;
            // The cast assumes the XNA game window is backed by a Windows Forms Form, as it is on
            // Windows.
            FlexApp.WindowsForm = (System.Windows.Forms.Form)System.Windows.Forms.Form.FromHandle(windowHandle);
            // let the game initialize

            base.Initialize();
        }


        /// <summary>
        /// Setting the display mode handles which screen mode and parameters you wish the app to launch in.
        /// </summary>
        /// <param name="screenMode">the screen mode to use</param>
        /// <param name="multiSampling">true to use multisampling on the graphics device. This should typically be set to true.</param>
        public void SetDisplayMode(ScreenModes screenMode, bool multiSampling, int width = 800, int height = 600)
        {
            // Width and height are used only by the Normal modes; the Desktop modes take the
            // primary monitor's size instead.
            IntPtr windowHandle = this.Window.Handle;
            System.Windows.Forms.Form form = (System.Windows.Forms.Form)System.Windows.Forms.Form.FromHandle(windowHandle);
            //set the back color so we don't get a white window in any case
            form.BackColor = System.Drawing.Color.FromArgb(255, this.BackColor.R, this.BackColor.G, this.BackColor.B);

            // attempt to set the window to the center of the screen
            form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

            // http://www.3dbuzz.com/forum/threads/184770-Monogame-Multisampling
            this.GraphicsDeviceManager.PreferMultiSampling = multiSampling;

            // Raised before the device settings change. An unknown screenMode still raises both
            // events with nothing changed in between.
            OnBeforeDisplayModeReset(EventArgs.Empty);

            switch (screenMode)
            {
                case ScreenModes.WindowedNormal:

                    // PreferMultiSampling was set above, so this ApplyChanges applies it together
                    // with the new size.
                    this.GraphicsDeviceManager.PreferredBackBufferWidth = width;
                    this.GraphicsDeviceManager.PreferredBackBufferHeight = height;

                    this.GraphicsDeviceManager.IsFullScreen = false;
                    this.GraphicsDeviceManager.ApplyChanges();

                    form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;

                    break;
                case ScreenModes.WindowedDesktop:

                    // get desktop dimensions
                    this.GraphicsDeviceManager.PreferredBackBufferWidth = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width;
                    this.GraphicsDeviceManager.PreferredBackBufferHeight = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height;

                    this.GraphicsDeviceManager.IsFullScreen = false;
                    this.GraphicsDeviceManager.ApplyChanges();

                    // Without a border the window's client area matches the primary monitor size
                    // set above.
                    form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

                    break;
                case ScreenModes.FullscreenNormal:

                    this.GraphicsDeviceManager.PreferredBackBufferWidth = width;
                    this.GraphicsDeviceManager.PreferredBackBufferHeight = height;

                    this.GraphicsDeviceManager.IsFullScreen = true;
                    this.GraphicsDeviceManager.ApplyChanges();

                    form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

                    break;
                case ScreenModes.FullscreenDesktop:
                    this.GraphicsDeviceManager.PreferredBackBufferWidth = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width;
                    this.GraphicsDeviceManager.PreferredBackBufferHeight = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height;

                    this.GraphicsDeviceManager.IsFullScreen = true;
                    this.GraphicsDeviceManager.ApplyChanges();

                    form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

                    break;
                default:
                    break;
            }

            OnAfterDisplayModeReset(EventArgs.Empty);
        }
        /// <summary>
        /// Sets the startup location of the application.  Only works on when IsFullScreen == false.
        /// Has no effect if IsFullScreen == true, or the window's width or height equals the screen resolution's.
        /// </summary>
        /// <param name="location">the client position on the screen where this application should be at.</param>
        protected void SetStartupWindowLocation(System.Drawing.Point location)
        {
            IntPtr windowHandle = this.Window.Handle;
            System.Windows.Forms.Form form = (System.Windows.Forms.Form)System.Windows.Forms.Form.FromHandle(windowHandle);

            // All three must hold: windowed, and both the form's width and height differ from the
            // display mode. Form.Size includes the border, so a window exactly as wide or as tall
            // as the screen is left where it is.
            if (this.GraphicsDeviceManager.IsFullScreen == false &&
                form.Size.Width != this.GraphicsDeviceManager.GraphicsDevice.DisplayMode.Width &&
                form.Size.Height != this.GraphicsDeviceManager.GraphicsDevice.DisplayMode.Height)
            {
                // place the window at the requested location
                form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                form.Location = location;
            }
        }

        /// <summary>
        /// Every preset enables multisampling. The DesktopSize presets pass 800x600, which the
        /// Desktop screen modes ignore.
        /// </summary>
        public enum DisplayModePresets
        {
            Fullscreen_DesktopSize,
            Fullscreen_800x600,
            Fullscreen_1280x720,
            Fullscreen_1280x800,
            Fullscreen_1920x1080,
            Windowed_DesktopSize,
            Windowed_800x600,
            Windowed_1280x720,
            Windowed_1280x800,
            Windowed_1920x1080
        }

        public void SetDisplayMode(DisplayModePresets option)
        {
            switch (option)
            {
                case DisplayModePresets.Fullscreen_DesktopSize:
                    SetDisplayMode(ScreenModes.FullscreenDesktop, true, 800, 600);
                    break;
                case DisplayModePresets.Fullscreen_800x600:
                    SetDisplayMode(ScreenModes.FullscreenNormal, true, 800, 600);
                    break;
                case DisplayModePresets.Fullscreen_1280x720:
                    SetDisplayMode(ScreenModes.FullscreenNormal, true, 1280, 720);
                    break;
                case DisplayModePresets.Fullscreen_1280x800:
                    SetDisplayMode(ScreenModes.FullscreenNormal, true, 1280, 800);
                    break;
                case DisplayModePresets.Fullscreen_1920x1080:
                    SetDisplayMode(ScreenModes.FullscreenNormal, true, 1920, 1080);
                    break;
                case DisplayModePresets.Windowed_DesktopSize:
                    SetDisplayMode(ScreenModes.WindowedDesktop, true, 800, 600);
                    break;
                case DisplayModePresets.Windowed_800x600:
                    SetDisplayMode(ScreenModes.WindowedNormal, true, 800, 600);
                    break;
                case DisplayModePresets.Windowed_1280x720:
                    SetDisplayMode(ScreenModes.WindowedNormal, true, 1280, 720);
                    break;
                case DisplayModePresets.Windowed_1280x800:
                    SetDisplayMode(ScreenModes.WindowedNormal, true, 1280, 800);
                    break;
                case DisplayModePresets.Windowed_1920x1080:
                    SetDisplayMode(ScreenModes.WindowedNormal, true, 1920, 1080);
                    break;
                default:
                    break;
            }
        }


        public event EventHandler BeforeDisplayModeReset;
        public event EventHandler AfterDisplayModeReset;

        protected virtual void OnBeforeDisplayModeReset(EventArgs e)
        {
            if (BeforeDisplayModeReset != null)
                BeforeDisplayModeReset(this, e);
        }

        protected virtual void OnAfterDisplayModeReset(EventArgs e)
        {
            if (AfterDisplayModeReset != null)
                AfterDisplayModeReset(this, e);
        }

        public enum ScreenModes
        {
            /// <summary>
            /// Windowed mode with the requested size
            /// </summary>
            WindowedNormal,

            /// <summary>
            /// Window mode at the primary monitor's resolution
            /// </summary>
            WindowedDesktop,

            /// <summary>
            /// Fullscreen mode 
            /// </summary>
            FullscreenNormal,

            /// <summary>
            /// Fullscreen mode at the primary monitor's resolution
            /// </summary>
            FullscreenDesktop
        }
        #endregion Initialization and graphics handling


        /// <summary>
        /// Loads the library's shared textures, effects and fonts through the resource-backed
        /// content manager set in Initialize. Frame and ControlFramePart construction reads
        /// Textures.WhiteFillTexture, so they should be created after this runs.
        /// </summary>
        protected override void LoadContent()
        {
            Textures.LoadContent(this.Services);
            Effects.LoadContent(this.Services);
            Fonts.LoadContent(this.Services);
        }

        /// <summary>
        /// Loads content at most once until UnloadContent clears the flag; a repeated call does
        /// nothing.
        /// </summary>
        internal void LoadResourceContent()
        {
            if (!ContentLoaded)
            {
                LoadContent();
                ContentLoaded = true;
            }
        }

        protected override void UnloadContent()
        {
            ContentLoaded = false;
        }

        /// <summary>
        /// CurrentGraphicsDevice and WindowsForm are static, so disposing one FlexApp disposes the
        /// device and form seen through them by every other reader.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (FlexApp.CurrentGraphicsDevice != null)
                FlexApp.CurrentGraphicsDevice.Dispose();

            if (FlexApp.WindowsForm != null)
                FlexApp.WindowsForm.Dispose();

            base.Dispose(disposing);
        }

        #region Update and Draw

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
        #endregion Update and Draw
    }
}

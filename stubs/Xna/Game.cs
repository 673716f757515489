// Stand-in for the XNA framework: the game host, its window (a real Windows Forms Form), components and game loop.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>Time since the last frame.</summary>
    public class GameTime
    {
        public GameTime(TimeSpan elapsedGameTime)
        {
            this.ElapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get; private set; }
    }

    /// <summary>Services of a game, by type.</summary>
    public class GameServiceContainer : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            this.services.Add(type, provider);
        }

        public object GetService(Type type)
        {
            object provider;
            this.services.TryGetValue(type, out provider);
            return provider;
        }
    }

    /// <summary>The game's window over a Windows Forms Form.</summary>
    public class GameWindow
    {
        internal readonly System.Windows.Forms.Form Form;

        internal GameWindow(System.Windows.Forms.Form form)
        {
            this.Form = form;
        }

        /// <summary>The Form's handle, so Form.FromHandle returns the Form.</summary>
        public IntPtr Handle { get { return this.Form.Handle; } }

        public string Title
        {
            set { this.Form.Text = value; }
        }
    }

    /// <summary>A part of the game that is updated each frame while Enabled.</summary>
    public class GameComponent : IDisposable
    {
        public GameComponent(Game game)
        {
            this.Game = game;
            this.Enabled = true;
        }

        public Game Game { get; private set; }
        public bool Enabled { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>A component that is also drawn each frame while Visible.</summary>
    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game)
            : base(game)
        {
            this.Visible = true;
        }

        public bool Visible { get; set; }

        public GraphicsDevice GraphicsDevice { get { return this.Game.GraphicsDevice; } }

        public override void Initialize()
        {
            base.Initialize();
            this.LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }

    /// <summary>The game's components, in the order added.</summary>
    public class GameComponentCollection : Collection<GameComponent>
    {
    }

    /// <summary>Owns the graphics device and the back buffer size; the game window's client size follows it.</summary>
    public class GraphicsDeviceManager
    {
        private readonly Game game;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            this.PreferredBackBufferWidth = 800;
            this.PreferredBackBufferHeight = 480;
            game.Services.AddService(typeof(GraphicsDeviceManager), this);
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }
        public bool PreferMultiSampling { private get; set; }

        public event EventHandler<EventArgs> DeviceResetting;
        public event EventHandler<EventArgs> DeviceReset;

        /// <summary>Creates the device at the preferred size, once.</summary>
        internal void CreateDevice()
        {
            if (this.GraphicsDevice == null)
            {
                this.GraphicsDevice = new GraphicsDevice(this.PreferredBackBufferWidth, this.PreferredBackBufferHeight);
                this.game.Window.Form.ClientSize = new System.Drawing.Size(this.PreferredBackBufferWidth, this.PreferredBackBufferHeight);
            }
        }

        /// <summary>Applies the preferred size and the full-screen flag, between DeviceResetting and DeviceReset.</summary>
        public void ApplyChanges()
        {
            this.CreateDevice();
            if (this.DeviceResetting != null) this.DeviceResetting(this, EventArgs.Empty);
            this.GraphicsDevice.ResizeBackBuffer(this.PreferredBackBufferWidth, this.PreferredBackBufferHeight);
            System.Windows.Forms.Form form = this.game.Window.Form;
            form.WindowState = this.IsFullScreen ? System.Windows.Forms.FormWindowState.Maximized : System.Windows.Forms.FormWindowState.Normal;
            form.ClientSize = new System.Drawing.Size(this.PreferredBackBufferWidth, this.PreferredBackBufferHeight);
            if (this.DeviceReset != null) this.DeviceReset(this, EventArgs.Empty);
        }
    }

    /// <summary>The game: a Form, a graphics device, components and a 60 Hz loop inside Application.Run.</summary>
    public class Game : IDisposable
    {
        private static readonly TimeSpan frameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);

        private readonly System.Windows.Forms.Form form;
        private System.Windows.Forms.Timer timer;
        private bool initialized;

        public Game()
        {
            this.form = new System.Windows.Forms.Form();
            this.Window = new GameWindow(this.form);
            this.Services = new GameServiceContainer();
            this.Components = new GameComponentCollection();
            Input.Mouse.Attach(this.form);
            Input.Keyboard.Attach(this.form);
        }

        public GameWindow Window { get; private set; }
        public GameServiceContainer Services { get; private set; }
        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                GraphicsDeviceManager manager = (GraphicsDeviceManager)this.Services.GetService(typeof(GraphicsDeviceManager));
                return manager == null ? null : manager.GraphicsDevice;
            }
        }

        /// <summary>Creates the device and initializes the game, once.</summary>
        private void beginRun()
        {
            if (this.initialized) return;
            GraphicsDeviceManager manager = (GraphicsDeviceManager)this.Services.GetService(typeof(GraphicsDeviceManager));
            if (manager != null) manager.CreateDevice();
            this.Initialize();
            this.initialized = true;
        }

        /// <summary>Shows the Form and runs the loop until the Form closes.</summary>
        public void Run()
        {
            this.beginRun();
            this.timer = new System.Windows.Forms.Timer { Interval = 1000 / 60 };
            this.timer.Tick += (s, e) => this.tick();
            this.form.Show();
            this.timer.Start();
            System.Windows.Forms.Application.Run(this.form);
            this.timer.Stop();
            this.UnloadContent();
        }

        /// <summary>Initializes on the first call, then runs one Update and one Draw (for tests).</summary>
        public void RunOneFrame()
        {
            this.beginRun();
            this.tick();
        }

        /// <summary>Ends the loop and closes the Form.</summary>
        public void Exit()
        {
            if (this.timer != null) this.timer.Stop();
            this.form.Close();
        }

        private void tick()
        {
            GameTime gameTime = new GameTime(frameTime);
            this.Update(gameTime);
            this.Draw(gameTime);
        }

        /// <summary>Initializes the components added so far, then loads content.</summary>
        protected virtual void Initialize()
        {
            foreach (GameComponent component in new List<GameComponent>(this.Components))
            {
                component.Initialize();
            }
            this.LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in new List<GameComponent>(this.Components))
            {
                if (component.Enabled) component.Update(gameTime);
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (GameComponent component in new List<GameComponent>(this.Components))
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null && drawable.Visible) drawable.Draw(gameTime);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            this.form.Dispose();
        }
    }
}

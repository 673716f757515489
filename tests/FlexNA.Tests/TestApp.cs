using System;
using System.Reflection;
using System.Windows.Forms;
using Screen = FlexNA.Framework.Application.Interactive.Screen;
using FlexNA.Framework.Application;
using FlexNA.Framework.Application.Interactive;

namespace FlexNA.Tests
{
    /// <summary>A FlexApp as a program writes one: a Screen added in Initialize, then the rest built.</summary>
    public class TestApp : FlexApp
    {
        private readonly Action<TestApp> build;

        public TestApp(Action<TestApp> build = null)
        {
            this.build = build;
        }

        public Screen Screen { get; private set; }

        protected override void Initialize()
        {
            this.Screen = new Screen(this);
            this.Components.Add(this.Screen);
            base.Initialize();
            if (this.build != null) this.build(this);
        }

        /// <summary>Calls the protected SetStartupWindowLocation, as a subclass does.</summary>
        public void PlaceWindowAt(System.Drawing.Point location)
        {
            this.SetStartupWindowLocation(location);
        }

        /// <summary>Runs the given number of frames.</summary>
        public void Frames(int count = 1)
        {
            for (int i = 0; i < count; i++) this.RunOneFrame();
        }

        /// <summary>Raises a protected event method of the game Form, as Windows Forms does.</summary>
        public static void Raise(string method, EventArgs e)
        {
            typeof(Form).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
                .Invoke(FlexApp.WindowsForm, new object[] { e });
        }

        private static MouseEventArgs mouse(int x, int y, MouseButtons button = MouseButtons.None, int clicks = 0, int delta = 0)
        {
            return new MouseEventArgs(button, clicks, x, y, delta);
        }

        /// <summary>The centre of a control's mouse region, in the Form's client coordinates.</summary>
        public static Microsoft.Xna.Framework.Point Centre(FlexNA.Framework.Application.Interactive.Controls.Control control)
        {
            Microsoft.Xna.Framework.Rectangle r = control.GetMouseEnterRegion();
            return new Microsoft.Xna.Framework.Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        /// <summary>Moves the mouse there and lets it rest for some frames, so the controls under it are entered.</summary>
        public void Move(int x, int y, int frames = 4)
        {
            Raise("OnMouseMove", mouse(x, y));
            this.Frames(frames);
        }

        /// <summary>Presses the left button there; a frame polls it held.</summary>
        public void Press(int x, int y)
        {
            Raise("OnMouseDown", mouse(x, y, MouseButtons.Left, 1));
            this.Frames();
        }

        /// <summary>Releases the left button there, as a click's MouseClick and MouseUp.</summary>
        public void Release(int x, int y)
        {
            Raise("OnMouseClick", mouse(x, y, MouseButtons.Left, 1));
            Raise("OnMouseUp", mouse(x, y, MouseButtons.Left, 1));
            this.Frames();
        }

        /// <summary>Moves there, rests, and clicks the left button quickly, with no frame while it is held.</summary>
        public void Click(int x, int y)
        {
            this.Move(x, y);
            Raise("OnMouseDown", mouse(x, y, MouseButtons.Left, 1));
            this.Release(x, y);
        }

        /// <summary>Clicks twice, the second press raising MouseDoubleClick.</summary>
        public void DoubleClick(int x, int y)
        {
            this.Click(x, y);
            Raise("OnMouseDown", mouse(x, y, MouseButtons.Left, 2));
            Raise("OnMouseDoubleClick", mouse(x, y, MouseButtons.Left, 2));
            Raise("OnMouseUp", mouse(x, y, MouseButtons.Left, 2));
            this.Frames();
        }

        /// <summary>Turns the wheel there.</summary>
        public void Wheel(int x, int y, int delta)
        {
            Raise("OnMouseWheel", mouse(x, y, MouseButtons.None, 0, delta));
            this.Frames();
        }

        /// <summary>Types a key as the Form reports it: PreviewKeyDown and KeyDown, a frame, then KeyUp.</summary>
        public void Type(Keys key, bool shift = false)
        {
            Keys data = key | (shift ? Keys.Shift : Keys.None);
            Raise("OnPreviewKeyDown", new PreviewKeyDownEventArgs(data));
            Raise("OnKeyDown", new KeyEventArgs(data));
            this.Frames();
            Raise("OnKeyUp", new KeyEventArgs(data));
            this.Frames();
        }
    }
}

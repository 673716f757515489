using System;
using System.Reflection;
using Form = System.Windows.Forms.Form;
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
    }
}

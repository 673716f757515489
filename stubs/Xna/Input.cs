// Stand-in for the XNA framework: input devices read from the game window's Windows Forms events.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Input
{
    public enum ButtonState
    {
        Released,
        Pressed
    }

    /// <summary>Keyboard keys, with the Windows virtual-key codes.</summary>
    public enum Keys
    {
        Back = 8,
        Tab = 9,
        Capital = 20,
        Space = 32,
        End = 35,
        Home = 36,
        Left = 37,
        Up = 38,
        Right = 39,
        Down = 40,
        Delete = 46,
        D0 = 48, D1, D2, D3, D4, D5, D6, D7, D8, D9,
        A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        NumPad0 = 96, NumPad1, NumPad2, NumPad3, NumPad4, NumPad5, NumPad6, NumPad7, NumPad8, NumPad9,
        Multiply = 106,
        Add = 107,
        Subtract = 109,
        Decimal = 110,
        Divide = 111,
        LeftShift = 160,
        RightShift = 161,
        OemSemicolon = 186,
        Oemplus = 187,
        Oemcomma = 188,
        OemMinus = 189,
        OemPeriod = 190,
        OemQuestion = 191,
        Oemtilde = 192,
        OemOpenBrackets = 219,
        OemPipe = 220,
        OemCloseBrackets = 221,
        OemQuotes = 222
    }

    /// <summary>Gamepad buttons, with XNA's flag values.</summary>
    public enum Buttons
    {
        DPadUp = 1,
        DPadDown = 2,
        DPadLeft = 4,
        DPadRight = 8,
        Start = 16,
        Back = 32,
        LeftStick = 64,
        RightStick = 128,
        LeftShoulder = 256,
        RightShoulder = 512,
        A = 4096,
        B = 8192,
        X = 16384,
        Y = 32768
    }

    /// <summary>The mouse's position in client coordinates, its buttons and its wheel total.</summary>
    public struct MouseState
    {
        public MouseState(int x, int y, int scrollWheel, ButtonState leftButton, ButtonState middleButton,
            ButtonState rightButton, ButtonState xButton1, ButtonState xButton2)
            : this()
        {
            this.X = x;
            this.Y = y;
            this.ScrollWheelValue = scrollWheel;
            this.LeftButton = leftButton;
            this.MiddleButton = middleButton;
            this.RightButton = rightButton;
            this.XButton1 = xButton1;
            this.XButton2 = xButton2;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int ScrollWheelValue { get; private set; }
        public ButtonState LeftButton { get; private set; }
        public ButtonState MiddleButton { get; private set; }
        public ButtonState RightButton { get; private set; }
        public ButtonState XButton1 { get; private set; }
        public ButtonState XButton2 { get; private set; }
    }

    /// <summary>The mouse as the game window's MouseMove, MouseDown, MouseUp and MouseWheel events last reported it.</summary>
    public static class Mouse
    {
        private static int x, y, wheel;
        private static System.Windows.Forms.MouseButtons held;

        /// <summary>Follows the game window's mouse events.</summary>
        internal static void Attach(System.Windows.Forms.Form form)
        {
            x = y = wheel = 0;
            held = System.Windows.Forms.MouseButtons.None;
            form.MouseMove += (s, e) => { x = e.X; y = e.Y; };
            form.MouseDown += (s, e) => { x = e.X; y = e.Y; held |= e.Button; };
            form.MouseUp += (s, e) => { x = e.X; y = e.Y; held &= ~e.Button; };
            form.MouseWheel += (s, e) => { wheel += e.Delta; };
        }

        private static ButtonState state(System.Windows.Forms.MouseButtons button)
        {
            return (held & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }

        public static MouseState GetState()
        {
            return new MouseState(x, y, wheel,
                state(System.Windows.Forms.MouseButtons.Left),
                state(System.Windows.Forms.MouseButtons.Middle),
                state(System.Windows.Forms.MouseButtons.Right),
                state(System.Windows.Forms.MouseButtons.XButton1),
                state(System.Windows.Forms.MouseButtons.XButton2));
        }
    }

    /// <summary>The keys held down at one moment.</summary>
    public struct KeyboardState
    {
        private readonly HashSet<Keys> keys;

        internal KeyboardState(IEnumerable<Keys> keys)
        {
            this.keys = new HashSet<Keys>(keys);
        }

        public bool IsKeyDown(Keys key) { return this.keys != null && this.keys.Contains(key); }
        public bool IsKeyUp(Keys key) { return !this.IsKeyDown(key); }
    }

    /// <summary>The keyboard as the game window's KeyDown and KeyUp events last reported it.</summary>
    public static class Keyboard
    {
        private static readonly HashSet<Keys> held = new HashSet<Keys>();

        /// <summary>Follows the game window's key events; the Shift key counts as LeftShift.</summary>
        internal static void Attach(System.Windows.Forms.Form form)
        {
            held.Clear();
            form.KeyDown += (s, e) => held.Add(toXna(e.KeyCode));
            form.KeyUp += (s, e) => held.Remove(toXna(e.KeyCode));
        }

        private static Keys toXna(System.Windows.Forms.Keys key)
        {
            return key == System.Windows.Forms.Keys.ShiftKey ? Keys.LeftShift : (Keys)(int)key;
        }

        public static KeyboardState GetState()
        {
            return new KeyboardState(held);
        }
    }

    /// <summary>The gamepad buttons held down at one moment.</summary>
    public struct GamePadState
    {
        private readonly Buttons buttons;

        /// <summary>A state with the given buttons down (for tries and tests).</summary>
        public GamePadState(params Buttons[] buttons)
        {
            this.buttons = buttons.Aggregate((Buttons)0, (all, b) => all | b);
        }

        public bool IsButtonDown(Buttons button) { return (this.buttons & button) == button; }
        public bool IsButtonUp(Buttons button) { return !this.IsButtonDown(button); }
    }

    /// <summary>A device stand-in: no button is down unless a state was given with SetState.</summary>
    public static class GamePad
    {
        private static readonly GamePadState[] states = new GamePadState[4];

        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return states[(int)playerIndex];
        }

        /// <summary>Gives the state that GetState reports for the player (for tries and tests).</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            states[(int)playerIndex] = state;
        }
    }
}

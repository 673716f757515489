using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using System.Windows.Forms;

namespace FlexNA.Framework.Application.Interactive
{
    /// <summary>
    /// Represents input data that was provied to a screen through a polling mechanism.
    /// </summary>
    public class PollingInputMessage : InputMessage
    {
        /// <summary>
        /// The GameTime associated with the polling event.
        /// </summary>
        public GameTime GameTime { get; set; }

        /// <summary>
        /// Initializes the message.
        /// </summary>
        /// <param name="gameTime">The GameTime associated with the polling event.</param>
        public PollingInputMessage(GameTime gameTime)
        {
            // This stores the GameTime reference that is passed in. The derived gamepad, keyboard
            // and mouse messages keep it together with their current and previous device states.
            this.GameTime = gameTime;
        }
    }

    /// <summary>
    /// Represents input data that was provided to a screen through a polling mechanism, specifically
    /// for gamepad controllers.
    /// </summary>
    public class GamepadPollingInputMessage : PollingInputMessage
    {
        /// <summary>
        /// The state of gamepad input at the current update step.
        /// </summary>
        public GamePadState CurrentGamepadState { get; set; }
        
        /// <summary>
        /// The state of gamepad input at the prior update step.
        /// </summary>
        public GamePadState PreviousGamepadState { get; set; }

        /// <summary>
        /// Initializes the message.
        /// </summary>
        /// <param name="gameTime">The GameTime associated with the polling event.</param>
        public GamepadPollingInputMessage(GameTime gameTime) : base(gameTime) { }
    }

	/// <summary>
    /// Represents input data that was provided to a screen through a polling mechanism, specifically
    /// for keyboard controllers.
    /// </summary>
    public class KeyboardPollingInputMessage : PollingInputMessage
    {
        /// <summary>
        /// The state of keyboard input at the current update step.
        /// </summary>
        public KeyboardState CurrentKeyboardState { get; set; }

        /// <summary>
        /// The state of keyboard input at the prior update step.
        /// </summary>
        public KeyboardState PreviousKeyboardState { get; set; }

        /// <summary>
        /// Initializes the message.
        /// </summary>
        /// <param name="gameTime">The GameTime associated with the polling event.</param>
        public KeyboardPollingInputMessage(GameTime gameTime) : base(gameTime) { }
    }

	/// <summary>
    /// Represents input data that was provided to a screen through a polling mechanism, specifically
    /// for mouse controllers.
    /// </summary>
    public class MousePollingInputMessage : PollingInputMessage
    {
        /// <summary>
        /// The state of mouse input at the current update step.
        /// </summary>
        public MouseState CurrentMouseState { get; set; }

        /// <summary>
        /// The state of mouse input at the prior update step.
        /// </summary>
        public MouseState PreviousMouseState { get; set; }

        /// <summary>
        /// Initializes the message.
        /// </summary>
        /// <param name="gameTime">The GameTime associated with the polling event.</param>
        public MousePollingInputMessage(GameTime gameTime) : base(gameTime) { }
    }

    /// <summary>
    /// Represents input data that was provided to a screen through Windows keyboard events.
    /// </summary>
    public class WindowsKeyboardEventMessage: InputMessage
    {
        /// <summary>
        /// Gets or sets the keyboard value.
        /// </summary>
        public int KeyCode { get; set; }

        /// <summary>
        /// Gets the key data as a System.Windows.Forms.Keys enumeration.
        /// </summary>
        public System.Windows.Forms.Keys Key { get; set; }

        /// <summary>
        /// Whether or not the shift key has been pressed.
        /// </summary>
        public bool Shift { get; set; }

    }

    /// <summary>
    /// Represents input data that was provided to a screen through Windows mouse events.
    /// </summary>
    public class WindowsMouseEventMessage: InputMessage
    {
        /// <summary>
        ///     Gets the current position and any other status information
        ///     about the mouse pointer.
        ///  </summary>
        public MouseEventArgs MouseEventArgs { get; set; }

        /// <summary>
        /// Gets or sets the current state of mouse buttons.
        /// Uses the enumerated values of MouseButtonEventTypes as flags.
        /// </summary>
        /// <seealso cref="MouseButtonEventTypes"/>
        public MouseButtonEventTypes MouseButtonEventType { get; set; }
    }
}

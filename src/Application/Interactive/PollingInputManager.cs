using System;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace FlexNA.Framework.Application.Interactive
{
    /// <summary>
    /// Keeps two consecutive snapshots of one device so callers can spot changes between frames,
    /// such as a key that was up and is now down.
    /// </summary>
    public class StatePoller<T>
    {
        public T CurrentState { get; set; }
        public T PreviousState { get; set; }

        public StatePoller()
        {
        }
    }

    /// <summary>
    /// A class that provides specific input functionality by 
    /// method polling the mouse, keyboard, and gamepad instead of using events.
    /// </summary>
    public class PollingInputManager
    {
        public StatePoller<GamePadState> GamePad { get; set; }
        public StatePoller<KeyboardState> Keyboard { get; set; }
        public StatePoller<MouseState> Mouse { get; set; }

        /// <summary>
        /// Indicates whether or not this manager has been properly initialized.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Indicates whether or not this manager has
        /// had its Begin method called more than once per its
        /// End method.  If this flag is false while attempting
        /// to call the Begin method, an exception is thrown.
        /// </summary>
        private bool began;

        /// <summary>
        /// Indicates whether or not this manager has
        /// had its End method called more than once per
        /// its Begin method.  If this flag is false while attempting
        /// to call the End method, an exception is thrown.
        /// </summary>
        private bool ended;

        public PollingInputManager()
        {
            this.GamePad = new StatePoller<GamePadState>();
            this.Keyboard = new StatePoller<KeyboardState>();
            this.Mouse = new StatePoller<MouseState>();
        }

        /// <summary>
        /// Initializes this manager with its previous
        /// states so that the next time its Begin method is called,
        /// its current states and previous states are valid.
        /// </summary>
        public void Initialize()
        {
            // Filling in the previous states first means the first Begin already has a valid
            // previous state, so no edge is reported as false on the first frame.
            this.GamePad.PreviousState = Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One);
            this.Keyboard.PreviousState = Microsoft.Xna.Framework.Input.Keyboard.GetState();
            this.Mouse.PreviousState = Microsoft.Xna.Framework.Input.Mouse.GetState();

            initialized = true;
        }

        /// <summary>
        /// Updates this manager's current states.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Thrown when this manager is not initialized, is called twice in a row
        /// without the End method being called, or is called before its End method
        /// has been called in the same frame.
        /// </exception>
        public void Begin()
        {
            if (!initialized)
            {
                throw new InvalidOperationException(
                    "Attempt to call Begin() on " +
                    GetType().Name +
                    " without first calling Initialize()");
            }
            // Begin clears ended and End clears began, so each Begin must be followed by an End.
            if (began && !ended)
            {
                throw new InvalidOperationException(
                    "Attempt to call Begin() on " +
                    GetType().Name +
                    " without first calling End()");
            }

            // Only the first player's gamepad is polled.
            this.GamePad.CurrentState = Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One);
            this.Keyboard.CurrentState = Microsoft.Xna.Framework.Input.Keyboard.GetState();
            this.Mouse.CurrentState = Microsoft.Xna.Framework.Input.Mouse.GetState();
            began = true;
            ended = false;
        }

        /// <summary>
        /// Assigns all current state information to be the input state information
        /// of the next frame in the manager's history.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">
        /// Thrown when this manager is not initialized, is called twice in a row
        /// without the Begin method being called, or is called before its Begin method
        /// has been called in the same frame.
        /// </exception>
        public void End()
        {
            if (!initialized)
            {
                throw new InvalidOperationException(
                    "Attempt to call Begin() on "
                    + GetType().Name
                    + " without first calling Initialize()");
            }
            if (!began)
            {
                throw new InvalidOperationException(
                    "Attempt to call End() on "
                    + GetType().Name
                    + " without first calling Begin()");
            }

            // Copying current into previous at the end of the frame is what lets the next Begin
            // show the change between two frames. If End is skipped, previous stays stale and
            // edges repeat.
            this.GamePad.PreviousState = this.GamePad.CurrentState;
            this.Keyboard.PreviousState = this.Keyboard.CurrentState;
            this.Mouse.PreviousState = this.Mouse.CurrentState;
            ended = true;
            began = false;
        }
    }
}

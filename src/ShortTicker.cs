using System.Linq;

namespace FlexNA.Framework
{
    /// <summary>
    /// Represents a ticker that counts down a ushort value
    /// </summary>
    public class ShortTicker
    {
        #region Fields

        /// <summary>
        /// Counts only after Start. Reset and Set leave started and paused unchanged, and Set also
        /// leaves expired unchanged, so call Reset to clear Expired.
        /// </summary>
        ushort value;
        ushort init_value;
        bool expired;
        bool started;
        bool paused;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this ticker has expired
        /// </summary>
        public bool Expired
        {
            get { return expired; }
        }

        /// <summary>
        /// Gets the current value of the ticker
        /// </summary>
        public ushort Value
        {
            get { return value; }
        }

        /// <summary>
        /// Gets a value indicating whether the ticker is currently paused
        /// </summary>
        public bool Paused
        {
            get { return paused; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new ShortTicker
        /// </summary>
        /// <param name="start">Value from which to begin counting down from</param>
        public ShortTicker(ushort start)
        {
            init_value = start;
            value = start;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets a new value from which to start counting from
        /// </summary>
        /// <param name="start">Value from which to begin counting down from</param>
        public void Set(ushort start)
        {
            init_value = start;
            value = start;
        }

        /// <summary>
        /// Resets the ticker to its initial value
        /// </summary>
        public void Reset()
        {
            value = init_value;
            expired = false;
        }

        /// <summary>
        /// Starts the ticker
        /// </summary>
        public void Start()
        {
            started = true;
        }

        /// <summary>
        /// Pauses the ticker
        /// </summary>
        public void Pause()
        {
            paused = true;
        }

        /// <summary>
        /// Resumes the ticker (if paused)
        /// </summary>
        public void Resume()
        {
            paused = false;
        }

        /// <summary>
        /// Toggles the pause state of the ticker (i.e., if it was paused, un-pauses it, else, pauses it)
        /// </summary>
        public void TogglePause()
        {
            paused = !paused;
        }

        /// <summary>
        /// Updates the ticker (by counting down)
        /// </summary>
        public void Update()
        {
            if (started && !paused)
            {
                // Without this guard the unsigned value would wrap from 0 to ushort.MaxValue.
                if (value > 0)
                    value--;

                // For an unsigned value this means zero. It holds on the update that reaches 0 and
                // on every one after, so a start of 3 expires on the third Update and a start of 0
                // on the first.
                if (value <= 0)
                {
                    expired = true;
                    value = 0;
                }
            }
        }

        #endregion
    }
}

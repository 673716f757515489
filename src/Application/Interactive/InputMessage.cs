namespace FlexNA.Framework.Application.Interactive
{
    /// <summary>
    /// Represents input data that was provided to a screen through an event
    /// or a polling mechanism.
    /// <para>
    /// An InputMessage can be considered either processed or not processed.
    /// It its technically arbitrary how a message should be considered processed
    /// or not processed, but a message should always be considered processed and
    /// not sent to screens further down the stack when a screen that is higher on
    /// the stack uses the message in some way to affect the screen.  If the message
    /// is marked as processed, it will not be sent to other screens down the
    /// stack unless some other mechanism explicitly refers to them.
    /// </para>
    /// <para>
    /// The Message property, which is optional, is meant to be used as a means of
    /// communicating that a key was pressed, a mouse button was clicked, etc.  More
    /// complex types derived from InputMessage may use other mechanisms than,
    /// or in addition to, the Message property to further qualify the message.
    /// </para>
    /// <para>
    /// A Message value will normally indicate the type of event that occurred, such
    /// as "MousePress" or "KeyDown".  The intent is that the same message may
    /// be produced in response to different types of input events, if the events are
    /// semantically similar.  For example, both a mouse button press and a touch
    /// screen touch could indicate "ButtonPress", albeit in response to different
    /// underlying event types.
    /// </para>
    /// </summary>
    /// <remarks>
    /// An event occurring as a result of user input should quite literally
    /// service input devices, then translate the input into class InputMessages, or
    /// more specific class derivations of InputMessage, and send these initialized
    /// objects to FlexGame.BroadcastInput to be delivered to screens that are on the
    /// syncronized stack.
    /// </remarks>
    public abstract class InputMessage
    {
        /// <summary>
        /// A representation of input data.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Whether or not this message has been processed.
        /// </summary>
        public bool Processed { get; set; }
    }
}

using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Application._be;
using FlexNA.Framework.Application.Interactive;

namespace FlexNA.Framework.Application._be
{
    /// <summary>
    /// A 2D drawable image.
    /// </summary>
    public abstract class DrawableEntity2D : IDisposable
    {
        #region Fields
        internal Renderer2D renderer2D;
        internal Randomizer randomizer;
        #endregion

        #region Methods

        #region abstract
        internal abstract void Update(GameTime gameTime);

        internal abstract void Draw(GameTime gameTime);
        #endregion

        #endregion


        #region Properties

        #region abstract
        /// <summary>
        /// Dead is only a flag. RemoveDead uses it to drop elements from a list.
        /// </summary>
        internal virtual bool Dead { get; set; }
        #endregion

        /// <summary>
        /// For systems that provide easy access to a FlexScreen
        /// from objects above the screen's level in the software hierarchy,
        /// use this property to have quick access to the screen
        /// that created this datum.
        /// </summary>
        protected Screen MyScreen { get; private set; }

        /// <summary>
        ///     Gets or sets render states used for drawing pixels.
        /// </summary>
        public BlendState BlendState { get; set; }

        /// <summary>
        ///     Gets or sets a color map for drawing pixels.
        /// </summary>
        public FlexColor Tint { get; set; }

        public float Opacity { get; set; }

        public float Saturation { get; set; }

        /// <summary>
        ///     Gets/Sets a string that can be assigned to the variable.
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        ///     Determines if the image should be drawn flipped horizontally, flipped vertically, or unflipped.
        /// </summary>
        public SpriteEffects FlipMode { get; set; }

        /// <summary>
        /// Determines if the image will be sent to the Renderer2D for drawing.
        /// Note that this property does not affect whether or not child visuals
        /// will be drawn, and does not have any bearing over whether Update
        /// is called or not.
        /// </summary>
        public virtual bool Visible { get; set; }

        /// <summary>
        /// Determines if the Update() method is called on this object.
        /// Note that this property does not affect Draw.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The rendering order for objects.
        /// The higher the number, the later the image will be drawn.
        /// </summary>
        public float ZOrder { get; set; }

        #endregion Properties

        /// <summary>
        ///     Initializes an instance of a DrawableEntity2D derived class.
        /// </summary>
        /// <param name="screen">
        ///     Each object of class DrawableEntity2D must be assigned to a screen so that it can access
        ///     the Renderer2D object attached to the screen that creates it.
        /// </param>
        public DrawableEntity2D(Screen screen)
        {
            // The check runs before the renderer is taken from the screen, so an uninitialized
            // screen fails here and not later during drawing.
            if (!screen.Initialized)
            {
                throw new InvalidOperationException(
                    "The specified screen has not been initialized.  Screens must be added"
                    + " to the list of components in a FlexApp object or explicitly"
                    + " initialized before they can be used to create drawable entities.");
            }

            this.MyScreen = screen;
            // The renderer belongs to the screen, so every entity created on one screen shares the
            // same Renderer2D.
            this.renderer2D = screen.Renderer2D;
            // Each entity gets its own seed, also when many are created within the same millisecond.
            this.randomizer = new Randomizer(new Random(Guid.NewGuid().GetHashCode()));

            this.Opacity = 1.0f;
            this.FlipMode = SpriteEffects.None;
        }

        public virtual void Dispose()
        {
            // The renderer and the screen are shared with every other entity on the screen, so the
            // entity only lets go of them.
            this.renderer2D = null;
            this.MyScreen = null;
        }
    }
}

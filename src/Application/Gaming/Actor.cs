/*
 * Actor is an interactive sprite with a life state and an optional countdown that ends its life.
 * The constructor centres the origin, starts the actor alive, gives it its own copy of the texture
 * and reads that copy's pixels into textureData for pixel collision tests. Each Update call first
 * moves the sprite through the base class, then counts the expiry down while the actor is not
 * dead. Draw skips dead actors and, after drawing a visible actor, writes any overlay pixels into
 * its private texture and clears collidedObject.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Physics;

namespace FlexNA.Framework.Application.Gaming
{

    public class Actor : InteractiveSprite
    {

        public enum ObjectState { Dead, Dying, Alive };
        public string Name;
        /// <summary>
        /// Dying is kept apart from Dead, so the Dead property reads true only in the Dead state.
        /// </summary>
        protected ObjectState currentState;

        protected bool expirationEnabled;
        protected int expirationTime;

        protected Actor collidedObject;

        #region Public Properties
        public bool IsPlayerControlled { get; set; }
        #endregion


        public Actor(Screen screen, Texture2D texture) : base(screen, texture)
        {
            World.Origin = EntityWorld2D.GetCenterPoint(texture.Width, texture.Height);
            currentState = ObjectState.Alive;
            expirationEnabled = false;
            expirationTime = 0;

            // The actor draws a private copy, so later SetData calls on this actor's texture do
            // not alter the shared source texture.
            Texture = texture = CloneTexture(texture);
            textureData = new Color[texture.Width * texture.Height];
            texture.GetData<Color>(textureData);

            rnd = new Random(Guid.NewGuid().GetHashCode());
        }

        /// <summary>
        /// Copies each mip level; every level halves both sides, down to one pixel.
        /// </summary>
        private static Texture2D CloneTexture(Texture2D sourceTexture)
        {
            Texture2D cloned;
            // The copy gets a mip chain only when the source has one; otherwise the loop below
            // copies just level 0.
            if (sourceTexture.LevelCount > 1)
            {
                cloned = new Texture2D(sourceTexture.GraphicsDevice, sourceTexture.Width, sourceTexture.Height, true,
                                            sourceTexture.Format);
            }
            else
            {
                //We don't actually have any levels.
                cloned = new Texture2D(sourceTexture.GraphicsDevice, sourceTexture.Width, sourceTexture.Height, false,
                                            sourceTexture.Format);
            }

            // For a 64x32 source the level sizes run 2048, 512, 128 pixels and so on, down to 2x1
            // and then 1x1.
            int width = sourceTexture.Width, height = sourceTexture.Height;
            int totalPixels = width * height;

            for (int currentLevel = 0; currentLevel < cloned.LevelCount; currentLevel++)
            {
                Color[] textureData = new Color[totalPixels];
                sourceTexture.GetData<Color>(currentLevel, null, textureData, 0, totalPixels);

                cloned.SetData<Color>(currentLevel, null, textureData, 0, totalPixels);

                width = Math.Max(1, width / 2);
                height = Math.Max(1, height / 2);
                totalPixels = width * height;
            }

            return cloned;
        }

        public ObjectState CurrentState { get { return currentState; } set { currentState = value; } }

        internal override bool Dead
        {
            get
            {
                return currentState == ObjectState.Dead;
            }
            set
            {
                // Assigning false always sets Alive, so a Dying actor also comes back to life.
                if (value) currentState = ObjectState.Dead;
                else currentState = ObjectState.Alive;
            }
        }


        public override void Update(GameTime gameTime, float spdFactor = 1)
        {
            base.Update(gameTime, spdFactor);

            // The countdown is in Update calls, not seconds, and spdFactor does not change its
            // pace.
            if ((currentState != ObjectState.Dead) && (expirationEnabled))
            {
                expirationTime -= 1;
                // The test is <= rather than ==, so a start value of 0 or below ends the actor on
                // its first counted update.
                if (expirationTime <= 0)
                    Dead = true;
            }
        }



        internal override void Draw(GameTime gameTime)
        {
            if (Dead) return;

            base.Draw(gameTime);
            // Overlay pixels are written only for a visible actor that has overlay data;
            // collidedObject is cleared in that same case and no other.
            if (Visible && overlayData != null)
            {
                Texture.SetData<Color>(overlayData);
                collidedObject = null;
            }
        }
    }
}

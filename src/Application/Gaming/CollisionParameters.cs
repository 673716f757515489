/*
 * Holds the collision settings for one sprite as a mutable set of values: whether it takes part in
 * collisions, one sprite it is exempt from, a numeric group, whether pixel-level tests are on, a
 * per-frame hit flag and an optional contact point. Nothing here acts on these values; each
 * property only reads or writes its field.
 */
using System;
using FlexNA.Framework.Application.Gaming;
using Microsoft.Xna.Framework;

namespace FlexNA.Framework.Application.Gaming
{
    public class CollisionParameters
    {
        bool canCollide;
        /// <summary>
        /// Nothing in this class resets this flag between frames.
        /// </summary>
        bool hasCollidedThisFrame;
        InteractiveSprite cannotCollideWith;
        float collisionGroupID;
        /// <summary>
        /// Nullable so that "no contact recorded" can be told apart from a contact at (0,0).
        /// </summary>
        Nullable<Vector2> collisionPoint;
        /// <summary>
        /// Protected rather than private, so subclasses can change it without going through the
        /// property.
        /// </summary>
        protected bool pixelCollisionsEnabled;

        public bool CanCollide
        {
            get
            {
                return this.canCollide;
            }
            set
            {
                canCollide = value;
            }
        }

        public bool HasCollidedThisFrame
        {
            get
            {
                return hasCollidedThisFrame;
            }
            set
            {
                this.hasCollidedThisFrame = value;
            }
        }

        public InteractiveSprite CannotCollideWith
        {
            get
            {
                return cannotCollideWith;
            }
            set
            {
                this.cannotCollideWith = value;
            }
        }

        public float CollisionGroupID
        {
            get
            {
                return collisionGroupID;
            }
            set
            {
                this.collisionGroupID = value;
            }
        }

        public Nullable<Vector2> CollisionPoint
        {
            get
            {
                return this.collisionPoint;
            }
            set
            {
                this.collisionPoint = value;
            }
        }

        public bool PixelCollisionsEnabled
        {
            get
            {
                return pixelCollisionsEnabled;
            }
            set
            {
                pixelCollisionsEnabled = value;
            }
        }

        /// <summary>
        /// Defaults: collisions on, no exempt sprite, group 0, pixel tests off.
        /// </summary>
        public CollisionParameters()
            : this(true, null, 0, false)
        {
        }

        /// <summary>
        /// Sets only the two common values and keeps the exempt sprite null and pixel tests off.
        /// </summary>
        public CollisionParameters(bool canCollide, float collisionGroupID)
            : this(canCollide, null, collisionGroupID, false)
        {
        }

        public CollisionParameters(bool canCollide, InteractiveSprite cannotCollideWith, float collisionGroupID, bool pixelCollisionsEnabled)
        {
            this.canCollide = canCollide;
            this.cannotCollideWith = cannotCollideWith;
            this.collisionGroupID = collisionGroupID;
            // Starts with HasValue false, so CollisionPoint reads as empty until something assigns
            // it.
            collisionPoint = new Nullable<Vector2>();
            this.pixelCollisionsEnabled = pixelCollisionsEnabled;
        }
    }
}

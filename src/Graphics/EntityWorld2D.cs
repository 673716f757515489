using System;
using Microsoft.Xna.Framework;

namespace FlexNA.Framework.Graphics
{
    /// <summary>
    ///     Contains information about an entity's position, rotation, and origin.
    /// </summary>
    public class EntityWorld2D: ICloneable
    {
        #region Fields

        private Vector2 position;
        private Vector2 origin;
        private Vector2 scale;
        private float rotation;

        #endregion Fields


        #region Properties

        /// <summary>
        ///     Gets/Sets the position of an entity in the game world.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        ///     Gets/Sets the scale of an entity in the game world.
        /// </summary>
        public Vector2 Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        ///     Gets/Sets the scale of an entity
        ///     using a single float variable instead
        ///     of a vector.
        /// </summary>
        public float Zoom
        {
            set { scale = new Vector2(value, value); }
            // Zoom reads back only the Y scale, so after Scale is set to unequal axes, Zoom
            // reports the vertical factor alone.
            get { return scale.Y; }
        }

        /// <summary>
        ///     Gets/Sets the rotational angle of an entity.
        /// </summary>
        public float Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        /// <summary>
        ///     Gets/Sets an origin to use when culling an object, typically the center
        ///     of the sprite.
        /// </summary>
        public Vector2 Origin
        {
            get { return origin; }
            set { origin = value; }
        }

        #endregion Properties


        #region Constructors

        /// <summary>
        ///     Assigns default values to a default world transform.
        /// </summary>
        public EntityWorld2D() : this(Vector2.Zero, new Vector2(1.0f), 0.0f, Vector2.Zero) { }

        /// <summary>
        ///     Assigns initial values to a world transform.
        /// </summary>
        /// <param name="position">The game world position of the entity.</param>
        /// <param name="scale">The scale of the entity.</param>
        /// <param name="rotation">The angle of the entity.</param>
        /// <param name="origin">The origin to use when culling the object.</param>
        public EntityWorld2D(Vector2 position, Vector2 scale, float rotation, Vector2 origin)
        {
            this.position = position;
            this.origin = origin;
            this.scale = scale;
            this.rotation = rotation;
        }

        #endregion Constructors


        #region Methods

        /// <summary>
        ///     Calculates a transform matrix that can be used to render
        ///     the associated entity with the Renderer2D class.
        /// </summary>
        /// <returns>
        ///     A transform matrix that can be used to render entities.
        /// </returns>
        public Matrix GetTransform()
        {
            // XNA multiplies row vectors left to right, so a point is first shifted by -origin,
            // then scaled, rotated about that origin and finally moved to position. For example,
            // origin (8,8), scale 2 and position (100,50) put the local point (8,8) at (100,50).
            return Matrix.CreateTranslation(new Vector3(-origin, 0.0f)) *
                Matrix.CreateScale(new Vector3(scale, 1.0f)) *
                Matrix.CreateRotationZ(rotation) *
                Matrix.CreateTranslation(new Vector3(position, 0.0f));
        }

        /// <summary>
        ///     Returns a centerpoint
        ///     based on dimensions.
        /// </summary>
        public static Vector2 GetCenterPoint(int width, int height)
        {
            // Division is done in floats so odd sizes keep the half pixel; width 5 and height 3
            // give (2.5, 1.5).
            return new Vector2(width / 2.0f, height / 2.0f);
        }

        #endregion Methods


        /// <summary>
        /// MemberwiseClone copies the Vector2 and float fields by value, so the copy shares no
        /// state with this instance.
        /// </summary>
        public EntityWorld2D Copy()
        {
            return (EntityWorld2D)this.MemberwiseClone();
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Physics;

namespace FlexNA.Framework.Application.Gaming
{

    /// <summary>
    /// A screen sprite with velocity-based movement and a layered collision test: flags, circle
    /// reach, then bounding box or per-pixel overlap.
    /// </summary>
    public class InteractiveSprite : ScreenElement2D, IPhysics
    {
        protected Color[] textureData;
        protected Color[] overlayData;

        protected PhysicsData physics;
        protected CollisionParameters collisionOptions;

        protected Random rnd;

        #region Public Properties

        public PhysicsData Physics { get { return physics; } set { physics = value; } }

        public CollisionParameters CollisionOptions { get { return collisionOptions; } set { collisionOptions = value; } }

        public override Texture2D Texture
        {
            get { return base.Texture; }
            set
            {
                base.Texture = value;
                FillTextureData(value);
            }
        }

        /// <summary>
        /// Half of the larger texture side, scaled by the matching axis only; integer halving drops
        /// odd pixels, so a 33x20 texture at scale 2 gives 16*2 = 32.
        /// </summary>
        public float Radius
        {
            get
            {
                float rad;
                if (Texture.Width > Texture.Height)
                {
                    rad = (Texture.Width / 2) * World.Scale.X;
                }
                else
                {
                    rad = (Texture.Height / 2) * World.Scale.Y;
                }
                return rad;
            }
        }

        public Rectangle BoundingRectangle { get { return GetWorldRectangle(World, Texture.Width, Texture.Height); } }

        #endregion

        public InteractiveSprite(Screen screen, Texture2D texture) :
            this(screen, texture, new EntityWorld2D()) { }

        public InteractiveSprite(Screen screen, Texture2D texture, EntityWorld2D initialTransform) :
            this(screen, texture, initialTransform, Color.White) { }

        public InteractiveSprite(Screen screen, Texture2D texture, EntityWorld2D initialTransform, FlexColor tint) :
            this(screen, texture, initialTransform, tint, new PhysicsData(), new CollisionParameters()) { }

        public InteractiveSprite(Screen screen, Texture2D texture, EntityWorld2D initialTransform, FlexColor tint, PhysicsData initialPhysics, CollisionParameters initialCollisionOptions)
            : base(screen, texture, initialTransform, tint, null, null, null, ImageLayoutModes.Stretch, ZoomLayoutPositions.Top) //layout mode is only used by ScreenElement2D
        {
            FillTextureData(texture);

            physics = initialPhysics;
            collisionOptions = initialCollisionOptions;

            // Each sprite gets its own seed, also when many are built within the same millisecond.
            rnd = new Random(Guid.NewGuid().GetHashCode());
        }


        public virtual void Update(GameTime gameTime, float time = 1)
        {
            // Velocity and angular speed are both scaled by the time factor.
            World.Position += Physics.Velocity * time;
            World.Rotation += Physics.AngularSpeed * time;
        }

        public virtual bool CollidesWith(InteractiveSprite checkSprite)
        {
            if (this == checkSprite)
                return false;

            if (!collisionOptions.CanCollide || !checkSprite.collisionOptions.CanCollide)
                return false;

            if (!Visible || !checkSprite.Visible)
                return false;

            if (Dead || checkSprite.Dead)
                return false;

            if (collisionOptions.CannotCollideWith == checkSprite || checkSprite.collisionOptions.CannotCollideWith == this)
                return false;

            if (collisionOptions.CollisionGroupID > 0 && (collisionOptions.CollisionGroupID == checkSprite.collisionOptions.CollisionGroupID))
                return false;

            // Despite the name this is the plain speed (length), not its square, so it compares
            // directly against the gap mdp.
            float agilityThisSq = physics.Velocity.Length();
            // Coincident centres would give a zero distance vector; the other sprite is nudged one
            // unit along X so dist and the projection below are non-zero. This moves checkSprite
            // as a side effect.
            if ((checkSprite.World.Position.X == World.Position.X) && (checkSprite.World.Position.Y == World.Position.Y))
                checkSprite.World.Position += new Vector2(1, 0);

            Vector2 dist = checkSprite.World.Position - World.Position;
            // Gap between the two bounding circles; negative when they already overlap.
            float mdp = dist.Length() - (checkSprite.Radius + this.Radius);

            // If this sprite cannot cover the gap in one step at its current speed, no collision
            // is possible.
            if (agilityThisSq < mdp)
                return false;

            // Dot of velocity with the centre offset; negative means moving away from the other
            // sprite.
            float prjLength = Vector2.Dot(physics.Velocity, dist);
            if (prjLength < 0)
                return false;

            if (prjLength < mdp)
                return false;

            // True when either side has pixel collisions turned off, so the cheaper rectangle test
            // is used; pixel testing runs only when both enable it.
            bool pixelsEnabled = (!collisionOptions.PixelCollisionsEnabled || !checkSprite.collisionOptions.PixelCollisionsEnabled);

            if (pixelsEnabled)
            {
                if (this.BoundingRectangle.Intersects(checkSprite.BoundingRectangle))
                {
                    // Both sprites get the midpoint of their centres as the shared contact point.
                    collisionOptions.CollisionPoint = checkSprite.collisionOptions.CollisionPoint = Vector2.SmoothStep(World.Position, checkSprite.World.Position, 0.5f);
                    return true;
                }
                return false;
            }

            Vector2? posTemp;
            if (PixelsIntersect(World.GetTransform(), Texture.Width, Texture.Height, textureData,
                                    checkSprite.World.GetTransform(), checkSprite.Texture.Width, checkSprite.Texture.Height, checkSprite.textureData, out posTemp))
            {
                collisionOptions.CollisionPoint = checkSprite.collisionOptions.CollisionPoint = posTemp;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks every pixel of A, mapping it into B's texture space; returns on the first pair
        /// where both alphas are non-zero, so the reported point is the first hit in row order, in
        /// world space.
        /// </summary>
        private bool PixelsIntersect(Matrix transformA, int widthA, int heightA, Color[] dataA, Matrix transformB, int widthB, int heightB, Color[] dataB, out Vector2? intersectPoint)
        {
            // Calculate a matrix that transforms coordinates at the A texture to the B texture
            Matrix matAToB = transformA * Matrix.Invert(transformB);

            // When moving sequentially along the X axis at the A texture, 
            // it's the direction and length match on the B texture
            Vector2 stepX = Vector2.TransformNormal(Vector2.UnitX, matAToB);

            // Same for the Y axis
            Vector2 stepY = Vector2.TransformNormal(Vector2.UnitY, matAToB);

            // Calculate the position at the B texture for the first pixel at A
            Vector2 yPosInB = Vector2.Transform(Vector2.Zero, matAToB);

            // For each row sequentially in A
            for (int yInA = 0; yInA < heightA; yInA++)
            {
                // Start at the beginning of the row
                Vector2 posInB = yPosInB;

                // For each pixel in this row sequentially
                for (int xInA = 0; xInA < widthA; xInA++)
                {
                    // Round to the nearest pixel
                    // This fixes blurring issues on textures with inperfect positions. 
                    //Can cause transparent pixels to be taken into account though.
                    int xInB = (int)Math.Round(posInB.X);
                    // Rounding can select a neighbouring pixel, so the hit may land one pixel off
                    // the true edge.
                    int yInB = (int)Math.Round(posInB.Y);

                    // If the pixel lies within the bounds of B
                    if (0 <= xInB && xInB < widthB && 0 <= yInB && yInB < heightB)
                    {
                        // Get both pixels
                        Color colorA = dataA[xInA + yInA * widthA];
                        // Indexes assume row-major data of exactly width*height, as
                        // FillTextureData produces.
                        Color colorB = dataB[xInB + yInB * widthB];

                        // If both pixels are not completely transparent,
                        if (colorA.A != 0 && colorB.A != 0)
                        {
                            Vector2 posInA = new Vector2(xInA, yInA);
                            Vector2 tranformIntersect = Vector2.Transform(posInA, transformA);
                            intersectPoint = tranformIntersect;

                            // Then an intersection has been found
                            return true;
                        }
                    }

                    // Move to the next pixel in the row
                    posInB += stepX;
                }

                // Move to the next row
                yPosInB += stepY;
            }

            // No intersection found
            intersectPoint = null;
            return false;
        }

        /// <summary>
        /// Sizes the array from the argument but reads from the Texture property, so the property
        /// must already hold this texture.
        /// </summary>
        private void FillTextureData(Texture2D texture)
        {
            textureData = new Color[texture.Width * texture.Height];
            Texture.GetData<Color>(textureData);
        }
    }
}

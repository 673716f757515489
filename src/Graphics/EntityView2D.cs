using Microsoft.Xna.Framework;

namespace FlexNA.Framework.Graphics
{
    /// <summary>
    ///     Contains information about a 2D camera's view.
    /// </summary>
    public class EntityView2D: EntityWorld2D
    {
        
        #region Methods

        /// <summary>
        ///     A transform matrix used to view the world from
        ///     the perspective of the camera.
        /// </summary>
        public new Matrix GetTransform()
        {
            // This moves the camera's Position to the origin, rotates by -Rotation, scales, then
            // moves to Origin, so the camera's Position always maps to Origin.
            return Matrix.CreateTranslation(new Vector3(-Position, 0.0f)) *
                Matrix.CreateRotationZ(-Rotation) *
                Matrix.CreateScale(new Vector3(Scale, 1.0f)) *
                Matrix.CreateTranslation(new Vector3(Origin, 0.0f));
        }

        #endregion Methods
    }
}

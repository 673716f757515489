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
            // Unlike the entity transform, this applies +Origin first and ends with -Position, and
            // it rotates by -Rotation.
            return Matrix.CreateTranslation(new Vector3(Origin, 0.0f)) *
                Matrix.CreateScale(new Vector3(Scale, 1.0f)) *
                Matrix.CreateRotationZ(-Rotation) *
                Matrix.CreateTranslation(new Vector3(-Position, 0.0f));
        }

        #endregion Methods
    }
}

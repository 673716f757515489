/*
 * Declares IPhysics, which requires a readable and writable PhysicsData property named Physics.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FlexNA.Framework.Physics
{
	public interface IPhysics
	{
		PhysicsData Physics { get; set; }
	}
}

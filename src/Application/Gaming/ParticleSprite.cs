/*
 * Moves a 2D screen element by its physics data and drives it with a ParticleBehavior, marking it
 * dead when a behavior ends. Each Update first adds velocity and angular speed to position and
 * rotation. It then advances the behavior, and each fade, rotate or scale present overwrites tint,
 * rotation or scale.
 */
using FlexNA.Framework;
using FlexNA.Framework.Physics;
using FlexNA.Framework.Application.Interactive;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Graphics;

namespace FlexNA.Framework.Application.Gaming
{
	public class ParticleSprite : ScreenElement2D, IPhysics
	{
		#region Member Data

		PhysicsData physics;
		ParticleBehavior behavior;

		public ParticleBehavior Behavior
		{
			get { return behavior; }
			set { behavior = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Gives the sprite its own new EntityWorld2D.
		/// </summary>
		public ParticleSprite(Screen screen, Texture2D texture, SpriteBatch spriteBatch)
			: this(screen, texture, spriteBatch, new EntityWorld2D())
		{
		}

		public ParticleSprite(Screen screen, Texture2D texture, SpriteBatch spriteBatch, EntityWorld2D world)
			: base(screen, texture, world)
		{
			physics = new PhysicsData();
			behavior = new ParticleBehavior(false, false, false);
		}

		#endregion
		#region Methods

		public void Update(float friction)
		{
			// Velocity and AngularSpeed are added once per call with no time factor, so they are
			// amounts per update.
			World.Position += physics.Velocity;
			World.Rotation += physics.AngularSpeed;

			#region Particle/Motion Behavior

			behavior.Update();

			if (behavior.Fade != null)
			{
				Tint.SetAll(behavior.Fade.Value);

				if (behavior.Fade.Finished && behavior.KillOnFade)
				{
					this.Dead = true;
				}
			}

			if (behavior.Rotate != null)
			{
				// When a rotate behavior is present, its value replaces the rotation, discarding
				// the angular speed added above.
				World.Rotation = behavior.Rotate.Value;

				if (behavior.Rotate.Finished && behavior.KillOnRotate)
				{
					this.Dead = true;
				}
			}

			if (behavior.Scale != null)
			{
				// One float scale is applied to both axes.
				World.Scale = new Vector2(behavior.Scale.Value);

				if (behavior.Scale.Finished && behavior.KillOnScale)
				{
					this.Dead = true;
				}
			}

			// Dead is only ever set true in this method, never cleared.
			if (behavior.Expiration != null && behavior.Expiration.Expired)
			{
				this.Dead = true;
			}

			#endregion
		}
		#endregion

		#region IPhysics Members

		public PhysicsData Physics
		{
			get
			{
				return physics;
			}
			set
			{
				physics = value;
			}
		}

		#endregion
	}
}

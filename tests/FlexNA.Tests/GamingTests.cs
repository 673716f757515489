/*
 * Unit tests for the gaming layer: actors moving and being removed on a stage, collision detection
 * and its exclusion rules, particle behaviour over updates, and a progress indicator. Each test
 * builds a TestApp and calls Frames before using FlexApp.CurrentGraphicsDevice. The stage tests
 * advance actors by calling app.Frames, while the particle test calls Update directly and then
 * prunes the list with ScreenElement2D.RemoveDead. Two helpers supply a 16-pixel filled circle
 * texture and an actor with a given position and velocity.
 */
using System.Collections.Generic;
using FlexNA.Framework;
using FlexNA.Framework.Application;
using FlexNA.Framework.Application.Gaming;
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace FlexNA.Tests
{
    /// <summary>Jobs 28 to 31: the stage and its actors, collisions, particles and the progress indicator.</summary>
    public class GamingTests
    {
        private static Texture2D ball()
        {
            // Filled white ellipse in a 16 × 16 box, so transparent corners are available for
            // pixel collision tests.
            return TextureCreationMethods.FromEllipse(FlexApp.CurrentGraphicsDevice, true, new Rectangle(0, 0, 16, 16), Color.White, null);
        }

        private static Actor actor(TestApp app, Texture2D texture, float x, float y, float vx, float vy)
        {
            Actor a = new Actor(app.Screen, texture);
            a.World.Position = new Vector2(x, y);
            a.Physics.Velocity = new Vector2(vx, vy);
            return a;
        }

        [Fact]
        public void StageMovesActorsRemovesDeadOnesAndFollowsThePlayer()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                Stage stage = new Stage(app.Screen);
                Texture2D texture = ball();
                Actor player = actor(app, texture, 100, 100, 2, 1);
                player.Physics.AngularSpeed = 0.1f;
                Actor other = actor(app, texture, 400, 400, 0, -1);
                stage.Sprites.Add(player);
                stage.Sprites.Add(other);
                stage.Player = player;
                stage.Show();
                // Each actor draws its own copy of the shared texture.
                Assert.NotSame(texture, player.Texture);

                // Three frames at velocity (2, 1) move the player from (100, 100) to (106, 103),
                // and 0.1 per frame turns it by 0.3; the other actor moves 3 up to (400, 397).
                app.Frames(3);
                Assert.Equal(new Vector2(106, 103), player.World.Position);
                Assert.Equal(0.3f, player.World.Rotation, 4);
                Assert.Equal(new Vector2(400, 397), other.World.Position);
                // The camera is expected to sit on the player's position after the frames.
                Assert.Equal(player.World.Position, stage.Camera.Position);

                other.CurrentState = Actor.ObjectState.Dead;
                app.Frames();
                // One frame after the other actor is marked Dead, only the player is left on the
                // stage.
                Assert.Equal(new ScreenElement2D[] { player }, stage.Sprites.ToArray());
            }
        }

        [Fact]
        public void ActorsCollideOnTheStageByBoxesOrPixels()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                Stage stage = new Stage(app.Screen);
                Texture2D texture = ball();
                Actor mover = actor(app, texture, 100, 100, 5, 0);
                Actor target = actor(app, texture, 120, 100, 0, 0);
                stage.Sprites.Add(mover);
                stage.Sprites.Add(target);
                List<CollisionEventArgs> collisions = new List<CollisionEventArgs>();
                stage.CollisionOccurred += (s, e) => collisions.Add(e);
                stage.Show();
                // The centres start 20 apart, more than the 16-pixel width, so there is no overlap
                // before any frame runs.
                Assert.False(mover.CollidesWith(target));

                app.Frames();
                Assert.Same(mover, collisions[0].Actor1);
                Assert.Same(target, collisions[0].Actor2);
                // The expected point lies midway between the mover after one 5-pixel step (105)
                // and the target (120), which is 112.5.
                Assert.Equal(new Vector2(112.5f, 100), mover.CollisionOptions.CollisionPoint.Value);
                Assert.Equal(mover.CollisionOptions.CollisionPoint, target.CollisionOptions.CollisionPoint);

                // Corners of the bounding boxes overlap, but the round pixels do not.
                InteractiveSprite a = new InteractiveSprite(app.Screen, texture, new EntityWorld2D(new Vector2(100, 100), Vector2.One, 0, new Vector2(8, 8)));
                // The boxes span 92 to 108 and 105 to 121 on each axis, so only their corners
                // overlap, where the circles are transparent.
                InteractiveSprite b = new InteractiveSprite(app.Screen, texture, new EntityWorld2D(new Vector2(113, 113), Vector2.One, 0, new Vector2(8, 8)));
                a.Physics.Velocity = new Vector2(2, 2);
                Assert.True(a.CollidesWith(b));
                a.CollisionOptions.PixelCollisionsEnabled = true;
                // With pixel tests enabled on only one sprite, the box test still reports a hit.
                Assert.True(a.CollidesWith(b));
                b.CollisionOptions.PixelCollisionsEnabled = true;
                Assert.False(a.CollidesWith(b));
                b.World.Position = new Vector2(110, 100);
                // Moved to (110, 100), the circles overlap by 6 pixels along X, so the pixel test
                // reports a hit with its point between 102 and 108.
                Assert.True(a.CollidesWith(b));
                Vector2 hit = a.CollisionOptions.CollisionPoint.Value;
                Assert.InRange(hit.X, 102, 108);

                // The rules that rule a collision out before any test.
                Assert.False(a.CollidesWith(a));
                // A velocity pointing away from the other sprite rules the collision out.
                a.Physics.Velocity = new Vector2(-2, 0);
                Assert.False(a.CollidesWith(b));
                a.Physics.Velocity = new Vector2(2, 0);
                b.CollisionOptions.CannotCollideWith = a;
                Assert.False(a.CollidesWith(b));
                b.CollisionOptions.CannotCollideWith = null;
                // Equal group IDs rule a collision out, and setting different IDs lets the next
                // rule be tested on its own.
                a.CollisionOptions.CollisionGroupID = b.CollisionOptions.CollisionGroupID = 3;
                Assert.False(a.CollidesWith(b));
                b.CollisionOptions.CollisionGroupID = 4;
                b.Visible = false;
                Assert.False(a.CollidesWith(b));
                b.Visible = true;
                b.CollisionOptions.CanCollide = false;
                Assert.False(a.CollidesWith(b));
            }
        }

        [Fact]
        public void ParticlesFadeRotateScaleAndExpire()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                SpriteBatch batch = new SpriteBatch(FlexApp.CurrentGraphicsDevice);
                Texture2D texture = ball();
                ParticleSprite particle = new ParticleSprite(app.Screen, texture, batch);
                particle.Physics.Velocity = new Vector2(1, 2);
                particle.Behavior = new ParticleBehavior(true, false, false);
                // Each slider goes from its first value towards its second by the step: fade 1 to
                // 0 by 0.25, rotation 0 to 1 by 0.5 and scale 1 to 3 by 1.
                particle.Behavior.Fade = new RangeSlider(1, 0, 0.25f);
                particle.Behavior.Rotate = new RangeSlider(0, 1, 0.5f);
                particle.Behavior.Scale = new RangeSlider(1, 3, 1);
                List<ScreenElement2D> particles = new List<ScreenElement2D> { particle };

                // After one update the position is the velocity (1, 2), red is 1 - 0.25 = 0.75,
                // the rotation is 0.5 and the scale is 1 + 1 = 2.
                particle.Update(0f);
                Assert.Equal(new Vector2(1, 2), particle.World.Position);
                Assert.Equal(0.75f, particle.Tint.R_Float, 2);
                Assert.Equal(0.5f, particle.World.Rotation);
                Assert.Equal(new Vector2(2), particle.World.Scale);
                particle.Update(0f);
                particle.Update(0f);
                // After three updates the fade is 0.25, not yet zero, so the particle stays.
                ScreenElement2D.RemoveDead(particles);
                Assert.Single(particles);
                particle.Update(0f);
                // The fourth step brings the fade to 0, which shows as alpha 0, and RemoveDead
                // then drops the particle.
                Assert.Equal(0, particle.Tint.A_Int);
                ScreenElement2D.RemoveDead(particles);
                Assert.Empty(particles);

                ParticleSprite expiring = new ParticleSprite(app.Screen, texture, batch);
                // A two-tick expiration lets the particle survive its first update and be removed
                // after its second.
                expiring.Behavior.Expiration = new ShortTicker(2);
                expiring.Behavior.Expiration.Start();
                particles.Add(expiring);
                expiring.Update(0f);
                ScreenElement2D.RemoveDead(particles);
                Assert.Single(particles);
                expiring.Update(0f);
                ScreenElement2D.RemoveDead(particles);
                Assert.Empty(particles);
            }
        }

        [Fact]
        public void ProgressIndicatorTracksItsValueAndDraws()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                SpriteBatch batch = new SpriteBatch(FlexApp.CurrentGraphicsDevice);
                Texture2D background = TextureCreationMethods.GetBlankTexture(FlexApp.CurrentGraphicsDevice, Color.Gray, 103, 10);
                ProgressIndicator progress = new ProgressIndicator(background, 100, new Vector2(10, 20), Color.Red, Fonts.TahomaRegular8pt);
                // Before any value is set the percentage is 1.
                Assert.Equal(1f, progress.Percentage);
                progress.LabelTitle = "Health: ";
                progress.Value = 25;
                // 25 out of a maximum of 100 gives 0.25.
                Assert.Equal(0.25f, progress.Percentage);

                // A scaled transform scales where the bar is drawn, not its Position.
                progress.Draw(batch, Matrix.CreateScale(new Vector3(2, 2, 1)));
                progress.Draw(batch, Matrix.CreateScale(new Vector3(2, 2, 1)));
                Assert.Equal(new Vector2(10, 20), progress.Position);

                // Resetting to a new maximum of 200 brings the percentage back to 1.
                progress.Reset(200);
                Assert.Equal(1f, progress.Percentage);
            }
        }
    }
}

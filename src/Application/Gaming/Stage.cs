/*
 * Updates a window's sprites each frame, treating the enabled Actor entries as movers. Each one is
 * updated, the camera is moved to the Player actor, and the actor is tested against every Actor in
 * the same list. A hit raises CollisionOccurred and then calls HandleCollisions. Sprites that
 * HandleCollisions spawns are appended, and dead sprites removed, only after the whole pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Application.Interactive.Controls;
using FlexNA.Framework.Application.Interactive;

namespace FlexNA.Framework.Application.Gaming
{
    [Obsolete]
    public class Stage : FlexWindow
    {
        public Actor Player { get; set; }

        /// <summary>
        /// Override point called after CollisionOccurred; sprites added to spawns reach Sprites
        /// only when the pass ends.
        /// </summary>
        protected virtual void HandleCollisions(Actor actor, Actor checkActor, List<ScreenElement2D> spawns)
        {
            // OVERRIDE
        }

        public event EventHandler<CollisionEventArgs> CollisionOccurred;
        protected virtual void OnCollisionOccurred(CollisionEventArgs e)
        {
            EventHandler<CollisionEventArgs> handler = CollisionOccurred;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public Stage(Screen screen) : base(screen) { }

        internal override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            this.updateChildSprites(gameTime);
        }

        private void updateChildSprites(GameTime gameTime)
        {
            // Spawns wait here because Sprites is being enumerated below, and adding to a List<T>
            // during enumeration throws InvalidOperationException.
            List<ScreenElement2D> actorSpritesToSpawn = new List<ScreenElement2D>();

            foreach (ScreenElement2D sprite in this.Sprites)
            {
                if (sprite.Enabled && sprite is Actor)
                {
                    Actor actor = (Actor)sprite;

                    // For those who can move.
                    actor.Update(gameTime, 1);

                    if (actor == Player)
                    {
                        // Set after the player's Update so the camera uses this frame's position.
                        this.Camera.Position = actor.World.Position;
                    }

                    // Targets are not filtered by Enabled; with two enabled actors A and B that
                    // collide both ways, the event fires as (A, B) and again as (B, A) in one
                    // frame.
                    foreach (ScreenElement2D checkSprite in this.Sprites)
                    {
                        if (checkSprite is Actor)
                        {
                            Actor checkActor = (Actor)checkSprite;
                            if (actor.CollidesWith(checkActor))
                            {
                                OnCollisionOccurred(new CollisionEventArgs(actor, checkActor));

                                HandleCollisions(actor, checkActor, actorSpritesToSpawn);
                            }
                        }
                    }
                }
            }

            // After each update sequence for all actors, add spawned sprites from
            // actors (attacking sprites, traps, etc.) and remove dead sprites.
            this.Sprites.AddRange(actorSpritesToSpawn);
            ScreenElement2D.RemoveDead<ScreenElement2D>(this.Sprites);
        }
    }


    public class CollisionEventArgs : EventArgs
    {
        public Actor Actor1 { get; private set; }
        public Actor Actor2 { get; private set; }

        public CollisionEventArgs(Actor actor1, Actor actor2)
        {
            Actor1 = actor1;
            Actor2 = actor2;
        }
    }
}

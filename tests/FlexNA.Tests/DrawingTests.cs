/*
 * Unit tests that drive the framework's drawing pieces and check their observable results:
 * transitions stepping between two values, the 2D renderer's effect parameters, the scissor clamp,
 * the diagnostics overlay's size, and sprite and camera transforms. The renderer and sprite tests
 * check the shared Saturate effect's parameter collection after each draw, so they depend on the
 * last draw having set those parameters. Tests that need a graphics device build a TestApp and
 * call Frames before touching FlexApp.CurrentGraphicsDevice. The diagnostics test changes static
 * writer state and undoes it in a finally block, so other tests find it disabled and empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FlexNA.Framework;
using FlexNA.Framework.Application;
using FlexNA.Framework.Application.Gaming;
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Application.Interactive.Controls;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace FlexNA.Tests
{
    /// <summary>Jobs 20, 21, 26, 27 and 36's scissor clamp: transitions, the renderer, diagnostics and sprites.</summary>
    public class DrawingTests
    {
        /// <summary>
        /// Shortcut to the parameters of the shared Saturate effect, read by the tests to see which
        /// tint, level and opacity the last draw set.
        /// </summary>
        private static EffectParameterCollection saturate { get { return Effects.Saturate.Parameters; } }

        [Fact]
        public void TransitionsRunOnAndOffAndCompleteOnce()
        {
            // The third argument is the step per update, so moving from white to black at 0.5 per
            // channel takes two updates.
            ColorTransition tint = new ColorTransition(Color.White, Color.Black, new FlexColor(0.5f, 0.5f, 0.5f, 0f));
            int completed = 0;
            tint.TransitionComplete += (s, e) => completed++;
            tint.TransitionOn();
            tint.Update();
            // 255 halfway towards 0 gives 127.5, which the expected colour truncates to 127.
            Assert.Equal(new Color(127, 127, 127), tint.Current.Color);
            Assert.True(tint.IsTransitioning);
            tint.Update();
            Assert.Equal(Color.Black, tint.Current.Color);
            Assert.False(tint.IsTransitioning);
            // Extra updates after reaching the target must not raise the completion event again,
            // so the count stays at 1.
            tint.Update();
            tint.Update();
            Assert.Equal(1, completed);

            // Going back to white takes two steps of 0.5, so the third update is an extra one and
            // the event fires once more, for a total of 2.
            tint.TransitionOff();
            tint.Update();
            tint.Update();
            tint.Update();
            Assert.Equal(Color.White, tint.Current.Color);
            Assert.Equal(2, completed);

            // From 0 to 1 at 0.25 per update, four updates reach exactly 1.
            ImageTransition image = new ImageTransition(null, 0f, 1f, 0.25f);
            image.TransitionOn();
            for (int i = 0; i < 4; i++) image.Update();
            Assert.Equal(1f, image.Current);

            SaturationTransition saturation = new SaturationTransition(1f, 0f, 0.5f);
            saturation.TransitionOn();
            saturation.Update();
            Assert.Equal(0.5f, saturation.Current);
            // Turned back midway, it resumes from where it is.
            saturation.TransitionOff();
            saturation.Update();
            Assert.Equal(1f, saturation.Current);

            // The third world is the step per update: position (5, 10), scale 0.5 and rotation
            // 0.5.
            SpatialTransition spatial = new SpatialTransition(
                new EntityWorld2D(Vector2.Zero, Vector2.One, 0f, Vector2.Zero),
                new EntityWorld2D(new Vector2(10, 20), new Vector2(2), 1f, Vector2.Zero),
                new EntityWorld2D(new Vector2(5, 10), new Vector2(0.5f), 0.5f, Vector2.Zero));
            spatial.TransitionOn();
            spatial.Update();
            Assert.Equal(new Vector2(5, 10), spatial.Current.Position);
            // After two steps the position is 2 × (5, 10) = (10, 20), the scale is 1 + 2 × 0.5 = 2
            // and the rotation is 2 × 0.5 = 1, each matching the target world.
            spatial.Update();
            Assert.Equal(new Vector2(10, 20), spatial.Current.Position);
            Assert.Equal(new Vector2(2), spatial.Current.Scale);
            Assert.Equal(1f, spatial.Current.Rotation);
        }

        [Fact]
        public void RendererHandsEachDrawItsTechniqueAndSettings()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                Renderer2D renderer = new Renderer2D(FlexApp.CurrentGraphicsDevice);
                Texture2D texture = TextureCreationMethods.GetBlankTexture(FlexApp.CurrentGraphicsDevice, Color.White, 8);
                // Drawing before BeginRendering must throw.
                Assert.Throws<InvalidOperationException>(() => renderer.RenderTexture(texture));

                // This blue tint is set before BeginRendering, which discards it, so the next draw
                // sends white.
                renderer.RenderSetTint(Color.Blue);
                renderer.BeginRendering();
                // BeginRendering starts from the default settings.
                renderer.RenderTexture(texture);
                Assert.Equal("TextureSaturation", Effects.Saturate.CurrentTechnique.Name);
                Assert.Equal(Color.White.ToVector4(), saturate["tint"].GetValueVector4());

                renderer.RenderSetTint(Color.Red);
                renderer.RenderSetSaturation(0.5f);
                renderer.RenderSetOpacity(0.25f);
                renderer.RenderTexture(texture);
                Assert.Equal(Color.Red.ToVector4(), saturate["tint"].GetValueVector4());
                Assert.Equal(0.5f, saturate["level"].GetValueSingle());
                Assert.Equal(0.25f, saturate["opacity"].GetValueSingle());

                // The fill's fourth argument is the tint sent to the effect and the last is the
                // saturation level, and a fill switches to the ColorSaturation technique.
                renderer.RenderFillRectangle(new Rectangle(0, 0, 10, 10), null, Color.Gray, Color.Blue, 0.3f);
                Assert.Equal("ColorSaturation", Effects.Saturate.CurrentTechnique.Name);
                Assert.Equal(Color.Blue.ToVector4(), saturate["tint"].GetValueVector4());
                Assert.Equal(0.3f, saturate["level"].GetValueSingle());

                // Drawing text switches back to TextureSaturation and passes the string's colour
                // and level straight to the effect.
                renderer.RenderString(Fonts.TahomaRegular8pt, "text", Vector2.Zero, Color.Gray, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0.7f);
                Assert.Equal("TextureSaturation", Effects.Saturate.CurrentTechnique.Name);
                Assert.Equal(Color.Gray.ToVector4(), saturate["tint"].GetValueVector4());
                Assert.Equal(0.7f, saturate["level"].GetValueSingle());

                // The black tint set between save and restore is discarded, so the red one saved
                // earlier reaches the next draw.
                renderer.SaveRenderSettings();
                renderer.RenderSetTint(Color.Black);
                renderer.RestoreRenderSettings();
                renderer.RenderTexture(texture);
                Assert.Equal(Color.Red.ToVector4(), saturate["tint"].GetValueVector4());
                // ResetRenderSettings brings the level back to its default of 1.
                renderer.ResetRenderSettings();
                renderer.RenderTexture(texture);
                Assert.Equal(1f, saturate["level"].GetValueSingle());

                // Zoom centres the image in a copy of the destination, so drawing twice keeps the settings.
                renderer.RenderSetLayoutMode(ImageLayoutModes.Zoom);
                renderer.RenderSetDestinationRectangle(new Rectangle(0, 0, 40, 20));
                renderer.RenderTexture(texture);
                renderer.RenderTexture(texture);
                // The private field is read by reflection because no public member exposes the
                // destination rectangle.
                Assert.Equal(new Rectangle(0, 0, 40, 20), typeof(Renderer2D)
                    .GetField("_destRect", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(renderer));
                renderer.End();
                // After End, drawing and a second End must both throw.
                Assert.Throws<InvalidOperationException>(() => renderer.RenderFillRectangle(new Rectangle(0, 0, 1, 1)));
                Assert.Throws<InvalidOperationException>(() => renderer.End());

                // A plain Begin draws like a SpriteBatch and leaves the effect alone.
                renderer.Begin();
                renderer.Draw(texture, Vector2.Zero, Color.Blue);
                renderer.End();
                // The level is still 1 and the tint is not blue, so the Draw after a plain Begin
                // did not write the blue colour into the effect.
                Assert.Equal(1f, saturate["level"].GetValueSingle());
                Assert.NotEqual(Color.Blue.ToVector4(), saturate["tint"].GetValueVector4());
            }
        }

        [Fact]
        public void ScissorRectangleIsClampedToTheViewportAndRestored()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                GraphicsDevice device = FlexApp.CurrentGraphicsDevice;
                // This starting rectangle is what the final restore is expected to bring back.
                device.ScissorRectangle = new Rectangle(1, 2, 3, 4);
                FlexMethods.SetValidScissorRectangle(device, new Rectangle(-10, 20, 50, 1000));
                // The expected values fit an 800 by 480 viewport: X -10 is clamped to 0 and the
                // width drops by 10 to 40, and the height 1000 is cut to 480 - 20 = 460.
                Assert.Equal(new Rectangle(0, 20, 40, 460), device.ScissorRectangle);
                FlexMethods.SetValidScissorRectangle(device, new Rectangle(780, 470, -50, 30));
                // With a width of -50 the expected width is 20, the room from 780 to the right
                // edge at 800, and the height 30 is cut to 480 - 470 = 10.
                Assert.Equal(new Rectangle(780, 470, 20, 10), device.ScissorRectangle);
                // A start past the viewport keeps the current rectangle, which a restore brings back.
                FlexMethods.SetValidScissorRectangle(device, new Rectangle(900, 0, 10, 10));
                Assert.Equal(new Rectangle(780, 470, 20, 10), device.ScissorRectangle);
                device.ScissorRectangle = Rectangle.Empty;
                FlexMethods.RestorePreviousScissorRectangle(device);
                Assert.Equal(new Rectangle(780, 470, 20, 10), device.ScissorRectangle);
                device.ScissorRectangle = Rectangle.Empty;
                // A second restore leaves the Empty rectangle in place, so the test expects the
                // saved rectangle to be returned only once.
                FlexMethods.RestorePreviousScissorRectangle(device);
                Assert.Equal(Rectangle.Empty, device.ScissorRectangle);
            }
        }

        [Fact]
        public void DiagnosticsWriterKeepsOneLinePerEntry()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                try
                {
                    // Entries written while the writer is disabled are not counted in its size.
                    DiagnosticsWriter.WriteLine("ignored", "while disabled");
                    int empty = DiagnosticsWriter.Width;
                    // With no entries the width is the width of one space plus 10.
                    Assert.Equal((int)Fonts.TahomaRegular8pt.MeasureString(" ").X + 10, empty);

                    DiagnosticsWriter.Enabled = true;
                    DiagnosticsWriter.WriteLine("Score: ", "1");
                    int oneLine = DiagnosticsWriter.Height;
                    // Writing an existing key again replaces its line, so the height stays the
                    // same even though the value grows to six digits.
                    DiagnosticsWriter.WriteLine("Score: ", new StringBuilder("123456"));
                    Assert.Equal(oneLine, DiagnosticsWriter.Height);
                    Assert.True(DiagnosticsWriter.Width > empty);
                    DiagnosticsWriter.WriteLine("Lives: ", "3");
                    Assert.True(DiagnosticsWriter.Height > oneLine);

                    // Updating a key rewrites its own line only, from a builder the caller keeps.
                    DiagnosticsWriter.Flush();
                    StringBuilder score = new StringBuilder("250");
                    DiagnosticsWriter.WriteLine("Hi Score: ", "250");
                    DiagnosticsWriter.WriteLine("Score: ", score);
                    int before = DiagnosticsWriter.Width;
                    score.Clear().Append("2600000");
                    DiagnosticsWriter.WriteLine("Score: ", score);
                    Assert.Equal("2600000", score.ToString());
                    // The width is measured over both lines, each followed by a newline, plus the
                    // same 10 as when empty; the value comes from the caller's rewritten builder.
                    Assert.Equal((int)Fonts.TahomaRegular8pt.MeasureString("Hi Score: 250" + Environment.NewLine + "Score: 2600000" + Environment.NewLine).X + 10, DiagnosticsWriter.Width);
                    Assert.True(DiagnosticsWriter.Width > before);

                    DiagnosticsWriter.Flush();
                    // Flushing clears every entry, so the width returns to its empty value.
                    Assert.Equal(empty, DiagnosticsWriter.Width);
                }
                finally
                {
                    // Flushing and disabling here keep the static writer from carrying entries
                    // into other tests even when an assertion fails.
                    DiagnosticsWriter.Flush();
                    DiagnosticsWriter.Enabled = false;
                }
            }
        }

        [Fact]
        public void SpritesDrawOnControlsAndTransform()
        {
            Control holder = null;
            // The setup runs inside the app and places an empty control in a shown window so the
            // sprite can be attached to it.
            using (TestApp app = new TestApp(a =>
            {
                FlexWindow window = new FlexWindow(a.Screen, 300, 200, "Sprites");
                holder = new Control(a.Screen);
                window.Controls.Add(holder);
                window.Show();
            }))
            {
                app.Frames();
                Texture2D texture = TextureCreationMethods.GetBlankTexture(FlexApp.CurrentGraphicsDevice, Color.White, 16);
                ScreenElement2D sprite = new ScreenElement2D(app.Screen, texture,
                    new EntityWorld2D(new Vector2(100, 50), new Vector2(2), 0f, new Vector2(8, 8)), Color.Red);
                sprite.Opacity = 0.5f;
                holder.Sprites.Add(sprite);

                // The sprite draws with its own tint and opacity before its control paints.
                Vector4 tint = new Vector4();
                float opacity = 0;
                // The handler records the effect's tint and opacity at paint time, which are the
                // values the sprite's draw left behind.
                holder.Paint += (s, e) => { tint = saturate["tint"].GetValueVector4(); opacity = saturate["opacity"].GetValueSingle(); };
                sprite.LayoutMode = ImageLayoutModes.Zoom;
                app.Frames();
                Assert.Equal(Color.Red.ToVector4(), tint);
                Assert.Equal(0.5f, opacity);
                sprite.Visible = false;
                tint = new Vector4();
                app.Frames();
                // Once the sprite is hidden, the effect no longer holds its red tint when the
                // control paints.
                Assert.NotEqual(Color.Red.ToVector4(), tint);

                // X = 100 - 8 × 2 = 84, Y = 50 - 8 × 2 = 34, and each side is 16 × 2 = 32.
                Assert.Equal(new Rectangle(84, 34, 32, 32), ScreenElement2D.GetWorldRectangle(sprite.World, 16, 16));
                sprite.World.Rotation = (float)Math.PI / 4;
                // A quarter turn of a 32-pixel square gives a box about 32 × √2 ≈ 45.3 wide
                // starting near 100 - 22.6 ≈ 77.4, hence the ranges.
                Rectangle rotated = ScreenElement2D.GetWorldRectangle(sprite.World, 16, 16);
                Assert.InRange(rotated.Width, 44, 46);
                Assert.InRange(rotated.X, 77, 78);
                // The origin (8, 8) in texture space lands on the world position (100, 50).
                Assert.Equal(new Vector2(100, 50), Vector2.Transform(new Vector2(8, 8), sprite.World.GetTransform()));

                ScreenElement2D copy = sprite.Copy();
                ScreenElement2D clone = (ScreenElement2D)sprite.Clone();
                Assert.NotSame(sprite, copy);
                // Copy shares the same World instance with the source.
                Assert.Same(sprite.World, copy.World);
                Assert.Same(sprite.Texture, clone.Texture);
                // A copy of a texture without mipmaps has the source's single level.
                Texture2D textureCopy = ScreenElement2D.TextureCopy(texture);
                Assert.Equal(texture.LevelCount, textureCopy.LevelCount);

                Actor dead = new Actor(app.Screen, texture);
                dead.CurrentState = Actor.ObjectState.Dead;
                Actor dying = new Actor(app.Screen, texture);
                dying.CurrentState = Actor.ObjectState.Dying;
                List<ScreenElement2D> list = new List<ScreenElement2D> { dead, sprite, dead, dying };
                ScreenElement2D.RemoveDead(list);
                // Both Dead entries are removed, while Dying is kept and order is preserved.
                Assert.Equal(new ScreenElement2D[] { sprite, dying }, list.ToArray());

                EntityWorld2D world = new EntityWorld2D(new Vector2(10, 0), Vector2.One, (float)Math.PI / 2, Vector2.Zero);
                // A quarter turn sends (1, 0) to (0, 1), and the translation adds (10, 0), giving
                // (10, 1).
                Vector2 turned = Vector2.Transform(new Vector2(1, 0), world.GetTransform());
                Assert.Equal(10f, turned.X, 4);
                Assert.Equal(1f, turned.Y, 4);

                // The camera's Position maps to its Origin whatever the scale and rotation.
                EntityView2D view = new EntityView2D { Position = new Vector2(50, 20), Scale = new Vector2(2), Origin = new Vector2(400, 240) };
                // (0, 20) minus the position (50, 20) is (-50, 0), times scale 2 is (-100, 0),
                // plus the origin (400, 240) gives (300, 240).
                Assert.Equal(new Vector2(300, 240), Vector2.Transform(new Vector2(0, 20), view.GetTransform()));
                view.Rotation = 0.5f;
                Vector2 centre = Vector2.Transform(view.Position, view.GetTransform());
                Assert.Equal(400f, centre.X, 3);
                Assert.Equal(240f, centre.Y, 3);
            }
        }
    }
}

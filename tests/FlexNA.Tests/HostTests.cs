/*
 * Drives a TestApp frame by frame and checks start-up, the Run and Exit loop, display-mode
 * switches, GDI+-drawn textures, FlexText measuring and the effect parameters set by the bloom
 * classes. Each test builds its windows in the delegate that TestApp calls from Initialize. It
 * then runs at least one frame before touching the graphics device or the loaded Textures, Fonts
 * and Effects. Pixel checks go through the pixels helper, and post-processing checks read values
 * back from the shared Effects parameter collections after each call.
 */
using System.Linq;
using FlexNA.Framework;
using FlexNA.Framework.Application;
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.PostProcess;
using FlexNA.Framework.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using FormBorderStyle = System.Windows.Forms.FormBorderStyle;

namespace FlexNA.Tests
{
    /// <summary>Jobs 1, 2, 22, 24 and 25: the host, display modes, textures, text and post-processing.</summary>
    public class HostTests
    {
        [Fact]
        public void AppStartsWithItsFormContentAndScreen()
        {
            // Each handler counts one call, and three frames must give exactly three of each, so
            // the window is updated and painted once per frame.
            int updates = 0, paints = 0;
            using (TestApp app = new TestApp(a =>
            {
                FlexWindow window = new FlexWindow(a.Screen, 200, 100, "Window");
                window.Updated += (s, e) => updates++;
                window.Paint += (s, e) => paints++;
                window.Show();
            }))
            {
                // The window is built from Initialize, yet three frames still give three updates,
                // so it is in place before the first frame's update.
                app.Frames(3);
                Assert.Equal("FlexNA Application", FlexApp.WindowsForm.Text);
                Assert.True(Textures.Loaded && Fonts.Loaded && Effects.Loaded);
                Assert.Equal(20, Textures.FlexNA_Close_Button_On.Width);
                Assert.NotNull(Effects.Saturate.Techniques["TextureSaturation"]);
                // The Screen starts at 800 by 480, the size asserted here before any display mode
                // is set.
                Assert.Equal(new Point(800, 480), new Point(app.Screen.Width, app.Screen.Height));
                Assert.Equal(3, updates);
                Assert.Equal(3, paints);
            }
        }

        [Fact]
        public void RunShowsTheFormAndExitEndsIt()
        {
            int updates = 0;
            bool shown = false;
            // app is set to null first because the lambda below reads it, and C# needs a captured
            // local to be definitely assigned where the lambda is created; the lambda itself only
            // runs once Run is under way.
            TestApp app = null;
            using (app = new TestApp(a =>
            {
                FlexWindow window = new FlexWindow(a.Screen, 200, 100, "Window");
                window.Updated += (s, e) =>
                {
                    // Visible is sampled inside an update, while Run's loop is going, so shown
                    // records the form's state during the run rather than after it.
                    shown = FlexApp.WindowsForm.Visible;
                    // The fifth update calls Exit; updates must then stay at exactly 5, so no
                    // further update follows Exit.
                    if (++updates == 5) app.Exit();
                };
                window.Show();
            }))
            {
                // Run blocks here until Exit is called from the fifth update.
                app.Run();
                Assert.Equal(5, updates);
                Assert.True(shown);
                Assert.False(FlexApp.WindowsForm.Visible);
            }
        }

        [Fact]
        public void DisplayModesSetTheBackBufferBorderAndEvents()
        {
            using (TestApp app = new TestApp())
            {
                // One frame first, so the graphics device exists before the display mode is
                // changed.
                app.Frames();
                int before = 0, after = 0;
                app.BeforeDisplayModeReset += (s, e) => before++;
                app.AfterDisplayModeReset += (s, e) => after++;
                // BackColor is set before the mode switch and shows up on the Form as the matching
                // System.Drawing colour.
                app.BackColor = new Color(10, 20, 30);

                app.SetDisplayMode(FlexApp.DisplayModePresets.Windowed_1280x720);
                PresentationParameters p = app.GraphicsDevice.PresentationParameters;
                Assert.Equal(new Point(1280, 720), new Point(p.BackBufferWidth, p.BackBufferHeight));
                // A windowed preset gives the form a fixed single border.
                Assert.Equal(FormBorderStyle.FixedSingle, FlexApp.WindowsForm.FormBorderStyle);
                Assert.Equal(System.Drawing.Color.FromArgb(10, 20, 30), FlexApp.WindowsForm.BackColor);
                // ApplyChanges resets the device, which raises both events a second time.
                Assert.Equal(2, before);
                Assert.Equal(2, after);

                app.SetDisplayMode(FlexApp.DisplayModePresets.Fullscreen_800x600);
                Assert.Equal(800, app.GraphicsDevice.PresentationParameters.BackBufferWidth);
                // A fullscreen preset removes the border.
                Assert.Equal(FormBorderStyle.None, FlexApp.WindowsForm.FormBorderStyle);

                app.SetDisplayMode(FlexApp.ScreenModes.WindowedNormal, false, 640, 400);
                app.PlaceWindowAt(new System.Drawing.Point(30, 40));
                Assert.Equal(new System.Drawing.Point(30, 40), FlexApp.WindowsForm.Location);
                // Three mode switches at two AfterDisplayModeReset events each make 6, so
                // PlaceWindowAt raises none.
                Assert.Equal(6, after);
            }
        }

        /// <summary>
        /// Copies every pixel into a row-major array of Width * Height entries, so pixel (x, y) is
        /// at index y * Width + x.
        /// </summary>
        private static Color[] pixels(Texture2D texture)
        {
            Color[] data = new Color[texture.Width * texture.Height];
            texture.GetData(data);
            return data;
        }

        [Fact]
        public void TexturesAreDrawnWithGdiPlus()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                GraphicsDevice device = FlexApp.CurrentGraphicsDevice;

                // A 4 by 4 texture filled with one colour, and every pixel must be pure red.
                Texture2D blank = TextureCreationMethods.GetBlankTexture(device, Color.Red, 4);
                Assert.Equal(4, blank.Width);
                Assert.All(pixels(blank), c => Assert.Equal(Color.Red.ToVector4(), c.ToVector4()));

                // An unfilled rectangle draws only its outline: on this 10 by 10 texture the
                // corners (0, 0), (9, 9) and (9, 0) are set, while the centre (5, 5) stays
                // transparent.
                Color[] outline = pixels(TextureCreationMethods.FromRectangle(device, false, new Rectangle(0, 0, 10, 10), Color.Blue, null));
                Assert.Equal(255, outline[0].A);
                Assert.Equal(255, outline[9 * 10 + 9].A);
                Assert.Equal(255, outline[0 * 10 + 9].B);
                Assert.Equal(0, outline[5 * 10 + 5].A);

                // A filled ellipse in a 20 by 12 box covers its centre (10, 6) but not the box
                // corners (0, 0) and (19, 11).
                Texture2D ellipse = TextureCreationMethods.FromEllipse(device, true, new Rectangle(0, 0, 20, 12), Color.White, null);
                Color[] e = pixels(ellipse);
                Assert.Equal(new Point(20, 12), new Point(ellipse.Width, ellipse.Height));
                Assert.Equal(255, e[6 * 20 + 10].A);
                Assert.Equal(0, e[0].A);
                Assert.Equal(0, e[11 * 20 + 19].A);

                // A source texture is the starting image, and its size wins over the rectangle's.
                Texture2D drawnOver = TextureCreationMethods.FromRectangle(device, false, new Rectangle(0, 0, 4, 4), Color.Blue, blank);
                // With the red 4 by 4 blank as source, the blue outline covers (0, 0) while (1,
                // 1), inside the outline, keeps the source's red.
                Color[] over = pixels(drawnOver);
                Assert.Equal(4, drawnOver.Width);
                Assert.Equal(255, over[0].B);
                Assert.Equal(255, over[1 * 4 + 1].R);
            }
        }

        [Fact]
        public void FlexTextMeasuresOnceAndCentres()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                // The size is measured when the FlexText is built.
                FlexText text = new FlexText(Fonts.TahomaRegular12pt, "Hello");
                Vector2 size = Fonts.TahomaRegular12pt.MeasureString("Hello");
                Assert.Equal(size, text.Size);
                text.Position = new Vector2(100, 50);
                // CenteredPosition is Position minus half the size; a size of (40, 20) would put
                // it at (80, 40).
                Assert.Equal(new Vector2(100, 50) - size / 2f, text.CenteredPosition);
                text.Text = "A much longer text";
                // Changing the text does not remeasure: Size keeps the first string's value.
                Assert.Equal(size, text.Size);
                Assert.Equal("A much longer text", (string)text);
            }
        }

        [Fact]
        public void BloomAndTheApplicatorSetTheEffectParameters()
        {
            using (TestApp app = new TestApp())
            {
                app.Frames();
                GraphicsDevice device = FlexApp.CurrentGraphicsDevice;
                SpriteBatch batch = new SpriteBatch(device);
                // One frame's time at 60 frames a second, passed to every draw below.
                GameTime time = new GameTime(System.TimeSpan.FromSeconds(1 / 60.0));
                EffectParameterCollection combine = Effects.BloomCombine.Parameters;

                FullScreenBloom bloom = new FullScreenBloom(device);
                // Drawing once pushes the default settings into the extract, blur and combine
                // effects.
                bloom.Draw(batch, time);
                BloomSettings defaults = BloomSettings.Default;
                Assert.Equal(defaults.BloomThreshold, Effects.BloomExtract.Parameters["BloomThreshold"].GetValueSingle());
                // The blur gets 15 sample weights, and they must sum to 1 to four decimal places.
                float[] weights = Effects.GaussianBlur.Parameters["SampleWeights"].GetValueSingleArray();
                Assert.Equal(15, weights.Length);
                Assert.Equal(1f, weights.Sum(), 4);
                // Every tap is filled, in pairs.
                Assert.True(weights[14] > 0f);
                Assert.Equal(weights[13], weights[14]);
                Assert.Equal(defaults.BloomIntensity, combine["BloomIntensity"].GetValueSingle());

                FullScreenEffectApplicator applicator = new FullScreenEffectApplicator(device);
                // Reflection reads the applicator's private bloom field, so its Settings and
                // Spread can be checked after each call.
                FullScreenBloom inner = (FullScreenBloom)typeof(FullScreenEffectApplicator)
                    .GetField("bloom", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(applicator);

                // FacetedBlur sets the base intensity to 0 and passes its second argument, 0.5, on
                // as the base saturation.
                applicator.FacetedBlur(2f, 0.5f, batch, time);
                Assert.Equal(0f, combine["BaseIntensity"].GetValueSingle());
                Assert.Equal(0.5f, combine["BaseSaturation"].GetValueSingle());

                // Bloom with the Subtle option takes that preset's threshold and blur amount, and
                // it uses 2 as the bloom intensity and 0.3 as the base saturation.
                applicator.Bloom(2f, FullScreenEffectApplicator.BloomOptions.Subtle, 0.3f, 0.7f, batch, time);
                Assert.Equal(BloomSettings.Subtle.BloomThreshold, Effects.BloomExtract.Parameters["BloomThreshold"].GetValueSingle());
                Assert.Equal(BloomSettings.Subtle.BlurAmount, inner.Settings.BlurAmount);
                Assert.Equal(2f, combine["BloomIntensity"].GetValueSingle());
                // Each call starts afresh: the faceted blur's zero base intensity and spread are gone.
                Assert.Equal(BloomSettings.Default.BaseIntensity, combine["BaseIntensity"].GetValueSingle());
                Assert.Equal(1f, inner.Spread);
                Assert.Equal(0.3f, combine["BaseSaturation"].GetValueSingle());

                // GaussianBlur, even with a negative first argument, uses the Blurry preset's base
                // intensity, and its second argument, 0.8, becomes the bloom saturation.
                applicator.GaussianBlur(-3f, 0.8f, batch, time);
                Assert.Equal(BloomSettings.Blurry.BaseIntensity, combine["BaseIntensity"].GetValueSingle());
                Assert.Equal(0.8f, combine["BloomSaturation"].GetValueSingle());

                // Glow uses the Soft preset's threshold, and its last number, 0.2, becomes the
                // bloom saturation.
                applicator.Glow(4f, true, 1f, 0.2f, batch, time);
                Assert.Equal(BloomSettings.Soft.BloomThreshold, Effects.BloomExtract.Parameters["BloomThreshold"].GetValueSingle());
                Assert.Equal(0.2f, combine["BloomSaturation"].GetValueSingle());
            }
        }
    }
}

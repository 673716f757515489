/*
 * Unit tests for the non-window helpers, each one building an object, driving it through a short
 * sequence and comparing results with hand-worked numbers. Colour tests check clamping, rounding
 * and truncation at the 0..255 channel bounds. Physics tests depend on the order in which
 * properties are set. NotifierList tests log every raised event to check order and cancellation.
 * Tickers, sliders and math helpers are stepped call by call.
 */
using System;
using System.Collections.Generic;
using FlexNA.Framework;
using FlexNA.Framework.Graphics;
using FlexNA.Framework.Physics;
using Microsoft.Xna.Framework;
using Xunit;

namespace FlexNA.Tests
{
    /// <summary>Jobs 23 and 32 to 36: the parts that need no game window.</summary>
    public class UtilityTests
    {
        [Fact]
        public void FlexColorBuildsConvertsAndComputes()
        {
            // Six hex digits give R, G and B, and alpha defaults to 255.
            FlexColor html = new FlexColor("FF8000");
            Assert.Equal(new[] { 255, 128, 0, 255 }, new[] { html.R_Int, html.G_Int, html.B_Int, html.A_Int });

            // A channel of 0.5 times 255 is 127.5, which is expected to come out as 128, so this
            // conversion rounds.
            Color back = new FlexColor(new Vector4(1f, 0.5f, 0f, 1f));
            Assert.Equal(new[] { 255, 128, 0, 255 }, new int[] { back.R, back.G, back.B, back.A });

            FlexColor fromColor = Color.Red;
            Assert.Equal(255, fromColor.R_Int);
            Assert.Equal(0, fromColor.G_Int);

            // Red 200 + 100 = 300 clamps to 255, green 10 + 20 = 30, and alpha 255 + 0 stays 255.
            FlexColor sum = new FlexColor(200, 10, 0, 255) + new FlexColor(100, 20, 0, 0);
            Assert.Equal(new[] { 255, 30, 0, 255 }, new[] { sum.R_Int, sum.G_Int, sum.B_Int, sum.A_Int });

            // Subtracting a scalar from every channel gives 10 - 20 = -10, which clamps to 0
            // rather than wrapping.
            FlexColor difference = new FlexColor(10, 10, 10, 10) - 20;
            Assert.Equal(0, difference.R_Int);

            // Multiplying by white keeps each channel, so green 0.5 again becomes 128.
            FlexColor modulated = new FlexColor(1f, 0.5f, 0f, 1f) * Color.White;
            Assert.Equal(128, modulated.G_Int);

            // Division truncates: 200 / 3 = 66.67 gives 66, not 67. The other channels are 100 / 2
            // = 50, 50 / 1 = 50 and 255 / 1 = 255.
            FlexColor quotient = new FlexColor(200, 100, 50, 255) / new FlexColor(3, 2, 1, 1);
            Assert.Equal(new[] { 66, 50, 50, 255 }, new[] { quotient.R_Int, quotient.G_Int, quotient.B_Int, quotient.A_Int });

            FlexColor grey = new FlexColor(0, 0, 0, 100);
            // The single-value SetColor writes R, G and B and leaves alpha at 100.
            grey.SetColor(50);
            Assert.Equal(new[] { 50, 50, 50, 100 }, new[] { grey.R_Int, grey.G_Int, grey.B_Int, grey.A_Int });
        }

        [Fact]
        public void FlexColorRejectsBadHtmlAndNull()
        {
            // The first string is too short and the second has non-hex digits; both are rejected
            // with ArgumentException.
            Assert.Throws<ArgumentException>(() => new FlexColor("#FF00"));
            Assert.Throws<ArgumentException>(() => new FlexColor("GG0000"));
            // Converting a null FlexColor to Color throws ArgumentException rather than
            // NullReferenceException.
            Assert.Throws<ArgumentException>(() => { Color c = (FlexColor)null; });
        }

        [Fact]
        public void FlexColorIncrementChangesTheSameInstance()
        {
            FlexColor color = new FlexColor(254, 0, 0, 255);
            FlexColor same = color;
            // The increment changes the object that both variables share. Red goes from 254 to
            // 255, green from 0 to 1, and alpha stays clamped at 255.
            color++;
            Assert.Equal(255, same.R_Int);
            Assert.Equal(1, same.G_Int);
            Assert.Equal(255, same.A_Int);
        }

        [Fact]
        public void PhysicsDataComputesMotionFromTheLastTwoSets()
        {
            PhysicsData physics = new PhysicsData();
            physics.Mass = 2f;
            physics.RadialDistance = 3f;
            physics.Velocity = new Vector2(1, 0);
            // Velocity is set twice because acceleration is the difference between the last two
            // values: (4, 0) - (1, 0) = (3, 0).
            physics.Velocity = new Vector2(4, 0);
            physics.AngularSpeed = 0.5f;

            Assert.Equal(new Vector2(3, 0), physics.GetAcceleration());
            // Force is mass times acceleration, 2 * (3, 0), and momentum is 2 * (4, 0).
            Assert.Equal(new Vector2(6, 0), physics.Force);
            Assert.Equal(new Vector2(8, 0), physics.GetMomentum());
            // With mass 2 and radius 3, the moment of inertia is 2 * 3 * 3 = 18, and angular
            // momentum is 18 * 0.5 = 9.
            Assert.Equal(18f, physics.GetMomentOfIntertia());
            Assert.Equal(9f, physics.GetAngularMomentum());
            Assert.Equal(9f, physics.GetTorque());
            // Tangential speed is 0.5 * 3, and centripetal acceleration is |(4, 0)| squared over 3
            // = 16 / 3.
            Assert.Equal(1.5f, physics.GetTangentialSpeed());
            Assert.Equal(16f / 3f, physics.GetCentripetalAcceleration(), 4);

            // Mass 1 times (2, 2), divided by the object's mass of 2.
            physics.ApplyForce(1f, new Vector2(2, 2));
            // The added (1, 1) gives (4, 0) + (1, 1) = (5, 1), and the new acceleration is (5, 1)
            // - (4, 0).
            Assert.Equal(new Vector2(5, 1), physics.Velocity);
            Assert.Equal(new Vector2(1, 1), physics.GetAcceleration());

            physics.ApplyOpposingForce(1f);
            Assert.Equal(Vector2.Zero, physics.Velocity);
        }

        [Fact]
        public void NotifierListRaisesEventsAndCancelsOnce()
        {
            NotifierList<string> list = new NotifierList<string>();
            List<string> log = new List<string>();
            // Setting CancelAdd inside the Before handler stops the add, so "veto" logs its before
            // entry but no "added" entry.
            list.BeforeItemAdded += (s, e) => { log.Add("before add " + e.Item); if (e.Item == "veto") list.CancelAdd = true; };
            list.ItemAdded += (s, e) => log.Add("added " + e.Item);
            list.BeforeItemInserted += (s, e) => { if (e.Item == "veto") list.CancelInsert = true; };
            list.ItemInserted += (s, e) => log.Add("inserted " + e.Item + " at " + e.Index);
            list.BeforeItemRemoved += (s, e) => { if (e.Item == "keep") list.CancelRemove = true; };
            list.ItemRemoved += (s, e) => log.Add("removed " + e.Item);

            list.Add("a");
            list.Add("veto");
            list.Add("keep");
            // After this insert the list is b, a, keep; the vetoed insert of "veto" then logs
            // nothing, since only ItemInserted logs.
            list.Insert(0, "b");
            list.Insert(0, "veto");
            list.Remove("keep");
            list.Remove("a");
            // At this point index 0 holds "b". Removing an absent item raises no events at all.
            list.RemoveAt(0);
            list.Remove("missing");

            Assert.Equal(new[] { "keep" }, list.ToArray());
            // Each cancel flag is expected back to false after its operation, so one veto does not
            // block the next call.
            Assert.False(list.CancelAdd || list.CancelInsert || list.CancelRemove);
            Assert.Equal(new[]
            {
                "before add a", "added a", "before add veto", "before add keep", "added keep",
                "inserted b at 0", "removed a", "removed b"
            }, log.ToArray());
        }

        [Fact]
        public void NotifierListRangesAndClear()
        {
            NotifierList<int> list = new NotifierList<int>();
            int removedEvents = 0;
            bool cleared = false;
            list.ItemRemoved += (s, e) => removedEvents++;
            list.Cleared += (s, e) => cleared = true;
            list.AddRange(new[] { 1, 2, 3, 4 });

            list.BeforeItemRemoved += (s, e) => { if (e.Item == 3) list.CancelRemove = true; };
            // A veto on item 3 cancels the whole range: item 2 stays too, the count stays 4 and no
            // ItemRemoved is raised.
            list.RemoveRange(1, 2);
            Assert.Equal(4, list.Count);
            list.RemoveRange(0, 2);
            Assert.Equal(new[] { 3, 4 }, list.ToArray());
            Assert.Equal(2, removedEvents);

            // Only two items remain, so index 5 is out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => list.RemoveAt(5));
            list.Clear();
            Assert.True(cleared);
            // Clear raises Cleared but no ItemRemoved, even though items 3 and 4 were present.
            Assert.Equal(2, removedEvents);
        }

        [Fact]
        public void TickersCountDownWhileStartedAndNotPaused()
        {
            LongTicker ticker = new LongTicker(3);
            // Update does nothing before Start.
            ticker.Update();
            Assert.Equal(3UL, ticker.Value);

            ticker.Start();
            ticker.Update();
            ticker.Pause();
            ticker.Update();
            // Only the Update between Start and Pause counts, so 3 becomes 2.
            Assert.Equal(2UL, ticker.Value);
            ticker.Resume();
            ticker.Update();
            ticker.Update();
            Assert.True(ticker.Expired);
            ticker.Update();
            // An expired unsigned ticker stays at 0 on further updates instead of wrapping.
            Assert.Equal(0UL, ticker.Value);

            ticker.Set(5);
            // Set alone does not clear Expired; Reset does, and the value after Reset is the 5
            // given to Set.
            Assert.True(ticker.Expired);
            ticker.Reset();
            Assert.False(ticker.Expired);
            Assert.Equal(5UL, ticker.Value);

            ShortTicker shortTicker = new ShortTicker(0);
            shortTicker.Start();
            shortTicker.Update();
            // A ticker made at 0 expires on its first started update and stays at 0.
            Assert.True(shortTicker.Expired);
            Assert.Equal((ushort)0, shortTicker.Value);
        }

        [Fact]
        public void RangeSliderStepsRepeatsAndBounces()
        {
            RangeSlider slider = new RangeSlider(0, 10, 3);
            List<float> values = new List<float>();
            while (!slider.Finished)
            {
                slider.Update();
                values.Add(slider.Value);
            }
            // Steps of 3 from 0 give 3, 6, 9, and the fourth step is clamped to the end of 10,
            // which finishes the slider.
            Assert.Equal(new[] { 3f, 6f, 9f, 10f }, values.ToArray());

            RangeSlider down = new RangeSlider(10, 0, 4);
            down.Update();
            // The direction comes from start and end, not from the rate's sign: 10 - 4 = 6.
            Assert.Equal(6f, down.Value);

            RangeSlider repeat = new RangeSlider(0, 4, 2, true);
            repeat.Update();
            // The second step reaches the end at 4 and jumps back to the start in the same update.
            repeat.Update();
            Assert.Equal(0f, repeat.Value);
            Assert.False(repeat.Finished);

            RangeSlider bounce = new RangeSlider(0, 1, 0.5f, true, true);
            List<float> bounced = new List<float>();
            for (int i = 0; i < 6; i++)
            {
                bounce.Update();
                bounced.Add(bounce.Value);
            }
            // With bouncing on, the slider reverses at each end instead of restarting: up to 1,
            // down to 0, then up again.
            Assert.Equal(new[] { 0.5f, 1f, 0.5f, 0f, 0.5f, 1f }, bounced.ToArray());

            // The rate's size alone decides whether one step covers the span.
            Assert.True(new RangeSlider(0, 2, -5).Finished);
            // A zero-length span counts as finished from the start.
            Assert.True(new RangeSlider(7, 7, -1).Finished);
        }

        [Fact]
        public void MathHelperExAndRandomizer()
        {
            // A vector straight along +Y gives an angle of pi / 2.
            Assert.Equal((float)Math.PI / 2, MathHelperEx.GetAngleFromVector(new Vector2(0, 5)), 5);
            Assert.Equal(6, MathHelperEx.GCD(48, 18));
            int num, den;
            // The GCD of 6 and 8 is 2, and the sign moves to the numerator: 6 / -8 reduces to -3 /
            // 4.
            MathHelperEx.ReduceFraction(6, -8, out num, out den);
            Assert.Equal(new[] { -3, 4 }, new[] { num, den });

            // With the flag set, (0, -2) maps to angle pi / 2. Converting back gives (0, 2), so
            // the round trip flips the sign of Y.
            PolarCoordinate polar = MathHelperEx.Vector2ToPolar(new Vector2(0, -2), true);
            Assert.Equal(2f, polar.Radius, 5);
            Assert.Equal((float)Math.PI / 2, polar.Angle, 5);
            Vector2 back = MathHelperEx.PolarToVector2(polar);
            Assert.Equal(0f, back.X, 5);
            Assert.Equal(2f, back.Y, 5);
            // The value at 0 is larger than the value at 1 for the same second argument.
            Assert.True(MathHelperEx.ComputeGaussian(0, 2) > MathHelperEx.ComputeGaussian(1, 2));

            // Each value of a range through zero comes about equally often.
            Randomizer random = new Randomizer(new Random(1));
            int[] counts = new int[7];
            for (int i = 0; i < 7000; i++)
            {
                // Both ends are inclusive, so -3..3 gives seven buckets shifted by 3. With 7000
                // draws each bucket expects 1000, and 850..1150 is allowed; the fixed seed keeps
                // the run repeatable.
                counts[random.RangeInt32(-3, 3) + 3]++;
                Assert.InRange(random.RangeSingle(-1f, 1f), -1f, 1f);
            }
            Assert.All(counts, count => Assert.InRange(count, 850, 1150));
        }

        [Fact]
        public void FlexMethodsRectangleHelpers()
        {
            // Width and height double to 20 and 40, and the corner shifts by origin times scale:
            // 10 - 2.5 * 2 = 5 and 20 - 2.5 * 2 = 15.
            Assert.Equal(new Rectangle(5, 15, 20, 40),
                FlexMethods.GetScaledRectangle(new Rectangle(10, 20, 10, 20), new Vector2(2, 2), new Vector2(2.5f, 2.5f)));

            Matrix transform = Matrix.CreateScale(new Vector3(2, -1, 1)) * Matrix.CreateTranslation(new Vector3(5, 50, 0));
            // The corners (10, 20) and (20, 40) map to (25, 30) and (45, 10). Normalized, that is
            // 25, 10, 20 by 20; with false, the negative height of -20 is kept.
            Assert.Equal(new Rectangle(25, 10, 20, 20), FlexMethods.GetTransformedRectangle(new Rectangle(10, 20, 10, 20), transform));
            Assert.Equal(new Rectangle(25, 30, 20, -20), FlexMethods.GetTransformedRectangle(new Rectangle(10, 20, 10, 20), transform, false));

            // A negative width and height move the origin back: 10 - 4 = 6 and 5 - 3 = 2.
            Assert.Equal(new Rectangle(6, 2, 4, 3), FlexMethods.GetNormalizedRectangle(new Rectangle(10, 5, -4, -3)));

            Rectangle rect = new Rectangle(0, 0, 10, 10);
            Assert.True(FlexMethods.IsPointWithin(rect, new Point(9, 9)));
            // Right and Bottom are exclusive edges, so (10, 10) is outside while (9, 9) is inside.
            Assert.False(FlexMethods.IsPointWithin(rect, new Point(rect.Right, rect.Bottom)));
            Assert.False(FlexMethods.IsPointWithin(rect, new Point(5, -1)));
        }
    }
}

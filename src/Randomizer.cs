using System;

using Microsoft.Xna.Framework;

namespace FlexNA.Framework {
    public class Randomizer {
        private Random rnd;
        public Randomizer(Random random_number_generator) {
            // A null generator gets a seed from the current millisecond, so there are only 1000
            // possible seeds.
            this.rnd = random_number_generator ?? new Random(DateTime.Now.Millisecond);
        }
        public int RangeInt32(int start, int end) {
            // Uses end + 1 rounded down, so end is included. For example, 1..6 interpolates in
            // [1,7) and yields 1 to 6; -3..3 yields -3 to 3.
            return (int)Math.Floor(MathHelper.Lerp(start, end + 1, (float)rnd.NextDouble()));
        }
        public float RangeSingle(float start, float end) {
            return MathHelper.Lerp(start, end, (float)rnd.NextDouble());
        }
    }
}

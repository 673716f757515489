/*
 * Steps a value from a start toward an end by a fixed amount on each Update call, clamping it to
 * the end on arrival. At the end it either stops and sets Finished, restarts from start (Repeat),
 * or swaps start and end and reverses direction (Repeat with Bounce), in which case Finished stays
 * false. The sign of the supplied rate is ignored, because the rate is always pointed from start
 * toward end.
 */
using Microsoft.Xna.Framework;
using System;

namespace FlexNA.Framework
{
    public class RangeSlider
    {
        private float rate;
        private float start;
        private float end;
        private float value;
        private bool finished;

        public float Value { get { return value; } }

        public bool Repeat
        {
            get;
            set;
        }

        public bool Bounce
        {
            get;
            set;
        }

        public float GetStartValue() { return start; }
        public float GetEndValue() { return end; }

        public bool Finished { get { return finished; } }

        public float Rate { get { return rate; } }


        public RangeSlider(float start, float end, float rate, bool repeat=false, bool bounce=false)
        {
            this.Repeat = repeat;
            this.Bounce = bounce;

            SetTimeSpan(ref start, ref end, rate);
        }

        private void SetTimeSpan(ref float start, ref float end, float rate)
        {
            this.start = start;
            this.end = end;
            SetRateAndValue(rate);

            // A step at least as large as the whole span finishes at once; the rate's size alone
            // decides. Equal start and end count as finished, with value at end.
            if (Math.Abs(rate) >= Math.Abs(start - end))
            {
                this.value = this.end;
                this.finished = true;
            }

        }

        /// <summary>
        /// The stored rate's sign follows the span's direction; for example, start 10, end 0 and
        /// rate 2 give rate -2 and value 10.
        /// </summary>
        private void SetRateAndValue(float rate)
        {
            if (this.start > this.end)
            {
                this.rate = -Math.Abs(rate);
                this.value = this.start;
            }
            else if (this.start < this.end)
            {
                this.rate = Math.Abs(rate);
                this.value = this.start;
            }
            else
            {
                this.rate = 0;
                this.value = this.start;

            }

        }

        public void Update()
        {
            // A zero rate never moves the value.
            if (rate == 0)
                return;

            if (start > end)
            {
                // Overshoot is clamped by finish; for example, going from 10 toward 0 at rate -3
                // gives 7, 4, 1 and then -2, which finish replaces with 0.
                this.value += this.rate;
                if (this.value <= this.end)
                    finish();
                
            }
            else if (start < end)
            {
                this.value += this.rate;
                if (this.value >= this.end)
                    finish();
            }
        }


        // Sets up the object for repeat/bounce, or just says it's finished so that errant calls do not
        // set the value to something invalid.
        private void finish()
        {
            this.value = end;

            // Repeat without Bounce restarts from start through Reset, which recomputes the rate's
            // sign from the span.
            if (this.Repeat && !this.Bounce)
                Reset();

            if (this.Repeat && this.Bounce)
            {
                // Swapping the ends makes the value, now equal to the new start, head back the
                // other way with the negated rate.
                float newEnd = start;
                start = end;
                end = newEnd;
                rate = -rate;
            }
            else if (!this.Repeat)
                this.finished = true;
            

        }
        public void SetNewTimeSpan(float start, float end, float rate)
        {
            this.finished = false;
            SetTimeSpan(ref start, ref end, rate);
        }


        public void Reset()
        {
            SetRateAndValue(rate);

            this.finished = false;
        }
    }
}

/*
 * Snapshots a RangeSlider's start value, end value, current value and rate into settable
 * properties, keeping the slider reference and an identifying string alongside them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Graphics;
using FlexNA.Framework;
using FlexNA.Framework.Resources;
using FlexNA.Framework.Application.Interactive;
using FlexNA.Framework.Application;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    public class TransitionComponent
    {
#region Properties
        public RangeSlider Slider { get; set; }
        public float StartValue { get; set; }
        public float EndValue { get; set; }
        public float CurrentValue { get; set; }
        public float ChangeRate { get; set; }
        public string ComponentID { get; set; }
#endregion

        public TransitionComponent(RangeSlider slider, string id)
        {
            Slider = slider;
            // These float values are read only once, so later changes to the slider do not update
            // them; a null slider throws here.
            StartValue = slider.GetStartValue();
            EndValue = slider.GetEndValue();
            CurrentValue = slider.Value;
            ChangeRate = slider.Rate;
            ComponentID = id;
        }

    }
}

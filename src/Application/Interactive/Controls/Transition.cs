/*
 * Animates a value of type T from Start to End by splitting it into named float components, each
 * moved by its own RangeSlider. Subclasses choose the components in AddTransitionComponents and
 * write each slider value back into Current in UpdateCurrentValue. TransitionOn and TransitionOff
 * point every slider towards End or Start, and Update must then be called every frame until all
 * sliders finish, which raises TransitionComplete. TransitionEffect groups up to four transitions
 * for one control state.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FlexNA.Framework.Graphics;

namespace FlexNA.Framework.Application.Interactive.Controls
{
    /// <summary>
    /// Represents a Transition of a Control element from one value to another
    /// </summary>
    public abstract class TransitionBase<T>
    {
        #region Private Fields

        /// <summary>
        /// Set by TransitionOn or TransitionOff and cleared together in Update when every component
        /// finishes, so at most one of the pair is true.
        /// </summary>
        protected bool onStarted;
        protected bool offStarted;

        #endregion

        #region Event Declarations

        public event EventHandler TransitionComplete;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the starting value of this Transition
        /// </summary>
        public T Start { get; private set; }

        /// <summary>
        /// Gets the ending value of this Transition
        /// </summary>
        public T End { get; private set; }

        /// <summary>
        /// Per-component step sizes, split the same way as Start and End; a component whose rate is
        /// 0 is never retargeted.
        /// </summary>
        public T Rate { get; private set; }

        public T Current { get; protected set; }

        /// <summary>
        /// Filled once by AddTransitionComponents during construction.
        /// </summary>
        protected List<TransitionComponent> TransitionComponents { get; set; }

        /// <summary>
        /// TransitionOn and TransitionOff set this, and Update clears it once every slider has
        /// finished.
        /// </summary>
        public bool IsTransitioning { get; private set; }

        #endregion

        public TransitionBase(T start, T end, T rate)
        {
            // When T is a value type such as float, these comparisons are always false, so only
            // reference types can throw here.
            if (start == null || end == null)
            {
                throw new ArgumentException("Unable to create Transition.  The start or end parameters cannot be null.");
            }

            Start = start;
            End = end;

            // This runs before Rate is assigned, so an override must not read Rate.
            InitializeCurrentValue();

            Rate = rate;

            TransitionComponents = new List<TransitionComponent>();
            // Rate and the list must both be set before this call, because the overrides read Rate
            // and add to the list.
            AddTransitionComponents();
        }

        /// <summary>
        /// Components with a rate of 0 are skipped.
        /// </summary>
        public void TransitionOn()
        {
            offStarted = false;
            onStarted = true;

            IsTransitioning = true;

            foreach (TransitionComponent comp in TransitionComponents)
            {
                if (comp.ChangeRate != 0)
                {
                    // A slider strictly between its start and end values, in either direction,
                    // continues from where it is. Otherwise it restarts at StartValue. Example:
                    // with start 0 and end 1, a value of 0.3 runs from 0.3 to 1, while a value of
                    // 0 or 1 runs from 0 to 1.
                    if ((comp.Slider.Value > comp.StartValue && comp.Slider.Value < comp.EndValue) ||
                        (comp.Slider.Value < comp.StartValue && comp.Slider.Value > comp.EndValue))
                    {
                        comp.Slider.SetNewTimeSpan(comp.Slider.Value, comp.EndValue, comp.ChangeRate);
                    }
                    else
                    {
                        comp.Slider.SetNewTimeSpan(comp.StartValue, comp.EndValue, comp.ChangeRate);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors TransitionOn: a value strictly inside the range runs back to StartValue from
        /// where it is, and any other value runs from EndValue down to StartValue.
        /// </summary>
        public void TransitionOff()
        {
            offStarted = true;
            onStarted = false;

            IsTransitioning = true;

            foreach (TransitionComponent comp in TransitionComponents)
            {
                if (comp.ChangeRate != 0)
                {
                    if ((comp.Slider.Value > comp.StartValue && comp.Slider.Value < comp.EndValue) ||
                        (comp.Slider.Value < comp.StartValue && comp.Slider.Value > comp.EndValue))
                    {
                        comp.Slider.SetNewTimeSpan(comp.Slider.Value, comp.StartValue, comp.ChangeRate);
                    }
                    else
                    {
                        comp.Slider.SetNewTimeSpan(comp.EndValue, comp.StartValue, comp.ChangeRate);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless TransitionOn or TransitionOff has started a run. Every component's
        /// slider is stepped, including those whose rate is 0, and TransitionComplete fires once
        /// per run.
        /// </summary>
        public void Update()
        {
            if (onStarted || offStarted)
            {
                bool allAreFinished = true;

                foreach (TransitionComponent comp in TransitionComponents)
                {
                    comp.Slider.Update();
                    comp.CurrentValue = comp.Slider.Value;
                    // The component id tells the subclass which part of Current to overwrite.
                    UpdateCurrentValue(comp.Slider.Value, comp.ComponentID);

                    if (!comp.Slider.Finished) { allAreFinished = false; }
                }

                if (allAreFinished)
                {
                    // Both flags are cleared, so further Update calls are skipped until a new
                    // TransitionOn or TransitionOff.
                    onStarted = false;
                    offStarted = false;
                    IsTransitioning = false;
                    OnTransitionComplete(EventArgs.Empty);
                }
            } 
        }

        protected abstract void InitializeCurrentValue();
        /// <summary>
        /// The id is the tag given in AddTransitionComponents, so the tags in both methods must
        /// match; an unknown tag changes nothing.
        /// </summary>
        protected abstract void UpdateCurrentValue(float value, string id);
        protected abstract void AddTransitionComponents();

        protected virtual void OnTransitionComplete(EventArgs e)
        {
            if (TransitionComplete != null)
            {
                TransitionComplete(this, e);
            }
        }
    }

    #region ColorTransition Class

    /// <summary>
    /// Represents a Transition of a Control element from one color to another
    /// </summary>
    public sealed class ColorTransition : TransitionBase<FlexColor>
    {
        public ColorTransition(FlexColor start, FlexColor end, FlexColor rate) : base(start, end, rate) { }

        protected override void InitializeCurrentValue()
        {
            // Current starts as a FlexColor built from Start, and UpdateCurrentValue then sets its
            // channels in place.
            Current = new FlexColor(Start);
        }

        protected override void UpdateCurrentValue(float sliderValue, string tag)
        {
            if (tag == "A") { Current.A_Float = sliderValue; }
            if (tag == "R") { Current.R_Float = sliderValue; }
            if (tag == "G") { Current.G_Float = sliderValue; }
            if (tag == "B") { Current.B_Float = sliderValue; }
        }

        protected override void AddTransitionComponents()
        {
            // This creates four components, tagged A, R, G and B, matching the tests in
            // UpdateCurrentValue.
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.A_Float, End.A_Float, Rate.A_Float, false, false),
                "A"));
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.R_Float, End.R_Float, Rate.R_Float, false, false),
                "R"));
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.G_Float, End.G_Float, Rate.G_Float, false, false),
                "G"));
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.B_Float, End.B_Float, Rate.B_Float, false, false),
                "B"));
        }
    }

    #endregion

    #region Image Transitions

    /// <summary>
    /// Animates a single alpha value. Button draws DestinationImage with that value as the opacity.
    /// </summary>
    public sealed class ImageTransition : TransitionBase<float>
    {
        #region Properties
        public Texture2D DestinationImage { get; private set; }
        #endregion

        public ImageTransition(Texture2D destImage, float startAlpha, float endAlpha, float rate) : base(startAlpha, endAlpha, rate)
        {
            DestinationImage = destImage; 
        }

        protected override void InitializeCurrentValue()
        {
            Current = Start;
        }

        protected override void UpdateCurrentValue(float value, string id)
        {
            Current = value;
        }

        protected override void AddTransitionComponents()
        {
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start, End, Rate, false, false),
                "alpha"));
        }
    }

    #endregion

    #region Saturation Transitions

    public sealed class SaturationTransition : TransitionBase<float>
    {
        public SaturationTransition(float start, float end, float rate) : base(start, end, rate) { }

        protected override void InitializeCurrentValue()
        {
            Current = Start;
        }

        protected override void UpdateCurrentValue(float value, string id)
        {
            Current = value;
        }

        protected override void AddTransitionComponents()
        {
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start, End, Rate, false, false),
                "saturation"));
        }
    }

    #endregion

    #region SpatialTransition Class
    /// <summary>
    /// Represents a Transition of a Control element from one spatial transformation to another
    /// </summary>
    public sealed class SpatialTransition : TransitionBase<EntityWorld2D>
    {
        public SpatialTransition(EntityWorld2D start, EntityWorld2D end, EntityWorld2D rate) : base(start, end, rate) { }

        protected override void InitializeCurrentValue()
        {
            // Current starts from Start.Copy(), and UpdateCurrentValue then replaces its fields
            // one at a time.
            Current = Start.Copy();
        }

        protected override void UpdateCurrentValue(float value, string id)
        {
            // Each vector component is rebuilt with the other axis kept, because Origin, Position
            // and Scale are replaced as whole Vector2 values.
            switch (id)
            {
                default: break;
                case "Origin X": Current.Origin = new Vector2(value, Current.Origin.Y); break;
                case "Origin Y": Current.Origin = new Vector2(Current.Origin.X, value); break;
                case "Position X": Current.Position = new Vector2(value, Current.Position.Y); break;
                case "Position Y": Current.Position = new Vector2(Current.Position.X, value); break;
                case "Rotation": Current.Rotation = value; break;
                case "Scale X": Current.Scale = new Vector2(value, Current.Scale.Y); break;
                case "Scale Y": Current.Scale = new Vector2(Current.Scale.X, value); break;
            }
        }

        /// <summary>
        /// This creates seven components whose ids match the cases in UpdateCurrentValue.
        /// </summary>
        protected override void AddTransitionComponents()
        {
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.Origin.X, End.Origin.X, Rate.Origin.X, false, false),
                "Origin X"));
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.Origin.Y, End.Origin.Y, Rate.Origin.Y, false, false),
                "Origin Y"));
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.Position.X, End.Position.X, Rate.Position.X, false, false),
                "Position X"));
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.Position.Y, End.Position.Y, Rate.Position.Y, false, false),
                "Position Y"));
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.Rotation, End.Rotation, Rate.Rotation, false, false),
                "Rotation"));
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.Scale.X, End.Scale.X, Rate.Scale.X, false, false),
                "Scale X"));
            TransitionComponents.Add(new TransitionComponent(
                new RangeSlider(Start.Scale.Y, End.Scale.Y, Rate.Scale.Y, false, false),
                "Scale Y"));
        }
    }
    #endregion

    /// <summary>
    /// Button reads these four transitions as one highlight or press effect. A null slot is skipped
    /// everywhere.
    /// </summary>
    public class TransitionEffect
    {
        public bool Enabled { get; set; }
        public ColorTransition TintTransition { get; set; }
        public ImageTransition ImageTransition { get; set; }
        public SaturationTransition SaturationTransition { get; set; }
        public SpatialTransition WorldTransition { get; set; }

        /// <summary>
        /// True when any assigned transition is still running; false when all four are null.
        /// </summary>
        public bool IsTransitioning
        {
            get
            {
                bool tintTransitioning = false, imageTransitioning = false;
                bool saturationTransition = false, worldTransitioning = false;

                if (TintTransition != null)
                {
                    tintTransitioning = TintTransition.IsTransitioning;
                }
                if (ImageTransition != null)
                {
                    imageTransitioning = ImageTransition.IsTransitioning;
                }
                if (SaturationTransition != null)
                {
                    saturationTransition = SaturationTransition.IsTransitioning;
                }
                if (WorldTransition != null)
                {
                    worldTransitioning = WorldTransition.IsTransitioning;
                }

                return (tintTransitioning || imageTransitioning || saturationTransition || worldTransitioning);
            }
        }
    }
}

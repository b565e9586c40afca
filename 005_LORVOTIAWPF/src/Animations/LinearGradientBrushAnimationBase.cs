namespace LORVOTIA.WPF.Animations
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation; 

    /// <summary>
    /// Base for animations whose output is a LinearGradientBrush. Subclasses supply only
    /// GetCurrentValueCore, which never receives a null clock, a stopped clock or untyped values.
    /// </summary>
    public abstract class LinearGradientBrushAnimationBase : AnimationTimeline
    {
        /// <summary>
        /// Creates a new animation value that is in the same style as the given
        /// <paramref name="defaultOriginValue"/> and <paramref name="defaultDestinationValue"/>
        /// values.
        /// </summary>
        /// <param name="defaultOriginValue">
        /// The origin value that should be used if the animation does not have its From
        /// property set.
        /// </param>
        /// <param name="defaultDestinationValue">
        /// The destination value that should be used if the animation does not have
        /// its To property set.
        /// </param>
        /// <param name="animationClock">
        /// The clock that generates the progress for the animation.
        /// </param>
        /// <returns>The current value of the animation.</returns>
        public LinearGradientBrush GetCurrentValue(LinearGradientBrush defaultOriginValue,
            LinearGradientBrush defaultDestinationValue, AnimationClock animationClock)
        {
            // This Freezable read check runs before any state is used.
            ReadPreamble();

            if (animationClock == null)
            {
                throw new ArgumentNullException("animationClock");
            }

            // A stopped clock returns the destination value unchanged, and the core is not
            // consulted.
            if (animationClock.CurrentState == ClockState.Stopped)
            {
                return defaultDestinationValue;
            }

            return GetCurrentValueCore(defaultOriginValue, defaultDestinationValue, animationClock);
        }

        /// <summary>
        /// Gets the type of the animated properties.
        /// </summary>
        /// <returns>The type of the animated properties.</returns>
        public override Type TargetPropertyType
        {
            // WPF compares this type with the animated property's type when deciding whether the
            // animation fits.
            get { return typeof(LinearGradientBrush); }
        }

        /// <summary>
        /// Calculates the value this animation believes should be the current value for the property. 
        /// </summary>
        /// <param name="defaultOriginValue">
        /// This value is the suggested origin value provided to the animation
        /// to be used if the animation does not have its own concept of a
        /// start value. If this animation is the first in a composition chain
        /// this value will be the snapshot value if one is available or the
        /// base property value if it is not; otherwise this value will be the 
        /// value returned by the previous animation in the chain with an 
        /// animationClock that is not Stopped.
        /// </param>
        /// <param name="defaultDestinationValue">
        /// This value is the suggested destination value provided to the animation
        /// to be used if the animation does not have its own concept of an
        /// end value. This value will be the base value if the animation is
        /// in the first composition layer of animations on a property; 
        /// otherwise this value will be the output value from the previous 
        /// composition layer of animations for the property.
        /// </param>
        /// <param name="animationClock">
        /// This is the animationClock which can generate the CurrentTime or
        /// CurrentProgress value to be used by the animation to generate its
        /// output value.
        /// </param>
        /// <returns>
        /// The value this animation believes should be the current value for the property.
        /// </returns>
        public sealed override object GetCurrentValue(object defaultOriginValue,
            object defaultDestinationValue, AnimationClock animationClock)
        {
            // A null origin throws. A value of any other type is replaced by an empty
            // LinearGradientBrush, so the core always gets a non-null typed brush.
            if (defaultOriginValue == null)
            {
                throw new ArgumentNullException("defaultOriginValue");
            }

            LinearGradientBrush typedDefaultOriginValue;
                
            if( !(defaultOriginValue is LinearGradientBrush) )
            {
                typedDefaultOriginValue = new LinearGradientBrush();
            }
            else
            {
                typedDefaultOriginValue = defaultOriginValue as LinearGradientBrush;
            }


            // The destination follows the same rule as the origin: null throws and a non-brush
            // value becomes an empty brush.
            if (defaultDestinationValue == null)
            {
                throw new ArgumentNullException("defaultDestinationValue");
            }

            LinearGradientBrush typedDefaultDestinationValue;
                
            if( !(defaultDestinationValue is LinearGradientBrush) )
            {
                typedDefaultDestinationValue = new LinearGradientBrush();
            }
            else
            {
                typedDefaultDestinationValue = defaultDestinationValue as LinearGradientBrush;
            }

            // This forwards to the typed overload, so the null-clock and stopped-clock checks
            // apply here as well.
            return GetCurrentValue(typedDefaultOriginValue,
                typedDefaultDestinationValue, animationClock);
        }

        /// <summary>
        /// Creates a modifiable clone of this <see cref="LinearGradientBrushAnimationBase"/>.
        /// </summary>
        public new LinearGradientBrushAnimationBase Clone()
        {
            // Freezable.Clone creates an instance of the runtime type, so this cast holds for
            // every subclass.
            return (LinearGradientBrushAnimationBase)base.Clone();
        }

        /// <summary>
        /// Calculates the animation's current value.
        /// </summary>
        /// <param name="defaultOriginValue">
        /// The origin value provided to the animation if the animation does not have
        /// its own start value set.
        /// </param>
        /// <param name="defaultDestinationValue">
        /// The destination value provided to the animation if the animation does not
        /// have its own end value set.
        /// </param>
        /// <param name="animationClock">
        /// An <see cref="AnimationClock"/>, which is used to generate the progress
        /// for the animation.
        /// </param>
        /// <returns>
        /// The value this animation produces.
        /// </returns>
        protected abstract LinearGradientBrush GetCurrentValueCore(LinearGradientBrush defaultOriginValue,
            LinearGradientBrush defaultDestinationValue,
            AnimationClock animationClock);
    }
}

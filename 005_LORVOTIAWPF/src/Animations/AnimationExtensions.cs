/*
 * Extension methods that start opacity and scale animations on WPF elements and can set Visibility
 * before or after them. The fade methods animate the element's own Opacity through BeginAnimation.
 * Grow and Shrink build a Storyboard that drives ScaleX and ScaleY of the element's
 * RenderTransform. Each animation sets only a To value, so it starts from the property's current
 * value, and visibility changes on completion are attached as Completed handlers.
 */
namespace LORVOTIA.WPF.Animations
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;    

    public static class AnimationExtensions
    {
        //    6 fps => 100 ms
        //   15 fps =>  60 ms
        //   30 fps =>  30 ms
        //   60 fps =>  15 ms
        //  120 fps => 7.5 ms
        // 240 fps => 3.75 ms

        public static void FadeIn(this UIElement el, int duration_in_ms = 300, IEasingFunction easing_function = null, bool start_from_zero = true, double stop_at = 1.0d, bool force_visible = true)
        {
            var duration = TimeSpan.FromMilliseconds(duration_in_ms);

            // Resetting to 0 makes the fade start from fully transparent; with false it starts
            // from the current opacity, e.g. 0.4 rising to 1.0.
            if (start_from_zero) { el.Opacity = 0.0; }
            if (force_visible) { el.Visibility = Visibility.Visible; }

            // Only To is set, so From is the current value, and BeginAnimation replaces any
            // opacity animation already running on the element.
            var doubleAnimation = new DoubleAnimation(stop_at, duration);
            // Caps the rate at which this animation asks for new frames.
            Timeline.SetDesiredFrameRate(doubleAnimation, 60);
            if (easing_function != null)
            {
                doubleAnimation.EasingFunction = easing_function;
            }
            el.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
        }

        public static void FadeOut(this UIElement el, int duration_in_ms = 300, IEasingFunction easing_function = null, double stop_at = 0.0d, bool collapse = true)
        {
            var duration = TimeSpan.FromMilliseconds(duration_in_ms);

            var doubleAnimation = new DoubleAnimation(stop_at, duration);
            Timeline.SetDesiredFrameRate(doubleAnimation, 60);
            if (easing_function != null) 
            { 
                doubleAnimation.EasingFunction = easing_function; 
            }
            if (collapse)
            {
                // The element is collapsed only after the animation finishes, and the animation
                // then holds Opacity at stop_at, so making the element visible again without a
                // fade-in still leaves it at that opacity.
                doubleAnimation.Completed += (o, e) => el.Visibility = Visibility.Collapsed;
            }
            el.BeginAnimation(UIElement.OpacityProperty, doubleAnimation);
        }

        public static void SwapWith(this UIElement el1, UIElement el2)
        {
            // This is a fixed 300 ms crossfade with no easing, and both animations start together,
            // so el1 fades out while el2 fades in.
            var duration = TimeSpan.FromMilliseconds(300);

            var fadeout = new DoubleAnimation(0, duration);
            fadeout.Completed += (o, e) => el1.Visibility = Visibility.Collapsed;  // hide obsolete shape when animation is completed
            el1.BeginAnimation(UIElement.OpacityProperty, fadeout);

            el2.Opacity = 0;
            el2.Visibility = Visibility.Visible; // else, fadeIn animation wont appear
            var fadein = new DoubleAnimation(1, duration);
            el2.BeginAnimation(UIElement.OpacityProperty, fadein);

        }

        /// <summary>
        /// Grow requires el.RenderTransform to be a ScaleTransform, otherwise the storyboard's
        /// property path cannot be resolved when it begins. The scale is not reset first, so
        /// growing starts from the current ScaleX and ScaleY.
        /// </summary>
        public static void Grow(this FrameworkElement el, int duration_in_ms = 300, IEasingFunction easing_function = null, double stop_at = 1.0d, bool force_visible = true )
        {
            var duration = TimeSpan.FromMilliseconds(duration_in_ms);

            if (force_visible) { el.Visibility = Visibility.Visible; }

            var scaleXAnimation = new DoubleAnimation(stop_at, duration);
            // Both axes start at time zero and share one duration, so the element scales evenly,
            // e.g. from 0.5 to 1.0 on X and Y together.
            scaleXAnimation.BeginTime = TimeSpan.FromMilliseconds(0.0d);
            Storyboard.SetTarget(scaleXAnimation, el);
            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath("(FrameworkElement.RenderTransform).(ScaleTransform.ScaleX)"));
            var scaleYAnimation = new DoubleAnimation(stop_at, duration);
            scaleYAnimation.BeginTime = TimeSpan.FromMilliseconds(0.0d);
            Storyboard.SetTarget(scaleYAnimation, el);
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath("(FrameworkElement.RenderTransform).(ScaleTransform.ScaleY)"));
            if (easing_function != null)
            {
                scaleXAnimation.EasingFunction = easing_function;
                scaleYAnimation.EasingFunction = easing_function;                 
            }

            // Calling Begin without a containing object works because each child carries its own
            // target from SetTarget.
            var storyboard = new Storyboard { Duration = duration, Children = { scaleXAnimation, scaleYAnimation} };
            storyboard.Begin();
        }

        public static void Shrink(this FrameworkElement el, int duration_in_ms = 300, IEasingFunction easing_function = null, double stop_at = 0.0d, bool collapse = true)
        {
            var duration = TimeSpan.FromMilliseconds(duration_in_ms);

            var scaleXAnimation        = new DoubleAnimation(stop_at, duration);
            scaleXAnimation.BeginTime  = TimeSpan.FromMilliseconds(0.0d);
            Storyboard.SetTarget(scaleXAnimation, el);
            Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath("(FrameworkElement.RenderTransform).(ScaleTransform.ScaleX)"));
            var scaleYAnimation        = new DoubleAnimation(stop_at, duration);
            scaleYAnimation.BeginTime  = TimeSpan.FromMilliseconds(0.0d);
            Storyboard.SetTarget(scaleYAnimation, el);
            Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath("(FrameworkElement.RenderTransform).(ScaleTransform.ScaleY)"));
            if (easing_function != null)
            {
                scaleXAnimation.EasingFunction = easing_function;
                scaleYAnimation.EasingFunction = easing_function;
            }
            
            var storyboard = new Storyboard();
            storyboard.Duration = duration;
            storyboard.Children.Add(scaleXAnimation);
            storyboard.Children.Add(scaleYAnimation);

            if (collapse)
            {
                // Completed is attached to the storyboard, so collapsing waits for both scale
                // animations, and the scale stays at stop_at afterwards.
                storyboard.Completed += (o, e) => el.Visibility = Visibility.Collapsed;
            }

            storyboard.Begin();
        }
    }
}

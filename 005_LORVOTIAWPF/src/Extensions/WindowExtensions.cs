/*
 * Gives a window whose content is a Grid a fade-and-grow entrance on Loaded and a fade-and-shrink
 * exit on Closing. The first close request is cancelled so the exit can play. When it finishes,
 * Tag is set to a marker string and Close is called again, and the Closing handler lets that
 * second request through. A null window, or content that is not a Grid, gets no handlers, and
 * exceptions while wiring up are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LORVOTIA.WPF.Extensions
{
	public static class WindowExtensions
	{
		/// <summary>
		/// Make show / close animation for the specified Window.
		/// Window Content Must Be Type [Grid]
		/// </summary>
		/// <param name="window">The Window.</param>
		/// <param name="animation_duration">The animation duration.</param>
		public static void EnableShowCloseAnimation(this Window window, int animation_duration = 120)
		{
			if (window == null) return;
			// The if has no braces, so the whole try/catch is its body.
			if (window.Content is Grid)
				try
				{
					var LayoutRoot = (window.Content as Grid);
					// The scale animations below drive a ScaleTransform of the content's own.
					LayoutRoot.RenderTransform = new ScaleTransform();
					// Both handlers capture LayoutRoot and animation_duration, so a call with the
					// default animates over 120 ms.
					window.Loaded += (o, e) =>
					{
						var sb = new Storyboard();
						sb.Duration = TimeSpan.FromMilliseconds(animation_duration);
						Timeline.SetDesiredFrameRate(sb, 60);

						// Make animation for opacity changing
						var doubleAnimation = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(animation_duration));
						Storyboard.SetTarget(doubleAnimation, LayoutRoot);
						Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(Grid.OpacityProperty));
						sb.Children.Add(doubleAnimation);

						var doubleAnimation_ScaleX = new DoubleAnimation(0.75, 1, TimeSpan.FromMilliseconds(animation_duration));
						Storyboard.SetTarget(doubleAnimation_ScaleX, LayoutRoot);
						// Each animation runs from the closing value to 1.
						Storyboard.SetTargetProperty(doubleAnimation_ScaleX, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
						sb.Children.Add(doubleAnimation_ScaleX);

						var doubleAnimation_ScaleY = new DoubleAnimation(0.75, 1, TimeSpan.FromMilliseconds(animation_duration));
						Storyboard.SetTarget(doubleAnimation_ScaleY, LayoutRoot);
						Storyboard.SetTargetProperty(doubleAnimation_ScaleY, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
						sb.Children.Add(doubleAnimation_ScaleY);

						// Compose blends these animations with any already running on the same
						// properties instead of replacing them.
						sb.Begin(window, System.Windows.Media.Animation.HandoffBehavior.Compose);
					};

					window.Closing += (o, e) =>
					{
						// A null or different Tag means this is an ordinary close request, which
						// is turned into the animation; only the marker set in Completed lets the
						// window actually close.
						if (window.Tag == null || window.Tag.ToString() != "AllowToClose")
						{
							e.Cancel = true;
							var closedScale = 0.75;

							var sb = new Storyboard();
							sb.Duration = TimeSpan.FromMilliseconds(animation_duration);
							Timeline.SetDesiredFrameRate(sb, 60);

							// Make animation for opacity changing
							var doubleAnimation = new DoubleAnimation(0, TimeSpan.FromMilliseconds(animation_duration));
							Storyboard.SetTarget(doubleAnimation, LayoutRoot);
							Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(Grid.OpacityProperty));
							sb.Children.Add(doubleAnimation);

							var doubleAnimation_ScaleX = new DoubleAnimation(closedScale, TimeSpan.FromMilliseconds(animation_duration));
							Storyboard.SetTarget(doubleAnimation_ScaleX, LayoutRoot);
							Storyboard.SetTargetProperty(doubleAnimation_ScaleX, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleX)"));
							sb.Children.Add(doubleAnimation_ScaleX);

							var doubleAnimation_ScaleY = new DoubleAnimation(closedScale, TimeSpan.FromMilliseconds(animation_duration));
							Storyboard.SetTarget(doubleAnimation_ScaleY, LayoutRoot);
							Storyboard.SetTargetProperty(doubleAnimation_ScaleY, new PropertyPath("(UIElement.RenderTransform).(ScaleTransform.ScaleY)"));
							sb.Children.Add(doubleAnimation_ScaleY);

							// Setting Tag before Close makes the re-entered Closing handler skip
							// cancellation.
							sb.Completed += (_o, _e) =>
							{
								window.Tag = "AllowToClose";
								window.Close();
							};

							sb.Begin(window, System.Windows.Media.Animation.HandoffBehavior.Compose);
						}
					};
				}
				catch
				{
				}
		}
	}
}

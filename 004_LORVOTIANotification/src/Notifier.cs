using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace LORVOTIA.Notification
{
	/// <summary>
	/// Shows messages to the user.
	/// </summary>
	public static class Notifier
	{
		/// <summary>
		/// Seconds a copyable message shown with stay = false remains on screen.
		/// </summary>
		private const int NotificationSeconds = 10;

		/// <summary>
		/// Shows an informational message and returns when the user closes it.
		/// </summary>
		public static void Show(string message, string caption = null)
		{
			MessageBox.Show(message, caption ?? string.Empty, MessageBoxButton.OK, MessageBoxImage.Information);
		}

		/// <summary>
		/// Shows an error message and returns when the user closes it.
		/// </summary>
		public static void ShowErrorMessage(string message, string caption)
		{
			MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>
		/// Shows a message whose text can be selected and copied (query results, errors).
		/// With stay the window stays until the user closes it and the call waits for that; without,
		/// the call returns at once and the window closes itself after a few seconds, unless the
		/// mouse has been over it.
		/// </summary>
		public static void ShowCopyable(string message, string caption, bool stay = true)
		{
			Action show = () =>
			{
				TextBox text = new TextBox
				{
					Text = message,
					IsReadOnly = true,
					TextWrapping = TextWrapping.Wrap,
					VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
					FontFamily = new FontFamily("Consolas"),
				};
				Window window = new Window { Title = caption, Width = 600, Height = 400, Content = text, WindowStartupLocation = WindowStartupLocation.CenterScreen };

				if (stay)
				{
					window.ShowDialog();
					return;
				}

				DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(NotificationSeconds) };
				timer.Tick += (s, e) => { timer.Stop(); window.Close(); };
				window.MouseEnter += (s, e) => timer.Stop();
				window.Closed += (s, e) => timer.Stop();
				timer.Start();
				window.Show();
			};

			// Windows belong to the UI thread.
			if (Application.Current != null)
				Application.Current.Dispatcher.Invoke(show);
			else
				show();
		}
	}
}

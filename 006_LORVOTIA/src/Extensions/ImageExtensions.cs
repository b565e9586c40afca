using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LORVOTIA.Extensions
{
	public static class ImageExtensions
	{
		/// <summary>
		/// Gets the image as file bytes (for image/varbinary columns): in its own format when it can be
		/// written back, else as PNG (e.g. a bitmap drawn in memory).
		/// </summary>
		public static byte[] GetBytes(this Image image)
		{
			ImageFormat format = ImageCodecInfo.GetImageEncoders().Any(c => c.FormatID == image.RawFormat.Guid) ? image.RawFormat : ImageFormat.Png;
			using (MemoryStream stream = new MemoryStream())
			{
				image.Save(stream, format);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Shows the image in a window and returns when the window is closed.
		/// </summary>
		public static void Show(this Image image)
		{
			byte[] bytes = image.GetBytes();
			Action show = () =>
			{
				BitmapFrame source = BitmapFrame.Create(new MemoryStream(bytes), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
				System.Windows.Controls.Image view = new System.Windows.Controls.Image { Source = source, Stretch = System.Windows.Media.Stretch.None };
				new Window { Title = image.Width + " x " + image.Height, SizeToContent = SizeToContent.WidthAndHeight, Content = view }.ShowDialog();
			};

			// Windows belong to the UI thread.
			if (Application.Current != null)
				Application.Current.Dispatcher.Invoke(show);
			else
				show();
		}
	}
}

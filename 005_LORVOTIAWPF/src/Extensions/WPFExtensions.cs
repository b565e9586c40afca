using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using sd=System.Drawing;

namespace LORVOTIA.WPF.Extensions
{
	public static class WPFExtensions
	{
		#region Point
		public static Point ToWPFPoint(this sd.Point p)
		{
			return new Point((double)p.X, (double)p.Y);
		}

		/// <summary>
		/// Transforms the point.
		/// </summary>
		/// <param name="p">The System.Drawing.Point to transform</param>
		/// <param name="visual">The control.</param>
		/// <returns>Point</returns>
		public static Point TransformToWPFPoint(this sd.Point p, System.Windows.Media.Visual visual)
		{
			var pp = new Point((double)p.X, (double)p.Y);
			// Any failure, such as a visual not yet shown on screen, returns the unconverted
			// point.
			try
			{
				if (visual != null)
				{
					var source = System.Windows.PresentationSource.FromVisual(visual);
					// At 144 DPI, device point (150, 300) becomes (100, 200).
					pp = source.CompositionTarget.TransformFromDevice.Transform(pp);
				}
			}
			catch
			{
			}
			return pp;
		}

		#endregion

		#region Image
		/// <summary>
		/// Converts a System.Drawing image to a frozen BitmapImage (usable from any thread).
		/// </summary>
		/// <param name="image">The image to convert.</param>
		/// <returns>BitmapImage</returns>
		public static ImageSource ToImageSource(this sd.Image image)
		{
			BitmapImage bitmap = new BitmapImage();
			using (MemoryStream stream = new MemoryStream())
			{
				image.Save(stream, sd.Imaging.ImageFormat.Png);
				stream.Position = 0;
				bitmap.BeginInit();
				// OnLoad reads the whole stream now, so it can be closed.
				bitmap.CacheOption = BitmapCacheOption.OnLoad;
				bitmap.StreamSource = stream;
				bitmap.EndInit();
			}
			bitmap.Freeze();
			return bitmap;
		}
		#endregion
	}
}

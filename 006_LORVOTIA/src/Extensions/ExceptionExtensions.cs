using System;
using System.Diagnostics;
using System.Windows;

namespace LORVOTIA.Extensions
{
	public static class ExceptionExtensions
	{
		/// <summary>
		/// Shows the message of the exception and of each of its inner exceptions.
		/// </summary>
		public static void ShowFullMessage(this Exception exception)
		{
			string message = exception.Message;
			for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
				message += Environment.NewLine + Environment.NewLine + "Inner exception: " + inner.Message;

			MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
		}

		/// <summary>
		/// Shows the whole exception (type, messages, stack trace); calls are compiled only into
		/// debug builds of the caller.
		/// </summary>
		[Conditional("DEBUG")]
		public static void ShowOnDebug(this Exception exception)
		{
			MessageBox.Show(exception.ToString(), "Debug", MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}
}

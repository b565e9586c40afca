/*
 * Runs an action on an element now if it is already loaded, otherwise once on its next Loaded
 * event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace LORVOTIA.WPF.Extensions
{
	public static class ImageBehaviourExtensions
	{
		public static void DoWhenLoaded<T>(this T element, Action<T> action)
		where T : FrameworkElement
		{
			if (element.IsLoaded)
			{
				// Immidiate.
				action(element);
			}
			else
			{
				// deffer.
				RoutedEventHandler handler = null;
				handler = new RoutedEventHandler((sender,e)=>
				{
					// Detaching first keeps later Loaded events from repeating the action.
					element.Loaded -= handler;
					action(element);
				});
				element.Loaded += handler;
			}
		}
	}
}

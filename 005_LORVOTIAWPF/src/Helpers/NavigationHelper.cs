/*
 * Adds sixteen command bindings to a Frame, one for each of the browse, page, zoom, journal,
 * search and favorites navigation commands, and points them all at a handler that does nothing.
 */
using System.Windows;
using System.Windows.Input;
using System.Media;
using System.Windows.Controls;

namespace LORVOTIA.WPF.Helpers
{
    public class NavigationHelper
    {
        /// <summary>
        /// Each call appends another full set, so calling it twice on the same Frame leaves
        /// duplicate bindings. A null Frame throws when its CommandBindings is read.
        /// </summary>
        public static void RemoveHotKeysFromFrameContent(Frame Frame)
        {
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.Refresh, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseHome, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseStop, EmptyEvent));

            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.DecreaseZoom, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.Favorites, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.FirstPage, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.GoToPage, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.IncreaseZoom, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.LastPage, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.NavigateJournal, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.NextPage, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.PreviousPage, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.Search, EmptyEvent));
            Frame.CommandBindings.Add(new CommandBinding(NavigationCommands.Zoom, EmptyEvent));
        }

        /// <summary>
        /// This is the shared Executed handler for every binding above. It neither reads args nor
        /// marks them handled, so executing any of these commands on the Frame runs no action here.
        /// </summary>
        private static void EmptyEvent(object sender, ExecutedRoutedEventArgs args)
        {

        }
    }
}

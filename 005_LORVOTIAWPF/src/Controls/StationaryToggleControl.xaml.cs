/*
 * A WPF user control that holds a checked state and reports each change of that state in three
 * ways. A left mouse press flips IsChecked. The IsChecked dependency-property callback then raises
 * PropertyChanged, then the bubbling StateChanged routed event carrying the matching state texts,
 * and finally Checked or Unchecked. Setting IsChecked from code or a binding takes the same path
 * as a press. The text, icon and corner-radius dependency properties only raise PropertyChanged
 * when they change, and their instance hooks are empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace LORVOTIA.WPF.Controls
{
    /// <summary>
    /// Interaction logic for StationaryToggleControl.xaml
    /// </summary>
    public partial class StationaryToggleControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Loads the companion XAML part of this partial class, so the markup's elements exist
        /// before anything else touches them.
        /// </summary>
        public StationaryToggleControl()
        {
            InitializeComponent();
        }

        #region Events
        /// <summary>
        /// Both events bubble, so an ancestor element can handle them for any toggle inside it.
        /// They carry no payload beyond the source.
        /// </summary>
        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StationaryToggleControl));
        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StationaryToggleControl));

        /// <summary>
        /// Handler type for StateChanged, so handlers receive the typed StateChangedEventArgs
        /// instead of plain RoutedEventArgs.
        /// </summary>
        public delegate void StateChangedEventHander(object sender, StateChangedEventArgs e);

        /// <summary>
        /// Payload for StateChanged. IsChecked is the state after the change, and NewState and
        /// OldState are the display texts for the new and previous states.
        /// </summary>
        public class StateChangedEventArgs : RoutedEventArgs
        {
            public bool IsChecked { get; set; }
            public string OldState { get; set; }
            public string NewState { get; set; }

            public StateChangedEventArgs() { }
            public StateChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
            public StateChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
        }
        /// <summary>
        /// Registered with StateChangedEventHander as the handler type, so anything added through
        /// the StateChanged event must match that delegate.
        /// </summary>
        public static readonly RoutedEvent StateChangedEvent = EventManager.RegisterRoutedEvent("StateChanged", RoutingStrategy.Bubble, typeof(StateChangedEventHander), typeof(StationaryToggleControl));

        /// <summary>
        /// Implement the INotifyPropertyChanged interface
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one subscriber is attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyname) { if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname)); }

        /// <summary>
        /// The wrapper stores handlers in the element's routed-handler store through AddHandler
        /// instead of a delegate field, which is where RaiseEvent looks for them.
        /// </summary>
        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }

        private void RaiseCheckedEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(CheckedEvent);
            RaiseEvent(args);
        }

        public event RoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }

        private void RaiseUncheckedEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(UncheckedEvent);
            RaiseEvent(args);
        }
        public event StateChangedEventHander StateChanged
        {
            add { AddHandler(StateChangedEvent, value); }
            remove { RemoveHandler(StateChangedEvent, value); }
        }

        /// <summary>
        /// Builds both texts from the new value alone, so OldState is always the text of the
        /// opposite state. That holds because WPF runs the IsChecked callback only when the value
        /// actually changes. Example: flipping false to true with default texts gives IsChecked
        /// true, NewState "Yes" and OldState "No".
        /// </summary>
        private void RaiseStateChangedEvent()
        {
            StateChangedEventArgs args = new StateChangedEventArgs(StateChangedEvent);
            args.IsChecked = IsChecked;
            args.NewState = IsChecked ? CheckedStateText : UncheckedStateText;
            args.OldState = IsChecked ? UncheckedStateText : CheckedStateText;
            RaiseEvent(args);
        }

        #endregion

        #region Properties : IsChecked, string CheckedStateText string UncheckedStateText, UIElement CheckedStateIcon, UIElement UncheckedStateIcon, CornerRadius CornerRadius

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { this.SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Defaults to false. Its callback runs after every real change, whether the change comes
        /// from a press, from code or from a binding.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(StationaryToggleControl), new PropertyMetadata(false, OnIsCheckedPropertyChanged));

        /// <summary>
        /// PropertyMetadata needs this static form. It casts to the control, raises PropertyChanged
        /// first and then passes to the instance method that raises the routed events.
        /// </summary>
        public static void OnIsCheckedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { StationaryToggleControl control = obj as StationaryToggleControl; control.NotifyPropertyChanged("IsChecked"); control.OnIsCheckedPropertyChanged(e); }

        /// <summary>
        /// StateChanged goes out before Checked or Unchecked. Handlers of both events already read
        /// the new IsChecked value.
        /// </summary>
        public void OnIsCheckedPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            RaiseStateChangedEvent();
            if (IsChecked) RaiseCheckedEvent();
            else RaiseUncheckedEvent();
        }


        public string CheckedStateText
        {
            get { return (string)GetValue(CheckedStateTextProperty); }
            set { this.SetValue(CheckedStateTextProperty, value); }
        }

        /// <summary>
        /// The defaults "Yes" and "No" are the texts StateChanged reports when neither text has
        /// been set.
        /// </summary>
        public static readonly DependencyProperty CheckedStateTextProperty = DependencyProperty.Register("CheckedStateText", typeof(string), typeof(StationaryToggleControl), new PropertyMetadata("Yes", OnCheckedStateTextPropertyChanged));

        public static void OnCheckedStateTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { StationaryToggleControl control = obj as StationaryToggleControl; control.NotifyPropertyChanged("CheckedStateText"); control.OnCheckedStateTextPropertyChanged(e); }

        /// <summary>
        /// Empty hook, because the static callback has already raised PropertyChanged.
        /// </summary>
        public void OnCheckedStateTextPropertyChanged(DependencyPropertyChangedEventArgs e) { }


        public string UncheckedStateText
        {
            get { return (string)GetValue(UncheckedStateTextProperty); }
            set { this.SetValue(UncheckedStateTextProperty, value); }
        }

        public static readonly DependencyProperty UncheckedStateTextProperty = DependencyProperty.Register("UncheckedStateText", typeof(string), typeof(StationaryToggleControl), new PropertyMetadata("No", OnUncheckedStateTextPropertyChanged));

        public static void OnUncheckedStateTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { StationaryToggleControl control = obj as StationaryToggleControl; control.NotifyPropertyChanged("UncheckedStateText"); control.OnUncheckedStateTextPropertyChanged(e); }

        public void OnUncheckedStateTextPropertyChanged(DependencyPropertyChangedEventArgs e) { }


        public UIElement CheckedStateIcon
        {
            get { return (UIElement)GetValue(CheckedStateIconProperty); }
            set { this.SetValue(CheckedStateIconProperty, value); }
        }

        public static readonly DependencyProperty CheckedStateIconProperty = DependencyProperty.Register("CheckedStateIcon", typeof(UIElement), typeof(StationaryToggleControl), new PropertyMetadata(null, OnCheckedStateIconPropertyChanged));

        public static void OnCheckedStateIconPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { StationaryToggleControl control = obj as StationaryToggleControl; control.NotifyPropertyChanged("CheckedStateIcon"); control.OnCheckedStateIconPropertyChanged(e); }

        public void OnCheckedStateIconPropertyChanged(DependencyPropertyChangedEventArgs e) { }


        public UIElement UncheckedStateIcon
        {
            get { return (UIElement)GetValue(UncheckedStateIconProperty); }
            set { this.SetValue(UncheckedStateIconProperty, value); }
        }

        public static readonly DependencyProperty UncheckedStateIconProperty = DependencyProperty.Register("UncheckedStateIcon", typeof(UIElement), typeof(StationaryToggleControl), new PropertyMetadata(null, OnUncheckedStateIconPropertyChanged));

        public static void OnUncheckedStateIconPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { StationaryToggleControl control = obj as StationaryToggleControl; control.NotifyPropertyChanged("UncheckedStateIcon"); control.OnUncheckedStateIconPropertyChanged(e); }

        public void OnUncheckedStateIconPropertyChanged(DependencyPropertyChangedEventArgs e) { }


        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { this.SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// By default every corner has a uniform radius of 5.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(StationaryToggleControl), new PropertyMetadata(new CornerRadius(5), OnCornerRadiusPropertyChanged));

        public static void OnCornerRadiusPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { StationaryToggleControl control = obj as StationaryToggleControl; control.NotifyPropertyChanged("CornerRadius"); control.OnCornerRadiusPropertyChanged(e); }

        public void OnCornerRadiusPropertyChanged(DependencyPropertyChangedEventArgs e) { }

        #endregion

        /// <summary>
        /// Flips the state on a left-button press. Because the change runs through the IsChecked
        /// property, it raises the same notifications and events as a change made in code.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //was a left button event
            IsChecked = !IsChecked;
            // Marking the press handled stops it reaching ordinary MouseLeftButtonDown handlers
            // further along the route.
            e.Handled = true;
        }
    }
}

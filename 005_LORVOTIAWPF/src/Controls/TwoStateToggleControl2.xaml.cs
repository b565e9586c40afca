/*
 * A WPF user control whose checked state flips on a left mouse press and which tells listeners
 * whether each change came from that press. The press handler sets a private flag before negating
 * IsChecked. The IsChecked callback runs inside that set: it copies the flag into the StateChanged
 * arguments, raises Checked or Unchecked, and then clears the flag. So a change made from code or
 * a binding arrives with IsInvokedByClick false. The border-radius, text and icon dependency
 * properties only raise PropertyChanged when they change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace LORVOTIA.WPF.Controls
{
    /// <summary>
    /// Interaction logic for TwoStateToggleControl2.xaml
    /// </summary>
    public partial class TwoStateToggleControl2 : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Loads the companion XAML part of this partial class, so the markup's elements exist
        /// before anything else touches them.
        /// </summary>
        public TwoStateToggleControl2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Implement the INotifyPropertyChanged interface
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one subscriber is attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyname) { if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyname)); }


        #region Events
        /// <summary>
        /// Both events bubble, so an ancestor element can handle them for any toggle inside it.
        /// They carry no payload beyond the source.
        /// </summary>
        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TwoStateToggleControl2));
        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TwoStateToggleControl2));

        /// <summary>
        /// Handler type for StateChanged, so handlers receive the typed StateChangedEventArgs with
        /// the click flag.
        /// </summary>
        public delegate void StateChangedEventHander(object sender, StateChangedEventArgs e);

        /// <summary>
        /// IsInvokedByClick separates press-driven changes from all others. Every constructor
        /// starts it at false, and RaiseStateChangedEvent overwrites it from
        /// PreviousStateChangedByClick.
        /// </summary>
        public class StateChangedEventArgs : RoutedEventArgs
        {
            public bool IsInvokedByClick { get; set; }
            public bool IsChecked { get; set; }
            public string OldState { get; set; }
            public string NewState { get; set; }
            
            public StateChangedEventArgs() { IsInvokedByClick = false; }
            public StateChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { IsInvokedByClick = false; }
            public StateChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { IsInvokedByClick = false; }
        }
        /// <summary>
        /// Registered with StateChangedEventHander as the handler type, so anything added through
        /// StateChanged must match that delegate.
        /// </summary>
        public static readonly RoutedEvent StateChangedEvent = EventManager.RegisterRoutedEvent("StateChanged", RoutingStrategy.Bubble, typeof(StateChangedEventHander), typeof(TwoStateToggleControl2));

        /// <summary>
        /// Handlers go into the routed-handler store through AddHandler, which is where RaiseEvent
        /// looks for them.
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
        /// Set to true by the mouse handler just before it toggles IsChecked.
        /// RaiseStateChangedEvent reads it, and OnIsCheckedPropertyChanged clears it after the
        /// events.
        /// </summary>
        private bool PreviousStateChangedByClick;
        /// <summary>
        /// Both texts come from the new value, so OldState is always the opposite state's text,
        /// which is correct because the callback runs only on a real change. Example: a press
        /// turning true to false with default texts gives IsInvokedByClick true, IsChecked false,
        /// NewState "No" and OldState "Yes".
        /// </summary>
        private void RaiseStateChangedEvent()
        {
            StateChangedEventArgs args = new StateChangedEventArgs(StateChangedEvent);
            args.IsInvokedByClick = PreviousStateChangedByClick;
            args.IsChecked = IsChecked;
            args.NewState = IsChecked ? CheckedStateText : UncheckedStateText;
            args.OldState = IsChecked ? UncheckedStateText : CheckedStateText;
            RaiseEvent(args);
        }

        #endregion

        #region Properties : BorderRadius, IsChecked, string CheckedStateText string UncheckedStateText, UIElement CheckedStateIcon, UIElement UncheckedStateIcon

        public CornerRadius BorderRadius
        {
            get { return (CornerRadius)GetValue(BorderRadiusProperty); }
            set { this.SetValue(BorderRadiusProperty, value); }
        }

        /// <summary>
        /// Square corners by default.
        /// </summary>
        public static readonly DependencyProperty BorderRadiusProperty = DependencyProperty.Register("BorderRadius", typeof(CornerRadius), typeof(TwoStateToggleControl2), new PropertyMetadata(new CornerRadius(0,0,0,0), OnBorderRadiusPropertyChanged));
        
        /// <summary>
        /// PropertyMetadata needs this static form. It casts to the control and raises
        /// PropertyChanged before calling the empty instance hook.
        /// </summary>
        public static void OnBorderRadiusPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { TwoStateToggleControl2 control = obj as TwoStateToggleControl2; control.NotifyPropertyChanged("BorderRadius"); control.OnBorderRadiusPropertyChanged(e); }

        public void OnBorderRadiusPropertyChanged(DependencyPropertyChangedEventArgs e) { }


        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { this.SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// Defaults to false. The callback runs after every real change from a press, code or a
        /// binding.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(TwoStateToggleControl2), new PropertyMetadata(false, OnIsCheckedPropertyChanged));
        
        /// <summary>
        /// Raises PropertyChanged first, then passes to the instance method that raises the routed
        /// events and resets the click flag.
        /// </summary>
        public static void OnIsCheckedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { TwoStateToggleControl2 control = obj as TwoStateToggleControl2; control.NotifyPropertyChanged("IsChecked"); control.OnIsCheckedPropertyChanged(e); }

        /// <summary>
        /// StateChanged goes out before Checked or Unchecked.
        /// </summary>
        public void OnIsCheckedPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            RaiseStateChangedEvent();
            if (IsChecked) RaiseCheckedEvent();
            else RaiseUncheckedEvent();
            // The flag is cleared only after both events, so StateChanged still sees true for a
            // press. Clearing it here means any later change from code reports false.
            PreviousStateChangedByClick = false;
        }


        public string CheckedStateText
        {
            get { return (string)GetValue(CheckedStateTextProperty); }
            set { this.SetValue(CheckedStateTextProperty, value); }
        }

        public static readonly DependencyProperty CheckedStateTextProperty = DependencyProperty.Register("CheckedStateText", typeof(string), typeof(TwoStateToggleControl2), new PropertyMetadata("Yes", OnCheckedStateTextPropertyChanged));
        
        /// <summary>
        /// Unlike the IsChecked and BorderRadius callbacks, these pass straight to the instance
        /// hook, which raises PropertyChanged itself. Emptying the hook would silence notifications
        /// for this property.
        /// </summary>
        public static void OnCheckedStateTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { TwoStateToggleControl2 control = obj as TwoStateToggleControl2; control.OnCheckedStateTextPropertyChanged(e); }

        /// <summary>
        /// The notification lives here instead of in the static callback.
        /// </summary>
        public void OnCheckedStateTextPropertyChanged(DependencyPropertyChangedEventArgs e) { NotifyPropertyChanged("CheckedStateText"); }


        public string UncheckedStateText
        {
            get { return (string)GetValue(UncheckedStateTextProperty); }
            set { this.SetValue(UncheckedStateTextProperty, value); }
        }

        /// <summary>
        /// The defaults "Yes" and "No" are the texts StateChanged reports when neither text has
        /// been set.
        /// </summary>
        public static readonly DependencyProperty UncheckedStateTextProperty = DependencyProperty.Register("UncheckedStateText", typeof(string), typeof(TwoStateToggleControl2), new PropertyMetadata("No", OnUncheckedStateTextPropertyChanged));
        
        public static void OnUncheckedStateTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { TwoStateToggleControl2 control = obj as TwoStateToggleControl2; control.OnUncheckedStateTextPropertyChanged(e); }

        public void OnUncheckedStateTextPropertyChanged(DependencyPropertyChangedEventArgs e) { NotifyPropertyChanged("UncheckedStateText"); }


        public UIElement CheckedStateIcon
        {
            get { return (UIElement)GetValue(CheckedStateIconProperty); }
            set { this.SetValue(CheckedStateIconProperty, value); }
        }

        public static readonly DependencyProperty CheckedStateIconProperty = DependencyProperty.Register("CheckedStateIcon", typeof(UIElement), typeof(TwoStateToggleControl2), new PropertyMetadata(null, OnCheckedStateIconPropertyChanged));
        
        /// <summary>
        /// Like the text properties, the icon notification is raised from the instance hook.
        /// </summary>
        public static void OnCheckedStateIconPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { TwoStateToggleControl2 control = obj as TwoStateToggleControl2; control.OnCheckedStateIconPropertyChanged(e); }

        public void OnCheckedStateIconPropertyChanged(DependencyPropertyChangedEventArgs e) { NotifyPropertyChanged("CheckedStateIcon"); }


        public UIElement UncheckedStateIcon
        {
            get { return (UIElement)GetValue(UncheckedStateIconProperty); }
            set { this.SetValue(UncheckedStateIconProperty, value); }
        }

        public static readonly DependencyProperty UncheckedStateIconProperty = DependencyProperty.Register("UncheckedStateIcon", typeof(UIElement), typeof(TwoStateToggleControl2), new PropertyMetadata(null, OnUncheckedStateIconPropertyChanged));

        public static void OnUncheckedStateIconPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) { TwoStateToggleControl2 control = obj as TwoStateToggleControl2; control.OnUncheckedStateIconPropertyChanged(e); }

        public void OnUncheckedStateIconPropertyChanged(DependencyPropertyChangedEventArgs e) { NotifyPropertyChanged("UncheckedStateIcon"); }

        #endregion

        /// <summary>
        /// Handler for a left-button press that flips the state and records that a press caused it.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //was a left button event
            PreviousStateChangedByClick = true;
            // The flag must be set before this line, because SetValue runs the IsChecked callback
            // synchronously. Reversing the two lines would send IsInvokedByClick false for a
            // press.
            IsChecked = !IsChecked;
            // Marking the press handled stops it reaching ordinary MouseLeftButtonDown handlers
            // further along the route.
            e.Handled = true;
        }
    }
}

/*
 * Implements a user control holding a bool IsChecked dependency property that
 * UserControl_MouseLeftButtonDown inverts on each left-button press. Each change is reported as a
 * PropertyChanged notification, then a bubbling StateChanged routed event, then Checked or
 * Unchecked. StateChanged carries the state texts CheckedStateText and UncheckedStateText
 * (defaults "Yes" and "No") as NewState and OldState, plus an IsInvokedByClick flag. That flag
 * comes from the private field PreviousStateChangedByClick: the click handler sets it before
 * toggling, and the change handler clears it once all events are raised. The text and icon
 * properties only raise PropertyChanged when they change.
 */
using System;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace LORVOTIA.WPF.Controls
{
    /// <summary>
    /// Interaction logic for TwoStateToggleControl.xaml
    /// </summary>
    public partial class TwoStateToggleControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised for IsChecked and for the text and icon properties; for IsChecked it fires before
        /// any routed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checks the event field for null first because invoking an event with no subscribers
        /// would throw.
        /// </summary>
        void NotifyPropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        // Checked
        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TwoStateToggleControl));
        /// <summary>
        /// Handlers are kept in the element's routed-event handler store, so they can also be
        /// attached on ancestors, since the event bubbles.
        /// </summary>
        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }
        /// <summary>
        /// Raised after StateChanged whenever IsChecked becomes true.
        /// </summary>
        void RaiseCheckedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(CheckedEvent);
            RaiseEvent(newEventArgs);
        }

        // Unchecked
        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TwoStateToggleControl));
        public event RoutedEventHandler Unchecked
        {
            add { AddHandler(UncheckedEvent, value); }
            remove { RemoveHandler(UncheckedEvent, value); }
        }
        /// <summary>
        /// Counterpart of RaiseCheckedEvent, raised after StateChanged whenever IsChecked becomes
        /// false.
        /// </summary>
        void RaiseUncheckedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(UncheckedEvent);
            RaiseEvent(newEventArgs);
        }

        // StateChaged Event
        public class StateChangedEventArgs : RoutedEventArgs
        {
            /// <summary>
            /// True only when the change started in UserControl_MouseLeftButtonDown. Every
            /// constructor starts it at false, so args built without setting it report a non-click
            /// change.
            /// </summary>
            public bool IsInvokedByClick { get; set; }

            public bool IsChecked { get; set; }

            /// <summary>
            /// OldState and NewState hold display strings rather than booleans: the texts of the
            /// previous and the current state.
            /// </summary>
            public string OldState { get; set; }

            public string NewState { get; set; }


            public StateChangedEventArgs() : base() { IsInvokedByClick = false; }
            public StateChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { IsInvokedByClick = false; }
            public StateChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { IsInvokedByClick = false; }
        };

        /// <summary>
        /// Handler type used when registering StateChanged, so handlers receive the typed args
        /// instead of plain RoutedEventArgs.
        /// </summary>
        public delegate void StateChangedEventHander(Object sender, StateChangedEventArgs e);
        public static readonly RoutedEvent StateChangedEvent = EventManager.RegisterRoutedEvent("StateChanged", RoutingStrategy.Bubble, typeof(StateChangedEventHander), typeof(TwoStateToggleControl));

        public event StateChangedEventHander StateChanged
        {
            add { AddHandler(StateChangedEvent, value); }
            remove { RemoveHandler(StateChangedEvent, value); }
        }

        /// <summary>
        /// Reads the click flag before OnIsCheckedPropertyChanged clears it. The texts are read at
        /// raise time, so OldState is the current text of the opposite state. Example: with the
        /// default texts, a change to true gives NewState "Yes" and OldState "No"; had
        /// CheckedStateText been set to "On", NewState would be "On".
        /// </summary>
        void RaiseStateChangedEvent()
        {
            StateChangedEventArgs newEventArgs = new StateChangedEventArgs(StateChangedEvent);
            newEventArgs.IsInvokedByClick = PreviousStateChangedByClick;
            newEventArgs.IsChecked = IsChecked;
            newEventArgs.NewState = (IsChecked) ? CheckedStateText : UncheckedStateText;
            newEventArgs.OldState = (IsChecked) ? UncheckedStateText : CheckedStateText;

            RaiseEvent(newEventArgs);
        }

        // IsChecked Property
        public static readonly DependencyProperty IsCheckedProperty =
                            DependencyProperty.Register("IsChecked", typeof(bool), typeof(TwoStateToggleControl),
                                                        new PropertyMetadata { DefaultValue = false, PropertyChangedCallback = OnIsCheckedPropertyChanged });
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        /// <summary>
        /// Static callback named in the IsChecked metadata. It raises PropertyChanged first and
        /// then forwards to the instance overload, which raises the routed events.
        /// </summary>
        public static void OnIsCheckedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TwoStateToggleControl control = obj as TwoStateToggleControl;
            control.NotifyPropertyChanged("IsChecked");
            control.OnIsCheckedPropertyChanged(e);
        }
        /// <summary>
        /// The flag is cleared only after StateChanged and Checked or Unchecked have been raised.
        /// It therefore stays true for a click's whole event sequence, while any later change made
        /// through the IsChecked setter reports IsInvokedByClick = false.
        /// </summary>
        public void OnIsCheckedPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            RaiseStateChangedEvent();
            if (IsChecked)
            {
                RaiseCheckedEvent();
            }
            else
            {
                RaiseUncheckedEvent();
            }
            PreviousStateChangedByClick = false;
        }
        /// <summary>
        /// Shared between the click handler and the change handler; it is true only while a
        /// click-started change is being reported.
        /// </summary>
        bool PreviousStateChangedByClick = false;

        // CheckedStateText Property
        public static readonly DependencyProperty CheckedStateTextProperty =
                            DependencyProperty.Register("CheckedStateText", typeof(string), typeof(TwoStateToggleControl),
                                                        new PropertyMetadata { DefaultValue = "Yes", PropertyChangedCallback = OnCheckedStateTextPropertyChanged });
        /// <summary>
        /// Default "Yes". It supplies NewState when the control becomes checked and OldState when
        /// it becomes unchecked; changing it raises PropertyChanged but no routed event.
        /// </summary>
        public string CheckedStateText
        {
            get { return (string)GetValue(CheckedStateTextProperty); }
            set { SetValue(CheckedStateTextProperty, value); }
        }
        /// <summary>
        /// Unlike the IsChecked callback, this one does not notify directly; the instance overload
        /// raises PropertyChanged.
        /// </summary>
        public static void OnCheckedStateTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TwoStateToggleControl control = obj as TwoStateToggleControl;
            control.OnCheckedStateTextPropertyChanged(e);
        }
        public void OnCheckedStateTextPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("CheckedStateText");
        }

        // UncheckedStateText Property
        public static readonly DependencyProperty UncheckedStateTextProperty =
                            DependencyProperty.Register("UncheckedStateText", typeof(string), typeof(TwoStateToggleControl),
                                                        new PropertyMetadata { DefaultValue = "No", PropertyChangedCallback = OnUncheckedStateTextPropertyChanged });
        /// <summary>
        /// Default "No". It is the counterpart text, supplying NewState when the control becomes
        /// unchecked and OldState when it becomes checked.
        /// </summary>
        public string UncheckedStateText
        {
            get { return (string)GetValue(UncheckedStateTextProperty); }
            set { SetValue(UncheckedStateTextProperty, value); }
        }
        public static void OnUncheckedStateTextPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TwoStateToggleControl control = obj as TwoStateToggleControl;
            control.OnUncheckedStateTextPropertyChanged(e);
        }
        public void OnUncheckedStateTextPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("UncheckedStateText");
        }

        // CheckedStateIcon PropertY
        public static readonly DependencyProperty CheckedStateIconProperty =
                    DependencyProperty.Register("CheckedStateIcon", typeof(UIElement), typeof(TwoStateToggleControl),
                                                new PropertyMetadata { DefaultValue = null, PropertyChangedCallback = OnCheckedStateIconPropertyChanged });
        /// <summary>
        /// UIElement for the checked state, null by default; changing it only raises
        /// PropertyChanged through the instance overload.
        /// </summary>
        public UIElement CheckedStateIcon
        {
            get { return (UIElement)GetValue(CheckedStateIconProperty); }
            set { SetValue(CheckedStateIconProperty, value); }
        }
        public static void OnCheckedStateIconPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TwoStateToggleControl control = obj as TwoStateToggleControl;
            control.OnCheckedStateIconPropertyChanged(e);
        }
        public void OnCheckedStateIconPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("CheckedStateIcon");
        }

        // UncheckedStateIcon Property
        public static readonly DependencyProperty UncheckedStateIconProperty =
                    DependencyProperty.Register("UncheckedStateIcon", typeof(UIElement), typeof(TwoStateToggleControl),
                                                new PropertyMetadata { DefaultValue = null, PropertyChangedCallback = OnUncheckedStateIconPropertyChanged });
        /// <summary>
        /// UIElement for the unchecked state, null by default; it follows the same notification
        /// path as CheckedStateIcon.
        /// </summary>
        public UIElement UncheckedStateIcon
        {
            get { return (UIElement)GetValue(UncheckedStateIconProperty); }
            set { SetValue(UncheckedStateIconProperty, value); }
        }
        public static void OnUncheckedStateIconPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            TwoStateToggleControl control = obj as TwoStateToggleControl;
            control.OnUncheckedStateIconPropertyChanged(e);
        }
        public void OnUncheckedStateIconPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            NotifyPropertyChanged("UncheckedStateIcon");
        }

        // <<<------------------------------------------------------------------


        public TwoStateToggleControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The flag must be set before assigning IsChecked, because the assignment runs the change
        /// callback synchronously and RaiseStateChangedEvent reads the flag there. Inverting always
        /// changes the value, so the callback always runs and clears the flag again. Marking the
        /// args handled stops the press from bubbling to ancestor handlers.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PreviousStateChangedByClick = true;
            IsChecked = !IsChecked;
            e.Handled = true;
        }
    }
}

/*
 * Implements a user control holding a bool IsChecked dependency property that
 * UserControl_MouseLeftButtonDown inverts on each left-button press, and reports every change
 * three ways. When the value changes, the static callback raises PropertyChanged for "IsChecked".
 * The instance callback then raises the bubbling StateChanged routed event, followed by either
 * Checked or Unchecked. Two UIElement properties, CheckedStateContent and UncheckedStateContent,
 * hold content for each state, and changing them only raises PropertyChanged.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

namespace LORVOTIA.WPF.Controls
{
    /// <summary>
    /// Interaction logic for SimpleTwoStateToggleControl.xaml
    /// </summary>
    public partial class SimpleTwoStateToggleControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised from the dependency property callbacks for IsChecked and both content properties,
        /// so binding code sees the same changes the routed events report.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checks the event field for null first because invoking an event with no subscribers
        /// would throw; with no subscribers the call does nothing.
        /// </summary>
        void NotifyPropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        // Checked
        public static readonly RoutedEvent CheckedEvent = EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SimpleTwoStateToggleControl));
        /// <summary>
        /// Handlers go into the element's routed-event handler store rather than a delegate field,
        /// so they can also be attached from XAML or on ancestors, since the event bubbles.
        /// </summary>
        public event RoutedEventHandler Checked
        {
            add { AddHandler(CheckedEvent, value); }
            remove { RemoveHandler(CheckedEvent, value); }
        }
        /// <summary>
        /// Raised with this control as the source, after StateChanged, whenever IsChecked becomes
        /// true.
        /// </summary>
        void RaiseCheckedEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(CheckedEvent);
            RaiseEvent(newEventArgs);
        }

        // Unchecked
        public static readonly RoutedEvent UncheckedEvent = EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SimpleTwoStateToggleControl));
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
            /// Filled in by RaiseStateChangedEvent: IsChecked and NewState carry the same value,
            /// and OldState is its negation.
            /// </summary>
            public bool IsChecked { get; set; }

            public bool OldState { get; set; }

            public bool NewState { get; set; }


            public StateChangedEventArgs() : base() { }
            public StateChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent) { }
            public StateChangedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
        };

        /// <summary>
        /// Handler type used when registering StateChanged, so handlers receive the typed args with
        /// IsChecked, OldState and NewState instead of plain RoutedEventArgs.
        /// </summary>
        public delegate void StateChangedEventHander(Object sender, StateChangedEventArgs e);
        public static readonly RoutedEvent StateChangedEvent = EventManager.RegisterRoutedEvent("StateChanged", RoutingStrategy.Bubble, typeof(StateChangedEventHander), typeof(SimpleTwoStateToggleControl));

        public event StateChangedEventHander StateChanged
        {
            add { AddHandler(StateChangedEvent, value); }
            remove { RemoveHandler(StateChangedEvent, value); }
        }

        /// <summary>
        /// Builds the args from the current value only. OldState is derived as !IsChecked, which is
        /// correct because WPF calls the property-changed callback only when the effective value
        /// actually differs. Example: going from false to true gives IsChecked = true, NewState =
        /// true, OldState = false.
        /// </summary>
        void RaiseStateChangedEvent()
        {
            StateChangedEventArgs newEventArgs = new StateChangedEventArgs(StateChangedEvent);
            newEventArgs.IsChecked = IsChecked;
            newEventArgs.NewState = IsChecked;
            newEventArgs.OldState = !IsChecked;

            RaiseEvent(newEventArgs);
        }

        // IsChecked Property
        public static readonly DependencyProperty IsCheckedProperty =
                            DependencyProperty.Register("IsChecked", typeof(bool), typeof(SimpleTwoStateToggleControl),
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
            SimpleTwoStateToggleControl control = obj as SimpleTwoStateToggleControl;
            control.NotifyPropertyChanged("IsChecked");
            control.OnIsCheckedPropertyChanged(e);
        }
        /// <summary>
        /// StateChanged is raised before the state-specific event, so its handlers run first.
        /// Checked or Unchecked is chosen from the value already stored in the property.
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
        }

        // CheckState Content Property
        public static readonly DependencyProperty CheckedStateContentProperty =
                            DependencyProperty.Register("CheckedStateContent", typeof(UIElement), typeof(SimpleTwoStateToggleControl),
                                                        new PropertyMetadata { DefaultValue = null, PropertyChangedCallback = OnCheckedStateContentPropertyChanged });
        public UIElement CheckedStateContent
        {
            get { return (UIElement)GetValue(CheckedStateContentProperty); }
            set { SetValue(CheckedStateContentProperty, value); }
        }
        /// <summary>
        /// Raises PropertyChanged for CheckedStateContent and then forwards to the instance
        /// overload, which adds no further work.
        /// </summary>
        public static void OnCheckedStateContentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SimpleTwoStateToggleControl control = obj as SimpleTwoStateToggleControl;
            control.NotifyPropertyChanged("CheckedStateContent");
            control.OnCheckedStateContentPropertyChanged(e);
        }
        public void OnCheckedStateContentPropertyChanged(DependencyPropertyChangedEventArgs e)
        {

        }

        // Unchecked Content Property
        public static readonly DependencyProperty UncheckedStateContentProperty =
                            DependencyProperty.Register("UncheckedStateContent", typeof(UIElement), typeof(SimpleTwoStateToggleControl),
                                                        new PropertyMetadata { DefaultValue = null, PropertyChangedCallback = UncheckedStateContentPropertyChanged });
        public UIElement UncheckedStateContent
        {
            get { return (UIElement)GetValue(UncheckedStateContentProperty); }
            set { SetValue(UncheckedStateContentProperty, value); }
        }
        /// <summary>
        /// Same pattern as the CheckedStateContent callback, reporting "UncheckedStateContent".
        /// </summary>
        public static void UncheckedStateContentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SimpleTwoStateToggleControl control = obj as SimpleTwoStateToggleControl;
            control.NotifyPropertyChanged("UncheckedStateContent");
            control.OnUncheckedStateContentPropertyChanged(e);
        }
        public void OnUncheckedStateContentPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        // <<<------------------------------------------------------------------

        public SimpleTwoStateToggleControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Inverting the value always makes it differ from the old one, so every press runs the
        /// change callback and raises all its events. Marking the args handled stops the bubbling
        /// press from reaching ancestor handlers that do not ask for handled events.
        /// </summary>
        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsChecked = !IsChecked;
            e.Handled = true;
        }
    }
}

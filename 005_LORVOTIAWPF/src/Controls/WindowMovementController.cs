using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using LORVOTIA.WPF.Extensions;

namespace LORVOTIA.WPF.Controls
{
    /// <summary>
    /// Makes the Window movable
    /// </summary>
    public class WindowMovementController : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Event to be fired when a Property value change is successful
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notify associated Controls that a Property value change is successful
        /// </summary>
        /// <param name="propertyname"></param>
        private void NotifyPropertyChanged(String propertyname)
        {
            // Check if the "PropertyChangedEvent" is registered
            if (PropertyChanged != null)
            {
                // Raise the "PropertyChangedEvent"
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }

        /// <summary>
        /// Property to check if the left mouse button is pressed.
        /// </summary>
        private bool IsMouseDown { get; set; }

        /// <summary>
        /// Location where the mouse was pressed down.
        /// </summary>
        private Point MouseDownLocation { get; set; }

        /// <summary>
        /// Window Location where the mouse was pressed down.
        /// </summary>
        private Point MouseDownWindowLocation { get; set; }

        /// <summary>
        /// While true, a press is marked handled and starts no drag, and mouse moves are ignored.
        /// This lets the window's content own the mouse for its own dragging.
        /// </summary>
        public bool IsDraggingComponents { get; set; }

        /// <summary>
        /// Atached Property that allows to make the window that is attached to movable <see cref="LORVOTIA.WPF.Controls.WindowMovementController"/>
        /// </summary>
        public static readonly DependencyProperty IsMovableProperty =
            DependencyProperty.RegisterAttached(
                name: "IsMovable",
                propertyType: typeof(bool),
                ownerType: typeof(WindowMovementController),
                defaultMetadata: new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnIsMovableChanged)));
        /// <summary>
        /// Gets IsMovable
        /// </summary>
        /// <param name="dp">DependancyObject</param>
        /// <returns>Value of IsMovable</returns>
        public static bool GetIsMovable(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsMovableProperty);
        }
        /// <summary>
        /// Sets IsMovable
        /// </summary>
        /// <param name="dp">DependancyObject</param>
        /// <param name="value">Value of IsMovable</param>
        public static void SetIsMovable(DependencyObject dp, bool value)
        {
            dp.SetValue(IsMovableProperty, value);
        }

        /// <summary>
        /// Forwards the change to the controller instance whose IsMovable value changed. On any
        /// other element the value is only stored.
        /// </summary>
        private static void OnIsMovableChanged(DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            WindowMovementController controller = sender as WindowMovementController;
            if (controller != null) controller.OnIsMovableChanged(e);
        }

        /// <summary>
        /// Gets the Window component this is attached to.
        /// </summary>
        private Window Window { get; set; }

        /// <summary>
        /// Gets IsMovable Property
        /// </summary>
        public bool IsMovable
        {
            get { return (bool)GetValue(IsMovableProperty); }
            set { SetValue(IsMovableProperty, value); }
        }

        /// <summary>
        /// Construct and initialize this to window and optionally makes the window movable if is_movable=true
        /// </summary>
        /// <param name="window">Window Component that we want to control.</param>
        /// <param name="is_movable">Sset IsMovable to true. <see cref="IsMovable"/></param>
        public WindowMovementController(Window window, bool is_movable = false)
        {
            // Window must be assigned before IsMovable is set. Otherwise the change callback
            // returns early and no mouse handlers are attached.
            Window = window;
            // Make this window movable
            if (is_movable)
            {
                this.IsMovable = true;
            }
        }

        /// <summary>
        /// Fired when the IsMovable property has changed.
        /// </summary>
        /// <param name="e">Arguments for DependencyPropertyChangedEventArgs</param>
        public void OnIsMovableChanged(DependencyPropertyChangedEventArgs e)
        {
            // With no window, the change is ignored. The handlers stay unattached even though
            // IsMovable reports the new value.
            if (Window == null) return;


            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;

            // Check if the user would like to make this window controller movable.
            if (newValue && !oldValue)
            {
                // Subscribe to
                Window.MouseLeftButtonDown += Window_MouseLeftButtonDown;
                // Handlers are attached only on a false-to-true change, so each handler is
                // subscribed at most once per window.
                Window.MouseMove += Window_MouseMove;
                Window.MouseLeftButtonUp += Window_MouseLeftButtonUp;
            }
            // Check if the user would like to remove this window controller from movable.
            else if (!newValue)
            {
                // Remove Event handler
                if (oldValue)
                {
                    // Handlers are detached only when the old value was true, which mirrors the
                    // subscription above.
                    Window.MouseLeftButtonDown -= Window_MouseLeftButtonDown;
                    Window.MouseMove -= Window_MouseMove;
                    Window.MouseLeftButtonUp -= Window_MouseLeftButtonUp;
                }
            }


        }

        /// <summary>
        /// Fires when the mouse left button is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (IsDraggingComponents == false)
            {
                IsMouseDown = true;
                // The press position and the window position are stored together. Every later move
                // is measured from this pair, not from the previous move.
                MouseDownLocation = System.Windows.Forms.Cursor.Position.TransformToWPFPoint(Window);
                // The window position is truncated to whole units. For example, Left = 200.7 is
                // stored as 200.
                MouseDownWindowLocation = new Point((int)Window.Left, (int)Window.Top);
            }
            else {
                e.Handled = true;
            } 
        }
        /// <summary>
        /// Fires when the mouse is moved.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A drag only continues between a press and its release, and never while content
            // dragging is active.
            if (IsMouseDown && IsDraggingComponents==false)
            {
                // Define where the mouse is located currently
                var mouseLocation = System.Windows.Forms.Cursor.Position.TransformToWPFPoint(Window);

                // Check if there is a VALIDE positional difference in either axis from where we initially pressed the left mouse button,
                // or the drag has already started. If so, drags the window along both axes by the difference.
                if (Window.IsMouseCaptured || Math.Abs(mouseLocation.X - MouseDownLocation.X) >= 3 || Math.Abs(mouseLocation.Y - MouseDownLocation.Y) >= 3)
                {
                    // Check if we have not captured the window already.
                    if (!Window.IsMouseCaptured)
                    {
                        // Capture the window
                        Window.CaptureMouse();
                    }
                    // Drag window along X axis with the calculated position.
                    Window.Left = MouseDownWindowLocation.X + (mouseLocation.X - MouseDownLocation.X);
                    // Drag window along Y axis with the calculated position.
                    Window.Top = MouseDownWindowLocation.Y + (mouseLocation.Y - MouseDownLocation.Y);
                }
            }
        }
        /// <summary>
        /// Fires when windows mouse left button is release.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Set IsMouseDown false.
            IsMouseDown = false;
            // Check if the window was captured.
            if (Window.IsMouseCaptured)
            {
                // Release window from mouse.
                Window.ReleaseMouseCapture();
            }
        }
    }
}

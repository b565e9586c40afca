using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LORVOTIA.IntelligentInput
{
    /// <summary>
    /// General ComboBox with various input formats and basic validation.
    /// </summary>
    public class iComboBox: ComboBox, INotifyPropertyChanged
    {

#region Properties
        /// <summary>
        /// Get text box for editing
        /// </summary>
        private TextBox EditableTextBox;

        /// <summary>
        /// Raised when a property of the control changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when value of control changes
        /// </summary>
        public event System.EventHandler ValueChanged;


        private void NotifyPropertyChanged(string propertyname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
            }
        }

        /// <summary>
        /// Value of iComboBox - can be selected value from non-editable box, or typed text in editable box
        /// </summary>
        /// <value>
        /// Text from editable box or selected value from non-editable box.
        /// If there is no selected value, returns empty string
        /// </value>
        /// <returns>
        /// Text from editable box or selected value from non-editable box
        /// </returns>
        public string Value
        {
            get
            {
                // Typed text counts only while no list item is selected. Once an item is selected,
                // its SelectedValue is returned, or an empty string when that is null.
                if (this.IsEditable && EditableTextBox != null &&
                    this.SelectedIndex < 0)
                {
                    return EditableTextBox.Text;
                }
                else
                {
                    if (this.SelectedValue != null)
                    {
                        return this.SelectedValue.ToString();
                    }
                    else return string.Empty;
                }
            }
            set
            {
                if (this.IsEditable && EditableTextBox != null && EditableTextBox.Text != value)
                {
                    EditableTextBox.Text = value;
                }
                else
                {
                    // Otherwise the value is offered as SelectedValue. If that throws, the
                    // selection is cleared instead.
                    try
                    {
                        this.SelectedValue = value;
                    }
                    catch
                    {
                        this.SelectedIndex = -1;
                    }
                }
            }
        }
        

        public static readonly DependencyProperty ErrorProperty =
            DependencyProperty.Register("Error", typeof(Boolean), typeof(iComboBox),
                                            new PropertyMetadata(false, OnErrorPropertyChanged));


        /// <summary>
        /// Gets/sets if the combo box shows error or not. 
        /// </summary>
        public bool Error
        {
            get
            {
                return (bool)this.GetValue(ErrorProperty);
            }
            set 
            {
                SetValue(ErrorProperty, value);
                NotifyPropertyChanged("Error");
            }
        }


        /// <summary>
        /// The change callbacks raise PropertyChanged for every change made through SetValue,
        /// including bindings and styles, which do not go through the CLR setter.
        /// </summary>
        private static void OnErrorPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("Error");

            instance.OnErrorPropertyChanged(e);
        }


        private void OnErrorPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }


        public static readonly DependencyProperty ErrorTextProperty =
            DependencyProperty.Register("ErrorText", typeof(string), typeof(iComboBox),
                                            new PropertyMetadata(string.Empty, OnErrorTextPropertyChanged));

        public string ErrorText
        {
            get
            {
                return (string)this.GetValue(ErrorTextProperty);
            }
            set
            {
                SetValue(ErrorTextProperty, value);
            }
        }


        private static void OnErrorTextPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("ErrorText");

            instance.OnErrorTextPropertyChanged(e);
        }


        private void OnErrorTextPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }


        public static readonly DependencyProperty WarningProperty =
            DependencyProperty.Register("Warning", typeof(bool), typeof(iComboBox),
                                            new PropertyMetadata(false, OnWarningPropertyChanged));


        /// <summary>
        /// Gets/sets if the combo box shows warning or not
        /// </summary>
        public bool Warning
        {
            get
            {
                return (bool)this.GetValue(WarningProperty);
            }
            set
            {
                SetValue(WarningProperty, value);
                NotifyPropertyChanged("Warning");
            }
        }


        private static void OnWarningPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("Warning");

            instance.OnWarningPropertyChanged(e);
        }


        private void OnWarningPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        
        public static readonly DependencyProperty WarningTextProperty =
            DependencyProperty.Register("WarningText", typeof(string), typeof(iComboBox),
                                            new PropertyMetadata(string.Empty, OnWarningTextPropertyChanged));

        public string WarningText
        {
            get
            {
                return (string)this.GetValue(WarningTextProperty);
            }
            set
            {
                SetValue(WarningTextProperty, value);
            }
        }


        private static void OnWarningTextPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("WarningText");

            instance.OnWarningTextPropertyChanged(e);
        }


        private void OnWarningTextPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }


        public static readonly DependencyProperty OtherAllowedKeysProperty =
            DependencyProperty.Register("OtherAllowedKeys", typeof(string), typeof(iComboBox),
                                            new PropertyMetadata(string.Empty, OnOtherAllowedKeysPropertyChanged));

        /// <summary>
        /// Gets/sets other allowed keystrokes for input format which doesn't allow other characters. 
        /// Example: iDecimalTextBox doesn't allow semicolon. OtherAllowedKeys="SemiColon" will allow semicolon. 
        /// Separate keystrokes by pipe(|). Example: "SemiColon|Underscore|Space".
        /// </summary>
        public string OtherAllowedKeys
        {
            get
            {
                return (string)this.GetValue(OtherAllowedKeysProperty);
            }
            set
            {
                this.SetValue(OtherAllowedKeysProperty, value);
            }
        }


        // List to hold allowed keys used for keystroke checks
        private List<Key> _OtherAllowedKeys = new List<Key>();


        private static void OnOtherAllowedKeysPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("OtherAllowedKeys");

            instance.OnOtherAllowedKeysPropertyChanged(e);
        }


        /// <summary>
        /// The key list is rebuilt from scratch on each change, so it always matches the current
        /// string.
        /// </summary>
        private void OnOtherAllowedKeysPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Empty the list
            _OtherAllowedKeys.Clear();

            // Parse the keys
            if (OtherAllowedKeys.Trim() != string.Empty)
            {
                // Names are parsed case-insensitively against System.Windows.Input.Key, after
                // trimming whitespace around each one. Names that do not parse are skipped
                // silently, so "Space | tab" yields Key.Space and Key.Tab.
                foreach (string key in OtherAllowedKeys.Split('|'))
                {
                    Key newKey;
                    if (Enum.TryParse(key.Trim(), true, out newKey))
                    {
                        _OtherAllowedKeys.Add(newKey);
                    }
                }
            }
        }


        public static readonly DependencyProperty EditingRegexProperty =
            DependencyProperty.Register("EditingRegex", typeof(string), typeof(iComboBox),
                                            new PropertyMetadata(string.Empty, OnEditingRegexPropertyChanged));

        /// <summary>
        /// Regular expression which is used when user is editing. It runs on PreviewKeyUp after every keystroke;
        /// changes that don't match are undone.
        /// Also used for validation on LostFocus when ValidationRegex is empty.
        /// </summary>
        public string EditingRegex
        {
            get
            {
                return (string)this.GetValue(EditingRegexProperty);
            }
            set
            {
                this.SetValue(EditingRegexProperty, value);
            }
        }


        private static void OnEditingRegexPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("EditingRegex");

            instance.OnEditingRegexPropertyChanged(e);
        }


        private void OnEditingRegexPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }


        public static readonly DependencyProperty ValidationRegexProperty =
            DependencyProperty.Register("ValidationRegex", typeof(string), typeof(iComboBox),
                                            new PropertyMetadata(string.Empty, OnValidationRegexPropertyChanged));

        /// <summary>
        /// Regular expression which is used for validation - executed on LostFocus
        /// </summary>
        public string ValidationRegex
        {
            get
            {
                return (string)this.GetValue(ValidationRegexProperty);
            }
            set
            {
                this.SetValue(ValidationRegexProperty, value);
            }
        }


        private static void OnValidationRegexPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("ValidationRegex");

            instance.OnValidationRegexPropertyChanged(e);
        }


        private void OnValidationRegexPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
        }


        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.Register(
                "Placeholder",
                typeof(UIElement),
                typeof(iComboBox),
                new PropertyMetadata(null, OnPlaceholderPropertyChanged));

        /// <summary>
        /// Gets/sets a custom UIElement to be displayed as "watermark". Usually is a TextBlock control with appropriate text.
        /// The element is hidden while the control has focus or contains text, and shows again when the control loses focus while empty.
        /// </summary>
        public UIElement Placeholder
        {
            get { return (UIElement)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }


        private static void OnPlaceholderPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("Placeholder");

            instance.OnPlaceholderPropertyChanged(e);
        }


        private void OnPlaceholderPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Be sure remove the event hanlders, because they could be assigned many times
            try
            {
                // Removing first leaves exactly one GotFocus and one LostFocus subscription,
                // however often Placeholder changes.
                this.GotFocus -= iComboBox_GotFocus;
                this.LostFocus -= iComboBox_LostFocus;
            }
            catch
            {
            }

            // Handle the events
            this.GotFocus += iComboBox_GotFocus;
            this.LostFocus += iComboBox_LostFocus;

            // The focus handlers stay attached when Placeholder becomes null, and they check for
            // null themselves.
            if (this.Placeholder == null)
                return;

            // Set the current watermark value
            if (this.IsFocused || this.Text != string.Empty)
            {
                this.Placeholder.Visibility = Visibility.Hidden;
            }
            else
            {
                this.Placeholder.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// GotFocus and LostFocus bubble, so focus moving into the inner text box also reaches
        /// these handlers.
        /// </summary>
        private void iComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.Placeholder != null)
                this.Placeholder.Visibility = Visibility.Hidden;
        }


        private void iComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.Placeholder != null && this.Text == string.Empty)
                this.Placeholder.Visibility = Visibility.Visible;
        }


        public static readonly DependencyProperty InputFormatProperty =
            DependencyProperty.Register(
                "InputFormat",
                typeof(InputFormat),
                typeof(iComboBox),
                new PropertyMetadata(InputFormat.Any, OnInputFormatPropertyChanged));


        /// <summary>
        /// Gets/sets the input format
        /// </summary>
        public InputFormat InputFormat
        {
            get
            {
                return (InputFormat)this.GetValue(InputFormatProperty);
            }
            set
            {
                this.SetValue(InputFormatProperty, value);
            }
        }


        private static void OnInputFormatPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("InputFormat");

            instance.OnInputFormatPropertyChanged(e);
        }


        private void OnInputFormatPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Set events handlers for validating input
            if (this.EditableTextBox != null)
            {
                //Handle FormatError stuff
                if (this.AttachedEventHandlers["CheckInputFormatOnPreviewKeyDown"] == false)
                {
                    EditableTextBox.PreviewKeyDown += CheckInputFormat;
                    this.AttachedEventHandlers["CheckInputFormatOnPreviewKeyDown"] = true;
                }
                if (this.AttachedEventHandlers["FixInputFormatOnPreviewKeyUp"] == false)
                {
                    EditableTextBox.PreviewKeyUp += FixInputFormatAsEditing;
                    this.AttachedEventHandlers["FixInputFormatOnPreviewKeyUp"] = true;
                }
                if (this.AttachedEventHandlers["FixInputFormatOnLostFocus"] == false)
                {
                    EditableTextBox.LostFocus += FixInputFormat;
                    this.AttachedEventHandlers["FixInputFormatOnLostFocus"] = true;
                }
            }
        }


        public static readonly DependencyProperty InputMinLimitProperty =
            DependencyProperty.Register(
                "InputMinLimit",
                typeof(double),
                typeof(iComboBox),
                new PropertyMetadata(double.MinValue, OnInputMinLimitPropertyChanged));

        public double InputMinLimit
        {
            get
            {
                return (double)GetValue(InputMinLimitProperty);
            }
            set
            {
                SetValue(InputMinLimitProperty, value);
            }
        }


        private static void OnInputMinLimitPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("InputMinLimit");

            instance.OnInputMinLimitPropertyChanged(e);
        }


        private void OnInputMinLimitPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Set events handlers for validating input
            if (this.EditableTextBox != null)
            {
                // Fix the limit on the present text.
                double number;
                // Changing the limit re-checks the present text at once. A number below the new
                // minimum is raised to it, so "3" with a new minimum of 5 becomes "5". Text that
                // does not parse as a double is cleared, including empty or non-numeric text.
                if (double.TryParse(this.EditableTextBox.Text, out number))
                {
                    if (number < InputMinLimit)
                    {
                        this.EditableTextBox.Text = InputMinLimit.ToString();
                    }
                }
                else
                {
                    this.EditableTextBox.Text = string.Empty;
                }


                //Handle FormatError stuff
                if (this.AttachedEventHandlers["CheckInputMinLimitOnKeyDown"] == false)
                {
                    EditableTextBox.KeyDown += CheckInputMinLimit;
                    this.AttachedEventHandlers["CheckInputMinLimitOnKeyDown"] = true;
                }
                // The minimum and maximum callbacks share this key and
                // "KeepInputInRangeOnLostFocus". Those range handlers are therefore attached once,
                // even when both limits are set.
                if (this.AttachedEventHandlers["CheckAndFixInputIfOutOfRangeOnPreviewKeyUp"] == false)
                {
                    EditableTextBox.PreviewKeyUp += CheckAndFixInputIfOutOfRange;
                    this.AttachedEventHandlers["CheckAndFixInputIfOutOfRangeOnPreviewKeyUp"] = true;
                }
                if (this.AttachedEventHandlers["KeepInputInRangeOnLostFocus"] == false)
                {
                    EditableTextBox.LostFocus += KeepInputInRange;
                    this.AttachedEventHandlers["KeepInputInRangeOnLostFocus"] = true;
                }
            }
        }


        public static readonly DependencyProperty InputMaxLimitProperty =
            DependencyProperty.Register(
                "InputMaxLimit",
                typeof(double),
                typeof(iComboBox),
                new PropertyMetadata(double.MaxValue, OnInputMaxLimitPropertyChanged));

        public double InputMaxLimit
        {
            get
            {
                return (double)GetValue(InputMaxLimitProperty);
            }
            set
            {
                SetValue(InputMaxLimitProperty, value);
            }
        }


        private static void OnInputMaxLimitPropertyChanged
            (DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            iComboBox instance = obj as iComboBox;

            instance.NotifyPropertyChanged("InputMaxLimit");

            instance.OnInputMaxLimitPropertyChanged(e);
        }


        private void OnInputMaxLimitPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Set events handlers for validating input
            if (this.EditableTextBox != null)
            {
                // Fix the limit on the present text.
                double number;
                // A number above the new maximum is lowered to it, so "120" with a new maximum of
                // 100 becomes "100". Text that does not parse is cleared.
                if (double.TryParse(this.EditableTextBox.Text, out number))
                {
                    if (number > InputMaxLimit)
                    {
                        this.EditableTextBox.Text = InputMaxLimit.ToString();
                    }
                }
                else
                {
                    this.EditableTextBox.Text = string.Empty;
                }


                //Handle FormatError stuff
                if (this.AttachedEventHandlers["CheckInputMaxLimitOnKeyDown"] == false)
                {
                    EditableTextBox.KeyDown += CheckInputMaxLimit;
                    this.AttachedEventHandlers["CheckInputMaxLimitOnKeyDown"] = true;
                }
                if (this.AttachedEventHandlers["CheckAndFixInputIfOutOfRangeOnPreviewKeyUp"] == false)
                {
                    EditableTextBox.PreviewKeyUp += CheckAndFixInputIfOutOfRange;
                    this.AttachedEventHandlers["CheckAndFixInputIfOutOfRangeOnPreviewKeyUp"] = true;
                }
                if (this.AttachedEventHandlers["KeepInputInRangeOnLostFocus"] == false)
                {
                    EditableTextBox.LostFocus += KeepInputInRange;
                    this.AttachedEventHandlers["KeepInputInRangeOnLostFocus"] = true;
                }
            }
        }
#endregion


        /// <summary>
        /// Records which text box handlers are already attached, so setting InputFormat or a limit
        /// again does not subscribe the same handler twice. The indexer throws KeyNotFoundException
        /// for an unknown key, so every key read here must be added in the constructor.
        /// </summary>
        private Dictionary<string, bool> AttachedEventHandlers = new Dictionary<string, bool>();


        /// <summary>
        /// Constructor
        /// </summary>
        public iComboBox()
        {
            this.InputFormat = InputFormat.Any;

            this.SelectionChanged += iComboBox_SelectionChanged;

            // Each key read by OnInputFormatPropertyChanged and the two limit callbacks must be
            // registered here before any of them runs.
            this.AttachedEventHandlers.Add("CheckInputFormatOnPreviewKeyDown", false);
            this.AttachedEventHandlers.Add("FixInputFormatOnPreviewKeyUp", false);
            this.AttachedEventHandlers.Add("FixInputFormatOnLostFocus", false);
            this.AttachedEventHandlers.Add("CheckInputMinLimitOnKeyDown", false);
            this.AttachedEventHandlers.Add("CheckInputMaxLimitOnKeyDown", false);
            this.AttachedEventHandlers.Add("CheckAndFixInputIfOutOfRangeOnPreviewKeyUp", false);
            this.AttachedEventHandlers.Add("KeepInputInRangeOnLostFocus", false);
        }


        /// <summary>
        /// Template initialization
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Property callbacks that run before the template is applied find EditableTextBox null
            // and attach nothing. For that reason the handlers for non-default settings are
            // attached below.
            TextBox previousTextBox = EditableTextBox;
            EditableTextBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
            // A new text box, from a template applied again, has none of the handlers yet.
            if (EditableTextBox != previousTextBox)
                foreach (string key in new List<string>(AttachedEventHandlers.Keys))
                    AttachedEventHandlers[key] = false;
            if (EditableTextBox != null)
            {
                // A value selected before the template existed is copied into the text box so that
                // it shows.
                if (SelectedValue != null)
                {
                    EditableTextBox.Text = SelectedValue.ToString();
                }
                // Add the textbox change event handler
                try
                {
                    // Removing first keeps a single TextChanged subscription if the template is
                    // applied again. Removing a handler that was never added has no effect.
                    EditableTextBox.TextChanged -= EditableTextBox_TextChanged;
                }
                catch { }
                EditableTextBox.TextChanged += EditableTextBox_TextChanged;

                // Check and load the properties
                if (this.InputFormat != InputFormat.Any)
                {
                    // The instance callbacks never read their argument, so an empty
                    // DependencyPropertyChangedEventArgs is enough.
                    this.OnInputFormatPropertyChanged(new DependencyPropertyChangedEventArgs());
                }
                // A limit still at its default, double.MinValue or double.MaxValue, means no
                // limit, so nothing is attached for it.
                if (InputMinLimit != double.MinValue)
                {
                    this.OnInputMinLimitPropertyChanged(new DependencyPropertyChangedEventArgs());
                }
                if (InputMaxLimit != double.MaxValue)
                {
                    this.OnInputMaxLimitPropertyChanged(new DependencyPropertyChangedEventArgs());
                }
            }
        }


        // When selection changes, raise the SelectedValueChanged event
        private void iComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Remove error and warning status
            this.Error = false;
            this.Warning = false;

            // ValueChanged is raised here only for non-editable boxes. Editable boxes report
            // changes from EditableTextBox_TextChanged.
            if (this.IsEditable == false)
            {
                if (ValueChanged != null)
                {
                    this.ValueChanged(this, new EventArgs());
                }
            }
        }


        // When text changes, raise the ValueChanged event
        private void EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Remove error and warning status
            this.Error = false;
            this.Warning = false;

            if (ValueChanged != null)
            {
                this.ValueChanged(this, new EventArgs());
            }
        }


        /// <summary>
        /// Checks the input format as it is being typed and blocks invalid keypresses.
        /// </summary>
        private void CheckInputFormat(Object sender, KeyEventArgs e)
        {
            // No key is filtered while Ctrl or Alt is held, so shortcuts such as Ctrl+C and Ctrl+V
            // go through. Text that arrives that way is checked afterwards by
            // FixInputFormatAsEditing on PreviewKeyUp.
            if (EditableTextBox != null && Keyboard.IsKeyDown(Key.LeftCtrl) == false &&
                Keyboard.IsKeyDown(Key.RightCtrl) == false && Keyboard.IsKeyDown(Key.LeftAlt) == false &&
                Keyboard.IsKeyDown(Key.RightAlt) == false)
            {

                switch (this.InputFormat)
                {
                    case InputFormat.Any:
                        //No check for "Any" format: any keystroke permitted
                        break;

                    case InputFormat.AlphabetOnly:
                        //Only alphabet keystrokes are permitted
                        if (CheckForAlphabet(e.Key) == false)
                        {
                            // Marking PreviewKeyDown handled stops the key before the text box
                            // receives it, so no character is inserted.
                            e.Handled = true;
                            return;
                        }
                        break;


                    case InputFormat.NumericsAndAlphabetOnly:
                        //Only alphabet and numeric keystrokes are permitted
                        if (CheckForAlphaNumeric(e.Key) == false)
                        {
                            e.Handled = true;
                            return;
                        }
                        break;


                    case InputFormat.NumericsOnly:
                        //Only submitted keystorkes (does not require decimal or negative)
                        if (CheckForNumericOnly(e.Key) == false)
                        {
                            e.Handled = true;
                            return;
                        }
                        break;

                    case InputFormat.Numbers:
                        //Only submitted keystorkes (requires decimal or negative)
                        if (CheckForNumber(e.Key) == false)
                        {
                            e.Handled = true;
                            return;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// This methods fixes the present value if the input format is not respected
        /// </summary>
        private void FixInputFormatAsEditing(Object sender, RoutedEventArgs e)
        {
            FixInputFormatAsEditing();
        }

        /// <summary>
        /// Runs after every key release. If the text no longer matches the input format and
        /// EditingRegex, edits are undone one at a time until it does or the undo stack is empty. A
        /// pasted invalid string therefore disappears in one step.
        /// </summary>
        private void FixInputFormatAsEditing()
        {
            if (iInput.ValidateFormatAsEditing(this.Text, this.InputFormat, this.EditingRegex))
            {
                return;
            }

            if (EditableTextBox.Undo())
            {
                FixInputFormatAsEditing();
            }
        }


        /// <summary>
        /// This method further checks the input format and fixes the present value if the input format is not respected
        /// </summary>
        private void FixInputFormat(Object sender, RoutedEventArgs e)
        {
            FixInputFormat();
            
        }

        /// <summary>
        /// Runs on LostFocus. ValidationRegex is used when set, and an empty or null
        /// ValidationRegex falls back to EditingRegex. Failing text is undone step by step, as in
        /// FixInputFormatAsEditing.
        /// </summary>
        private void FixInputFormat()
        {
            // If there is a validation regex, use it, otherwise, use the editing regex
            string validationRegex = string.IsNullOrEmpty(this.ValidationRegex) == true ? this.EditingRegex : this.ValidationRegex;

            // Validate for the format and correct typed value
            if (iInput.ValidateFormat(EditableTextBox.Text, this.InputFormat, validationRegex))
            {
                return;
            }

            if (EditableTextBox.Undo())
            {
                FixInputFormat();
            }

        }


        /// <summary>
        /// This method further checks the input range and fixes the present value if it is out of range
        /// </summary>
        private void CheckAndFixInputIfOutOfRange(Object sender, RoutedEventArgs e)
        {
            FixInputRange();
        }

        private void FixInputRange()
        {
            string input = EditableTextBox.Text.Trim();
            // "-", "." and "-." are valid starts of a number that double.TryParse rejects, so they
            // are left alone instead of being undone. Empty text is left alone too.
            if (input != string.Empty && input != "-" && input != "." && input != "-.")
            {
                double d = 0;
                if (double.TryParse(input, out d))
                {
                    // When the minimum is positive, the lower bound is not checked while typing,
                    // because a number on its way to a valid value passes through smaller ones.
                    // With InputMinLimit 10, "1" must be accepted before "15" can be typed.
                    // KeepInputInRange raises such values on LostFocus. The upper bound is always
                    // checked: with InputMaxLimit 100, typing "1000" is undone back to "100".
                    if ((InputMinLimit > 0 || d >= InputMinLimit) && d <= InputMaxLimit)
                    {
                        return;
                    }
                    else if (EditableTextBox.Undo())
                    {
                        FixInputRange();
                    }
                }
                else if (EditableTextBox.Undo())
                {
                    FixInputRange();
                }
            }
        }


        /// <summary>
        /// This allows keeping input within specified range. Executes when the textbox loses focus.
        /// </summary>
        private void KeepInputInRange(Object sender, RoutedEventArgs e)
        {
            // On LostFocus, a parseable value outside the limits is clamped to the nearer limit.
            // With limits 10 and 100, "5" becomes "10" and "250" becomes "100". Empty text stays
            // empty.
            string input = string.Copy(EditableTextBox.Text);
            if (input != string.Empty)
            {
                double d = 0;
                if (double.TryParse(input, out d))
                {
                    if (d < InputMinLimit)
                    {
                        EditableTextBox.Text = InputMinLimit.ToString();
                    }
                    else if (d > InputMaxLimit)
                    {
                        EditableTextBox.Text = InputMaxLimit.ToString();
                    }
                }
                else if (this.InputFormat == InputFormat.Numbers || this.InputFormat == InputFormat.NumericsOnly)
                {
                    // For numeric formats, unparseable text is first undone back to an in-range
                    // number or a partial entry such as "-". It is then raised to the minimum if
                    // it still parses below it.
                    FixInputRange();
                    input = string.Copy(EditableTextBox.Text);
                    if (input != string.Empty && double.TryParse(input, out d))
                    {
                        if (d < InputMinLimit)
                        {
                            EditableTextBox.Text = InputMinLimit.ToString();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Prevents entering characters which would result in a number greater than the maximum value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckInputMaxLimit(Object sender, KeyEventArgs e)
        {
            // get a character from a key
            string input = string.Copy(EditableTextBox.Text);

            char keyCharacter = KeyToCharConverter.GetCharFromKey(e.Key);

            // This builds the text that would result from the key: the selected characters are
            // replaced by the key's character at the caret. With text "12", the caret at the end
            // and InputMaxLimit 100, pressing 5 gives "125". That is over 100, so the key is
            // marked handled.
            input = input.Remove(this.EditableTextBox.SelectionStart, this.EditableTextBox.SelectionLength);

            input = input.Insert(this.EditableTextBox.CaretIndex, keyCharacter.ToString());

            double d = 0;
            if (double.TryParse(input, out d))
            {
                if (d > InputMaxLimit)
                {
                    e.Handled = true;
                }
            }
        }


        /// <summary>
        /// Prevents entering numbers less than a negative minimum limit
        /// </summary>
        private void CheckInputMinLimit(Object sender, KeyEventArgs e)
        {

            double minLimit = InputMinLimit;

            // Only negative minimums are enforced per key. With a positive minimum, every partial
            // number would start below it and no first digit could be typed. For example, with
            // InputMinLimit -50 and text "-5", pressing 1 gives "-51" and is blocked, while
            // pressing 0 gives "-50" and is allowed.
            if (minLimit < 0)
            {
                // get a character from a key
                string input = string.Copy(EditableTextBox.Text);

                char keyCharacter = KeyToCharConverter.GetCharFromKey(e.Key);

                input = input.Remove(this.EditableTextBox.SelectionStart, this.EditableTextBox.SelectionLength);

                input = input.Insert(this.EditableTextBox.CaretIndex, keyCharacter.ToString());

                double d = 0;
                if (double.TryParse(input, out d))
                {
                    if (d < minLimit)
                    {
                        e.Handled = true;
                    }
                }
            }
        }


        /// <summary>
        /// Checks if the key pressed is a Number and characters that are allowed while typing numbers
        /// </summary>
        /// <param name="Key">Key for check</param>
        /// <returns>Returns true if the key pressed is a Number and characters that are allowed while typing numbers</returns>
        private bool CheckForNumber(Key Key)
        {
            // Digits count only without Shift, because Shift with a number key produces a symbol
            // on common layouts.
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) == false &&
                System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift) == false)
            {
                // A digit is refused while a "-" lies at or after the caret, since the digit would
                // land in front of the sign. A selection that contains the "-" is replaced by the
                // key, so the digit is allowed then.
                if ((Key >= Key.NumPad0 && Key <= Key.NumPad9) || (Key >= Key.D0 && Key <= Key.D9))
                {
                    //Can't place numbers after negative sign
                    if (this.EditableTextBox.Text.Substring(this.EditableTextBox.CaretIndex).Contains("-") == false ||
                        this.EditableTextBox.SelectedText.Contains("-") == true)
                    {
                        return true;
                    }
                }
            }

            //If lower limit is less than 0 (i.e. negative value is allowed), allow the - key if it would result in a "-" or a negative value
            if (InputMinLimit < 0)
            {
                // The minus key is accepted only when InputMinLimit is negative, and only at the
                // start: when the text is blank, the caret is at 0, or only whitespace precedes
                // the caret.
                if (Key == Key.Subtract || Key == Key.OemMinus)
                {
                    //Any key can be pressed if it is empty, cursor is at the start, 
                    //or if the start of cursor till current position is empty.
                    if (this.EditableTextBox.Text.Trim() == string.Empty ||
                        this.EditableTextBox.CaretIndex == 0 ||
                        this.EditableTextBox.Text.Substring(0, this.EditableTextBox.CaretIndex).Trim() == string.Empty)
                    {
                        return true;
                    }
                }
            }


            // Decimal is the numeric keypad key and OemPeriod is the main keyboard period.
            if (Key == Key.Decimal || Key == Key.OemPeriod)
            {
                // Only one decimal point is allowed anywhere in the text, so "3.5" refuses another
                // ".".
                if (!this.EditableTextBox.Text.Contains("."))
                    return true;
            }

            if (iInput.IsSpecialKey(Key))
            {
                return true;
            }

            if (iInput.IsEditKey(Key))
            {
                return true;
            }

            if (IsInAllowedKeys(Key))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Checks if the key pressed is a Number and characters that are allowed while typing numeric only fields
        /// </summary>
        /// <param name="Key">Key for check</param>
        /// <returns>Returns true if the key pressed is a Number and characters that are allowed while typing numeric only fields</returns>
        private bool CheckForNumericOnly(Key Key)
        {
            // This method has no branch for the minus or decimal keys, unlike CheckForNumber.
            // Those keys pass only through the shared special, edit and allowed-key checks below.
            if (
                   System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) == false &&
                   System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift) == false
               )
            {

                if ((Key >= Key.NumPad0 && Key <= Key.NumPad9) || (Key >= Key.D0 && Key <= Key.D9))
                {
                    return true;
                }
            }

            if (iInput.IsSpecialKey(Key))
            {
                return true;
            }

            if (iInput.IsEditKey(Key))
            {
                return true;
            }

            if (IsInAllowedKeys(Key))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Checks if the key pressed is an Alphabet that are allowed while typing alphabet only or alphanumieric only fields
        /// </summary>
        /// <param name="Key">Key for check</param>
        /// <returns></returns>
        private bool CheckForAlphabet(Key Key)
        {
            if (iInput.IsModifierKey(Key))
            {
                return true;
            }

            // Key.A through Key.Z are contiguous in the Key enumeration, so this range covers
            // every letter key. Shift is not checked here, so capitals are allowed.
            if (
                   Key >= Key.A &&
                   Key <= Key.Z
               )
            {
                return true;
            }

            if (iInput.IsSpecialKey(Key))
            {
                return true;
            }

            if (iInput.IsEditKeyAll(Key))
            {
                return true;
            }

            if (IsInAllowedKeys(Key))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Checks if the key pressed is an Alphabet, Number that are allowed while typing alphanumeric fields
        /// </summary>
        /// <param name="Key">Key for check</param>
        /// <returns>Returns true if the key pressed is an Alphabet, Number that are allowed while typing alphanumeric fields</returns>
        private bool CheckForAlphaNumeric(Key Key)
        {
            if (iInput.IsModifierKey(Key))
            {
                return true;
            }

            if (
                   Key >= Key.A &&
                   Key <= Key.Z
               )
            {
                return true;
            }

            // Letters are accepted with Shift for capitals, but digits only without Shift, as in
            // CheckForNumber.
            if (
                System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) == false &&
                System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift) == false
               )
            {

                if ((Key >= Key.NumPad0 && Key <= Key.NumPad9) || (Key >= Key.D0 && Key <= Key.D9))
                {
                    return true;
                }
            }

            if (iInput.IsSpecialKey(Key))
            {
                return true;
            }

            if (iInput.IsEditKeyAll(Key))
            {
                return true;
            }

            if (IsInAllowedKeys(Key))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Checks if the key pressed is in allowed list
        /// </summary>
        /// <param name="Key">Key for check</param>
        /// <returns>Returns true if the key pressed is in allowed list</returns>
        private bool IsInAllowedKeys(Key key)
        {
            // Keys listed in OtherAllowedKeys pass every format check, in addition to the keys
            // each format already accepts.
            if (_OtherAllowedKeys.Contains(key))
            {
                return true;
            }

            return false;
        }
    }
}

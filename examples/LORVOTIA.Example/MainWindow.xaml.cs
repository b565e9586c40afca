using System.Windows;

using LORVOTIA.Notification;

namespace LORVOTIA.Example
{
	/// <summary>
	/// One window: a mark typed into an iComboBox (numbers from 0 to 100), a toggle, and the result shown by Notifier.
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();

			HelpText.Inlines.AddRange(new SimpleInlineParser().ParseText("Type a mark from <b>0</b> to <b>100</b>: other keys are <alert>refused</alert>."));
		}

		private void ShowButton_Click(object sender, RoutedEventArgs e)
		{
			Notifier.Show("Mark: " + MarksBox.Value + "\r\nState: " + (PassedToggle.IsChecked ? PassedToggle.CheckedStateText : PassedToggle.UncheckedStateText), "LORVOTIA example");
		}
	}
}

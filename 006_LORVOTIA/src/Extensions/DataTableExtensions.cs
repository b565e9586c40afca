using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace LORVOTIA.Extensions
{
	public static class DataTableExtensions
	{
		/// <summary>
		/// Returns a new table with the rows ordered by a DataView sort expression, e.g. "gpa DESC".
		/// </summary>
		public static DataTable Sort(this DataTable table, string sort_expression)
		{
			DataView view = new DataView(table);
			view.Sort = sort_expression;
			return view.ToTable();
		}

		/// <summary>
		/// Shows the table in a grid and returns when the window is closed.
		/// </summary>
		public static void Show(this DataTable table)
		{
			Action show = () =>
			{
				DataGrid grid = new DataGrid { ItemsSource = table.DefaultView, IsReadOnly = true };
				new Window { Title = table.TableName, Width = 800, Height = 500, Content = grid }.ShowDialog();
			};

			// Windows belong to the UI thread.
			if (Application.Current != null)
				Application.Current.Dispatcher.Invoke(show);
			else
				show();
		}
	}
}

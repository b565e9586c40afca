using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using LORVOTIA.WPF.Helpers;

namespace LORVOTIA.WPF.Extensions
{
	public static class DataGridExtensions
	{
		#region Row/Cell

		/// <summary>
		/// Gets the DataGrid cell, scrolling it into view if needed.
		/// </summary>
		/// <param name="dataGrid">The data grid.</param>
		/// <param name="row">Row index.</param>
		/// <param name="column">Column index.</param>
		/// <returns>DataGridCell</returns>
		public static DataGridCell GetCell(this DataGrid dataGrid, int row, int column)
		{
			// Null when the index is out of range or the row cannot be realized.
			DataGridRow rowContainer = dataGrid.GetRow(row);
			if (rowContainer != null)
			{
				// A row just realized may not have its template, which holds the cells presenter, yet.
				rowContainer.ApplyTemplate();
				DataGridCellsPresenter presenter = TreeHelper.FindChild<DataGridCellsPresenter>(rowContainer);

				// try to get the cell but it may possibly be virtualized
				DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
				// Cells are created only for realized columns, so the column is scrolled into view
				// and the lookup is repeated.
				if (cell == null)
				{
					// now try to bring into view and retreive the cell
					dataGrid.ScrollIntoView(rowContainer.Item, dataGrid.Columns[column]);
					cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
				}
				return cell;
			}
			return null;
		}

		/// <summary>
		/// Scrolls DataGrid row into view.
		/// </summary>
		/// <param name="grid">DataGrid</param>
		/// <param name="index">Row index</param>
		/// <returns>DataGridRow</returns>
		public static DataGridRow GetRow(this DataGrid grid, int index)
		{
			// An out-of-range index returns null instead of throwing.
			if (index >= 0 && index < grid.Items.Count)
			{
				DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
				// A null container means the row is virtualized. Layout and scrolling create it
				// before the second lookup.
				if (row == null)
				{
					// bring into view.
					grid.UpdateLayout();
					grid.ScrollIntoView(grid.Items[index]);

					// recheck.
					row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
				}
				// Still null if the row could not be realized.
				return row;
			}
			return null;
		}

		#endregion
	}
}

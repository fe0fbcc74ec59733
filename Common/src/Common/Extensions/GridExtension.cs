/*
 * Adds a view to a grid at a given row and column with optional spans, setting the attached row,
 * column and span values before inserting the view.
 */
using Xamarin.Forms;

namespace Common.Extensions {
    public static class GridExtension {
        /// <summary>
        /// Quicker way to add child to grids, you can provide row and column to add child to.
        /// </summary>
        public static void AddChild(this Grid grid, View view, int row, int column, int rowspan = 1, int columnspan = 1) {
            // All arguments are checked before any Grid setter runs, so a rejected call leaves the
            // view unplaced. Rows and columns start at zero, and spans start at one.
            if (row < 0) {
                throw new System.ArgumentOutOfRangeException(nameof(row));
            }

            if (column < 0) {
                throw new System.ArgumentOutOfRangeException(nameof(column));
            }

            if (rowspan <= 0) {
                throw new System.ArgumentOutOfRangeException(nameof(rowspan));
            }

            if (columnspan <= 0) {
                throw new System.ArgumentOutOfRangeException(nameof(columnspan));
            }

            if (view is null) {
                throw new System.ArgumentNullException(nameof(view));
            }

            Grid.SetRow(view, row);
            Grid.SetRowSpan(view, rowspan);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnspan);
            grid.Children.Add(view);
        }
    }
}

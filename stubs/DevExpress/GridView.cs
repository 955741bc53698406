// Stand-in for the control suite's table view: the grid's columns (by FieldName, Visible, VisibleIndex),
// the focused row and the value of a row's field.
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle
    {
        CellFocus,
        RowFocus
    }

    public class GridView : BaseView
    {
        /// <summary>The handle FocusedRowHandle gives when no row is focused.</summary>
        const int InvalidRowHandle = -2147483648;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
        }

        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public BorderStyles BorderStyle { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public GridColumnCollection Columns { get; private set; }
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public int FocusedRowHandle
        {
            get
            {
                DataGridViewRow row = GridControl == null ? null : GridControl.Table.CurrentRow;
                return row == null ? InvalidRowHandle : row.Index;
            }
        }

        /// <summary>The value of the field on the row's object, whether or not its column is shown; null for no such row.</summary>
        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            System.Collections.IList rows = Rows;
            if (rows == null || rowHandle < 0 || rowHandle >= rows.Count)
                return null;
            object row = rows[rowHandle];
            PropertyDescriptor field = TypeDescriptor.GetProperties(row)[fieldName];
            return field == null ? null : field.GetValue(row);
        }

        internal override void Apply(DataGridView table)
        {
            table.ReadOnly = !OptionsBehavior.Editable;
            table.RowHeadersVisible = OptionsView.ShowIndicator;
            table.BorderStyle = BorderStyle == BorderStyles.Tube ? System.Windows.Forms.BorderStyle.FixedSingle : System.Windows.Forms.BorderStyle.Fixed3D;
            table.SelectionMode = FocusRectStyle == DrawFocusRectStyle.RowFocus ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.CellSelect;
            if (Appearance.FocusedCell.Options.UseBackColor)
            {
                table.DefaultCellStyle.SelectionBackColor = Appearance.FocusedCell.BackColor;
                table.DefaultCellStyle.SelectionForeColor = table.DefaultCellStyle.ForeColor;
            }
            table.Columns.Clear();
            foreach (GridColumn column in Columns.OrderBy(c => c.Visible ? c.VisibleIndex : int.MaxValue))
            {
                table.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = column.Name,
                    DataPropertyName = column.FieldName,
                    HeaderText = column.FieldName,
                    Visible = column.Visible
                });
            }
        }
    }

    public class GridViewAppearances
    {
        public AppearanceObject FocusedCell { get; } = new AppearanceObject();
        public AppearanceObject FocusedRow { get; } = new AppearanceObject();
    }

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    public class GridOptionsSelection
    {
        public bool UseIndicatorForSelection { get; set; } = true;
    }

    public class GridOptionsView
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
    }
}

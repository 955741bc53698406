// Stand-in for the control suite's data grid: a DataGridView that shows the rows of DataSource through the
// columns of its MainView.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        internal readonly DataGridView Table = new DataGridView();
        BaseView m_MainView;
        object m_DataSource;
        bool m_Initializing;

        public GridControl()
        {
            Table.Dock = DockStyle.Fill;
            Table.AutoGenerateColumns = false;
            Table.AllowUserToAddRows = false;
            Table.AllowUserToDeleteRows = false;
            Table.MultiSelect = false;
            Table.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            Table.BackgroundColor = System.Drawing.SystemColors.Window;
            Table.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0 && m_MainView != null) m_MainView.RaiseDoubleClick(e); };
            Controls.Add(Table);
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public BaseView MainView
        {
            get { return m_MainView; }
            set
            {
                m_MainView = value;
                if (value != null)
                    value.GridControl = this;
                RefreshGrid();
            }
        }

        public object DataSource
        {
            get { return m_DataSource; }
            set
            {
                m_DataSource = value;
                RefreshGrid();
            }
        }

        public void BeginInit()
        {
            m_Initializing = true;
        }

        public void EndInit()
        {
            m_Initializing = false;
            RefreshGrid();
        }

        internal void RefreshGrid()
        {
            if (m_Initializing)
                return;
            if (m_MainView != null)
                m_MainView.Apply(Table);
            if (Table.DataSource != m_DataSource)
                Table.DataSource = m_DataSource;
        }
    }
}

// Stand-in for the control suite's base grid view: the part of a grid that lays out its rows.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        GridControl m_GridControl;
        bool m_Initializing;

        public string Name { get; set; }

        public event EventHandler DoubleClick;

        public GridControl GridControl
        {
            get { return m_GridControl; }
            set
            {
                m_GridControl = value;
                Changed();
            }
        }

        /// <summary>The rows of the grid's DataSource, in their order, or null when there is none.</summary>
        protected IList Rows
        {
            get { return m_GridControl == null || m_GridControl.DataSource == null ? null : ListBindingHelper.GetList(m_GridControl.DataSource) as IList; }
        }

        public void BeginInit()
        {
            m_Initializing = true;
        }

        public void EndInit()
        {
            m_Initializing = false;
            Changed();
        }

        internal protected void Changed()
        {
            if (!m_Initializing && m_GridControl != null && m_GridControl.MainView == this)
                m_GridControl.RefreshGrid();
        }

        internal void RaiseDoubleClick(EventArgs e)
        {
            if (DoubleClick != null)
                DoubleClick(this, e);
        }

        internal abstract void Apply(DataGridView table);
    }
}

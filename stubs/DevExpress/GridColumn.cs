// Stand-in for the control suite's grid column: which field of the row objects it shows, and whether and where.
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn
    {
        bool m_Visible;
        int m_VisibleIndex = -1;

        internal BaseView View { get; set; }

        public string FieldName { get; set; }
        public string Name { get; set; }

        public bool Visible
        {
            get { return m_Visible; }
            set
            {
                m_Visible = value;
                if (View != null)
                    View.Changed();
            }
        }

        public int VisibleIndex
        {
            get { return m_VisibleIndex; }
            set
            {
                m_VisibleIndex = value;
                if (View != null)
                    View.Changed();
            }
        }
    }
}

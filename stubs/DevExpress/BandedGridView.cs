// Stand-in for the control suite's banded grid view. The program names its namespace only; bands are not drawn
// and the view shows its columns as a GridView does.
namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridView : DevExpress.XtraGrid.Views.Grid.GridView
    {
    }
}

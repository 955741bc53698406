// Stand-in for the control suite's border style choice: Default draws a sunken border, Tube a single line.
namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        Tube
    }
}

// Stand-in for the control suite's skin manager. Skins are drawn by the suite's renderer, which is not
// here: the controls of this stand-in are drawn as standard Windows Forms controls, so there is nothing to enable.
namespace DevExpress.Skins
{
    public static class SkinManager
    {
        public static void EnableFormSkins()
        {
        }
    }
}

// Stand-in for the control suite's look-and-feel settings. Skins are drawn by the suite's renderer, which is not
// here (see SkinManager), so the chosen skin is not applied.
namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel
    {
        public static readonly UserLookAndFeel Default = new UserLookAndFeel();

        public void SetSkinStyle(string skinName)
        {
        }
    }
}

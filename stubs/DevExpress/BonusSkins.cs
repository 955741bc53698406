// Stand-in for the control suite's extra skin library. No skin is drawn (see SkinManager), so there is nothing to register.
namespace DevExpress.UserSkins
{
    public static class BonusSkins
    {
        public static void Register()
        {
        }
    }
}

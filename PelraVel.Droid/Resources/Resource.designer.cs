// Resource ids as aapt generates them for the resources under Resources/.
namespace PelraVel.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int SYLEROIcon = 0x7f020000;
            public const int SYLEROIconSquare = 0x7f020001;
            public const int SYLEROLogo = 0x7f020002;
            public const int user1 = 0x7f020003;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f0b0000;
            public const int Toolbar = 0x7f0b0001;
        }

        public partial class Style
        {
            public const int MainTheme = 0x7f0c0000;
        }
    }
}

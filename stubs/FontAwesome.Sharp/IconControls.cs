// Stand-in for the FontAwesome.Sharp icon library, which no package registry here serves.
// An icon font is a renderer: each control is the plain Windows Forms control it stands on
// (a button shows its text and raises Click) and keeps the icon properties that the screens set.
namespace FontAwesome.Sharp
{
    public enum IconChar
    {
        None, Add, ArrowDown91, ArrowRightFromBracket, ArrowRightToBracket, ArrowRotateLeft, ArrowsLeftRight, Backspace, Book, BuildingCircleCheck, CalendarCheck, CartShopping, CashRegister, ChartLine, ChartPie, CircleUser, CloudArrowUp, Display, GaugeHigh, Home, Industry, MagnifyingGlass, MoneyCheckDollar, Percent, Plus, Receipt, RightLeft, ScaleBalanced, ScrewdriverWrench, Search, Servicestack, Shuffle, SignInAlt, SignOutAlt, TabletScreenButton, Tags, University, UserTie
    }

    public enum IconFont { Auto }

    public class IconButton : Button
    {
        public IconChar IconChar { get; set; }
        public Color IconColor { get; set; }
        public int IconSize { get; set; }
        public IconFont IconFont { get; set; }
    }

    public class IconPictureBox : PictureBox
    {
        public IconChar IconChar { get; set; }
        public Color IconColor { get; set; }
        public int IconSize { get; set; }
    }
}

using System.Drawing;

namespace Velnerio.Configuration
{
    /// <summary>
    /// TelmeFen Blue Smoky Themes - Professional, Calm & Modern UI
    /// </summary>
    public static class TelmeFenTheme
    {
        // ========================================
        // PRIMARY COLOR PALETTE - TelmeFen Blue Smoky
        // ========================================

        // Neutral Colors
        public static readonly Color MediumGray = Color.FromArgb(123, 123, 123);        // #7B7B7B - Medium Gray
        public static readonly Color LightGray = Color.FromArgb(229, 231, 235);         // #E5E7EB - Borders & Light Gray
        public static readonly Color White = Color.FromArgb(255, 255, 255);             // #FFFFFF - Pure White

        /// <summary>
        /// Color is a struct, so each getter hands back its own value, and callers cannot alter the
        /// palette through it.
        /// </summary>
        public static Color GetPrimaryBlue()
        {
            return Color.FromArgb(92, 110, 126);  // #5C6E7E - Smokey Blue
        }

        public static Color GetPrimaryBlueLight()
        {
            return Color.FromArgb(107, 125, 139);  // #6B7D8B - Secondary Blue
        }
        public static Color GetPrimaryBlueDark()
        {
            return Color.FromArgb(75, 93, 109);    // Darker Blue for hover
        }

        public static Color GetPrimaryBlueUltraLight()
        {
            return Color.FromArgb(236, 240, 244);  // #ECF0F4 - Ultra Light Blue
        }

        public static Color GetDarkGray()
        {
            return Color.FromArgb(51, 51, 51);     // #333333 - Dark Gray / Black
        }

        public static Color GetSuccessGreen()
        {
            return Color.FromArgb(46, 213, 115);   // #2ED573 - Success/Positive
        }

        public static Color GetWarningAmber()
        {
            return Color.FromArgb(255, 159, 67);   // #FF9F43 - Warning/Alert
        }

        public static Color GetErrorRed()
        {
            return Color.FromArgb(255, 107, 107);  // #FF6B6B - Error/Negative
        }

        public static Color GetInfoCyan()
        {
            return Color.FromArgb(78, 172, 197);   // Cyan Info
        }

        public static Color GetGradientStart()
        {
            // These are the same numbers as GetPrimaryBlue, written out again rather than calling
            // it, so changing the primary blue leaves the gradient as it is.
            return Color.FromArgb(92, 110, 126);   // Start gradient
        }

        public static Color GetGradientEnd()
        {
            return Color.FromArgb(107, 125, 139);  // End gradient
        }

        // ========================================
        // JOURNAL-SPECIFIC COLORS
        // ========================================

        // Gray Section Colors
        public static Color GetGrayHeader() => Color.FromArgb(248, 250, 252);  // #F8FAFC - Gray header background
        /// <summary>
        /// The same numbers are repeated in the payment grid hover and dirty backgrounds; each must
        /// be edited separately.
        /// </summary>
        public static Color GetGrayBackground() => Color.FromArgb(240, 245, 250);  // #F0F5FA - Gray content background
        public static Color GetGrayBorder() => Color.FromArgb(203, 213, 225);  // #CBD5E1 - Gray borders

        // Blue Section Colors (using existing blue palette)
        public static Color GetBlueHeader() => GetPrimaryBlueUltraLight();     // #ECF0F4 - Blue header background
        /// <summary>
        /// These are the same numbers as GetPrimaryBlueUltraLight, but unlike GetBlueHeader it does
        /// not call it, so the header and background can drift apart.
        /// </summary>
        public static Color GetBlueBackground() => Color.FromArgb(236, 240, 244);  // #ECF0F4 - Blue content background
        public static Color GetBlueBorder() => GetPrimaryBlue();               // #5C6E7E - Primary blue borders

        // Additional utility colors for journal
        public static Color GetSecondaryText() => Color.FromArgb(107, 114, 128);  // #6B7280 - Secondary text for labels
        public static Color GetFocusBackground() => Color.FromArgb(232, 240, 254);  // #E8F0FE - Focus background for active states
        /// <summary>
        /// Alpha comes first in the four-argument form; the three-argument calls elsewhere always
        /// give an opaque colour.
        /// </summary>
        public static Color GetTransparent() => Color.FromArgb(0, 0, 0, 0);        // Transparent
        /// <summary>
        /// This returns the same ARGB value as the White field, and the two compare equal because
        /// neither is a named known colour.
        /// </summary>
        public static Color GetWhite() => Color.FromArgb(255, 255, 255);           // #FFFFFF - Pure white

        // Journal voucher status colors
        public static Color GetDebitAccent() => GetPrimaryBlue();              // #5C6E7E - Debit side accent color
        public static Color GetCreditAccent() => Color.FromArgb(16, 185, 129);     // #10B981 - Credit side accent color
        /// <summary>
        /// These are the same numbers as GetCreditAccent, written out separately, so recolouring
        /// credits does not change the balanced state.
        /// </summary>
        public static Color GetValidationGood() => Color.FromArgb(16, 185, 129);   // #10B981 - Balanced/valid state
        /// <summary>
        /// These repeat GetWarningAmber and GetErrorRed as literals, whereas the payment grid
        /// accents call those getters and follow any change to them.
        /// </summary>
        public static Color GetValidationWarning() => Color.FromArgb(255, 159, 67);  // #FF9F43 - Warning/imbalanced state
        public static Color GetValidationError() => Color.FromArgb(255, 107, 107);   // #FF6B6B - Error state

        // Payment Grid Column Header - Blue Background  
        public static Color GetPaymentGridColumnHeaderBackground() => GetPrimaryBlue();

        // Payment Grid Column Header - White Text
        public static Color GetPaymentGridColumnHeaderText() => White;

        // Payment Grid Selection Row - Blue Accent
        public static Color GetPaymentGridSelectionAccent() => GetPrimaryBlue();


        // Payment Grid Fully Paid Status - Green Accent
        public static Color GetPaymentGridAccentPaid() => GetSuccessGreen();

        // Payment Grid Partially Paid Status - Orange Accent
        public static Color GetPaymentGridAccentBalance() => GetWarningAmber();

        // Payment Grid Not Paid Status - Red Accent
        public static Color GetPaymentGridAccentDefault() => GetErrorRed();

        // Payment Grid General Hover
        public static Color GetPaymentGridHoverBackground() => Color.FromArgb(240, 245, 250);  // Light blue hover

        // Payment Grid Border
        public static Color GetPaymentGridBorder() => GetPrimaryBlue();

        // Payment Grid Dirty State
        public static Color GetPaymentGridDirtyBackground() => Color.FromArgb(240, 245, 250);  // Light blue
    }
}

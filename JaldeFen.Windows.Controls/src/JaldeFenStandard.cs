using System.Drawing;

namespace JaldeFen.Windows.Controls
{
    /// <summary>
    /// Generic Information defining how BRAVAFEN Desktop applications should look and feel like.
    /// </summary>
    public static class JaldeFenStandard
    {
        /// <summary>
        /// These Font and Brush objects are shared by every control and created once, so callers
        /// must not dispose them.
        /// </summary>
        private static Font _objDefaultFont = new Font("Verdana", 8);

        /// <summary>
        /// Default Font.
        /// </summary>
        public static Font DefaultFont
        {
            get { return JaldeFenStandard._objDefaultFont; }
        }

        private static Font _objSubTitleFont = new Font("Verdana", 11, FontStyle.Bold);

        /// <summary>
        /// SubTitle/GroupBox Font.
        /// </summary>
        public static Font SubTitleFont
        {
            get { return JaldeFenStandard._objSubTitleFont; }
        }

        private static Font _objTitleFont = new Font("Verdana", 14);

        /// <summary>
        /// Main Title Font.
        /// </summary>
        public static Font TitleFont
        {
            get { return JaldeFenStandard._objTitleFont; }
        }

        private static Color _objDefaultTextColor = Color.Black;

        /// <summary>
        /// Default Text Color.
        /// </summary>
        public static Color DefaultTextColor
        {
            get { return JaldeFenStandard._objDefaultTextColor; }
        }

        /// <summary>
        /// This uses the default text colour, which is declared above it and so is already set when
        /// the brush is created.
        /// </summary>
        private static Brush _objDefautBrush = new SolidBrush(_objDefaultTextColor);

        /// <summary>
        /// Default Brush.
        /// </summary>
        public static Brush DefaultBrush
        {
            get { return JaldeFenStandard._objDefautBrush; }
        }

        /// <summary>
        /// Horizontal Space used in borders.
        /// </summary>
        public static int HorizontalSpaceBorder
        {
            // These spacing values are in pixels and are meant to be used for layout on every
            // screen.
            get { return 15; }
        }

        /// <summary>
        /// Between Button Spacing.
        /// </summary>
        public static int VerticalButtonSpacing
        {
            get { return 10; }
        }

        /// <summary>
        /// Height of Regular Button.
        /// </summary>
        public static int HeightButton
        {
            get { return 18; }
        }

        /// <summary>
        /// Height of Button Area
        /// </summary>
        public static int HeightButtonArea
        {
            // This is the button height of 18 plus 10 above and 10 below, matching
            // VerticalButtonSpacing.
            get { return 38; }
        }

        /// <summary>
        /// Vertical Title Top Spacing.
        /// </summary>
        public static int VerticalTitleTopSpacing
        {
            get { return 15; }
        }

        /// <summary>
        /// Vertical Title Bottom Spacing.
        /// </summary>
        public static int VerticalTitleBottomSpacing
        {
            get { return 2; }
        }

        /// <summary>
        /// Rule Content Space.
        /// </summary>
        public static int RuleContentSpace
        {
            get { return 10; }
        }

        /// <summary>
        /// Group Content Margin.
        /// </summary>
        public static int GroupContentMargin
        {
            get { return 15; }
        }
    }
}

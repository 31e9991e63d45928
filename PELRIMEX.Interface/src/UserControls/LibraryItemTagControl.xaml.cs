/*
 * Draws a tag-shaped outline with a round hole and sizes the control to fit its label. When the
 * label's size or TagRightMargin changes, UpdateWidth sets Width from the label width, margins and
 * hole size. The control's own size-change handler then rebuilds the polygon points and resizes
 * and places the hole from ActualWidth and ActualHeight. UpdateWidth reads the hole width set by
 * the previous layout pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PELRIMEX.Interface.UserControls
{
    /// <summary>
    /// LibraryItemTagControl.xaml 的交互逻辑
    /// </summary>
    public partial class LibraryItemTagControl : UserControl
    {
        private const double CONST_D_CIRCLE_RADIUS_PROPORTION = 0.25;
        private const double CONST_D_RIGHT_X_LIMIT_WIDTH_PROPORTION = 0.12;
        private const double CONST_D_RIGHT_X_LIMIT_HEIGHT_PROPORTION = 0.3125;
        private const double CONST_D_RIGHT_Y_LIMIT = 0.03125; 
        private const int CONST_D_LABEL_RIGHT_MARGIN = 5; 

        public LibraryItemTagControl()
        {
            InitializeComponent();
            // Any change in the label's size, such as new text, recomputes the control's width.
            lblTag.SizeChanged += lblTag_SizeChanged;
        }

        private void lblTag_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (null == lblTag)
            {
                return;
            }

            UpdateWidth();
        }

        private void UpdateWidth()
        {
            // Sums the parts from left to right, e.g. label margin 10 + label 60 + TagRightMargin
            // 0 + 5 + hole 8 + hole margin 6 = 89.
            double dWidth = lblTag.Margin.Left + lblTag.ActualWidth + TagRightMargin + CONST_D_LABEL_RIGHT_MARGIN + shapeTagHole.Width + shapeTagHole.Margin.Right;
            // The width never drops below MinWidth.
            Width = Math.Max(dWidth, MinWidth);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (null == shapeTag)
            {
                return;
            }

            double dWidth = ActualWidth;
            double dHeight = ActualHeight;
            double dMidHeight = dHeight / 2;
            // The point's length is the smaller of 88% of the width and 0.3125 of the height, e.g.
            // width 100, height 32 gives min(88, 10) = 10, so dRightX is 90.
            double dRightXLimit = Math.Min(dWidth - dWidth * CONST_D_RIGHT_X_LIMIT_WIDTH_PROPORTION, dHeight * CONST_D_RIGHT_X_LIMIT_HEIGHT_PROPORTION);
            double dRightX = dWidth - dRightXLimit;
            // For height 32 this is 1, so the tip is a short vertical edge from y 15 to 17.
            double dRightDiff = Math.Max(dHeight * CONST_D_RIGHT_Y_LIMIT, 0);
            double dLeftYLimit = dMidHeight - dRightDiff;
            double dRightYLimit = dMidHeight + dRightDiff;

            // The six points run top-left, shoulder top, tip top, tip bottom, shoulder bottom,
            // bottom-left.
            shapeTag.Points.Clear();
            shapeTag.Points.Add(new Point(0, 0));
            shapeTag.Points.Add(new Point(dRightX, 0));
            shapeTag.Points.Add(new Point(dWidth, dLeftYLimit));
            shapeTag.Points.Add(new Point(dWidth, dRightYLimit));
            shapeTag.Points.Add(new Point(dRightX, dHeight));
            shapeTag.Points.Add(new Point(0, dHeight));

            double dCircleDiameter = dHeight * CONST_D_CIRCLE_RADIUS_PROPORTION;
            // The right margin is the point length minus half the diameter: 10 - 8/2 = 6 for the
            // example above.
            double dRightMargin = dWidth - dRightX - dCircleDiameter / 2;
            shapeTagHole.Width = dCircleDiameter;
            shapeTagHole.Height = dCircleDiameter;
            shapeTagHole.Margin = new Thickness(0, 0, dRightMargin, 0);
        }

        public string TagName
        {
            get { return (string)GetValue(TagNameProperty); }
            set { SetValue(TagNameProperty, value); }
        }

        public static DependencyProperty TagNameProperty
            = DependencyProperty.Register("TagName", typeof(string), typeof(LibraryItemTagControl));

        private static void OnTagRightMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LibraryItemTagControl control = d as LibraryItemTagControl;
            if (null != control)
            {
                control.UpdateWidth();
            }
        }

        private static object CoerceTagRightMargin(DependencyObject d, object value)
        {
            // Values pass through unchanged.
            return value;
        }

        public int TagRightMargin
        {
            get { return (int)GetValue(TagRightMarginProperty); }
            set { SetValue(TagRightMarginProperty, value); }
        }

        /// <summary>
        /// The change callback recomputes Width, and AffectsMeasure triggers a new measure pass.
        /// </summary>
        public static DependencyProperty TagRightMarginProperty
            = DependencyProperty.Register("TagRightMargin",
                                          typeof(int),
                                          typeof(LibraryItemTagControl),
                                          new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure, OnTagRightMarginChanged, CoerceTagRightMargin));
    }
}

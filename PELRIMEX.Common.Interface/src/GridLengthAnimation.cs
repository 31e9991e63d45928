/*
 * Animates a GridLength, such as a grid row or column size, from the From value to the To value,
 * always producing star-sized lengths.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace PELRIMEX.Common.Interface
{
    public class GridLengthAnimation : AnimationTimeline
    {
        public static readonly DependencyProperty FromProperty;
        public static readonly DependencyProperty ToProperty;

        static GridLengthAnimation()
        {
            FromProperty = DependencyProperty.Register("From", typeof(GridLength), 
                typeof(GridLengthAnimation));

            ToProperty = DependencyProperty.Register("To", typeof(GridLength), 
                typeof(GridLengthAnimation));
        }

        public override Type TargetPropertyType
        {
            get
            {
                return typeof(GridLength);
            }
        }

        /// <summary>
        /// WPF calls this to create the new instance when it clones the animation.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }

        public GridLength From
        {
            get
            {
                return (GridLength)GetValue(FromProperty);
            }
            set
            {
                SetValue(FromProperty, value);
            }
        }

        public GridLength To
        {
            get
            {
                return (GridLength)GetValue(ToProperty);
            }
            set
            {
                SetValue(ToProperty, value);
            }
        }

        /// <summary>
        /// Interpolates linearly by clock progress, ignoring the default origin and destination
        /// values and the unit types of From and To. Both branches give the same value: From 1, To
        /// 3 at progress 0.25 gives 1.5, and From 3, To 1 at 0.25 gives 0.75 × 2 + 1 = 2.5.
        /// </summary>
        public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
        {
            double dFrom, dTo;

            GridLength objFrom = (GridLength)GetValue(FromProperty);
            dFrom = objFrom.Value;
            dTo = ((GridLength)GetValue(ToProperty)).Value;

            if (dFrom > dTo)
            {
                return new GridLength((1 - animationClock.CurrentProgress.Value) * (dFrom - dTo) + dTo, GridUnitType.Star);
            }
            else
            {
                return new GridLength(animationClock.CurrentProgress.Value * (dTo - dFrom) + dFrom, GridUnitType.Star);
            }
        }
    }
}

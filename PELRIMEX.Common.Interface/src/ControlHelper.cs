using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PELRIMEX.Common.Interface
{
    public static class ControlHelper
    {
        /// <summary>
        /// Lets the dispatcher of this thread run everything queued (painting included) before
        /// the caller goes on.
        /// </summary>
        public static void DoEvents()
        {
            DispatcherFrame objFrame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => objFrame.Continue = false));
            Dispatcher.PushFrame(objFrame);
        }

        /// <summary>
        /// The element itself or its nearest parent of type T in the visual tree (the logical
        /// tree where an element has no visual parent, as for text runs and popups' content).
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject objElement) where T : DependencyObject
        {
            while (objElement != null && !(objElement is T))
            {
                DependencyObject objParent = objElement is Visual || objElement is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(objElement) : null;
                objElement = objParent ?? LogicalTreeHelper.GetParent(objElement);
            }
            return (T)objElement;
        }

        /// <summary>
        /// The element itself or its nearest parent of type T in the logical tree.
        /// </summary>
        public static T FindLogicalAncestor<T>(DependencyObject objElement) where T : DependencyObject
        {
            while (objElement != null && !(objElement is T))
            {
                objElement = LogicalTreeHelper.GetParent(objElement);
            }
            return (T)objElement;
        }

        public static T FindVisualChild<T>(DependencyObject objParent) where T : DependencyObject
        {
            return FindVisualChild<T>(objParent, null);
        }

        /// <summary>
        /// The first element of type T (with that name, when one is given) below the parent,
        /// depth first.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject objParent, string sName) where T : DependencyObject
        {
            int iCount = objParent == null ? 0 : VisualTreeHelper.GetChildrenCount(objParent);
            for (int i = 0; i < iCount; i++)
            {
                DependencyObject objChild = VisualTreeHelper.GetChild(objParent, i);
                if (objChild is T && (sName == null || (objChild is FrameworkElement && ((FrameworkElement)objChild).Name == sName)))
                    return (T)objChild;
                T objFound = FindVisualChild<T>(objChild, sName);
                if (objFound != null)
                    return objFound;
            }
            return null;
        }

        public static bool IsInDesignMode(DependencyObject objElement)
        {
            return DesignerProperties.GetIsInDesignMode(objElement);
        }

        /// <summary>
        /// Makes the animation ease out over its duration: from dFrom (NaN: where the property
        /// stands) to dTo (NaN: the value its last key frame holds).
        /// </summary>
        public static void SetEaseOutValues(DoubleAnimationUsingKeyFrames objAnimation, double dFrom, double dTo)
        {
            if (objAnimation == null)
                return;
            double dLast = objAnimation.KeyFrames.Count > 0 ? objAnimation.KeyFrames[objAnimation.KeyFrames.Count - 1].Value : double.NaN;
            KeyTime objEnd = objAnimation.Duration.HasTimeSpan ? KeyTime.FromTimeSpan(objAnimation.Duration.TimeSpan) : KeyTime.FromPercent(1);
            objAnimation.KeyFrames.Clear();
            if (!double.IsNaN(dFrom))
                objAnimation.KeyFrames.Add(new DiscreteDoubleKeyFrame(dFrom, KeyTime.FromTimeSpan(TimeSpan.Zero)));
            double dEnd = double.IsNaN(dTo) ? dLast : dTo;
            if (!double.IsNaN(dEnd))
                objAnimation.KeyFrames.Add(new EasingDoubleKeyFrame(dEnd, objEnd, new CubicEase { EasingMode = EasingMode.EaseOut }));
        }
    }
}

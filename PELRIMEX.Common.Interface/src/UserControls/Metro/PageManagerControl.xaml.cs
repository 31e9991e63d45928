/*
 * Shows pages side by side inside pnlContent, with child 0 as the home page, and switches between
 * them by animating pnlContent's left margin to a negative multiple of the control's ActualWidth.
 * Pages are added wrapped in named ContentControls. Forward, backward and home navigation each
 * fill one storyboard from Resources with eased key frames and start it, but refuse to start while
 * any of the three storyboards is flagged as running. When a storyboard completes, its
 * story_*_Completed handler raises the matching event, and the control's own handlers then cut the
 * pages to the right of the visible one. Cut pages go into a cache, created with a size of 10 and
 * keyed by page name, which GetFromHistory reads and DoAddPage clears for a key that is added
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Core.DAO.XmlDAO;

namespace PELRIMEX.Common.Interface.UserControls.Metro
{
    public partial class PageManagerControl : UserControl
    {
        /// <summary>
        /// Attached Thickness property with a default of zero on all sides; the PageMargin instance
        /// property reads and writes it on this control.
        /// </summary>
        public static readonly DependencyProperty PageMarginProperty = DependencyProperty.RegisterAttached("PageMargin", typeof(Thickness), typeof(PageManagerControl), new FrameworkPropertyMetadata(new Thickness(0)));
        /// <summary>
        /// Raised by story_NavigatingBackward_Completed; the constructor subscribes the pruning
        /// handler first.
        /// </summary>
        public event EventHandler NavigatingBackwardFinished;
        public event EventHandler NavigatingHomeFinished;
        public event EventHandler NavigatingForwardFinished;

        /// <summary>
        /// Storyboards are looked up once by resource key, and their first child is reused and
        /// rewritten on every navigation.
        /// </summary>
        private Storyboard _objForwardStory;
        private Storyboard _objBackwardStory;
        private Storyboard _objBackHomeStory;

        public PageManagerControl()
        {
            InitializeComponent();
            _objForwardStory = Resources["storyForward"] as Storyboard;
            _objBackwardStory = Resources["storyBackward"] as Storyboard;
            _objBackHomeStory = Resources["storyBackHome"] as Storyboard;

            // Subscribing the control's own handlers here means each event always has at least one
            // handler, so the story_*_Completed methods can invoke the delegates without a null
            // check.
            NavigatingForwardFinished += PageManagerControl_NavigatingForwardFinished;
            NavigatingBackwardFinished += PageManagerControl_NavigatingBackwardFinished;
            NavigatingHomeFinished += PageManagerControl_NavigatingHomeFinished;

            // The field initializer for _mapElementByID has already run before the constructor
            // body, so the cache exists at this point.
            _mapElementByID.EnableCaching();
        }

        public static Thickness GetPageMargin(DependencyObject d)
        {
            return (Thickness) d.GetValue(PageMarginProperty);
        }

        public static void SetPageMargin(DependencyObject d, Thickness value)
        {
            d.SetValue(PageMarginProperty, value);
        }

        public Thickness PageMargin
        {
            get { return GetPageMargin(this); }
            set { SetPageMargin(this, value); }
        }

        /// <summary>
        /// Last 10 pages are cached in the RAM for quick retrieval.
        /// </summary>
        private CacheManager<string, FrameworkElement> _mapElementByID = new CacheManager<string, FrameworkElement>(10);

        /// <summary>
        /// True when only the home page remains.
        /// </summary>
        public bool IsHome
        {
            get { return pnlContent.Children.Count == 1; }
        }

        public FrameworkElement GetCurrentPage()
        {
            // Returns the last child's content. This is the visible page once a backward or home
            // slide has pruned later children. After AddPage without navigation, it is the newly
            // added page that is not yet shown.
            return (pnlContent.Children[pnlContent.Children.Count - 1] as ContentControl).Content as FrameworkElement;
        }

        public string GetCurrentKey()
        {
            return (pnlContent.Children[pnlContent.Children.Count - 1] as ContentControl).Name;
        }

        

        /// <summary>
        /// Only pages cut from the panel by a finished backward or home slide are put in the cache,
        /// so a live page is not found here by its key.
        /// </summary>
        public FrameworkElement GetFromHistory(string sKey)
        {
            return _mapElementByID.GetItem(sKey);
        }

        private void AddToMap(string sKey, FrameworkElement objElement)
        {
            _mapElementByID.Update(sKey, objElement);
        }

        private void RemoveFromMap(string sKey)
        {
            _mapElementByID.Remove(sKey);
        }

        private bool ContainsOnMap(string sKey)
        {
            return _mapElementByID.Contains(sKey);
        }

        public void AddPage(string sKey, FrameworkElement objElement)
        {
            var dWidth = ActualWidth;
            // Right edge of the visible area in strip coordinates; for example, margin -1600 and
            // width 800 give 2400.
            var dMargin = Math.Abs(pnlContent.Margin.Left) + dWidth;

            // Adds only when the last page is the one shown: with 3 pages of width 800, 2400
            // equals 3 * 800. Otherwise the call does nothing. The comparison is exact, so it
            // fails while a slide is partway through.
            if (dMargin == pnlContent.Children.Count * dWidth)
            {
                DoAddPage(sKey, objElement);
            }
        }

        /// <summary>
        /// Adds the page unconditionally, then slides to the last child, which is the page just
        /// added.
        /// </summary>
        public void AddPageAndNavigate(string sKey, FrameworkElement objElement)
        {
            DoAddPage(sKey, objElement);
            NavigateForward();
        }

        private void DoAddPage(string sKey, FrameworkElement objElement)
        {
            if (ContainsOnMap(sKey))
            {
                //Page cannot exist twice.
                RemoveFromMap(sKey);
            }

            // The key becomes the wrapper's Name, which GetCurrentKey and the pruning handlers
            // read back as the cache key.
            var objCC = new ContentControl();
            objCC.Content = objElement;
            objCC.Name = sKey;

            pnlContent.Children.Add(objCC);


        }

        /// <summary>
        /// Each Do* method clears its storyboard's IsCompleted flag before starting, so navigation
        /// is blocked while any of those flags stays false.
        /// </summary>
        private bool AreAllAnimationsCompleted()
        {
            return (bool) _objForwardStory.GetValue(StoryboardCompleted.IsCompletedProperty)
                   &&
                   (bool) _objBackwardStory.GetValue(StoryboardCompleted.IsCompletedProperty)
                   &&
                   (bool) _objBackHomeStory.GetValue(StoryboardCompleted.IsCompletedProperty)
                ;
        }


        #region Animation Methods

        public void NavigateForward()
        {
            DoNavigateForward();
        }

        public void NavigateBackward()
        {
            DoNavigateBackward();
        }

        public void NavigateHome()
        {
            DoNavigateHome();
        }

        /// <summary>
        /// Target margin is minus (page count - 1) times the width, so this always jumps to the
        /// last page, even if several pages were added at once.
        /// </summary>
        public void DoNavigateForward()
        {
            var dWidth = ActualWidth;

            if (!AreAllAnimationsCompleted()) return;

            // Marks this storyboard as running before it starts, which blocks further navigation
            // calls.
            _objForwardStory.SetValue(StoryboardCompleted.IsCompletedProperty, false);
            _objForwardStory.SetValue(StoryboardCompleted.TrackIsCompletedProperty, true);

            var objNavigateAnimation = _objForwardStory.Children[0] as ThicknessAnimationUsingKeyFrames;
            Storyboard.SetTarget(objNavigateAnimation, pnlContent);
            Storyboard.SetTargetProperty(objNavigateAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            // For example, 3 pages with width 800 give dTo 1600, which becomes a target margin of
            // -1600.
            var dTo = (pnlContent.Children.Count - 1)*dWidth;
            var dFromValueSource = pnlContent.Margin.Left;

            var dToValue = dTo*-1;
            var dFromValue = dFromValueSource;

            SetEaseOutValues(objNavigateAnimation, dFromValue, dToValue);

            BeginStoryboard(_objForwardStory);
        }

        /// <summary>
        /// Replaces the animation's key frames with about 100 discrete steps along an ease-out
        /// curve from dFrom to dTo, applied to the left margin only.
        /// </summary>
        static private void SetEaseOutValues(ThicknessAnimationUsingKeyFrames objNavigateAnimation, double dFrom, double dTo)
        {
            const int iPoints = 100;

            // Step length is one hundredth of the total time, taken from the Duration if one is
            // set, or otherwise from the last existing key frame's time, which wins over the
            // Duration. With no key frames and no Duration, each step is 15 ms, for 1500 ms in
            // all.
            var dDurationMs = 15.0;
            if (objNavigateAnimation.Duration.HasTimeSpan)
            {
                dDurationMs = objNavigateAnimation.Duration.TimeSpan.TotalMilliseconds/iPoints;
            }

            DiscreteThicknessKeyFrame objFirstKeyFrame = null;
            DiscreteThicknessKeyFrame objLastKeyFrame = null;

            if (objNavigateAnimation.KeyFrames.Count > 0)
            {
                objFirstKeyFrame = objNavigateAnimation.KeyFrames[0] as DiscreteThicknessKeyFrame;
                objLastKeyFrame = objNavigateAnimation.KeyFrames[objNavigateAnimation.KeyFrames.Count - 1] as DiscreteThicknessKeyFrame;
                dDurationMs = objLastKeyFrame.KeyTime.TimeSpan.TotalMilliseconds/iPoints;
            }
            else
            {
                // With no existing frames, new ones are made, and the last frame is put at the
                // full computed time.
                objFirstKeyFrame = new DiscreteThicknessKeyFrame();
                objLastKeyFrame = new DiscreteThicknessKeyFrame();
                objLastKeyFrame.KeyTime = TimeSpan.FromMilliseconds(dDurationMs*iPoints);
            }


            objFirstKeyFrame.Value = new Thickness(dFrom, 0, 0, 0);
            objLastKeyFrame.Value = new Thickness(dTo, 0, 0, 0);

            objNavigateAnimation.KeyFrames.Clear();
            objNavigateAnimation.KeyFrames.Add(objFirstKeyFrame);

            // The loop covers times 1 to 99 steps; the first and last frames hold the exact end
            // values.
            var dDiff = dTo - dFrom;
            var dCurTime = 0.0;
            var dX = 1/(double) iPoints;
            var dU = 0.0;
            var dLastDiff = 0.0;
            for (var i = 0; i < (iPoints - 1); i++)
            {
                dCurTime += dDurationMs;
                dU += dX;
                // Ease-out curve running from 0 at u=0 to 1 at u=1. At u=0.1 it is about 0.55, and
                // at u=0.5 about 0.98, so most of the distance is covered early. For 0 to -800,
                // the first step lands near -61.5.
                var dQ = (Math.Exp(-8*dU) - 1)/(Math.Exp(-8) - 1);
                var dCurValue = (dFrom + dQ*dDiff);

                var dRoundedValue = Math.Round(dCurValue, 1);
                // A frame is added only when the value, rounded to one decimal, differs from the
                // last added value, which starts at 0. Late steps that barely move, and values
                // that round to 0, are skipped.
                if (Math.Round(dRoundedValue, 1) != Math.Round(dLastDiff, 1))
                {
                    dLastDiff = dCurValue;

                    var objKeyFrame = new DiscreteThicknessKeyFrame(new Thickness(dLastDiff, 0, 0, 0));
                    objKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(dCurTime));

                    objNavigateAnimation.KeyFrames.Add(objKeyFrame);
                }

               
            }
            // Always ends on the exact target value, whatever steps were skipped.
            objNavigateAnimation.KeyFrames.Add(objLastKeyFrame);
        }

        public void DoNavigateBackward()
        {
            // A zero margin means the home page is shown, so there is nothing to go back to.
            if (pnlContent.Margin.Left == 0) return;

            var dWidth = ActualWidth;

            if (!AreAllAnimationsCompleted()) return;

            _objBackwardStory.SetValue(StoryboardCompleted.IsCompletedProperty, false);
            _objBackwardStory.SetValue(StoryboardCompleted.TrackIsCompletedProperty, true);

            var objNavigateAnimation = _objBackwardStory.Children[0] as ThicknessAnimationUsingKeyFrames;
            Storyboard.SetTarget(objNavigateAnimation, pnlContent);
            Storyboard.SetTargetProperty(objNavigateAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            var dFrom = pnlContent.Margin.Left;
            // Slides one page width to the right, for example from -1600 to -800.
            var dTo = (pnlContent.Margin.Left + dWidth);

            SetEaseOutValues(objNavigateAnimation, dFrom, dTo);

            BeginStoryboard(_objBackwardStory);
        }

        public void DoNavigateHome()
        {
            // Already home, so there is no slide and the home-finished pruning does not run.
            if (pnlContent.Margin.Left == 0) return;
            var dWidth = ActualWidth;

            if (!AreAllAnimationsCompleted()) return;

            _objBackHomeStory.SetValue(StoryboardCompleted.IsCompletedProperty, false);
            _objBackHomeStory.SetValue(StoryboardCompleted.TrackIsCompletedProperty, true);

            var objNavigateAnimation = _objBackHomeStory.Children[0] as ThicknessAnimationUsingKeyFrames;
            Storyboard.SetTarget(objNavigateAnimation, pnlContent);
            Storyboard.SetTargetProperty(objNavigateAnimation, new PropertyPath(FrameworkElement.MarginProperty));

            var dFrom = pnlContent.Margin.Left;
            var dTo = 0;

            SetEaseOutValues(objNavigateAnimation, dFrom, dTo);

            BeginStoryboard(_objBackHomeStory);
        }
        #endregion

        #region EventHandlers

        private void PageManagerControl_NavigatingForwardFinished(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Remove all Controls
        /// </summary>
        private void PageManagerControl_NavigatingHomeFinished(object sender, EventArgs e)
        {
            // Caches every page after home, then removes them all, leaving only child 0.
            if (pnlContent.Children.Count > 1)
            {
                for (int i = 1; i < pnlContent.Children.Count; i++)
                {
                    var objCtrl = pnlContent.Children[i] as ContentControl;
                    AddToMap(objCtrl.Name, objCtrl.Content as FrameworkElement);
                }
                pnlContent.Children.RemoveRange(1, pnlContent.Children.Count - 1);
            }
        }

        /// <summary>
        /// Remove currently visible Control
        /// </summary>
        private void PageManagerControl_NavigatingBackwardFinished(object sender, EventArgs e)
        {
            if (pnlContent.Children.Count > 1)
            {
                // Index just past the visible page. For margin -800 and width 800, this is 1 + 1 =
                // 2. Rounding absorbs a margin that is slightly off a whole page.
                var iFirstRemoved = (int) Math.Round(Math.Abs(pnlContent.Margin.Left)/ActualWidth) + 1;
                for (int i = iFirstRemoved; i < pnlContent.Children.Count; i++)
                {
                    var objLastCtrl = pnlContent.Children[i] as ContentControl;
                    AddToMap(objLastCtrl.Name, objLastCtrl.Content as FrameworkElement);
                }
                // Only pages to the right of the visible one are removed, so the visible page
                // becomes the last child again.
                pnlContent.Children.RemoveRange(iFirstRemoved, pnlContent.Children.Count - iFirstRemoved);
            }
        }

        /// <summary>
        /// Handler for the forward storyboard's completion; it only forwards the storyboard as
        /// sender to the event.
        /// </summary>
        private void story_NavigatingForward_Completed(object sender, EventArgs e)
        {
            NavigatingForwardFinished(sender, e);
        }

        private void story_NavigatingBackward_Completed(object sender, EventArgs e)
        {
            NavigatingBackwardFinished(sender, e);
        }

        private void story_NavigatingHome_Completed(object sender, EventArgs e)
        {
            NavigatingHomeFinished(sender, e);
        }
        #endregion
    }
}

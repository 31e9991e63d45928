using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace PELRIMEX.Common.Interface.UserControls.Metro
{
    public partial class ProgressRing
    {
        #region Member Variables

        /// <summary>
        /// Spacing between neighbouring dots: a tenth of a full turn, so nine dots cover nine of
        /// ten positions and leave one gap.
        /// </summary>
        private const double STEP = Math.PI / 5;

        private readonly DispatcherTimer _objAnimationTimer;
        #endregion

        #region Constructors

        public ProgressRing()
        {
            InitializeComponent();

            // ContextIdle makes ticks run only after pending layout and input work, so the spin
            // yields to real work on the same dispatcher.
            _objAnimationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, Dispatcher)
            {
                Interval = new TimeSpan(0, 0, 0, 0, 100),
                IsEnabled = false
            };
        }

        #endregion

        #region Methods

        /// <summary>
        ///   Starts the rotation animation.
        /// </summary>
        private void Start()
        {
            if (!_objAnimationTimer.IsEnabled)
            {
                // Tick is subscribed here and removed in Stop, so the handler is attached only
                // while the timer runs; the IsEnabled check keeps repeated Start calls from
                // attaching it twice.
                _objAnimationTimer.IsEnabled = true;
                _objAnimationTimer.Tick += HandleAnimationTick;
                _objAnimationTimer.Start();
            }
        }

        /// <summary>
        ///   Stops the rotation animation.
        /// </summary>
        private void Stop()
        {
            if (_objAnimationTimer.IsEnabled)
            {
                _objAnimationTimer.Stop();
                _objAnimationTimer.IsEnabled = false;
                _objAnimationTimer.Tick -= HandleAnimationTick;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        ///   Handles the animation timer's tick event. Updates the
        ///   current angle of the spinner control.
        /// </summary>
        /// <param name = "sender">The source of the event.</param>
        /// <param name = "e">The arguments for the event.</param>
        private void HandleAnimationTick(object sender, EventArgs e)
        {
            // Each tick turns the ring by 36 degrees, one dot spacing, so the ring steps one
            // position every 100 ms and wraps at 360.
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36) % 360;
        }

        /// <summary>
        ///   Handles the SpinnerControl's Loaded Event
        /// </summary>
        /// <param name = "sender">The source of the event.</param>
        /// <param name = "e">The <see cref = "RoutedEventArgs" /> instance containing the event data.</param>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The canvas is six dots wide and high, for example 48 x 48 with the default 8 x 8
            // dot.
            objCanvas.Width = DotWidth*6;
            objCanvas.Height = DotHeight*6;

            // Centre offset of the ring inside the canvas; with an 8 wide dot this is 20.
            var dBaseWidth = DotWidth*2.5;
            var dBaseHeight = DotHeight*2.5;

            // The diameter is the largest of the base offset, a positive MinWidth and the explicit
            // Width; a NaN Width fails the comparison and is ignored.
            var dMinWidth = dBaseWidth;
            if (MinWidth > 0)
            {
                dMinWidth = MinWidth;
            }
            if (Width > dMinWidth)
            {
                dMinWidth = Width;
            }

            var dMinHeight = dBaseHeight;
            if (MinHeight > 0)
            {
                dMinHeight = MinHeight;
            }
            if (Height > dMinHeight)
            {
                dMinHeight = Height;
            }

            

            // Halved to turn the diameter into the radius used by SetPosition.
            dMinWidth = (dMinWidth/2);
            dMinHeight = (dMinHeight/2);

            // Dot positions are computed only on Loaded, so later changes to DotWidth, DotHeight,
            // Width or Height do not move the dots until the control is loaded again.
            SetPosition(C0, Math.PI, 0, STEP, dBaseWidth, dBaseHeight, dMinWidth, dMinHeight);
            SetPosition(C1, Math.PI, 1, STEP, dBaseWidth, dBaseHeight, dMinWidth, dMinHeight);
            SetPosition(C2, Math.PI, 2, STEP, dBaseWidth, dBaseHeight, dMinWidth, dMinHeight);
            SetPosition(C3, Math.PI, 3, STEP, dBaseWidth, dBaseHeight, dMinWidth, dMinHeight);
            SetPosition(C4, Math.PI, 4, STEP, dBaseWidth, dBaseHeight, dMinWidth, dMinHeight);
            SetPosition(C5, Math.PI, 5, STEP, dBaseWidth, dBaseHeight, dMinWidth, dMinHeight);
            SetPosition(C6, Math.PI, 6, STEP, dBaseWidth, dBaseHeight, dMinWidth, dMinHeight);
            SetPosition(C7, Math.PI, 7, STEP, dBaseWidth, dBaseHeight, dMinWidth, dMinHeight);
            SetPosition(C8, Math.PI, 8, STEP, dBaseWidth, dBaseHeight, dMinWidth, dMinHeight);
        }

        private void SetPosition(System.Windows.Shapes.Ellipse ellipse, double offset, double posOffSet, double step, double dBaseWidthOffset, double dBaseHeightOffset, double dBaseWidth, double dBaseHeight)
        {
            // Starting at pi puts the first dot at the top (sin 0, cos -1); each following dot
            // moves one step round. With default 8 x 8 dots and no size set, C0 lands at Left 20,
            // Top 10.
            ellipse.SetValue(Canvas.LeftProperty, dBaseWidthOffset + (Math.Sin(offset + (posOffSet*step))*dBaseWidth));
            ellipse.SetValue(Canvas.TopProperty, dBaseHeightOffset + (Math.Cos(offset + (posOffSet*step))*dBaseHeight));
        }

        /// <summary>
        ///   Handles the SpinnerControl's Unloaded Event
        /// </summary>
        /// <param name = "sender">The source of the event.</param>
        /// <param name = "e">The <see cref = "RoutedEventArgs" /> instance containing the event data.</param>
        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            // Stops the timer when the control leaves the tree so the dispatcher does not keep
            // ticking for a control that is not shown.
            Stop();
        }

        /// <summary>
        ///   Handles the SpinnerControl's IsVisibleChanged Event.
        /// </summary>
        /// <param name = "sender">The source of the event.</param>
        /// <param name = "e">The <see cref = "System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var bIsVisible = (bool) e.NewValue;

            if (bIsVisible)
            {
                // Animation runs only while visible; hiding or collapsing the control stops it.
                Start();
            }
            else
            {
                Stop();
            }
        }

        #endregion

        #region DotBrush

        public static Brush GetDotBrush(DependencyObject d)
        {
            return (Brush) d.GetValue(DotBrushProperty);
        }

        public static void SetDotBrush(DependencyObject d, Brush value)
        {
            d.SetValue(DotBrushProperty, value);
        }

        /// <summary>
        ///   Of the Brush
        /// </summary>
        public Brush DotBrush
        {
            get { return GetDotBrush(this); }
            set { SetDotBrush(this, value); }
        }

        /// <summary>
        ///   Of the Brush Dependency registration
        /// </summary>
        public static readonly DependencyProperty DotBrushProperty = DependencyProperty.Register("DotBrush", typeof (Brush), typeof (ProgressRing), new PropertyMetadata(Brushes.Black));

        #endregion

        #region DotWidth

        public static double GetDotWidth(DependencyObject d)
        {
            return (double) d.GetValue(DotWidthProperty);
        }

        public static void SetDotWidth(DependencyObject d, double value)
        {
            d.SetValue(DotWidthProperty, value);
        }

        /// <summary>
        ///   Of the Width component of a Spinner Dot
        /// </summary>
        public double DotWidth
        {
            get { return GetDotWidth(this); }
            set { SetDotWidth(this, value); }
        }

        /// <summary>
        ///   Of the Width component of a Spinner Dot Dependency registration
        /// </summary>
        public static readonly DependencyProperty DotWidthProperty = DependencyProperty.Register("DotWidth", typeof (double), typeof (ProgressRing), new PropertyMetadata(8.0));

        #endregion

        #region DotHeight
        public static double GetDotHeight(DependencyObject d)
        {
            return (double) d.GetValue(DotHeightProperty);
        }

        public static void SetDotHeight(DependencyObject d, double value)
        {
            d.SetValue(DotHeightProperty, value);
        }
  
        /// <summary>
        ///   Of the Height component of a Spinner Dot
        /// </summary>
        public double DotHeight
        {
            get { return GetDotHeight(this); }
            set { SetDotHeight(this, value); }
        }

        /// <summary>
        ///   Of the Height component of a Spinner Dot Dependency registration
        /// </summary>
        public static readonly DependencyProperty DotHeightProperty = DependencyProperty.Register("DotHeight", typeof (double), typeof (ProgressRing), new PropertyMetadata(8.0));

        #endregion
    }
}

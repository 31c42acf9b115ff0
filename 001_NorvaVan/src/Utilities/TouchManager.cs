/*
 * Turns raw touch points into gestures. TouchDown(Point) records the start point and resets state.
 * TouchMove compares the current point with the start to detect a horizontal drag or, when
 * useAccelerationInertia is set, a vertical swipe, and TouchUp treats short stationary touches as
 * taps. Tap and DragStarted are raised with the control last passed to TouchDown(Control) as
 * sender. A swipe starts a 10 ms DispatcherTimer that scrolls scrollViewer by the finger's
 * movement, and after release by a decaying momentum, until that momentum is zero.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Reflection;

using log4net;
using NorvaVan.Utilities;

namespace NorvaVan.Utilities
{
    public class TouchManager
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public event EventHandler Tap;
        public event EventHandler LongPress;
        public event EventHandler ScrollUp;
        public event EventHandler ScrollDown;
        public event EventHandler DragStarted;
        public ScrollViewer scrollViewer { get; set; }

        private Vector Momentum { get; set; }
        private DateTime downTS;
        private DateTime upTS;
        private TimeSpan touchTime;

        private Point startingPoint;
        private Point endPoint;
        private Point currentPoint;
        private Point lastScrollPoint;
        private Point olderScrollPoint;

        private Control currentControl;

        private const double SCROLL_POLLING_INTERVAL = 10.0; // 10 ms

        private DispatcherTimer scrollTimer;

        /// <summary>
        /// Each momentum tick multiplies by 1 - friction / 4, which is 0.9 with the default 0.4, so
        /// a momentum of 20 px goes to 18, then 16.2, then 14.58.
        /// </summary>
        private double friction = DEFAULT_FRICTION;
        private const double DEFAULT_FRICTION = 0.4;
        private const double MINIMUM_FRICTION = 0;
        private const double MAXIMUM_FRICTION = 1;
        /// <summary>
        /// Delta from lastScrollPoint to the latest touch point. TouchMove and each scrolling timer
        /// tick both update lastScrollPoint.
        /// </summary>
        private Vector Velocity
        {
            get
            {
                return new Vector(this.currentPoint.X - this.lastScrollPoint.X,
                                  this.currentPoint.Y - this.lastScrollPoint.Y);
            }
        }
        public bool ScrollInProgress()
        {
           return isScrolling; 
        }

        /// <summary>
        /// Creates and starts a timer only when none exists, so repeated swipe moves share one
        /// timer; CancelScroll nulls it so the next swipe gets a fresh one.
        /// </summary>
        protected void DoScroll()
        {
            if (this.scrollTimer == null)
            {
                this.scrollTimer = new DispatcherTimer();
                this.scrollTimer.Tick += new EventHandler(this.ScrollEventHandler);
                this.scrollTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)SCROLL_POLLING_INTERVAL);
                this.scrollTimer.Start();
            }
        }

        /// <summary>
        /// Acts only while scrolling. Moving the velocity into Momentum and clearing isScrolling
        /// switches the timer handler to its momentum branch.
        /// </summary>
        private void StartMomentum(Vector FinalVelocity)
        {
            if (this.isScrolling)
            {
                this.Momentum = FinalVelocity;
                this.isScrolling = false;
                this.isTouchDown = false;
            }
        }

        private Vector LastVelocity
        {
            get
            {
                return new Vector(this.lastScrollPoint.X - this.olderScrollPoint.X,
                                  this.lastScrollPoint.Y - this.olderScrollPoint.Y);
            }
        }
        private void ScrollScreen(Vector velocity)
        {
            // Moving the finger down (positive Y) lowers the offset, clamped at 0: offset 100 with
            // velocity.Y 30 gives 70, and velocity.Y 150 gives 0.
            double newOffset = Math.Max(0, this.scrollViewer.VerticalOffset - velocity.Y);
            this.scrollViewer.ScrollToVerticalOffset(newOffset);
        }

        private void ScrollEventHandler(object sender, EventArgs e)
        {
            if (this.isScrolling == true)
            {
                // Transforming the viewer to itself yields (0,0), so r is the viewer's render area
                // in its own coordinates.
                Point scrollPos = this.scrollViewer.TransformToVisual(this.scrollViewer).Transform(new Point(0, 0));
                Rect r = new Rect(scrollPos, this.scrollViewer.RenderSize);

                if (r.Contains(this.currentPoint))
                {
                    ScrollScreen(LastVelocity);
                }
                // Once the finger lifts mid-scroll, the latest delta becomes the momentum.
                if (!this.isTouchDown)
                {
                    this.StartMomentum(this.Velocity);
                }

                // Shifting the samples keeps LastVelocity equal to the movement between the last
                // two ticks.
                this.olderScrollPoint = this.lastScrollPoint;
                this.lastScrollPoint = this.currentPoint;
            }
            else if (this.Momentum.Length > 0)
            {
                this.Momentum *= 1 - this.friction / 4;
                this.ScrollScreen(this.Momentum);
            }
            else
            {
                // Reached when there is neither a scroll nor momentum left, which stops and drops
                // the timer.
                this.CancelScroll();
            }
        }

        private void CancelScroll()
        {

            this.isScrolling = false;
            if (this.scrollTimer != null)
            {
                this.scrollTimer.Tick -= new EventHandler(this.ScrollEventHandler);
                this.scrollTimer.Stop();
                this.scrollTimer = null;
            }
        }

        public bool TouchDown(Control originatingControl)
        {
            // Also restarts the press time, so calling this after TouchDown(Point) changes the tap
            // timing; it returns false, unlike the Point overload.
            downTS = DateTime.Now;
            currentControl = originatingControl;
            bool retVal = false;

            return retVal;
        }

        private bool isScrolling = false;
        private bool isTouchDown = false;
        private bool isDragging = false;

        private bool useAccelerationInertia = false;
        public bool TouchDown(Point pt)
        {
            downTS = DateTime.Now;
            startingPoint = pt;
            currentPoint = pt;
            isDragging = false;
            this.Momentum = new Vector(0, 0);
            this.isTouchDown = true;
            // Cancelling here stops any momentum from an earlier swipe as soon as a new touch
            // begins.
            this.CancelScroll();

            bool retVal = true;
            return retVal;
        }

        public bool TouchUp(Point pt)
        {
            upTS = DateTime.Now;
            touchTime = upTS - downTS;
            endPoint = pt;
            this.isTouchDown = false;

            // The tap test uses currentPoint, which is the last move or the down point, not pt.
            // Down at (10,10) with no moves and a release after 300 ms is a tap, while a release
            // after 1200 ms is not.
            if (TouchIsTap())
            {
                m_log.Debug("Tap event fired.");
                Tap?.Invoke(currentControl, new EventArgs());
                return true; // tap events handled by the control (open/select file)
            }
            else if (isScrolling && useAccelerationInertia)
            {
                // start velocity tracking
                StartMomentum(this.LastVelocity);
            }

            // For non-tap events, we need to tell the parent control that no
            // action should be taken beyond the actions happening here.
            // This may change depending on what the requirements
            // for non tap events are decided to be.
            bool retVal = true;
            return retVal;
        }

        public bool TouchMove(Point pt)
        {
            bool hasAction = true; // Returning true denotes the event shouldn't be passed through.
            // lastScrollPoint takes the previous point before currentPoint is replaced, so
            // Velocity is this move's delta.
            this.lastScrollPoint = this.currentPoint;

            this.currentPoint = pt;
            // Dragging is tested first, so a mostly horizontal move never also starts a scroll in
            // the same call.
            if (isDraggingEnough())
            {
                // A horizontal move of more than 5 px wins over scrolling; the drag is reported
                // once a gesture.
                if (!isDragging)
                {
                    m_log.Debug("Dragging fired.");
                    isDragging = true;
                    DragStarted?.Invoke(this.currentControl, new EventArgs());
                }
                return hasAction;
            }

            //check for swipes/pans
            if (useAccelerationInertia && isSwiping())
            {
                // Example: from a start of (0,0), a move to (20,90) swipes because 90 > 75 and 90
                // > 20, while (20,60) does not.
                m_log.Debug("Page scroll event fired.");
                this.isScrolling = true;
                this.DoScroll();
            }

            return hasAction;
        }

        private bool TouchIsStationary()
        {
            bool retVal = false;

            // Less than one pixel of movement in both axes counts as stationary.
            if (Math.Abs(this.startingPoint.X - this.currentPoint.X) < 1.0 &&
                Math.Abs(this.startingPoint.Y - this.currentPoint.Y) < 1.0)
            {
                return true;
            }

            return retVal;
        }

        private bool isSwiping()
        {
            bool retVal = false;
            double xDistance = Math.Abs(this.startingPoint.X - this.currentPoint.X);
            double yDistance = Math.Abs(this.startingPoint.Y - this.currentPoint.Y);

            if (yDistance > 75 && yDistance > xDistance)
            {
                return true;
            }
            return retVal;
        }

        private bool isDraggingEnough()
        {
            bool retVal = false;
            double xDistance = Math.Abs(this.startingPoint.X - this.currentPoint.X);
            double yDistance = Math.Abs(this.startingPoint.Y - this.currentPoint.Y);

            // Example: from a start of (0,0), a move to (8,3) is a drag because 8 > 5 and 8 > 3,
            // while (4,1) and (8,9) are not.
            if (xDistance > 5 && xDistance > yDistance)
            {
                return true;
            }
            return retVal;
        }

        private bool TouchIsTap()
        {
            bool retVal = false;

            if (TouchIsStationary() &&
                this.touchTime.TotalMilliseconds < 1000)
            {
                return true;
            }

            return retVal;
        }

        private bool TouchIsLongPress()
        {
            bool retVal = false;

            // Uses the complement of TouchIsTap's timing: stationary and held for 1000 ms or more.
            if (TouchIsStationary() &&
                this.touchTime.TotalMilliseconds >= 1000)
            {
                return true;
            }

            return retVal;
        }
    }
}

/*
 * Runs a five-step onboarding slideshow: StartSlides starts a five-second timer, each tick
 * retargets one shared fade-in storyboard at a slide and advances index, and the storyboard's
 * completion moves the highlighted dot and reports a screen view to the tracker.
 */
using NorvaVan.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows;
using System.Reflection;
using log4net;

namespace NorvaVan
{
    public partial class IntroControl : UserControl
    {
        private DispatcherTimer slideTimer = new DispatcherTimer();
        /// <summary>
        /// Counts animated ticks, rising from 0 to at most 4; both timer and completion handlers
        /// read it.
        /// </summary>
        private int index;
        private Dictionary<int, StackPanel> slides = new Dictionary<int, StackPanel>();
        private Dictionary<int, Ellipse> dots = new Dictionary<int, Ellipse>();
        /// <summary>
        /// Set when the sequence finishes, after which StartSlides does nothing.
        /// </summary>
        private bool seen;
        private Dictionary<int, screens> onboarding = new Dictionary<int, screens>();

        private Storyboard sb;
        private static readonly ILog m_log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public IntroControl()
        {
            InitializeComponent();
            slideTimer.Interval = new TimeSpan(0, 0, 5);
            slideTimer.Tick += SlideTimer_Tick;
            slides.Add(0, Intro0);
            slides.Add(1, Intro1);
            slides.Add(2, Intro2);
            slides.Add(3, Intro3);
            slides.Add(4, Intro4);
            dots.Add(0, Dot0);
            dots.Add(1, Dot1);
            dots.Add(2, Dot2);
            dots.Add(3, Dot3);
            dots.Add(4, Dot4);

            onboarding.Add(0, screens.onboarding1);
            onboarding.Add(1, screens.onboarding2);
            onboarding.Add(2, screens.onboarding3);
            onboarding.Add(3, screens.onboarding4);
            onboarding.Add(4, screens.onboarding5);

            // If the resource is not a Storyboard, sb is null and the next line throws.
            sb = this.FindResource("FadeIn") as Storyboard;
            sb.Completed += Sb_Completed;
        }

        public void StartSlides()
        {
            if (!seen)
            {
                slideTimer.Start();
                // The first screen is reported here because completions only report from position
                // 1 on.
                GlideClipboard.Tracker().windowViewed(onboarding[0].ToString());
            }
           
        }

        private void SlideTimer_Tick(object sender, EventArgs e)
        {
            // Ticks at 5, 10, 15 and 20 seconds animate; the fifth tick sees index 4 and stops the
            // slideshow.
            if (index > 3)
            {
                seen = true;
                slideTimer.Stop();
                return;
            }
            Storyboard.SetTarget(sb, slides[index]);
            // Incremented before Begin so Sb_Completed reads the new position.
            index++;
            sb.Begin();
        }

        private void Sb_Completed(object sender, EventArgs e)
        {          
            // Index is at least 1 here, since each completion follows an incrementing tick.
            dots[index -1].Fill = Brushes.Transparent;
            dots[index].Fill = Brushes.White;
            GlideClipboard.Tracker().windowViewed(onboarding[index].ToString());
        }

        private void AddDevice_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}

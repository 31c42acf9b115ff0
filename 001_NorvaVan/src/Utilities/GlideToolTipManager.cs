/*
 * Shows an ordered list of tooltips one at a time, tracked by a single index into the list.
 * Insertion order defines two sets: indices 0 to 2, and 3 to the last tip. Clicking a tip's close
 * element advances through ShowNext; passing the set's end calls DismissAll, which hides the tip,
 * clears IsShowingTip, raises GlideToolTipCompleted and sets the index back to -1. Tips must be
 * added before a set is started.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace NorvaVan.Utilities
{
    public class GlideToolTipManager
    {
        List<GlideToolTip> m_TootlTips;
        /// <summary>
        /// -1 means no tip is current; every method checks it before indexing.
        /// </summary>
        int m_currentIndex = -1;
        int m_endIndex;
        public event EventHandler GlideToolTipCompleted;
        public bool IsShowingTip = false;
        public GlideToolTipManager()
        {
            m_TootlTips = new List<GlideToolTip>();
        }

        public void AddToolTip(GlideToolTip tip)
        {
            m_TootlTips.Add(tip);
            // Each added tip advances the sequence when its close element is clicked.
            tip.Close.MouseLeftButtonDown += (s, e) => ShowNext();
        }

        /// <summary>
        /// intend to use tooltips with canvas in hiding modes and normal modes, so need a way to hide/ reinitialize tooltips
        /// </summary>
        /// <param name="show"></param>
        public void startSecondSet(bool show)
        {
            // DismissAll also raises GlideToolTipCompleted before the second set begins.
            DismissAll();
            m_currentIndex = 3;
            m_endIndex = m_TootlTips.Count-1;
            if(show)
                ShowCurrent();
        }

        public void startFirstSet(bool show)
        {
            HideCurrent();
            m_currentIndex = 0;
            m_endIndex = 2;
            if(show)
                ShowCurrent();
        }

        public void ShowNext()
        {
            // Post-increment keeps the old index to hide, e.g. from 2 with end 2: tip 2 is hidden,
            // the index becomes 3 and the set is dismissed.
            int hideIndex = m_currentIndex++;
            if (hideIndex != -1)
            {
                m_TootlTips[hideIndex].Visibility = Visibility.Collapsed;
            }
            if (m_currentIndex <= m_endIndex && m_currentIndex < m_TootlTips.Count)
            {
                m_TootlTips[m_currentIndex].Visibility = Visibility.Visible;
            }
            else if (m_currentIndex >= m_endIndex)
            {
                DismissAll();
            }

           
        }

        public void DismissAll()
        {
            if (m_currentIndex != -1 && m_currentIndex < m_TootlTips.Count)
            {
                m_TootlTips[m_currentIndex].Visibility = Visibility.Collapsed;
            }
            IsShowingTip = false;
            GlideToolTipCompleted?.Invoke(this, EventArgs.Empty);
           m_currentIndex = -1;
        }

        public void HideCurrent()
        {
            if (m_currentIndex != -1 && m_currentIndex < m_TootlTips.Count)
            {
                m_TootlTips[m_currentIndex].Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Shows one tip on its own, outside the sets: the tip showing now is hidden, and the next
        /// ShowNext or DismissAll ends with it.
        /// </summary>
        public void ShowToolTip(GlideToolTip tip)
        {
            HideCurrent();
            // IndexOf gives -1 for a tip not in the list, and ShowCurrent then shows nothing.
            m_currentIndex = m_TootlTips.IndexOf(tip);
            m_endIndex = m_currentIndex;
            ShowCurrent();
        }

        public void ShowCurrent()
        {
            
            if (m_currentIndex != -1 && m_currentIndex<m_TootlTips.Count)
            {
                // Set only when a tip is actually made visible.
                IsShowingTip = true;
                m_TootlTips[m_currentIndex].Visibility = Visibility.Visible;
            }
        }

    }
}

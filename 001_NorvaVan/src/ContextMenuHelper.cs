/*
 * Keeps an open or closed flag for context menus on the ClippyBoard window that contains a given
 * element; an element outside such a window always reads as closed.
 */
using NorvaVan;

internal class ContextMenuHelper
{
    public static void SetContextMenuOpen(System.Windows.DependencyObject e, bool v)
    {
        ClippyBoard clippyWindow = System.Windows.Window.GetWindow(e) as ClippyBoard;

        if (clippyWindow != null)
        {
            clippyWindow.m_ContextMenuOpen = v;
        }
    }
    public static bool IsContextMenuClosed(System.Windows.DependencyObject e)
    {
        ClippyBoard clippyWindow = System.Windows.Window.GetWindow(e) as ClippyBoard;

        if (clippyWindow == null || !clippyWindow.m_ContextMenuOpen)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}

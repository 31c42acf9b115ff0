namespace NorvaVan
{
    /// <summary>
    /// The welcome window's view model: it closes the window (CloseWindow).
    /// </summary>
    internal class OOBEModelMain : CloseableViewModel
    {
    }
}

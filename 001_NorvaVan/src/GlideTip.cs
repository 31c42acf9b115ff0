namespace NorvaVan
{
    /// <summary>
    /// The moments at which the board shows its tips (ClippyBoard.ShowTip).
    /// </summary>
    public class GlideTip
    {
        public enum tip
        {
            /// <summary>
            /// After the first pairing: the first set of tooltips.
            /// </summary>
            Congrats
        };
    }
}

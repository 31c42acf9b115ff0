using System;

namespace NorvaVan.Utilities
{
    public static class ScreenUtil
    {
        /// <summary>
        /// Rounds a display scale to the nearest step Windows offers (quarters: 1, 1.25, 1.5, ...),
        /// so a transform read as 1.2499 gives 1.25.
        /// </summary>
        public static double GetPerfectScale(double scale)
        {
            return Math.Round(scale * 4) / 4;
        }
    }
}

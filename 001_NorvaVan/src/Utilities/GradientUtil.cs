/*
 * Hands out four fixed horizontal gradient brushes in a back-and-forth order. The index and
 * direction are static, so every caller shares one sequence, and reset restarts it at the first
 * brush.
 */
using System.Windows;
using System.Windows.Media;
using NorvaVanUtilities.util;
namespace NorvaVan.Utilities
{
    public static class GradientUtil
    {
        /// <summary>
        /// Both points sit at half height, so the gradient runs left to right across the full
        /// width.
        /// </summary>
        private static Point startPoint = new Point(0, .5);
        private static Point endPoint = new Point(1, .5);
        private static int index = 0;
        private static bool reverse = false;

        /// <summary>
        /// Each brush blends two colours parsed by ColorConverter from strings returned by gv.baz.
        /// </summary>
        private static LinearGradientBrush BrushA = new LinearGradientBrush((Color)ColorConverter.ConvertFromString(gv.baz(19347)),
                                                    (Color)ColorConverter.ConvertFromString(gv.baz(19371)),
                                                        startPoint, endPoint);


        private static LinearGradientBrush BrushB = new LinearGradientBrush((Color)ColorConverter.ConvertFromString(gv.baz(19363)),
                                                    (Color)ColorConverter.ConvertFromString(gv.baz(19387)),
                                                        startPoint, endPoint);

        private static LinearGradientBrush BrushC = new LinearGradientBrush((Color)ColorConverter.ConvertFromString(gv.baz(19379)),
                                                    (Color)ColorConverter.ConvertFromString(gv.baz(19403)),
                                                        startPoint, endPoint);

        private static LinearGradientBrush BrushD = new LinearGradientBrush((Color)ColorConverter.ConvertFromString(gv.baz(19395)),
                                                    (Color)ColorConverter.ConvertFromString(gv.baz(19419)),
                                                        startPoint, endPoint);

        private static LinearGradientBrush[] BrushArray = new LinearGradientBrush[] { BrushA, BrushB, BrushC, BrushD };

        public static void reset()
        {
            // reverse is left as is, but the next call at index 0 sets it back to forward.
            index = 0;
        }
        /// <summary>
        /// Returns the brush at the current index, then steps. The end check turns the direction
        /// backward at the last brush and the zero check turns it forward again, giving A, B, C, D,
        /// C, B, A, B and onward.
        /// </summary>
        public static LinearGradientBrush getNextBrush()
        {

            int curIndex = index;
            if (index + 1 == BrushArray.Length)
            {
                reverse = true;
            }

            if (index == 0)
            {
                reverse = false;
            }

            if (reverse)
            {
                index--;
            }
            else
            {
                index++;
            }
            return BrushArray[curIndex];
        }
    }
}

/*
 * Sums two WPF Thickness values edge by edge; for example, (1,2,3,4) plus (1,1,1,1) gives
 * (2,3,4,5).
 */
using System.Windows;

namespace CPIXML.Model.Utilities
{
    internal static class Utilities
    {
        public static Thickness Add(this Thickness first, Thickness second)
        {
            return new Thickness(first.Left + second.Left, first.Top + second.Top, first.Right + second.Right, first.Bottom + second.Bottom);
        }
    }
}

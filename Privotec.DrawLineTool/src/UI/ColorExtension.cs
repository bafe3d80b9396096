/*
 * Returns a new SolidColorBrush with the color of a brush or Color and its alpha replaced by a
 * strength. The three double overloads check that the strength is within 0 to 1, scale it to a
 * byte with a truncating cast (0.75 → 191.25 → 191) and pass that byte to the byte overload.
 */
using System.Windows.Media;
using System;

namespace Privotec.DrawLineTool.UI
{
    static class ColorExtension
    {
        internal static SolidColorBrush OfStrength(this SolidColorBrush brush, double strength = 0.75d)
        {
            if ((strength < 0)
                || (strength > 1)) {

                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            }

            return OfStrength(brush, (byte)(strength * 255d));
        }

        internal static SolidColorBrush OfStrength(this Color color, double strength = 0.75d)
        {
            if ((strength < 0)
                || (strength > 1)) {

                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            }

            return OfStrength(new SolidColorBrush(color), (byte)(strength * 255d));
        }

        internal static SolidColorBrush OfStrength(this Brush brush, double strength = 0.75d)
        {
            if ((strength < 0)
                || (strength > 1)) {

                throw new ArgumentOutOfRangeException("strength", "strength must be a value between 0.0 and 1.0");
            }

            // The cast throws InvalidCastException for any brush that is not a SolidColorBrush,
            // such as a gradient brush.
            return OfStrength((SolidColorBrush)brush, (byte)(strength * 255d));
        }

        internal static SolidColorBrush OfStrength(this SolidColorBrush colorBrush, byte strength = 191 /* 191/255 = 0.75 */)
        {
            Color currentColor = colorBrush.Color;
            // Color is a struct, so this changes a copy and leaves the source brush, which may be
            // frozen, untouched. An alpha of 0 is raised to 1.
            currentColor.A = strength == 0 ? (byte)1 : strength; //  透明背景不知道怎么回事 总是误认为全透 所以要判断一下 改成1 基本就看不到了
            return new SolidColorBrush(currentColor);
        }
    }
}

/*
 * Eight constants with no values given, so they run from HUE = 0 to USER = 7.
 */
namespace DorviRo.Filters2D
{
    public enum ColorMatrixAdjustmentType
    {
        HUE,
        SATURATION,
        CONTRAST,
        BRIGHTNESS,
        TINT,
        INVERT,
        COLOR,
        USER
    }
}

/*
 * Three horizontal text placements: centered, left or right.
 */
namespace Pelrevel.Controls
{
    public enum TextPosition
    {
        Center,
        Left,
        Right
    }
}

/*
 * Animation kinds to choose from, with None as the default value, zero.
 */
namespace RenleZa.Presentacion.Behavior;

public enum AnimationType
{
    None,
    Fade,
    FlipHorizontal,
    FlipVertical,
    Rotate,
    Scale,
    Shake,
};

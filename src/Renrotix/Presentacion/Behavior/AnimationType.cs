/*
 * Animation choices for a behavior; None is the default zero value.
 */
namespace Renrotix.Presentacion.Behavior;

public enum AnimationType
{
    None,
    Fade,
    FlipHorizontal,
    FlipVertical,
    Rotate,
    Scale,
    Shake
}

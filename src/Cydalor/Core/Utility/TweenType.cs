/*
 * Enumerates tween kinds: moving, rotating and scaling, plus audio, color and fade targets.
 */
namespace Cydalor.Core.Utility {
    public enum TweenType {
        MoveTo,
        MoveBy,
        RotateTo,
        RotateBy,
        ScaleTo,
        ScaleBy,
        AudioTo,
        ColorTo,
        FadeTo
    }
}

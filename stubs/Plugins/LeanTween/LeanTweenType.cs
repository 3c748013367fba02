// Replacement for LeanTween (stubs/Plugins): the ease curves the scripts pick.
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInOutQuad,
    easeOutCubic,
    easeInOutCubic,
    easeInQuart,
    easeOutQuart,
    easeInQuint,
    easeInSine,
    easeOutSine,
    easeInOutSine,
    easeInExpo,
    easeOutExpo,
    easeInBack,
    easeOutBack,
    easeOutBounce,
    easeOutElastic,
    punch
}

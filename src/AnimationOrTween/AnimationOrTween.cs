/// <summary>
/// Direction Enumeration simplifies the process of specifying which way an animated trigger should act.
/// </summary>

namespace AnimationOrTween
{
    /// <summary>
    /// Reverse and Forward are signed opposites of each other (-1 and 1), with Toggle at zero
    /// between them.
    /// </summary>
    public enum Direction
    {
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}

namespace AnimationOrTween
{
    /// <summary>
    /// Enumeration used to determine what should happen when a tween finishes.
    /// </summary>
   
    public enum DisableCondition
    {
        /// <summary>
        /// Values line up with Direction: -1 pairs with Reverse and 1 with Forward, and zero means
        /// no disabling.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}

namespace AnimationOrTween
{
    /// <summary>
    /// Enumeration used to determine what should happen when the tween becomes visible (using 0-1 alpha as the threshold).
    /// </summary>
  
    public enum EnableCondition
    {
        DoNothing = 0,
        EnableThenPlay = 1,
    }
}

namespace AnimationOrTween
{   
    /// <summary>
    /// Enumeration used to determine when the tween should play.
    /// </summary>
    public enum Trigger
    {
        /// <summary>
        /// No explicit values, so members number from zero in declaration order, and reordering
        /// changes their integer values.
        /// </summary>
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }
}

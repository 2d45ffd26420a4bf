using UnityEngine;

namespace UnityEngine.UI.Extensions.EasingCore
{
    /// <summary>
    /// In variants shape the start of a transition, Out variants the end, and InOut variants both.
    /// Linear is zero, so an unset field means linear easing. Unity stores enum fields as integers,
    /// so inserting a member anywhere but the end shifts every later value and changes which easing
    /// existing serialized fields select.
    /// </summary>
    public enum Ease
    {
        ///<summary>Linear easing</summary>
        Linear,
        ///<summary>InBack easing. Overshoots when transitioning, and eventually transitions inward.</summary>
        InBack,
        ///<summary>InBounce easing. Will bounce away from the target at the beginning of the transition.</summary>
        InBounce,
        ///<summary>InCirc easing. Curves into transition</summary>
        InCirc,
        ///<summary>InCubic easing. Curves into transition</summary>
        InCubic,
        ///<summary>InElastic easing. Will have a bouncy behaviour at the start of the transition</summary>
        InElastic,
        ///<summary>InExpo easing. Curves into transition</summary>
        InExpo,
        ///<summary>InQuad easing. Curves into transition</summary>
        InQuad,
        ///<summary>InQuart easing. Curves into transition</summary>
        InQuart,
        ///<summary>InQuint easing. Curves into transition</summary>
        InQuint,
        ///<summary>InSine easing. Curves into transition</summary>
        InSine,
        ///<summary>OutBack easing. Starts transition and backs up slightly before continuing on course.</summary>
        OutBack,
        ///<summary>OutBounce easing. Bounces at the end of the transition.</summary>
        OutBounce,
        ///<summary>OutCirc easing. Curves at end of the transition.</summary>
        OutCirc,
        ///<summary>OutCubic easing. Curves at end of the transition.</summary>
        OutCubic,
        ///<summary>OutElastic easing. Bounce at the end of the transition.</summary>
        OutElastic,
        ///<summary>OutExpo easing. Curves at end of the transition.</summary>
        OutExpo,
        ///<summary>OutQuad easing. Curves at end of the transition.</summary>
        OutQuad,
        ///<summary>OutQuart easing. Curves at end of the transition.</summary>
        OutQuart,
        ///<summary>OutQuint easing. Curves at end of the transition.</summary>
        OutQuint,
        ///<summary>OutSine easing. Curves at end of the transition.</summary>
        OutSine,
        ///<summary>InOutBack easing. Overshoots when transitioning, and eventually transitions inward.</summary>
        InOutBack,
        ///<summary>InOutBounce easing. Bounces at the beginning and end of the transition.</summary>
        InOutBounce,
        ///<summary>InOutCirc easing. Curves into and out of transition.</summary>
        InOutCirc,
        ///<summary>InOutCubic easing. Curves into and out of transition.</summary>
        InOutCubic,
        ///<summary>InOutElastic easing. Bouncy at the start and end of transition.</summary>
        InOutElastic,
        ///<summary>InOutExpo easing. Curves into and out of transition.</summary>
        InOutExpo,
        ///<summary>InOutQuad easing. Curves into and out of transition.</summary>
        InOutQuad,
        ///<summary>InOutQuart easing. Curves into and out of transition.</summary>
        InOutQuart,
        ///<summary>InOutQuint easing. Curves into and out of transition.</summary>
        InOutQuint,
        ///<summary>InOutSine easing. Curves into and out of transition.</summary>
        InOutSine
    }

    /// <summary>
    /// Takes normalized time t, with 0 at the start and 1 at the end, and returns eased progress.
    /// Back and Elastic styles overshoot, so their results can fall outside 0 to 1 partway through.
    /// </summary>
    public delegate float EasingFunction(float t);
}

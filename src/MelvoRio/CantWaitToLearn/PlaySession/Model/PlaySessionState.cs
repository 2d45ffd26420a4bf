/*
 * Serializable play session states; UNKNOWN is the zero default.
 */
using System;

namespace MelvoRio.CantWaitToLearn.PlaySession.Model
{
    [Serializable]
    public enum PlaySessionState
    {
        UNKNOWN,
        PLAYING,
        SUSPENDED,
        ENDED
    }
}

/*
 * Serializable view service state: a plain view or a modal.
 */
using System;

namespace MelvoRio.CantWaitToLearn.Service
{
    [Serializable]
    public enum ViewServiceState
    {
        View,
        Modal
    }
}

/*
 * Serializable result for one interaction: its mistake count and whether it was completed.
 */
using System;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class InteractionProgress : BaseData
    {
        public string InteractionId;
        public int Mistakes;
        public bool IsCompleted;
    }
}

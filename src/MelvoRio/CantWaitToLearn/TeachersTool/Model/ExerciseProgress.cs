/*
 * Serializable progress for one exercise, with per-interaction results in a list that starts empty
 * rather than null; IsRewarded is stored as a string.
 */
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class ExerciseProgress : BaseData
    {
        public string ExerciseId;
        public List<InteractionProgress> Interactions = new List<InteractionProgress>();
        public string IsRewarded;
    }
}

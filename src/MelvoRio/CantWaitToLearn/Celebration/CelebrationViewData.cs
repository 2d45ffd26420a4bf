/*
 * Values shown on the diploma: avatar id, player name, programme label and grade number.
 */
using System;

namespace MelvoRio.CantWaitToLearn.Celebration
{
	[Serializable]
    public class CelebrationViewData
    {
        public string playerAvatarId;
        public string playerName;
        public string programmeLabel;
        public int gradeNumber;
    }
}

/*
 * Serializable record of a user's basic profile, kept in public fields with no behaviour.
 */
using System;

namespace MelvoRio.CantWaitToLearn.User.Models
{
    [System.Serializable]
    public class ProfileInfo
    {
        public string UserId;
        public string AvatarId;
        public string Name;
        public int Age;
        public string City;
    }
}

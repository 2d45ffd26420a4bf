using System;
using Newtonsoft.Json;

namespace MelvoRio.CantWaitToLearn.User.Models
{
    public abstract class UserData
    {
        /// <summary>
        /// New data starts at this version because a long defaults to zero.
        /// </summary>
        public const long DefaultVersion = 0;
        public long Version { get; set; }
        public bool FlaggedForRemoteSave;

        public UserData()
        {
        }

        /// <summary>
        /// Call this method whenever the data is updated locally
        /// </summary>
        public void BumpVersion()
        {
            Version++;
        }

    }
}

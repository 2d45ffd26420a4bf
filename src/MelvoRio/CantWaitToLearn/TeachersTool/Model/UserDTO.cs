/*
 * Serializable user account record whose equality and hashing use email alone. A null email hashes
 * like an empty one, and records with equal emails merge in hash sets whatever their other fields
 * hold.
 */
using System;

namespace MelvoRio.CantWaitToLearn.TeachersTool.Model
{
    [Serializable]
    public class UserDTO : BaseData
    {
        public string email;
        public string passwordHash;
        public string role;
        public string lastEnterTime;
        public string username;
        public string code;

        public override int GetHashCode()
        {
            return (email ?? string.Empty).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is UserDTO other && email == other.email;
        }
    }
}

/*
 * View contract for choosing an account: the presenter passes in profiles keyed by Guid, then gets
 * callbacks for a new account or a chosen one.
 */
using System;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.User.Models;

namespace MelvoRio.CantWaitToLearn.Accounts
{
    public interface IAccountsView
    {
        Action OnNewAccount { get; set; }
        Action<Guid> OnAccount { get; set; }
        void Initialize(Dictionary<Guid, UserProfileData> profiles);
    }
}

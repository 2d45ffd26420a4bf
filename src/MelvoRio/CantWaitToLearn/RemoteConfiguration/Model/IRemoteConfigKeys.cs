/*
 * Gives a private key both as a string and as a .NET RSA object.
 */
using System.Security.Cryptography;

namespace MelvoRio.CantWaitToLearn.RemoteConfiguration.Model
{
    public interface IRemoteConfigKeys
    {
        string PrivateKeyString { get; }
        RSA PrivateKey { get; }

    }
}

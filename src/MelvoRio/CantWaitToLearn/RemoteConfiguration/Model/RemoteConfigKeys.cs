using System.Security.Cryptography;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.RemoteConfiguration.Model
{
    /// <summary>
    /// The key that decrypts the remote config's encrypted properties (Resources
    /// "RemoteConfiguration/RemoteConfigKeys", a PEM private key; empty when none is set).
    /// </summary>
    public class RemoteConfigKeys : ScriptableObject, IRemoteConfigKeys
    {
        [SerializeField] private string privateKeyString = "";

        private RSA privateKey;

        public string PrivateKeyString => privateKeyString;

        public RSA PrivateKey
        {
            get
            {
                if (privateKey == null && !string.IsNullOrWhiteSpace(privateKeyString))
                {
                    privateKey = RSA.Create();
                    privateKey.ImportFromPem(privateKeyString);
                }
                return privateKey;
            }
        }
    }
}

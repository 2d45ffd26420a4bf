/*
 * Encrypts packets by XOR with a repeating key. The same routine serves both directions, because
 * applying XOR twice with the same key restores the bytes. When no key is set, packets pass
 * through unchanged, and the layer adds no bytes.
 */
using System;
using System.Net;
using System.Text;

namespace FlyingWormConsole3.LiteNetLib.Layers
{
    /// <summary>
    /// Class for XOR encription
    /// </summary>
    public class XorEncryptLayer : PacketLayerBase
    {
        private byte[] _byteKey;

        public XorEncryptLayer() : base(0)
        {
        }

        public XorEncryptLayer(byte[] key) : this()
        {
            SetKey(key);
        }

        public XorEncryptLayer(string key) : this()
        {
            SetKey(key);
        }

        public void SetKey(string key)
        {
            // Converts the string key to its UTF-8 bytes.
            _byteKey = Encoding.UTF8.GetBytes(key);
        }

        public void SetKey(byte[] key)
        {
            // Keeps the existing buffer when the new key has the same length, otherwise allocates
            // a new one, then copies the key in.
            if(_byteKey == null || _byteKey.Length != key.Length)
            {
                _byteKey = new byte[key.Length];
            }
            Buffer.BlockCopy(key, 0, _byteKey, 0, key.Length);
        }

        public override void ProcessInboundPacket(IPEndPoint endPoint, ref byte[] data, ref int offset, ref int length)
        {
            if (_byteKey == null)
                return;
            int end = offset + length;
            for(int i = offset; i < end; i++)
            {
                // The key index restarts at the start of each packet. With a 3-byte key, packet
                // byte 4 uses key byte 1, because 4 % 3 = 1.
                data[i] = (byte)(data[i] ^ _byteKey[(i - offset) % _byteKey.Length]);
            }
        }

        public override void ProcessOutBoundPacket(IPEndPoint endPoint, ref byte[] data, ref int offset, ref int length)
        {
            //XOR supports EncryptDecrypt come from inbound too
            ProcessInboundPacket(endPoint, ref data, ref offset, ref length);
        }
    }
}

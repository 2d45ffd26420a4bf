/*
 * Adds a 4-byte CRC32C checksum after each outgoing packet. On receipt it checks that checksum and
 * strips it. If the packet is too short or the check fails, it sets length to 0 so the packet
 * carries no data.
 */
using System;
using System.Net;
using FlyingWormConsole3.LiteNetLib.Utils;

namespace FlyingWormConsole3.LiteNetLib.Layers
{
    /// <summary>
    /// Class for Connection level checksum
    /// </summary>
    public sealed class Crc32cLayer : PacketLayerBase
    {
        /// <summary>
        /// Passes 4 to the base class because the outbound step grows each packet by the 4-byte
        /// checksum.
        /// </summary>
        public Crc32cLayer() : base(4)
        {
        }
        
        public override void ProcessInboundPacket(IPEndPoint endPoint, ref byte[] data, ref int offset, ref int length)
        {
            // A valid packet needs at least one payload byte plus the 4 checksum bytes.
            if (length < 5)
            {
                NetDebug.WriteError("[NM] DataReceived size: bad!");
                length = 0;
                return;
            }
            
            // For length 10, the CRC covers 6 bytes and is compared with the 4 bytes that follow
            // them.
            int checksumPoint = length - 4;
            var checksum = CRC32C.Compute(data, offset, checksumPoint);
            if (checksum != BitConverter.ToUInt32(data, checksumPoint))
            {
                length = 0;
                return;
            }

            length -= 4;
        }
        
        public override void ProcessOutBoundPacket(IPEndPoint endPoint, ref byte[] data, ref int offset, ref int length)
        {
            // Writes the CRC at index length, so the buffer needs 4 spare bytes after the payload.
            FastBitConverter.GetBytes(data, length, CRC32C.Compute(data, offset, length));
            length += 4;
        }
    }
}

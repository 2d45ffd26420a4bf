/*
 * Base class for layers that rewrite packet bytes in place on send and on receive. Each subclass
 * passes its constructor the number of bytes its outbound step adds, so callers can reserve that
 * space.
 */
using System.Net;

namespace FlyingWormConsole3.LiteNetLib.Layers
{
    public abstract class PacketLayerBase
    {
        /// <summary>
        /// Size that layer will increase after processing 
        /// </summary>
        public readonly int ExtraPacketSizeForLayer;
        
        public abstract void ProcessInboundPacket(IPEndPoint endPoint, ref byte[] data, ref int offset, ref int length);
        public abstract void ProcessOutBoundPacket(IPEndPoint endPoint, ref byte[] data, ref int offset, ref int length);
        
        protected PacketLayerBase(int extraPacketSizeForLayer)
        {
            ExtraPacketSizeForLayer = extraPacketSizeForLayer;
        }
    }
}

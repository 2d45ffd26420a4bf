// Stand-in for the copy of LiteNetLib bundled under the FlyingWormConsole3 names: forwards to the served
// LiteNetLib package.
using LiteNetLib;

namespace FlyingWormConsole3.LiteNetLib
{
    public static class NetDebug
    {
        public static void WriteError(string text) => global::LiteNetLib.NetDebug.Logger?.WriteNet(NetLogLevel.Error, text);
    }
}

namespace FlyingWormConsole3.LiteNetLib.Utils
{
    public static class CRC32C
    {
        public static uint Compute(byte[] input, int offset, int length) => global::LiteNetLib.Utils.CRC32C.Compute(input, offset, length);
    }

    public static class FastBitConverter
    {
        public static void GetBytes<T>(byte[] bytes, int startIndex, T value) where T : unmanaged =>
            global::LiteNetLib.Utils.FastBitConverter.GetBytes(bytes, startIndex, value);
    }
}

// Stand-in for Best.HTTP's buffer pool (Best.HTTP.Shared.PlatformSupport.Memory: BufferPool, BufferSegment):
// byte arrays handed out by size and taken back for reuse.
using System;
using System.Collections.Concurrent;

namespace Best.HTTP.Shared.PlatformSupport.Memory
{
    public readonly struct BufferSegment
    {
        public static readonly BufferSegment Empty = new BufferSegment(null, 0, 0);

        public readonly byte[] Data;
        public readonly int Offset;
        public readonly int Count;

        public BufferSegment(byte[] data, int offset, int count)
        {
            Data = data;
            Offset = offset;
            Count = count;
        }

        public override string ToString() => $"[BufferSegment Offset: {Offset:N0}, Count: {Count:N0}, Data.Length: {Data?.Length ?? 0:N0}]";
    }

    public static class BufferPool
    {
        private const int MaxPerSize = 32;
        private static readonly ConcurrentDictionary<int, ConcurrentBag<byte[]>> free = new ConcurrentDictionary<int, ConcurrentBag<byte[]>>();

        public static bool IsEnabled { get; set; } = true;

        // A buffer of exactly `size` bytes, or (canBeLarger) of the next power of two at or above it.
        public static byte[] Get(long size, bool canBeLarger)
        {
            int length = (int)Math.Max(size, 0);
            if (canBeLarger)
            {
                int p = 256;
                while (p < length) p <<= 1;
                length = p;
            }
            if (IsEnabled && free.TryGetValue(length, out var bag) && bag.TryTake(out var buffer)) return buffer;
            return new byte[length];
        }

        public static void Release(byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0 || !IsEnabled) return;
            var bag = free.GetOrAdd(buffer.Length, _ => new ConcurrentBag<byte[]>());
            if (bag.Count < MaxPerSize) bag.Add(buffer);
        }

        public static void Release(BufferSegment segment) => Release(segment.Data);
    }
}

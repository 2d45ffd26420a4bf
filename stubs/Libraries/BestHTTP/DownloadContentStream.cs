// Stand-in for Best.HTTP's download content streams (Best.HTTP.Response: DownloadContentStream,
// BlockingDownloadContentStream, IDownloadContentBufferAvailable): the body's segments as they arrive, taken by
// the consumer (TryTake / Read), with the producer held back while MaxBuffered bytes wait.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Best.HTTP.Shared.PlatformSupport.Memory;

namespace Best.HTTP.Response
{
    public interface IDownloadContentBufferAvailable
    {
        void BufferAvailable(DownloadContentStream stream);
    }

    public class DownloadContentStream : Stream
    {
        protected readonly object gate = new object();
        protected readonly Queue<BufferSegment> segments = new Queue<BufferSegment>();
        private readonly IDownloadContentBufferAvailable bufferAvailableHandler;
        private BufferSegment partial = BufferSegment.Empty;
        private long buffered;
        private bool completed;
        protected bool disposed;

        public DownloadContentStream(HTTPResponse response, long maxBuffered, IDownloadContentBufferAvailable bufferAvailableHandler)
        {
            Response = response;
            MaxBuffered = maxBuffered;
            this.bufferAvailableHandler = bufferAvailableHandler;
        }

        public HTTPResponse Response { get; }
        public long MaxBuffered { get; protected set; }
        // A detached stream is owned by its consumer, which disposes it (the response leaves it alone).
        public bool IsDetached { get; set; }
        public Exception CompletedWith { get; private set; }
        // True once the body has ended and every segment has been taken.
        public bool IsCompleted { get { lock (gate) return completed && segments.Count == 0 && partial.Count == 0; } }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length { get { lock (gate) return buffered; } }
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        // Takes the next downloaded segment, if one is there; the taker gives its Data back to BufferPool.
        public virtual bool TryTake(out BufferSegment segment)
        {
            lock (gate)
            {
                if (partial.Count > 0) { segment = partial; partial = BufferSegment.Empty; }
                else if (segments.Count > 0) segment = segments.Dequeue();
                else { segment = BufferSegment.Empty; return false; }
                buffered -= segment.Count;
                Monitor.PulseAll(gate);
            }
            bufferAvailableHandler?.BufferAvailable(this);
            return true;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = 0;
            lock (gate)
            {
                while (read < count)
                {
                    if (partial.Count == 0)
                    {
                        if (segments.Count == 0) break;
                        partial = segments.Dequeue();
                    }
                    int n = Math.Min(count - read, partial.Count);
                    Array.Copy(partial.Data, partial.Offset, buffer, offset + read, n);
                    read += n;
                    buffered -= n;
                    if (n == partial.Count) { BufferPool.Release(partial.Data); partial = BufferSegment.Empty; }
                    else partial = new BufferSegment(partial.Data, partial.Offset + n, partial.Count - n);
                }
                if (read > 0) Monitor.PulseAll(gate);
            }
            if (read > 0) bufferAvailableHandler?.BufferAvailable(this);
            return read;
        }

        // The producer's side: adds a segment, waiting while the stream is full. False when the consumer disposed it.
        public virtual bool Write(BufferSegment segment, CancellationToken token = default)
        {
            lock (gate)
            {
                while (!disposed && buffered > 0 && buffered + segment.Count > MaxBuffered)
                {
                    token.ThrowIfCancellationRequested();
                    Monitor.Wait(gate, 50);
                }
                if (disposed) { BufferPool.Release(segment.Data); return false; }
                segments.Enqueue(segment);
                buffered += segment.Count;
                Monitor.PulseAll(gate);
                return true;
            }
        }

        // The producer's end of the body (error: what stopped it).
        public virtual void CompleteAdding(Exception error)
        {
            lock (gate)
            {
                completed = true;
                CompletedWith = error;
                Monitor.PulseAll(gate);
            }
        }

        protected void WaitForData()
        {
            lock (gate)
            {
                while (!disposed && !completed && segments.Count == 0 && partial.Count == 0) Monitor.Wait(gate, 100);
            }
        }

        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            lock (gate)
            {
                if (disposed) return;
                disposed = true;
                if (partial.Count > 0) BufferPool.Release(partial.Data);
                partial = BufferSegment.Empty;
                while (segments.Count > 0) BufferPool.Release(segments.Dequeue().Data);
                buffered = 0;
                Monitor.PulseAll(gate);
            }
            base.Dispose(disposing);
        }
    }

    // Its TryTake, Take and Read wait until a segment arrives or the body ends.
    public class BlockingDownloadContentStream : DownloadContentStream
    {
        public BlockingDownloadContentStream(HTTPResponse response, long maxBuffered, IDownloadContentBufferAvailable bufferAvailableHandler)
            : base(response, maxBuffered, bufferAvailableHandler) { }

        public override bool TryTake(out BufferSegment segment)
        {
            WaitForData();
            return base.TryTake(out segment);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            WaitForData();
            return base.Read(buffer, offset, count);
        }
    }
}

// Stand-in for the Windows.Storage.Streams types of Microsoft.Windows.SDK.NET (Windows only): an in-memory random
// access stream written through an output stream and a DataWriter, with the members the project calls.
namespace Windows.Storage.Streams
{
    /// <summary>A stream that can be written from any position.</summary>
    public interface IRandomAccessStream : IDisposable
    {
        /// <summary>Gets an output stream that writes into this stream from the given byte position.</summary>
        IOutputStream GetOutputStreamAt(ulong position);

        /// <summary>Reads the content of the stream from its first byte.</summary>
        internal Stream OpenRead();
    }

    /// <summary>A stream that is written to.</summary>
    public interface IOutputStream : IDisposable
    {
        /// <summary>Writes the given bytes at the stream's position.</summary>
        internal void Write(byte[] bytes);

        /// <summary>Flushes the written data; true when it succeeded.</summary>
        Task<bool> FlushAsync();
    }

    /// <summary>A random access stream kept in memory.</summary>
    public sealed class InMemoryRandomAccessStream : IRandomAccessStream
    {
        private readonly MemoryStream m_data = new();

        public IOutputStream GetOutputStreamAt(ulong position)
        {
            return new OutputStream(m_data, (long)position);
        }

        Stream IRandomAccessStream.OpenRead()
        {
            return new MemoryStream(m_data.ToArray(), false);
        }

        public void Dispose()
        {
            m_data.Dispose();
        }

        /// <summary>Writes into the data of the random access stream from its own position.</summary>
        private sealed class OutputStream(MemoryStream data, long position) : IOutputStream
        {
            void IOutputStream.Write(byte[] bytes)
            {
                data.Position = position;
                data.Write(bytes);
                position = data.Position;
            }

            public Task<bool> FlushAsync()
            {
                return Task.FromResult(true);
            }

            public void Dispose()
            {
            }
        }
    }

    /// <summary>Buffers bytes and stores them into an output stream.</summary>
    public sealed class DataWriter : IDisposable
    {
        private IOutputStream? m_stream;
        private readonly MemoryStream m_buffer = new();

        public DataWriter(IOutputStream outputStream)
        {
            m_stream = outputStream;
        }

        public void WriteBytes(byte[] value)
        {
            m_buffer.Write(value);
        }

        /// <summary>Commits the buffered bytes to the output stream; gives the count stored.</summary>
        public Task<uint> StoreAsync()
        {
            if (m_stream == null)
            {
                throw new InvalidOperationException("The writer has no stream.");
            }
            var bytes = m_buffer.ToArray();
            m_stream.Write(bytes);
            m_buffer.SetLength(0);
            return Task.FromResult((uint)bytes.Length);
        }

        public Task<bool> FlushAsync()
        {
            return m_stream != null ? m_stream.FlushAsync() : Task.FromResult(true);
        }

        /// <summary>Detaches the output stream, so that disposing the writer leaves it open.</summary>
        public IOutputStream? DetachStream()
        {
            var stream = m_stream;
            m_stream = null;
            return stream;
        }

        public void Dispose()
        {
            m_stream?.Dispose();
            m_stream = null;
        }
    }
}

namespace System.IO
{
    /// <summary>Stand-in for WindowsRuntimeStreamExtensions: the .NET stream of a random access stream.</summary>
    public static class WindowsRuntimeStreamExtensions
    {
        public static Stream AsStream(this global::Windows.Storage.Streams.IRandomAccessStream windowsRuntimeStream)
        {
            return windowsRuntimeStream.OpenRead();
        }
    }
}

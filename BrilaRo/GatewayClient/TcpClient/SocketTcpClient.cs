/*
 * Adapts a socket TcpClient to the ITcpClient interface, and SocketTcpClientFactory builds it for
 * the gateway code. The timeouts given at construction are stored on the socket and reused, so the
 * send timeout also bounds Connect. Connect must run before any read or write, because it obtains
 * the stream they use. Each I/O call goes through WithTimeout, so socket timeouts surface as one
 * exception type.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace BrilaRo.GatewayClient.TcpClient
{
    /// <summary>
    /// ITcpClient over System.Net.Sockets. A read or write that times out throws
    /// TimeoutException; ReadByte gives -1 at the end of the stream.
    /// </summary>
    public class SocketTcpClient : ITcpClient
    {
        private readonly System.Net.Sockets.TcpClient _client;
        private NetworkStream _stream;

        /// <summary>
        /// The TimeSpans are cut to whole milliseconds; for example, 2.5 s becomes 2500.
        /// </summary>
        public SocketTcpClient(TimeSpan receiveTimeout, TimeSpan sendTimeout)
        {
            _client = new System.Net.Sockets.TcpClient
            {
                ReceiveTimeout = (int)receiveTimeout.TotalMilliseconds,
                SendTimeout = (int)sendTimeout.TotalMilliseconds
            };
        }

        public bool IsConnected
        {
            get { return _client.Connected; }
        }

        /// <summary>
        /// Waits no longer than the send timeout for the connection.
        /// </summary>
        public void Connect(string host, int port)
        {
            // Task.Wait with the timeout returns false if the connect has not finished; a connect
            // that fails instead throws from Wait.
            if (!_client.ConnectAsync(host, port).Wait(_client.SendTimeout))
            {
                throw new TimeoutException();
            }

            _stream = _client.GetStream();
        }

        public void Close()
        {
            _client.Close();
        }

        public int Read(byte[] data, int offset, int count)
        {
            return WithTimeout(() => _stream.Read(data, offset, count));
        }

        public int ReadByte()
        {
            return WithTimeout(() => _stream.ReadByte());
        }

        public void Write(byte[] data, int count)
        {
            WithTimeout(() =>
            {
                _stream.Write(data, 0, count);
                // The count is returned only to fit the Func<int> that WithTimeout expects.
                return count;
            });
        }

        public void WriteByte(byte data)
        {
            Write(new[] { data }, 1);
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        private static int WithTimeout(Func<int> operation)
        {
            try
            {
                return operation();
            }
            catch (IOException e) when ((e.InnerException as SocketException)?.SocketErrorCode == SocketError.TimedOut)
            {
                // Only timeouts are converted. Any other IOException propagates unchanged, and the
                // original is kept as InnerException.
                throw new TimeoutException(e.Message, e);
            }
        }
    }

    public class SocketTcpClientFactory : ITcpClientFactory
    {
        public ITcpClient CreateClient(TimeSpan receiveTimeout, TimeSpan sendTimeout)
        {
            return new SocketTcpClient(receiveTimeout, sendTimeout);
        }
    }
}

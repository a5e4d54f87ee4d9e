/*
 * Abstracts a disposable TCP connection with connect, close and byte-level read and write. The
 * factory fixes the receive and send timeouts when it creates each client.
 */
using System;

namespace BrilaRo.GatewayClient.TcpClient
{
    public interface ITcpClient : IDisposable
    {
        bool IsConnected { get; }

        void Connect(string host, int port);
        void Close();

        int Read(byte[] data, int offset, int count);
        int ReadByte();

        void Write(byte[] data, int count);
        void WriteByte(byte data);
    }

    public interface ITcpClientFactory
    {
        ITcpClient CreateClient(TimeSpan receiveTimeout, TimeSpan sendTimeout);
    }
}

/*
 * Stand-in for the game's TCP server (not to be had): on this machine it reads packets (a 4-byte
 * size, the ushort opcode, the packed message) and answers each with a packet built from it: the
 * same message body under the next opcode, as a request's response follows its opcode. The body's
 * fields (the RPC id among them) thus come back in the answer.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class TcpEchoServer : IDisposable
    {
        private readonly TcpListener listener;
        public string Address { get; }

        public TcpEchoServer(string host)
        {
            this.listener = new TcpListener(Dns.GetHostAddresses(host)[0], 0);
            this.listener.Start();
            this.Address = $"{host}:{((IPEndPoint)this.listener.LocalEndpoint).Port}";
            Task.Run(this.Accept);
        }

        private async Task Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = await this.listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Answer(client));
                }
            }
            catch (Exception)
            {
            }
        }

        private static async Task Answer(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                byte[] size = new byte[4];
                try
                {
                    while (true)
                    {
                        await stream.ReadExactlyAsync(size);
                        byte[] packet = new byte[BitConverter.ToInt32(size)];
                        await stream.ReadExactlyAsync(packet);
                        BitConverter.TryWriteBytes(packet.AsSpan(0, 2), (ushort)(BitConverter.ToUInt16(packet, 0) + 1));
                        await stream.WriteAsync(size);
                        await stream.WriteAsync(packet);
                    }
                }
                catch (Exception e) when (e is EndOfStreamException || e is IOException)
                {
                }
            }
        }

        public void Dispose() => this.listener.Stop();
    }
}

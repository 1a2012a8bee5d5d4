/*
 * The outer network over TCP: NetOuterComponent owns the sessions (connected with Create, or
 * accepted when awoken with an address), reads packets off each socket on a worker and hands them
 * to the main thread in Update. A packet is a size prefix (2 or 4 bytes) then the ushort opcode and
 * the packed message; Session turns responses into the awaiting Call and passes the rest to the
 * MessageDispatcher.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace ETModel
{
    public class NetOuterComponent : Component
    {
        public NetworkProtocol Protocol = NetworkProtocol.TCP;
        public IMessagePacker MessagePacker { get; set; }
        public IMessageDispatcher MessageDispatcher { get; set; }

        /// <summary>
        /// The number of bytes in each size prefix. Awake sets it, and every session's parser and
        /// Send use it.
        /// </summary>
        public int PacketSizeLength { get; private set; }

        private TcpListener listener;
        private readonly Dictionary<long, Session> sessions = new Dictionary<long, Session>();
        /// <summary>
        /// Holds work from socket threads that waits to run on the main thread in Update: accepted
        /// clients, received packets, log lines and session removals.
        /// </summary>
        private readonly ConcurrentQueue<Action> received = new ConcurrentQueue<Action>();

        public void Awake(NetworkProtocol protocol, int packetSize)
        {
            // Only TCP is accepted; any other protocol throws before any field is set.
            if (protocol != NetworkProtocol.TCP)
            {
                throw new NotSupportedException($"network protocol {protocol} is not supported, use TCP");
            }
            this.Protocol = protocol;
            this.PacketSizeLength = packetSize;
        }

        public void Awake(NetworkProtocol protocol, string address, int packetSize)
        {
            this.Awake(protocol, packetSize);
            this.listener = new TcpListener(ToIPEndPoint(address));
            this.listener.Start();
            this.AcceptAsync();
        }

        /// <summary>
        /// Each accepted client is queued rather than opened here, so sessions are only created
        /// inside Update. Stopping the listener in Dispose ends the wait with an exception, which
        /// is swallowed once the component is disposed; any other exception is not caught here.
        /// </summary>
        private async void AcceptAsync()
        {
            try
            {
                while (true)
                {
                    TcpClient client = await this.listener.AcceptTcpClientAsync();
                    this.received.Enqueue(() => this.Open(client));
                }
            }
            catch (Exception) when (this.IsDisposed)
            {
            }
        }

        public static IPEndPoint ToIPEndPoint(string address)
        {
            int index = address.LastIndexOf(':');
            string host = address.Substring(0, index);
            IPAddress ip = IPAddress.TryParse(host, out IPAddress parsed) ? parsed : Dns.GetHostAddresses(host)[0];
            return new IPEndPoint(ip, int.Parse(address.Substring(index + 1)));
        }

        public Session Create(string address)
        {
            IPEndPoint endPoint = ToIPEndPoint(address);
            // Creating the client with the endpoint's AddressFamily lets IPv6 endpoints connect as
            // well as IPv4.
            TcpClient client = new TcpClient(endPoint.AddressFamily);
            // Connect blocks the calling thread until the connection is made, and throws if it
            // fails.
            client.Connect(endPoint);
            return this.Open(client);
        }

        private Session Open(TcpClient client)
        {
            // The session is created as a child of this component, which its Network property
            // depends on.
            Session session = ComponentFactory.CreateWithParent<Session>(this);
            session.Start(client);
            // Registered under its InstanceId, the same id the session's ReadLoop later posts to
            // Remove.
            this.sessions[session.InstanceId] = session;
            return session;
        }

        public Session Get(long id)
        {
            this.sessions.TryGetValue(id, out Session session);
            return session;
        }

        public void Remove(long id)
        {
            // Removes the entry before disposing it, and ignores ids that are already gone. A
            // removal posted by a closed ReadLoop is therefore harmless after an explicit Remove.
            if (this.sessions.Remove(id, out Session session))
            {
                session.Dispose();
            }
        }

        internal void Post(Action action) => this.received.Enqueue(action);

        public void Update()
        {
            // The count is taken first, so items posted while these run wait for the next Update.
            // Each action's exception is logged, so one bad packet does not stop the rest.
            int count = this.received.Count;
            while (count-- > 0 && this.received.TryDequeue(out Action action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();
            this.listener?.Stop();
            // Iterates over a copy of the sessions.
            foreach (Session session in new List<Session>(this.sessions.Values))
            {
                session.Dispose();
            }
            this.sessions.Clear();
        }
    }

    /// <summary>Cuts a byte stream into packets: the size prefix first, then that many body bytes.</summary>
    public class PacketParser
    {
        private readonly int packetSizeLength;
        private readonly MemoryStream buffer = new MemoryStream();
        /// <summary>
        /// The position in the buffer where unread bytes begin.
        /// </summary>
        private int readPos;
        /// <summary>
        /// The body length of the packet whose prefix has already been read.
        /// </summary>
        private int packetSize;
        /// <summary>
        /// Whether Parse expects a size prefix or a body next.
        /// </summary>
        private ParserState state = ParserState.PacketSize;

        public PacketParser(int packetSizeLength)
        {
            this.packetSizeLength = packetSizeLength;
        }

        public void Write(byte[] bytes, int offset, int count)
        {
            // MemoryStream writes at its Position, so seeking to the end first makes every write
            // an append.
            this.buffer.Seek(0, SeekOrigin.End);
            this.buffer.Write(bytes, offset, count);
        }

        /// <summary>Takes the next whole packet off the buffer, or returns null until one has arrived.</summary>
        public byte[] Parse()
        {
            // GetBuffer returns the raw array, which may be longer than Length; only the bytes
            // before Length hold data.
            byte[] data = this.buffer.GetBuffer();
            int length = (int)this.buffer.Length - this.readPos;
            if (this.state == ParserState.PacketSize)
            {
                if (length < this.packetSizeLength)
                {
                    return null;
                }
                // BitConverter reads the prefix in the machine's byte order, matching how Send
                // writes it. With a 2-byte prefix, the bytes 0A 00 on a little-endian machine give
                // a packetSize of 10.
                this.packetSize = this.packetSizeLength == Packet.PacketSizeLength4 ? BitConverter.ToInt32(data, this.readPos) : BitConverter.ToUInt16(data, this.readPos);
                // The upper bound is ushort.MaxValue * 16 = 1,048,560 bytes. Throwing here ends
                // the session's ReadLoop through its catch.
                if (this.packetSize > ushort.MaxValue * 16 || this.packetSize < Packet.MinPacketSize)
                {
                    throw new Exception($"recv packet size error: {this.packetSize}");
                }
                this.readPos += this.packetSizeLength;
                length -= this.packetSizeLength;
                // Switching to the body state lets a later call, made once more bytes arrive,
                // resume without reading the prefix again.
                this.state = ParserState.PacketBody;
            }
            if (length < this.packetSize)
            {
                return null;
            }
            byte[] packet = new byte[this.packetSize];
            Array.Copy(data, this.readPos, packet, 0, this.packetSize);
            this.readPos += this.packetSize;
            this.state = ParserState.PacketSize;
            // The buffer is reset only when every byte has been consumed. While a partial packet
            // remains, consumed bytes stay at the front, and the buffer grows until a call drains
            // it exactly.
            if (this.readPos == this.buffer.Length)
            {
                this.buffer.SetLength(0);
                this.readPos = 0;
            }
            // The returned packet excludes the size prefix and starts with the opcode that Send
            // writes.
            return packet;
        }
    }

    public class Session : Component
    {
        /// <summary>
        /// A single counter shared by all sessions, so RPC ids are distinct across sessions rather
        /// than per session.
        /// </summary>
        private static int RpcId;

        private TcpClient client;
        private NetworkStream stream;
        /// <summary>
        /// Pending calls keyed by RPC id. Run completes them and Dispose fails them.
        /// </summary>
        private readonly Dictionary<int, ETTaskCompletionSource<IResponse>> requestCallback = new Dictionary<int, ETTaskCompletionSource<IResponse>>();

        public NetOuterComponent Network => this.GetParent<NetOuterComponent>();

        public IPEndPoint RemoteAddress => this.client?.Client.RemoteEndPoint as IPEndPoint;

        internal void Start(TcpClient tcpClient)
        {
            this.client = tcpClient;
            this.stream = tcpClient.GetStream();
            // ReadLoop runs on the thread pool and hands each packet to network.Post, so Run and
            // the message handlers execute on the thread that calls Update.
            Task.Run(this.ReadLoop);
        }

        private async Task ReadLoop()
        {
            // The network and InstanceId are read once at the start, so the loop's later posts do
            // not read component state from the worker thread.
            NetOuterComponent network = this.Network;
            long id = this.InstanceId;
            PacketParser parser = new PacketParser(network.PacketSizeLength);
            byte[] bytes = new byte[8192];
            try
            {
                int n;
                // ReadAsync returns 0 when the remote side closes the connection, which ends the
                // loop without an exception.
                while ((n = await this.stream.ReadAsync(bytes, 0, bytes.Length)) > 0)
                {
                    parser.Write(bytes, 0, n);
                    byte[] packet;
                    while ((packet = parser.Parse()) != null)
                    {
                        // The inner loop keeps reassigning packet, so a closure over it could see
                        // a later packet or null. Each closure captures its own copy instead.
                        byte[] p = packet;
                        network.Post(() => this.Run(p));
                    }
                }
            }
            catch (Exception e)
            {
                network.Post(() => Log.Warning($"session {id} closed: {e.Message}"));
            }
            // Whether the stream ended or failed, a removal is posted, so Update disposes the
            // session on the main thread.
            network.Post(() => network.Remove(id));
        }

        public void Run(byte[] packet)
        {
            // Packets posted before disposal may still reach Run afterwards; they are dropped
            // here.
            if (this.IsDisposed)
            {
                return;
            }
            ushort opcode = BitConverter.ToUInt16(packet, Packet.OpcodeIndex);
            Type type = Game.Scene.GetComponent<OpcodeTypeComponent>().GetType(opcode);
            object message = this.Network.MessagePacker.DeserializeFrom(type, packet, Packet.MessageIndex, packet.Length - Packet.MessageIndex);
            // A response completes its Call only while its RpcId is pending. Every other message
            // goes to the dispatcher, including a response with no waiting call.
            if (message is IResponse response && this.requestCallback.Remove(response.RpcId, out ETTaskCompletionSource<IResponse> tcs))
            {
                tcs.SetResult(response);
                return;
            }
            this.Network.MessageDispatcher.Dispatch(this, opcode, message);
        }

        public void Send(IMessage message)
        {
            this.Send(Game.Scene.GetComponent<OpcodeTypeComponent>().GetOpcode(message.GetType()), message);
        }

        public void Send(ushort opcode, object message)
        {
            byte[] body = this.Network.MessagePacker.SerializeTo(message);
            int sizeLength = this.Network.PacketSizeLength;
            // size counts everything after the prefix. With a 2-byte prefix and a 30-byte body,
            // size is Packet.MessageIndex + 30 and the array is 2 bytes longer than that.
            int size = Packet.MessageIndex + body.Length;
            byte[] packet = new byte[sizeLength + size];
            if (sizeLength == Packet.PacketSizeLength4)
            {
                BitConverter.TryWriteBytes(new System.Span<byte>(packet, 0, Packet.PacketSizeLength4), size);
            }
            else
            {
                BitConverter.TryWriteBytes(new System.Span<byte>(packet, 0, Packet.PacketSizeLength2), (ushort)size);
            }
            // The opcode goes right after the prefix, at the start of what PacketParser.Parse
            // returns on the receiving side.
            BitConverter.TryWriteBytes(new System.Span<byte>(packet, sizeLength, 2), opcode);
            Array.Copy(body, 0, packet, sizeLength + Packet.MessageIndex, body.Length);
            // Locking keeps two concurrent Sends from interleaving the bytes of their packets on
            // the socket.
            lock (this.stream)
            {
                this.stream.Write(packet, 0, packet.Length);
            }
        }

        /// <summary>Sends the request under a new RPC id and completes with the response carrying it.</summary>
        public ETTask<IResponse> Call(IRequest request)
        {
            int rpcId = ++RpcId;
            ETTaskCompletionSource<IResponse> tcs = new ETTaskCompletionSource<IResponse>();
            // The call is registered before sending, so the response always finds its entry when
            // Run processes it.
            this.requestCallback[rpcId] = tcs;
            request.RpcId = rpcId;
            this.Send(request);
            return tcs.Task;
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();
            this.client?.Close();
            // Fails every pending Call with ERR_GameNetError, so each awaiter resumes with an
            // exception instead of waiting forever.
            foreach (ETTaskCompletionSource<IResponse> tcs in this.requestCallback.Values)
            {
                tcs.SetException(new Exception($"session disposed, error: {ErrorCode.ERR_GameNetError}"));
            }
            this.requestCallback.Clear();
        }
    }
}

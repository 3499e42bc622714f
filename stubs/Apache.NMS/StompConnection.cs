// Part of the Apache.NMS stand-in: one STOMP 1.1 connection to the broker (ActiveMQ's STOMP transport),
// serving as its own session. CONNECT, SUBSCRIBE (waiting for the broker's RECEIPT), SEND with
// content-length (the broker makes it a bytes message) and MESSAGE frames handed to the consumer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Apache.NMS
{
    internal class StompConnection : IConnection, ISession
    {
        private readonly string host;
        private readonly int port;
        private TcpClient client;
        private Stream stream;
        private Stream input;
        private readonly object writeLock = new object();
        private readonly object requestLock = new object();
        private readonly BlockingCollection<Dictionary<string, string>> replies = new BlockingCollection<Dictionary<string, string>>();
        private readonly ConcurrentDictionary<string, BlockingCollection<byte[]>> subscriptions = new ConcurrentDictionary<string, BlockingCollection<byte[]>>();
        private int lastId;

        public StompConnection(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public void Start()
        {
            if (client != null)
                return;
            client = new TcpClient(host, port);
            stream = client.GetStream();
            input = new BufferedStream(stream);
            new Thread(ReadLoop) { IsBackground = true }.Start();
            Request("CONNECT", "accept-version:1.1", "host:" + host, "heart-beat:0,0");
        }

        /// <summary>
        /// Every session is this connection itself, sharing its socket and subscriptions, whereas
        /// NMS creates a new session on each call.
        /// </summary>
        public ISession CreateSession()
        {
            return this;
        }

        public void Close()
        {
            try
            {
                Write("DISCONNECT", null);
            }
            catch (Exception) { }
            client?.Close();
        }

        public IMessageProducer CreateProducer(IDestination destination)
        {
            return new Producer { Connection = this, Name = ((Destination)destination).Name };
        }

        public IMessageConsumer CreateConsumer(IDestination destination)
        {
            string id = Interlocked.Increment(ref lastId).ToString();
            var queue = subscriptions[id] = new BlockingCollection<byte[]>();
            Request("SUBSCRIBE", "id:" + id, "destination:" + ((Destination)destination).Name, "ack:auto", "receipt:" + id);
            return new Consumer { Queue = queue };
        }

        public IBytesMessage CreateBytesMessage(byte[] body)
        {
            return new BytesMessage { Content = body };
        }

        /// <summary> Sends a frame and waits for the broker's answer (CONNECTED or RECEIPT); ERROR throws. </summary>
        private void Request(string command, params string[] headers)
        {
            lock (requestLock)
            {
                Write(command, null, headers);
                Dictionary<string, string> reply;
                if (!replies.TryTake(out reply, 10000))
                    throw new IOException("STOMP: no answer to " + command);
                if (reply[""] == "ERROR")
                    throw new IOException("STOMP: " + (reply.ContainsKey("message") ? reply["message"] : "ERROR"));
            }
        }

        private void Write(string command, byte[] body, params string[] headers)
        {
            var frame = new StringBuilder(command).Append('\n');
            foreach (var header in headers)
                frame.Append(header).Append('\n');
            if (body != null)
                frame.Append("content-length:").Append(body.Length).Append('\n');
            frame.Append('\n');
            var bytes = new MemoryStream();
            bytes.Write(Encoding.UTF8.GetBytes(frame.ToString()));
            bytes.Write(body ?? new byte[0]);
            bytes.WriteByte(0);
            lock (writeLock)
                stream.Write(bytes.ToArray());
        }

        private void ReadLoop()
        {
            try
            {
                while (true)
                {
                    string command = ReadLine();
                    if (command.Length == 0)
                        continue;
                    var headers = new Dictionary<string, string> { [""] = command };
                    for (string line = ReadLine(); line.Length > 0; line = ReadLine())
                    {
                        int colon = line.IndexOf(':');
                        headers.TryAdd(line.Substring(0, colon), line.Substring(colon + 1));
                    }
                    var body = new MemoryStream();
                    if (headers.ContainsKey("content-length"))
                    {
                        int length = int.Parse(headers["content-length"]);
                        for (int i = 0; i < length; i++)
                            body.WriteByte(ReadByte());
                        ReadByte();
                    }
                    else
                    {
                        for (byte b = ReadByte(); b != 0; b = ReadByte())
                            body.WriteByte(b);
                    }

                    BlockingCollection<byte[]> queue;
                    if (command == "MESSAGE")
                    {
                        if (subscriptions.TryGetValue(headers["subscription"], out queue))
                            queue.Add(body.ToArray());
                    }
                    else
                    {
                        replies.Add(headers);
                    }
                }
            }
            catch (Exception) { }
            foreach (var queue in subscriptions.Values)
                queue.CompleteAdding();
        }

        private byte ReadByte()
        {
            int b = input.ReadByte();
            if (b < 0)
                throw new EndOfStreamException();
            return (byte)b;
        }

        private string ReadLine()
        {
            var line = new MemoryStream();
            for (byte b = ReadByte(); b != '\n'; b = ReadByte())
                line.WriteByte(b);
            return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
        }

        private class Producer : IMessageProducer
        {
            public StompConnection Connection;
            public string Name;

            public void Send(IMessage message)
            {
                // Only bytes messages can be sent; any other IMessage fails the cast, though NMS
                // producers accept all message types.
                Connection.Write("SEND", ((IBytesMessage)message).Content ?? new byte[0], "destination:" + Name);
            }
        }

        private class Consumer : IMessageConsumer
        {
            public BlockingCollection<byte[]> Queue;

            public IMessage Receive(TimeSpan timeout)
            {
                byte[] body;
                // The returned message carries only the body; the frame's headers are dropped, so
                // no NMS message properties or ids are set.
                if (Queue.TryTake(out body, timeout))
                    return new BytesMessage { Content = body };
                if (Queue.IsCompleted)
                    throw new IOException("STOMP: connection closed");
                return null;
            }
        }
    }
}

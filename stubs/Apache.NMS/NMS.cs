// Stand-in for Apache.NMS (the .NET Messaging API), which NuGet does not serve here. Only the members
// the project calls: a connection factory for a broker URI, a session, "topic://" / "queue://"
// destinations, bytes messages, producer Send and consumer Receive with a timeout.
// StompConnection.cs does the real messaging with the broker over STOMP.
using System;

namespace Apache.NMS
{
    public interface IDestination { }

    public interface IMessage { }

    public interface IBytesMessage : IMessage
    {
        byte[] Content { get; set; }
    }

    public interface IMessageProducer
    {
        void Send(IMessage message);
    }

    public interface IMessageConsumer
    {
        /// <summary> The next message, or null when none arrives within the timeout. </summary>
        IMessage Receive(TimeSpan timeout);
    }

    public interface ISession
    {
        IMessageProducer CreateProducer(IDestination destination);
        IMessageConsumer CreateConsumer(IDestination destination);
        IBytesMessage CreateBytesMessage(byte[] body);
    }

    public interface IConnection
    {
        void Start();
        ISession CreateSession();
        void Close();
    }

    public interface IConnectionFactory
    {
        IConnection CreateConnection();
    }

    /// <summary> Takes a broker URI such as tcp://127.0.0.1:61613; the broker's STOMP port is meant. </summary>
    public class NMSConnectionFactory : IConnectionFactory
    {
        private readonly Uri brokerUri;

        public NMSConnectionFactory(string providerURI)
        {
            brokerUri = new Uri(providerURI);
        }

        public IConnection CreateConnection()
        {
            return new StompConnection(brokerUri.Host, brokerUri.Port > 0 ? brokerUri.Port : 61613);
        }
    }

    internal class Destination : IDestination
    {
        /// <summary> The STOMP name, e.g. /topic/VTMS_Data. </summary>
        public string Name;
    }

    internal class BytesMessage : IBytesMessage
    {
        public byte[] Content { get; set; }
    }
}

namespace Apache.NMS.Util
{
    public static class SessionUtil
    {
        /// <summary> "topic://X" names a topic; "queue://X" or a plain name a queue. </summary>
        public static IDestination GetDestination(ISession session, string destinationName)
        {
            if (destinationName.StartsWith("topic://", StringComparison.OrdinalIgnoreCase))
                return new Destination { Name = "/topic/" + destinationName.Substring(8) };
            if (destinationName.StartsWith("queue://", StringComparison.OrdinalIgnoreCase))
                destinationName = destinationName.Substring(8);
            return new Destination { Name = "/queue/" + destinationName };
        }
    }
}

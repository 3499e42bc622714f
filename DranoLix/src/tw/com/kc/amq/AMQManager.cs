using System;
using Apache.NMS;
using Apache.NMS.Util;

namespace tw.com.kc.amq
{
    /// <summary>
    /// ActiveMQ access of remote diagnosis, the cloud data monitor and the test page: one connection
    /// and session to the broker URL, producers and consumers for "topic://..." destinations, and
    /// bytes messages sent and received.
    /// </summary>
    public class AMQManager
    {
        /// <summary>
        /// Broker URL.
        /// </summary>
        protected string brokerUrl;

        protected IConnection connection;

        protected ISession session;

        public AMQManager(string brokerUrl)
        {
            this.brokerUrl = brokerUrl;
        }

        /// <summary>
        /// True while connected to the broker.
        /// </summary>
        public bool Enabled { get; protected set; }

        /// <summary>
        /// Connects to the broker; false on failure.
        /// </summary>
        public bool Connect()
        {
            try
            {
                connection = new NMSConnectionFactory(brokerUrl).CreateConnection();
                connection.Start();
                session = connection.CreateSession();
                Enabled = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                Close();
            }
            return Enabled;
        }

        public IMessageProducer CreateProducer(string destination)
        {
            return session.CreateProducer(SessionUtil.GetDestination(session, destination));
        }

        public IMessageConsumer CreateConsumer(string destination)
        {
            return session.CreateConsumer(SessionUtil.GetDestination(session, destination));
        }

        /// <summary>
        /// Sends the bytes as a bytes message; false on failure.
        /// </summary>
        public bool SendMessage(IMessageProducer producer, byte[] bytes)
        {
            try
            {
                producer.Send(session.CreateBytesMessage(bytes));
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Waits up to ms milliseconds for a bytes message; null on timeout.
        /// </summary>
        public byte[] RecvBytesMessage(IMessageConsumer consumer, int ms)
        {
            var message = consumer.Receive(TimeSpan.FromMilliseconds(ms)) as IBytesMessage;
            return message == null ? null : message.Content;
        }

        public void Close()
        {
            Enabled = false;
            try
            {
                if (connection != null)
                    connection.Close();
            }
            catch (Exception) { }
            connection = null;
            session = null;
        }
    }
}

using tw.com.kc.amq;
using tw.com.kc.data.cmd;
using Xunit;

namespace DranoLix.Tests
{
    // Needs the broker's STOMP port on 127.0.0.1:61613 (bash .ci/broker.sh start). AmqPagesTests use the same topics.
    [Collection("Amq")]
    public class AmqTests
    {
        private const string BrokerUrl = "tcp://127.0.0.1:61613";

        [Fact]
        public void BytesMessageGoesThroughTheBrokerAndAnEmptyTopicTimesOutWithNull()
        {
            var sender = new AMQManager(BrokerUrl);
            var receiver = new AMQManager(BrokerUrl);
            Assert.True(sender.Connect() && receiver.Connect());
            try
            {
                var consumer = receiver.CreateConsumer("topic://VTMS_Data");
                Assert.Null(receiver.RecvBytesMessage(consumer, 300));

                var bytes = new byte[] { 0x00, 0x0A, 0xFF, 0x00, 0x0D, 0x42 };
                Assert.True(sender.SendMessage(sender.CreateProducer("topic://VTMS_Data"), bytes));
                Assert.Equal(bytes, receiver.RecvBytesMessage(consumer, 5000));
            }
            finally
            {
                sender.Close();
                receiver.Close();
            }
        }

        [Fact]
        public void CtrlCmdFrameSurvivesTheRoundTrip()
        {
            var amq = new AMQManager(BrokerUrl);
            Assert.True(amq.Connect());
            try
            {
                var consumer = amq.CreateConsumer("topic://RecvCh");
                var manager = new CtrlCmdManager();
                var frame = manager.Create<ushort>(CtrlCmdFunction.RecordActiveMode, 1, 1);
                Assert.True(amq.SendMessage(amq.CreateProducer("topic://RecvCh"), frame));

                var cmd = manager.Unpack(amq.RecvBytesMessage(consumer, 5000));
                Assert.Equal(CtrlCmdFunction.RecordActiveMode, cmd.Function);
                Assert.Equal(1, cmd.Status);
            }
            finally
            {
                amq.Close();
            }
        }
    }
}

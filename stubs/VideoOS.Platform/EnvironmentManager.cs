// Stand-in for the VideoOS.Platform SDK's messaging: each message is delivered at once, on the
// caller's thread, to every receiver whose filter matches its id. The destination is handed to the
// receivers as it is; it does not narrow the delivery.
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    public delegate object MessageReceiver(Message message, FQID sender, FQID related);

    public class EnvironmentManager
    {
        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        private readonly List<KeyValuePair<MessageReceiver, MessageIdFilter>> _receivers = new List<KeyValuePair<MessageReceiver, MessageIdFilter>>();

        public object RegisterReceiver(MessageReceiver receiver, MessageIdFilter filter)
        {
            var registration = new KeyValuePair<MessageReceiver, MessageIdFilter>(receiver, filter);
            _receivers.Add(registration);
            return registration;
        }

        public void UnRegisterReceiver(object registration)
        {
            _receivers.Remove((KeyValuePair<MessageReceiver, MessageIdFilter>)registration);
        }

        public void SendMessage(Message message)
        {
            SendMessage(message, null);
        }

        public void SendMessage(Message message, FQID destination)
        {
            // A copy, since a receiver may register or unregister while the message is delivered.
            foreach (var registration in _receivers.Where(r => r.Value.MessageId == message.MessageId).ToList())
            {
                registration.Key(message, null, destination);
            }
        }
    }
}

namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId, object data = null)
        {
            MessageId = messageId;
            Data = data;
        }

        public string MessageId { get; }
        public object Data { get; }
    }

    public class MessageIdFilter
    {
        public MessageIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; }
    }

    public static class MessageId
    {
        public static class Control
        {
            public const string DriverCommand = "Control.DriverCommand";
            public const string DriverResponse = "Control.DriverResponse";
        }
    }
}

namespace VideoOS.Platform.Data
{
    public class DriverCommandData
    {
        public string Command { get; set; }
        public string Parameter { get; set; }
        public object SyncObject { get; set; }
    }

    public class DriverResponseData
    {
        public bool Success { get; set; }
        public string Response { get; set; }
    }
}

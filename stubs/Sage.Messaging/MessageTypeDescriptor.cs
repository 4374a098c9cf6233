// Stand-in for Sage.Messaging's message type descriptor: a message type with extended XML.
using System.Security;

namespace Sage.Messaging
{
    public interface IMessageTypeDescriptor
    {
        string ExtendedXml { get; set; }
        string Xml { get; }
    }

    public class MessageTypeDescriptor : IMessageTypeDescriptor
    {
        string _type;

        public MessageTypeDescriptor(string type) { _type = type; }

        public string ExtendedXml { get; set; }

        public string Xml
        {
            get { return "<Message Type=\"" + SecurityElement.Escape(_type) + "\">" + ExtendedXml + "</Message>"; }
        }
    }
}

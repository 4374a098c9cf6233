// Stand-in for the Sage.Messaging message types and responses: a message type is named by XML; a response is
// XML of <Success> elements holding <ReturnParam Name="" Value=""/> elements.
using System.Collections;
using System.Xml;

namespace Sage.Messaging
{
    public interface IReturnParam
    {
        string Value { get; }
    }

    public interface ISuccessResponse
    {
        ReturnParamCollection ReturnParams { get; }
    }

    public class ReturnParam : IReturnParam
    {
        internal string _name, _value;

        public string Value { get { return _value; } }
    }

    public class ReturnParamCollection : ArrayList
    {
        public IReturnParam Find(string name)
        {
            foreach (ReturnParam p in this)
                if (p._name == name)
                    return p;
            return null;
        }
    }

    public class SuccessResponse : ISuccessResponse
    {
        ReturnParamCollection _params = new ReturnParamCollection();

        public ReturnParamCollection ReturnParams { get { return _params; } }
    }

    public class MessageResponseCollection
    {
        ArrayList _successes;

        public MessageResponseCollection(string responseXml)
        {
            if (string.IsNullOrEmpty(responseXml))
                return;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(responseXml);
            _successes = new ArrayList();
            foreach (XmlElement s in doc.GetElementsByTagName("Success"))
            {
                SuccessResponse response = new SuccessResponse();
                foreach (XmlElement p in s.GetElementsByTagName("ReturnParam"))
                    response.ReturnParams.Add(new ReturnParam { _name = p.GetAttribute("Name"), _value = p.GetAttribute("Value") });
                _successes.Add(response);
            }
        }

        public int SuccessCount { get { return _successes == null ? 0 : _successes.Count; } }

        public ArrayList Successes { get { return _successes; } }
    }
}

// Stand-in for Sage.AOF.ResourceAgentFactory: serves the agents of a service defined in an embedded XML resource
// (<Service Name=""><Command Name=""><Agent Type="" Property="value" …/></Command></Service>). Each factory made
// registers its service by name, for the entity service to find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Sage.AOF
{
    public class ResourceAgentFactory
    {
        static Hashtable _services = new Hashtable();

        XmlDocument _definition = new XmlDocument();
        Assembly _assembly;

        public ResourceAgentFactory(string resourceName, Assembly assembly)
        {
            _assembly = assembly;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new ArgumentException("No resource " + resourceName + " in " + assembly.GetName().Name, "resourceName");
                _definition.Load(stream);
            }
            lock (_services)
                _services[ServiceName] = this;
        }

        public string ServiceName
        {
            get { return _definition.DocumentElement.GetAttribute("Name"); }
        }

        public static ResourceAgentFactory Find(string serviceName)
        {
            lock (_services)
                return (ResourceAgentFactory)_services[serviceName];
        }

        public Agent[] CreateAgents(string command)
        {
            XmlElement cmd = (XmlElement)_definition.DocumentElement.SelectSingleNode("Command[@Name='" + command.Replace("'", "") + "']");
            if (cmd == null)
                throw new ArgumentException("Service " + ServiceName + " has no command " + command, "command");
            List<Agent> agents = new List<Agent>();
            foreach (XmlElement a in cmd.SelectNodes("Agent"))
            {
                Type type = _assembly.GetType(a.GetAttribute("Type"), true);
                Agent agent = (Agent)Activator.CreateInstance(type);
                foreach (XmlAttribute p in a.Attributes)
                    if (p.Name != "Type")
                    {
                        PropertyInfo property = type.GetProperty(p.Name);
                        property.SetValue(agent, Convert.ChangeType(p.Value, property.PropertyType), null);
                    }
                agents.Add(agent);
            }
            return agents.ToArray();
        }
    }
}

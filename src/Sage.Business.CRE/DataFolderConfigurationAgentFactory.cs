using System.Reflection;
using System.Windows.Forms;
using System.Resources;
using Sage.AOF;

namespace Sage.Business.CRE
{
    /// <summary>
    /// AgentFactory class for the DataFolderConfiguration AOF Resource Service
    /// </summary>
    public class DataFolderConfigurationAgentFactory : ResourceAgentFactory
    {        
        /// <summary>
        /// Constructor
        /// </summary>
        public DataFolderConfigurationAgentFactory() : base("Sage.Business.CRE.DataFolderConfigurationService", Assembly.GetExecutingAssembly()) {}       
    }
}

/*
 * Holds an assembly path and a type name, and formats them with a procedure name into the CALL
 * text that the data accessor runs.
 */
using Sage.Data.AOF;

namespace Sage.MINOVIO.CloudIntegration.Data
{
    public abstract class CommandProviderBase : IDbCommands
    {
        private string _defaultAssembly;
        private string _defaultType;

        public CommandProviderBase(string assembly, string type)
        {
            _defaultAssembly = assembly;
            _defaultType = type;
        }

        #region public methods
        /// <summary>
        /// For example, assembly A.dll, type N.T and procedure spX give CALL A.dll;N.T;spX.
        /// </summary>
        public string Command(string commandName)
        {
            return string.Format("CALL {0};{1};{2}", DefaultAssembly, DefaultType, commandName);
        }
        #endregion
        #region internal and protected accessors
        internal string DefaultAssembly
        {
            get { return _defaultAssembly; }
        }

        internal string DefaultType
        {
            get { return _defaultType; }
        }

        #endregion

    }
}

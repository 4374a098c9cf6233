using System;

using Sage.Logging;

namespace Sage.Business.CRE
{
	public class SolvinorLogWriterAgent : Sage.AOF.Agent
	{
        private string _logMessage;

        private string _logDetail;

        private string _logDetailStyleSheetId;

        private string _logName = "";

        private string _logDetailName = "";

        private string _logDetailStyleSheetName = "";

        private LogType _logType;

        private LogSeverity _logSeverity;

        private string _taskName = "";
        
        public SolvinorLogWriterAgent()
			: base()
		{
			// The constructor for Agents is required to be public but there is really no need for the client
            // to create and manipulate Agents, thus clients should never use the defaut Agent constructor.
            // The intention is that by default Agents are to be created in xml, perhaps with the help of
            // the Customization Application (CA) which allows the Agents to be created using a Property Grid
            // which is more of a visual tool.  In either case, the client code should never need to create
            // and Agent programmatically, thus why the default constructor is not made private.
		}

		public SolvinorLogWriterAgent(string instanceName)
			: base()
		{
			this.InstanceName = instanceName;
		}
		
		protected override void OnActivate()
		{
            if (this.LogWorkingSetKey.Length > 0 &&
                base.workingSet.Contains(LogWorkingSetKey))
            {
                _logMessage = base.workingSet.GetValue(LogWorkingSetKey).ToString();
                _logDetail = null;
                _logDetailStyleSheetId = null;
                if (this.LogDetailWorkingSetKey.Length > 0 &&
                    base.workingSet.Contains(LogDetailWorkingSetKey))
                {
                    _logDetail = base.workingSet.GetValue(LogDetailWorkingSetKey).ToString();
                }
                if (this.LogDetailStyleSheetWorkingSetKey.Length > 0 &&
                    base.workingSet.Contains(LogDetailStyleSheetWorkingSetKey))
                {
                   _logDetailStyleSheetId = (string)(base.workingSet.GetValue(LogDetailStyleSheetWorkingSetKey));
                }
                WriteStringLog();
            }
		}

        /// <summary>
        /// The name of the LogWorkingSetKey to be created in the workingSet
        /// </summary>
        public string LogWorkingSetKey
        {
            get { return this._logName; }
            set { this._logName = value; }
        }

        /// <summary>
        /// The name of the LogDetailWorkingSetKey to be created in the workingSet
        /// </summary>
        public string LogDetailWorkingSetKey
        {
            get { return this._logDetailName; }
            set { this._logDetailName = value; }
        }

        /// <summary>
        /// The name of the LogDetailStyleSheetWorkingSetKey to be created in the workingSet
        /// </summary>
        public string LogDetailStyleSheetWorkingSetKey
        {
            get { return this._logDetailStyleSheetName; }
            set { this._logDetailStyleSheetName = value; }
        }

        /// <summary>
        /// The LogType for the log entry
        /// </summary>
        public LogType LogType
        {
            get { return this._logType; }
            set { this._logType = value; }
        }

        /// <summary>
        /// The LogSeverity for teh log entry
        /// </summary>
        public LogSeverity LogSeverity
        {
            get { return this._logSeverity; }
            set { this._logSeverity = value; }
        }

        /// <summary>
        /// The TaskName for the log entry
        /// </summary>
        public string TaskName
        {
            get { return this._taskName; }
            set { this._taskName = value; }
        }


		private void WriteStringLog()
		{
			try
			{
                LogEntry log = new LogEntry(this._logMessage,
                                this._logType,
                                this._logSeverity);

                if (!string.IsNullOrEmpty(this._logDetail))
                {
                    log.Details = this._logDetail;
                }

                if (this._logDetailStyleSheetId != null)
                {
                    log.DetailsStyleSheetId = this._logDetailStyleSheetId;
                }
                
                log.Create();
            }
			catch (Sage.Logging.LoggingException)
			{
				// Don't log. This is the logging agent and we tried but failed to log, causing an endless recursion
				// and possibly an infinite loop.
			}
		}
    }
}

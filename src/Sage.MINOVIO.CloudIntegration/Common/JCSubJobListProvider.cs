using System.Data;
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;



namespace Sage.MINOVIO.CloudIntegration.Common
{
	internal class JCSubJobListProvider : ListProviderBase<SubJob>
	{
		protected override string EntityName { get { return "[15I]"; } }
		protected override string EntitiesName { get {return "[15IP]"; }}
		protected override string DataFileType { get { return JCM.FileType; } }
		protected override string ApplicationName { get { return JCM.Application; } }
		protected override string ApplAbbr { get { return JCM.ApplAbbr; } }
		protected override MINOVIO.CloudIntegration.Data.CommandProviderBase CommandProvider { get { return new MINOVIO.CloudIntegration.Data.JCCommandProvider(); } }
		protected override string StoredProcedureName { get { return "spJCAllExtrasGeneralInfo"; } }

		internal override string GetRowKeyValues(DataRow row)
		{
			string SubJobID = row["XJOB"].ToString();
			string Extra = row["EXTRA"].ToString();
			return string.Format("[16I] {0}, [15I] {1}", SubJobID, Extra);
		}

		protected override SubJob CreateEntity(DataRow row)
		{
			SubJob subJob = new SubJob( // LinkTo Gold job which is actually the sub job
				row["XJOB"].ToString(), // I.e. Read the row within the XJOB's table value in row, this is coming from the joined recordset
				row["EXTRA"].ToString(),
				row["EXTRA"].ToString(),
				row["XDESC"].ToString(),
				JCJobListProvider.GetStatusValue(row["XSTATUS"].ToString())
				);
			return subJob;
		}
	}
}

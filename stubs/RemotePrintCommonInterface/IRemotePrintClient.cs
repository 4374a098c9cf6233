// Stand-in for the remote-print service's shared interface assembly (RemotePrintCommonInterface): the client
// interface that part 004's RemotePrintClient implements, and the report-parameter data contract both sides pass.
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RemotePrintCommonInterface
{
    public interface IRemotePrintClient
    {
        string Echo(string inVal);
        void SetURI(string uri);
        bool SetDefaultURI();
        string Execute(string app, string workingDirectory, string macro, string userID, string password);
        byte[] GetStatus(string appID, out string errorString);
        void UpdateStatus(int PID, byte[] status, out string errorString);
        void Terminate(string appID);
        bool UpdateListOfInstalledPrinters();
        bool IsPrinterValid(string printerName);
        bool IsDirectoryAccessible(string path);
        void GeneratePdf(string dataFolder, string userId, string password, string entityId, string reportDesignPath, string outputReportPath);
        void GenerateSQLReportAsPdf(string datafolder, string reportfile, string pdffile, IList<ReportParameterDTO> parms);
        void GenerateSQLReportAsExcel(string datafolder, string reportfile, string excelfile, IList<ReportParameterDTO> parms);
        bool ValidateReport(string reportfile);
        IList<ReportParameterDTO> RetrieveReportParamters(string dataFolder, string reportfile);
    }

    /// <summary>One report parameter: its name and the value given for it (the stand-in service reads and fills these).</summary>
    [DataContract]
    public class ReportParameterDTO
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }
    }
}

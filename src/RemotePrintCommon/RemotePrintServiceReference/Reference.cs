namespace RemotePrintCommon.RemotePrintServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RemotePrintServiceReference.IRemotePrint")]
    public interface IRemotePrint {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/Echo", ReplyAction="http://tempuri.org/IRemotePrint/EchoResponse")]
        string Echo(string value);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/Execute", ReplyAction="http://tempuri.org/IRemotePrint/ExecuteResponse")]
        string Execute(string app, string workingDirectory, string macro, string userID, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/GetStatus", ReplyAction="http://tempuri.org/IRemotePrint/GetStatusResponse")]
        byte[] GetStatus(string appID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/UpdateStatus", ReplyAction="http://tempuri.org/IRemotePrint/UpdateStatusResponse")]
        void UpdateStatus(int PID, byte[] status);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/Terminate", ReplyAction="http://tempuri.org/IRemotePrint/TerminateResponse")]
        void Terminate(string appID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/IsPrinterValid", ReplyAction="http://tempuri.org/IRemotePrint/IsPrinterValidResponse")]
        bool IsPrinterValid(string printerName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/IsDirectoryAccessible", ReplyAction="http://tempuri.org/IRemotePrint/IsDirectoryAccessibleResponse")]
        bool IsDirectoryAccessible(string path);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/GeneratePdf", ReplyAction="http://tempuri.org/IRemotePrint/GeneratePdfResponse")]
        void GeneratePdf(string dataFolder, string userId, string password, string entityId, string reportDesignPath, string reportOutputPath);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/GenerateSQLReportAsPdf", ReplyAction="http://tempuri.org/IRemotePrint/GenerateSQLReportAsPdfResponse")]
        void GenerateSQLReportAsPdf(string datafolder, string reportfile, string pdffile, RemotePrintCommonInterface.ReportParameterDTO[] parms);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/GenerateSQLReportAsExcel", ReplyAction="http://tempuri.org/IRemotePrint/GenerateSQLReportAsExcelResponse")]
        void GenerateSQLReportAsExcel(string datafolder, string reportfile, string excelfile, RemotePrintCommonInterface.ReportParameterDTO[] parms);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/ValidateReport", ReplyAction="http://tempuri.org/IRemotePrint/ValidateReportResponse")]
        bool ValidateReport(string designFilePath);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRemotePrint/RetrieveReportParameters", ReplyAction="http://tempuri.org/IRemotePrint/RetrieveReportParametersResponse")]
        RemotePrintCommonInterface.ReportParameterDTO[] RetrieveReportParameters(string datafolder, string designFilePath);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class RemotePrintClient : System.ServiceModel.ClientBase<RemotePrintCommon.RemotePrintServiceReference.IRemotePrint>, RemotePrintCommon.RemotePrintServiceReference.IRemotePrint {
        
        public RemotePrintClient() {
        }
        
        public RemotePrintClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public RemotePrintClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RemotePrintClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public RemotePrintClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string Echo(string value) {
            return base.Channel.Echo(value);
        }
        
        public string Execute(string app, string workingDirectory, string macro, string userID, string password) {
            return base.Channel.Execute(app, workingDirectory, macro, userID, password);
        }
        
        public byte[] GetStatus(string appID) {
            return base.Channel.GetStatus(appID);
        }
        
        public void UpdateStatus(int PID, byte[] status) {
            base.Channel.UpdateStatus(PID, status);
        }
        
        public void Terminate(string appID) {
            base.Channel.Terminate(appID);
        }
        
        public bool IsPrinterValid(string printerName) {
            return base.Channel.IsPrinterValid(printerName);
        }
        
        public bool IsDirectoryAccessible(string path) {
            return base.Channel.IsDirectoryAccessible(path);
        }
        
        public void GeneratePdf(string dataFolder, string userId, string password, string entityId, string reportDesignPath, string reportOutputPath) {
            base.Channel.GeneratePdf(dataFolder, userId, password, entityId, reportDesignPath, reportOutputPath);
        }
        
        public void GenerateSQLReportAsPdf(string datafolder, string reportfile, string pdffile, RemotePrintCommonInterface.ReportParameterDTO[] parms) {
            base.Channel.GenerateSQLReportAsPdf(datafolder, reportfile, pdffile, parms);
        }
        
        public void GenerateSQLReportAsExcel(string datafolder, string reportfile, string excelfile, RemotePrintCommonInterface.ReportParameterDTO[] parms) {
            base.Channel.GenerateSQLReportAsExcel(datafolder, reportfile, excelfile, parms);
        }
        
        public bool ValidateReport(string designFilePath) {
            return base.Channel.ValidateReport(designFilePath);
        }
        
        public RemotePrintCommonInterface.ReportParameterDTO[] RetrieveReportParameters(string datafolder, string designFilePath) {
            return base.Channel.RetrieveReportParameters(datafolder, designFilePath);
        }
    }
}

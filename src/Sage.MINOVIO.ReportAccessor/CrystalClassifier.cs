/*
 * Opens a Crystal report design through the Report wrapper and reads its description mode and
 * table names once. From those it answers three questions: whether every table maps to a known
 * file type, whether any table appears in an application's job or vendor table list, and which
 * field to compare in a job or vendor selection formula. Each query loads the design on demand.
 * The filter checks rebuild an application-to-table-list map from the current description mode
 * before searching it. ReportListElement wraps a status, a message and a list of items into a
 * ReportList XML element.
 */
using Sage.Business.Reporting;
using Sage.Data;
using System;
using Sage.MINOVIO.CloudIntegration.Common;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// Plain field holder with empty-string defaults for the three names; _reportType starts at 0.
    /// </summary>
    internal class InternalReport
    {
        public int _reportType;
        public string _name = string.Empty;
        public string _designName = string.Empty;
        public string _filePath = string.Empty;

        public InternalReport()
        { }
    }


    /// <summary>
    /// Result object for a report listing: it starts as a success with a fixed message and an empty
    /// item list, and every item it receives is wrapped in a new ReportListItemElement built from
    /// that item.
    /// </summary>
    public class ReportListElement
    {
        ReportAccessStatusEnum _status = ReportAccessStatusEnum.ReportAccessSuccessful;
        string _message = "Report list was generated successfully.";
        List<ReportListItemElement> _reportListItemElements = new List<ReportListItemElement>();

        /// <summary>
        /// Private, so callers outside the class read and set the status only through
        /// StatusAsBoolean.
        /// </summary>
        private ReportAccessStatusEnum Status
        {
            get { return _status; }
            set { _status = value; }
        }

        public bool StatusAsBoolean
        {
            get
            {
                // Maps the two-value enum onto a bool: ReportAccessSuccessful is true and anything
                // else is false.
                if (_status == ReportAccessStatusEnum.ReportAccessSuccessful)
                    return true;

                return false;
            }
            set
            {
                // Setting false selects ReportAccessFailed but leaves Message unchanged, so a
                // caller that marks a failure should also replace the default success message.
                if (value == true)
                    _status = ReportAccessStatusEnum.ReportAccessSuccessful;
                else
                    _status = ReportAccessStatusEnum.ReportAccessFailed;
            }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public List<ReportListItemElement> ReportListItemElements
        {
            get
            {
                // Guards against a null field so that Add calls made through this getter always
                // have a list.
                if (_reportListItemElements == null)
                    _reportListItemElements = new List<ReportListItemElement>();

                return _reportListItemElements;
            }
            set
            {
                // Replaces the list rather than appending to it; each incoming item goes through
                // AddReportListItemElement, so the stored list is a new list of newly built
                // elements, not the caller's list.
                _reportListItemElements = new List<ReportListItemElement>();

                foreach (ReportListItemElement rpElement in value)
                {
                    this.AddReportListItemElement(rpElement);
                }
            }
        }

        private enum ReportAccessStatusEnum
        {
            ReportAccessFailed = 0,
            ReportAccessSuccessful = 1
        }

        /// <summary>
        /// Assigns through the properties, so the item list is rebuilt item by item exactly as in
        /// the ReportListItemElements setter.
        /// </summary>
        private ReportListElement(ReportAccessStatusEnum status, string message, List<ReportListItemElement> reportListItemElements)
        {
            this.Status = status;
            this.Message = message;
            this.ReportListItemElements = reportListItemElements;
        }

        /// <summary>
        /// Private copy constructor; it can read the source's private Status, which outside code
        /// cannot.
        /// </summary>
        private ReportListElement(ReportListElement reportListElement)
            : this(reportListElement.Status, reportListElement.Message, reportListElement.ReportListItemElements)
        { }

        public ReportListElement()
        { }

        public void AddReportListItemElement(ReportListItemElement reportListItemElement)
        {
            // Adds a new ReportListItemElement constructed from the argument, not the argument
            // itself, through the null-guarding getter.
            this.ReportListItemElements.Add(new ReportListItemElement(reportListItemElement));
        }

        public void AddReportListItemElementList(List<ReportListItemElement> reportListItemElements)
        {
            foreach (ReportListItemElement rpListItemElement in reportListItemElements)
            {
                this.AddReportListItemElement(rpListItemElement);
            }
        }

        public XElement ToXML()
        {
            // Status is written as a bool attribute, which LINQ to XML renders as "true" or
            // "false".
            XElement element = new XElement("ReportList",
                new XAttribute("Status", this.StatusAsBoolean),
                new XAttribute("Message", this.Message));

            // The ReportListItems container is emitted only when at least one item exists; an
            // empty list yields a bare ReportList element with just its two attributes.
            if (this.ReportListItemElements.Count > 0)
            {
                List<XElement> elementsToAdd = new List<XElement>();

                foreach (ReportListItemElement rpListItemElement in this.ReportListItemElements)
                {
                    // new XElement(XElement) copies each item's XML before it is collected into
                    // the container.
                    elementsToAdd.Add(new XElement(rpListItemElement.ToXML()));
                }

                XElement elementContainer = new XElement("ReportListItems", elementsToAdd.ToArray());
                
                element.Add(elementContainer);
            }                
            
            return element;
        }

        public override string ToString()
        {
            return this.ToXML().ToString();
        }
    }


    /// <summary>
    /// Works on one Crystal design at a time and owns the loaded Report object, which is released
    /// by UnloadReport, LoadReport(string) or an explicit Dispose.
    /// </summary>
    public class ReportClassifierForCrystal : IDisposable
    {
        /// <summary>
        /// These values are the inner keys of _tableListMap and select which of an application's
        /// two lists is searched.
        /// </summary>
        internal enum InternalClassificationTypeEnum
        {
            Job = 0, 
            Vendor = 1
        }

        private Report _report;
        /// <summary>
        /// True only after a successful Load; every query checks it and calls LoadReport again when
        /// it is false.
        /// </summary>
        private bool _reportLoaded;
        private DescriptionModeEnum _descMode;
        private string _reportPath = string.Empty;
        
        /// <summary>
        /// Sets the order in which SupportsFilterByApps searches; every entry must also be added as
        /// a key by BuildTableListMap, or GetTableList throws KeyNotFoundException.
        /// </summary>
        private string[] _appAbbr = {"AP", "AR", "AB", "BL", "CM", "CN", "EQ", "GL", "IA", "JC", "PJ", "PM", "PR", "RT", "TC", "TX"};
        /// <summary>
        /// Filled from the design on a successful load and cleared by UnloadReport; while it is
        /// null every table loop below is skipped.
        /// </summary>
        private string[] _tsTableNames;
        private bool _alreadyDisposed = false;

        /// <summary>
        /// One table-list object per application and filter kind, created afresh by
        /// InitializeFilterTableLists each time the map is built.
        /// </summary>
        private APTableListForJobFilter _apTableListForJob;
        private ARTableListForJobFilter _arTableListForJob;
        private ABTableListForJobFilter _abTableListForJob;
        private BLTableListForJobFilter _blTableListForJob;
        private CMTableListForJobFilter _cmTableListForJob;
        private CNTableListForJobFilter _cnTableListForJob;
        private EQTableListForJobFilter _eqTableListForJob;
        private GLTableListForJobFilter _glTableListForJob;
        private IATableListForJobFilter _iaTableListForJob;
        private JCTableListForJobFilter _jcTableListForJob;
        private PJTableListForJobFilter _pjTableListForJob;
        private PMTableListForJobFilter _pmTableListForJob;
        private PRTableListForJobFilter _prTableListForJob;
        private RTTableListForJobFilter _rtTableListForJob;
        private TCTableListForJobFilter _tcTableListForJob;
        private TXTableListForJobFilter _txTableListForJob;

        private APTableListForVendorFilter _apTableListForVendor;
        private ARTableListForVendorFilter _arTableListForVendor;
        private ABTableListForVendorFilter _abTableListForVendor;
        private BLTableListForVendorFilter _blTableListForVendor;
        private CMTableListForVendorFilter _cmTableListForVendor;
        private CNTableListForVendorFilter _cnTableListForVendor;
        private EQTableListForVendorFilter _eqTableListForVendor;
        private GLTableListForVendorFilter _glTableListForVendor;
        private IATableListForVendorFilter _iaTableListForVendor;
        private JCTableListForVendorFilter _jcTableListForVendor;
        private PJTableListForVendorFilter _pjTableListForVendor;
        private PMTableListForVendorFilter _pmTableListForVendor;
        private PRTableListForVendorFilter _prTableListForVendor;
        private RTTableListForVendorFilter _rtTableListForVendor;
        private TCTableListForVendorFilter _tcTableListForVendor;
        private TXTableListForVendorFilter _txTableListForVendor;

        /// <summary>
        /// The outer key is the application abbreviation and the inner key the filter kind; each
        /// list holds file-type and record-type pairs that are matched against the design's tables.
        /// </summary>
        private Dictionary<string, Dictionary<InternalClassificationTypeEnum, List<KeyValuePair<string, string>>>> _tableListMap;

        public ReportClassifierForCrystal()
        { }

        public ReportClassifierForCrystal(string reportPath)
        {
            _reportPath = reportPath;
        }

        /// <summary>
        /// Calls Dispose(false), which skips UnloadReport, so the finalizer never disposes the
        /// Report object.
        /// </summary>
        ~ReportClassifierForCrystal()
        {
            Dispose(false);
        }

        public void LoadReport()
        {
            if (_report != null)
                _report.Dispose();

            _report = new Report();

            // The result of Load becomes the loaded flag. When Load fails, the description mode
            // and table names keep their previous values, which on a new or unloaded instance
            // means null names.
            _reportLoaded = _report.Load(_reportPath);

            if (_reportLoaded)
            {
                // The description mode is passed to every GetFileType and GetRecordType call and
                // to the field-list and table-list constructors, so it must come from the same
                // load as the table names.
                _descMode = _report.GetDescriptionMode(true);
                _tsTableNames = _report.GetTableNames(false);
            }
        }

        /// <summary>
        /// Unloads first so the old Report is disposed before the field is replaced, then returns
        /// whether the new path loaded.
        /// </summary>
        public bool LoadReport(string reportPath)
        {
            UnloadReport();

            _reportPath = reportPath;
            LoadReport();

            return (_reportLoaded);
        }

        public void UnloadReport()
        {
            // Does nothing unless a Report object exists; it also clears the path, so a later
            // parameterless LoadReport has no path until LoadReport(string) supplies one.
            if (_report != null)
            {
                _report.Dispose();
                _report = null;

                _reportLoaded = false;
                _reportPath = string.Empty;
                _descMode = default(DescriptionModeEnum);
                _tsTableNames = null;
            }
        }

        public bool ValidTables(bool bThrowException)
        {
            bool isValid = true;

            if (!_reportLoaded)
                LoadReport();

            if (_tsTableNames != null)
            {
                string fileType;

                foreach (String tableName in _tsTableNames)
                {
                    fileType = Report.GetFileType(tableName, _descMode);

                    try
                    {
                        // The returned file names are not used; the call only tests the file type,
                        // and any exception it throws marks the table invalid.
                        FileHelpers.GetDefaultFileNamesForFileExtension(fileType);
                    }
                    catch (Exception ex)
                    {
                        isValid = false;

                        // With the flag set, the first failing table stops the scan and surfaces
                        // as a plain Exception with the same message; otherwise the scan continues
                        // over the remaining tables and the method returns false.
                        if (bThrowException)
                            throw new Exception(ex.Message);
                    }
                }
            }

            // Also true when no table names were read, for example after a failed load, because
            // the loop never runs.
            return isValid;
        }

        public bool SupportsJobFilter()
        {
            bool bSupportsJobFilter = false;

            if (!_reportLoaded)
                LoadReport();

            // Rebuilt on every call so the lists match the description mode of the design that is
            // currently loaded.
            BuildTableListMap();

            // True when any design table matches a job pair in any application's list.
            bSupportsJobFilter = this.SupportsFilterByApps(InternalClassificationTypeEnum.Job);

            return (bSupportsJobFilter);
        }

        public bool SupportsVendorFilter()
        {
            bool bSupportsVendorFilter = false;

            if (!_reportLoaded)
                LoadReport();

            BuildTableListMap();

            // Same procedure as SupportsJobFilter, searching the vendor lists instead.
            bSupportsVendorFilter = this.SupportsFilterByApps(InternalClassificationTypeEnum.Vendor);

            return (bSupportsVendorFilter);
        }

        public string GetJobFilterText(string jobValue)
        {
            string jobFilter = "";
            if (!_reportLoaded)
                this.LoadReport();

            // Maps keys of the form fileType_recType to the job field name for that record type.
            FieldListForJobFilter fieldJob = new FieldListForJobFilter(_descMode);

            if (_tsTableNames != null)
            {
                string fileType;
                string recType;
                string fileRecKey;
                string fileJobField;
                string tableAlias;
                foreach (String tableName in _tsTableNames)
                {
                    fileType = Report.GetFileType(tableName, _descMode);
                    recType = Report.GetRecordType(tableName, _descMode);

                    // For file type F and record type R the key is "F_R"; the first table in
                    // design order whose key is present decides the field, and the loop stops
                    // there.
                    fileRecKey = fileType + "_" + recType;

                    if (fieldJob.FieldList.ContainsKey(fileRecKey))
                    {
                        fileJobField = fieldJob.FieldList[fileRecKey];
                        tableAlias = _report.GetTableAliasForTableName(tableName);

                        // With alias T, field J and the value 12"A the result is {T.J} = "12""A";
                        // a null value concatenates as empty text, giving {T.J} = "".
                        jobFilter = "{" + tableAlias + "." + fileJobField + "} = \"" + EscapeFormulaString(jobValue) + "\"";

                        break;
                    }
                }
            }

            // Empty when no table matches or when no table names were read.
            return (jobFilter);
        }

        /// <summary>
        /// Same lookup as GetJobFilterText but against the vendor field list, with the same key
        /// format, first-match rule and quoting.
        /// </summary>
        public string GetVendorFilterText(string vendorValue)
        {
            string vendorFilter = "";
            if (!_reportLoaded)
                this.LoadReport();

            FieldListForVendorFilter fieldVendor = new FieldListForVendorFilter(_descMode);

            if (_tsTableNames != null)
            {
                string fileType;
                string recType;
                string fileRecKey;
                string fileVendorField;
                string tableAlias;
                foreach (String tableName in _tsTableNames)
                {
                    fileType = Report.GetFileType(tableName, _descMode);
                    recType = Report.GetRecordType(tableName, _descMode);

                    fileRecKey = fileType + "_" + recType;

                    if (fieldVendor.FieldList.ContainsKey(fileRecKey))
                    {
                        fileVendorField = fieldVendor.FieldList[fileRecKey];
                        tableAlias = _report.GetTableAliasForTableName(tableName);

                        vendorFilter = "{" + tableAlias + "." + fileVendorField + "} = \"" + EscapeFormulaString(vendorValue) + "\"";

                        break;
                    }
                }
            }

            return (vendorFilter);
        }

        /// <summary>
        /// Doubles every double quote so the value cannot close the formula's quoted literal early;
        /// null is returned unchanged.
        /// </summary>
        private static string EscapeFormulaString(string value)
        {
            if (value == null)
                return value;

            return value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Must run after the description mode is known; the constructors that take _descMode
        /// depend on it, and the others are built without it.
        /// </summary>
        private void InitializeFilterTableLists()
        {
            _apTableListForJob = new APTableListForJobFilter(_descMode);
            _arTableListForJob = new ARTableListForJobFilter(_descMode);
            _abTableListForJob = new ABTableListForJobFilter();
            _blTableListForJob = new BLTableListForJobFilter(_descMode);
            _cmTableListForJob = new CMTableListForJobFilter();
            _cnTableListForJob = new CNTableListForJobFilter(_descMode);
            _eqTableListForJob = new EQTableListForJobFilter(_descMode);
            _glTableListForJob = new GLTableListForJobFilter(_descMode);
            _iaTableListForJob = new IATableListForJobFilter(_descMode);
            _jcTableListForJob = new JCTableListForJobFilter(_descMode);
            _pjTableListForJob = new PJTableListForJobFilter(_descMode);
            _pmTableListForJob = new PMTableListForJobFilter();
            _prTableListForJob = new PRTableListForJobFilter(_descMode);
            _rtTableListForJob = new RTTableListForJobFilter();
            _tcTableListForJob = new TCTableListForJobFilter(_descMode);
            _txTableListForJob = new TXTableListForJobFilter();

            _apTableListForVendor = new APTableListForVendorFilter(_descMode);
            _arTableListForVendor = new ARTableListForVendorFilter();
            _abTableListForVendor = new ABTableListForVendorFilter();
            _blTableListForVendor = new BLTableListForVendorFilter(_descMode);
            _cmTableListForVendor = new CMTableListForVendorFilter();
            _cnTableListForVendor = new CNTableListForVendorFilter();
            _eqTableListForVendor = new EQTableListForVendorFilter(_descMode);
            _glTableListForVendor = new GLTableListForVendorFilter(_descMode);
            _iaTableListForVendor = new IATableListForVendorFilter(_descMode);
            _jcTableListForVendor = new JCTableListForVendorFilter(_descMode);
            _pjTableListForVendor = new PJTableListForVendorFilter(_descMode);
            _pmTableListForVendor = new PMTableListForVendorFilter(_descMode);
            _prTableListForVendor = new PRTableListForVendorFilter();
            _rtTableListForVendor = new RTTableListForVendorFilter();
            _tcTableListForVendor = new TCTableListForVendorFilter();
            _txTableListForVendor = new TXTableListForVendorFilter();
        }

        /// <summary>
        /// Checks applications in _appAbbr order and stops at the first one that matches; false
        /// when none matches or no tables are loaded.
        /// </summary>
        private bool SupportsFilterByApps(InternalClassificationTypeEnum filterType)
        {
            bool bSupportsFilter = false;

            foreach (string appAbbr in _appAbbr)
            {
                bSupportsFilter = this.SupportsFilterByApp(appAbbr, filterType);

                if (bSupportsFilter)
                    break;
            }

            return (bSupportsFilter);
        }

        private bool SupportsFilterByApp(string app, InternalClassificationTypeEnum filterType)
        {
            bool bSupportsFilter = false;
            List<KeyValuePair<string, string>> tableList = new List<KeyValuePair<string,string>>();

            tableList = this.GetTableList(app, filterType);

            bSupportsFilter = this.SupportsFilter(tableList);

            return bSupportsFilter;
        }

        private List<KeyValuePair<string, string>> GetTableList(string app, ReportClassifierForCrystal.InternalClassificationTypeEnum filterType)
        {
            List<KeyValuePair<string, string>> tableList = new List<KeyValuePair<string, string>>();

            // Throws KeyNotFoundException if app was not added by BuildTableListMap; the empty
            // list created just above is discarded.
            tableList = _tableListMap[app][filterType];

            return tableList;
        }

        /// <summary>
        /// Replaces the whole map on each call; Dictionary.Add throws on a duplicate key, so each
        /// abbreviation may be added only once here.
        /// </summary>
        private void BuildTableListMap()
        {
            _tableListMap = new Dictionary<string, Dictionary<InternalClassificationTypeEnum, List<KeyValuePair<string, string>>>>();

            this.InitializeFilterTableLists();

            this.AddTableListToMap("AP", _apTableListForJob.TableList, _apTableListForVendor.TableList);
            this.AddTableListToMap("AR", _arTableListForJob.TableList, _arTableListForVendor.TableList);
            this.AddTableListToMap("AB", _abTableListForJob.TableList, _abTableListForVendor.TableList);
            this.AddTableListToMap("BL", _blTableListForJob.TableList, _blTableListForVendor.TableList);
            this.AddTableListToMap("CM", _cmTableListForJob.TableList, _cmTableListForVendor.TableList);
            this.AddTableListToMap("CN", _cnTableListForJob.TableList, _cnTableListForVendor.TableList);
            this.AddTableListToMap("EQ", _eqTableListForJob.TableList, _eqTableListForVendor.TableList);
            this.AddTableListToMap("GL", _glTableListForJob.TableList, _glTableListForVendor.TableList);
            this.AddTableListToMap("IA", _iaTableListForJob.TableList, _iaTableListForVendor.TableList);
            this.AddTableListToMap("JC", _jcTableListForJob.TableList, _jcTableListForVendor.TableList);
            this.AddTableListToMap("PJ", _pjTableListForJob.TableList, _pjTableListForVendor.TableList);
            this.AddTableListToMap("PM", _pmTableListForJob.TableList, _pmTableListForVendor.TableList);
            this.AddTableListToMap("PR", _prTableListForJob.TableList, _prTableListForVendor.TableList);
            this.AddTableListToMap("RT", _rtTableListForJob.TableList, _rtTableListForVendor.TableList);
            this.AddTableListToMap("TC", _tcTableListForJob.TableList, _tcTableListForVendor.TableList);
            this.AddTableListToMap("TX", _txTableListForJob.TableList, _txTableListForVendor.TableList);
        }

        private void AddTableListToMap(string appName, List<KeyValuePair<string, string>> jobTableList, List<KeyValuePair<string, string>> vendorTableList)
        {
            Dictionary<InternalClassificationTypeEnum, List<KeyValuePair<string, string>>> classificationDictionary = new Dictionary<InternalClassificationTypeEnum,List<KeyValuePair<string,string>>>();

            classificationDictionary.Add(InternalClassificationTypeEnum.Job, jobTableList);
            classificationDictionary.Add(InternalClassificationTypeEnum.Vendor, vendorTableList);

            _tableListMap.Add(appName, classificationDictionary);
        }

        /// <summary>
        /// The outer loop runs over the design's tables; the result is true as soon as one table's
        /// file type and record type both equal a single pair in the list.
        /// </summary>
        private bool SupportsFilter(List<KeyValuePair<string, string>> tableList)
        {
            bool bSupports = false;

            if (_tsTableNames != null)
            {
                string fileType;
                string recType;

                foreach (String tableName in _tsTableNames)
                {
                    fileType = Report.GetFileType(tableName, _descMode);
                    recType = Report.GetRecordType(tableName, _descMode);

                    bSupports = SupportsFilter(fileType, recType, tableList);

                    if (bSupports)
                        break;
                }
            }

            return (bSupports);
        }

        private static bool SupportsFilter(string fileType, string recType, List<KeyValuePair<string, string>> tableList)
        {
            bool bSupports = false;

            foreach (KeyValuePair<string, string> tableNameFileRec in tableList)
            {
                // Comparison ignores case under the current culture, and both parts must match the
                // same pair, so a file type from one pair and a record type from another do not
                // count.
                bSupports = (fileType.Equals(tableNameFileRec.Key, StringComparison.CurrentCultureIgnoreCase) && recType.Equals(tableNameFileRec.Value, StringComparison.CurrentCultureIgnoreCase));

                if (bSupports)
                    break;
            }

            return bSupports;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _alreadyDisposed turns repeat calls into no-ops; the report is unloaded only on the
        /// explicit Dispose path, never from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (_alreadyDisposed)
                return;

            if (isDisposing)
                UnloadReport();
            
            _alreadyDisposed = true;
        }

        #endregion
    }
}

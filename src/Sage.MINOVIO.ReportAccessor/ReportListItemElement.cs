/*
 * Holds one report list entry: its report type, design name, path, menu path and two lists of data
 * file and report parameter elements, and writes it out as a ReportListItem XML element. The list
 * setters, the Add methods and the constructors all put a new element, built from each given item,
 * into lists this object creates itself. The report type can be converted to and from integer
 * codes. ToString returns the same XML that ToXML builds, as text.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
    public class ReportListItemElement
    {
        private ReportTypeEnum _reportType = ReportTypeEnum.UndefinedType;
        public ReportTypeEnum ReportType
        {
            get
            {
                return this._reportType;
            }
            set
            {
                this._reportType = value;
            }
        }

        /// <summary>
        /// Maps the integer codes 0, 1 and 2 to Solvinor, Special and Crystal. Any other value,
        /// such as -1 or 3, matches no case and returns UndefinedType.
        /// </summary>
        public static ReportTypeEnum ReportTypeIntToEnum(int reportTypeInt)
        {
            ReportTypeEnum result = ReportTypeEnum.UndefinedType;

            switch (reportTypeInt)
            {
                case 0:
                    result = ReportTypeEnum.Solvinor;
                    break;
                case 1:
                    result = ReportTypeEnum.Special;
                    break;
                case 2:
                    result = ReportTypeEnum.Crystal;
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Reverses ReportTypeIntToEnum for the three known types. UndefinedType, or any other
        /// value, returns 9999. ReportTypeIntToEnum maps 9999 back to UndefinedType, so a round
        /// trip keeps the value.
        /// </summary>
        public static int ReportTypeEnumToInt(ReportTypeEnum reportTypeEnum)
        {
            int result = 9999;

            switch (reportTypeEnum)
            {
                case ReportTypeEnum.Solvinor:
                    result = 0;
                    break;
                case ReportTypeEnum.Special:
                    result = 1;
                    break;
                case ReportTypeEnum.Crystal:
                    result = 2;
                    break;
            }

            return result;
        }

        private string _reportDesignName = string.Empty;
        public string ReportDesignName
        {
            get
            {
                return this._reportDesignName;
            }
            set
            {
                this._reportDesignName = value;
            }
        }

        private string _reportPath = string.Empty;
        public string ReportPath
        {
            get
            {
                return this._reportPath;
            }
            set
            {
                this._reportPath = value;
            }
        }

        private MenuPathElement _menuPathElement = new MenuPathElement();
        public MenuPathElement MenuPathElement 
        {
            get
            {
                return this._menuPathElement;
            }
            set
            {
                this._menuPathElement = value;
            }
        }

        /// <summary>
        /// Starts as an empty list, so Count and Add work on a new object without setting anything
        /// first.
        /// </summary>
        private List<DataFileElement> _dataFileElements = new List<DataFileElement>();
        public List<DataFileElement> DataFileElements 
        {
            get
            {
                // Rebuilds the list if the field is null, so callers and the Add methods always
                // get a list they can use.
                if(this._dataFileElements == null)
                    this._dataFileElements = new List<DataFileElement>();

                return this._dataFileElements;
            }
            set
            {
                // Replaces the list rather than adding to the old one. Each item then goes through
                // AddDataFileElement, so the stored items are new objects and not the caller's. A
                // null value fails in the foreach with a NullReferenceException.
                this._dataFileElements = new List<DataFileElement>();

                foreach(DataFileElement dataFileElement in value)
                    this.AddDataFileElement(dataFileElement);
            }
        }

        private List<ReportParameterElement> _reportParameterElements = new List<ReportParameterElement>();
        public List<ReportParameterElement> ReportParameterElements 
        {
            get
            {
                if(this._reportParameterElements == null)
                    this._reportParameterElements = new List<ReportParameterElement>();
                
                return this._reportParameterElements;
            }
            set
            {
                // Works like the DataFileElements setter: the list is rebuilt and each item is
                // added through AddReportParameterElement. A null value throws.
                this._reportParameterElements = new List<ReportParameterElement>();

                foreach(ReportParameterElement reportParameterElement in value)
                    this.AddReportParameterElement(reportParameterElement);
            }
        }

        /// <summary>
        /// Assigns through the property setters, so both lists are built from new elements made
        /// from the given items. MenuPathElement is assigned as given. Null lists throw.
        /// </summary>
        public ReportListItemElement(ReportTypeEnum reportType, string reportDesignName, string reportPath, 
                                     MenuPathElement menuPathElement, List<DataFileElement> dataFileElements, List<ReportParameterElement> reportParameterElements)
        {
            this.ReportType = reportType;
            this.ReportDesignName = reportDesignName;
            this.ReportPath = reportPath;
            this.MenuPathElement = menuPathElement;
            this.DataFileElements = dataFileElements;
            this.ReportParameterElements = reportParameterElements;
        }

        /// <summary>
        /// Passes the source's values to the main constructor, whose list setters make new lists
        /// with new element objects. The source's lists are only read.
        /// </summary>
        public ReportListItemElement(ReportListItemElement reportListItemElement) :
            this(reportListItemElement.ReportType, reportListItemElement.ReportDesignName, reportListItemElement.ReportPath, reportListItemElement.MenuPathElement, reportListItemElement.DataFileElements, reportListItemElement.ReportParameterElements)
        {
        }

        public ReportListItemElement() {}

        public void AddDataFileElement(DataFileElement dataFileElement)
        {
            // Stores a new DataFileElement built from the argument, not the argument itself.
            this.DataFileElements.Add(new DataFileElement(dataFileElement));
        }

        public void AddDataFileElementList(List<DataFileElement> dataFileElements)
        {
            // Builds each new element directly instead of calling AddDataFileElement, with the
            // same result. A null list throws.
            foreach (DataFileElement dataFileElement in dataFileElements)
                this.DataFileElements.Add(new DataFileElement(dataFileElement));
        }

        public void AddReportParameterElement(ReportParameterElement reportParameterElement)
        {
            this.ReportParameterElements.Add(new ReportParameterElement(reportParameterElement));
        }

        public void AddReportParameterElementList(List<ReportParameterElement> reportParameterElements)
        {
            foreach(ReportParameterElement reportParameterElement in reportParameterElements)
                this.AddReportParameterElement(reportParameterElement);
        }

        public XElement ToXML()
        {
            // XAttribute throws ArgumentNullException if ReportDesignName or ReportPath has been
            // set to null. Passing the menu path XElement to the XElement constructor adds a copy
            // of it, not the original node.
            XElement reportListItemXElement = new XElement("ReportListItem",
                                                  new XAttribute("ReportDesignName", this.ReportDesignName),
                                                  new XAttribute("ReportPath", this.ReportPath),
                                                  new XElement(this.MenuPathElement.ToXML()));

            // An empty list adds no DataFiles element at all, rather than an empty one. With two
            // data files, the output is a DataFiles element holding two child elements.
            if(this.DataFileElements.Count > 0)
            {
                List<XElement> dataFileXElementList = new List<XElement>();
                
                foreach(DataFileElement dataFileElemment in this.DataFileElements)
                    dataFileXElementList.Add(new XElement(dataFileElemment.ToXML()));

                XElement dataFilesXElement = new XElement("DataFiles", dataFileXElementList.ToArray());

                reportListItemXElement.Add(dataFilesXElement);
            }

            // The parameter list is written the same way. Its ReportParameters element appears
            // only when there is at least one parameter.
            if (this.ReportParameterElements.Count > 0)
            {
                List<XElement> reportParameterXElementList = new List<XElement>();

                foreach (ReportParameterElement reportParameterElemment in this.ReportParameterElements)
                    reportParameterXElementList.Add(new XElement(reportParameterElemment.ToXML()));

                XElement reportParametersXElement = new XElement("ReportParameters", reportParameterXElementList.ToArray());

                reportListItemXElement.Add(reportParametersXElement);
            }

            return reportListItemXElement;
        }

        public override string ToString()
        {
            // Gives the element's XML text as formatted by XElement.ToString, so the object can be
            // shown or logged as XML.
            return this.ToXML().ToString();
        }
    }
}

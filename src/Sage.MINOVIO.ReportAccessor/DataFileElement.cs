using System;
using System.Collections.Generic;

using System.Xml.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// Data File Element type assigned to a menu item of type Report
    /// </summary>
    public class DataFileElement
    {
        #region Properties with Privately-Scoped Underlying Fields

        /// <summary>
        /// Criteria defining when this type of datafile should be selected for a report
        /// </summary>
        public string RecordSelector { get { return _recordSelector; } set { _recordSelector = value; } }
        private string _recordSelector = String.Empty;

        /// <summary>
        /// Minimum number of times this type of datafile is required
        /// </summary>
        public ushort MinSelected { get { return _minSelected; } set { _minSelected = value; } }
        private ushort _minSelected = 0;

        /// <summary>
        /// Maximum number of times this type of datafile may be selected for a report
        /// </summary>
        public ushort MaxSelected { get { return _maxSelected; } set { _maxSelected = value; } }
        private ushort _maxSelected = ushort.MaxValue;

        /// <summary>
        /// List of types of file this type of DataFile view directly depends on
        /// </summary>
        public List<FileTypeElement> FileTypeElements
        {
            get
            {
                if (_fileTypeElements == null)
                {
                    _fileTypeElements = new List<FileTypeElement>();
                }
                return _fileTypeElements;
            }
            set
            {
                _fileTypeElements = new List<FileTypeElement>();
                foreach(FileTypeElement tent in value)
                {
                    AddFileTypeElement(tent);
                }
            }
        }

        /// <summary>
        /// Collection of FileTypeElement specifications
        /// </summary>
        private List<FileTypeElement> _fileTypeElements = new List<FileTypeElement>();

        #endregion

        #region Constructors
        
        /// <summary>
        /// Constructor initializes with the specified arguments
        /// </summary>
        public DataFileElement(string recordSelector, ushort minSelected, ushort maxSelected, List<FileTypeElement> fileTypeElements)
        {
            RecordSelector = recordSelector;
            MinSelected = minSelected;
            MaxSelected = maxSelected;
            FileTypeElements = fileTypeElements;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public DataFileElement(DataFileElement dataFileElement) : this(dataFileElement.RecordSelector, dataFileElement.MinSelected, dataFileElement.MaxSelected, dataFileElement.FileTypeElements){}
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public DataFileElement() { }

        #endregion

        #region Public methods

        /// <summary>
        /// Add the specified FileTypeElement
        /// </summary>
        public void AddFileTypeElement(FileTypeElement fileTypeElement)
        {
            FileTypeElements.Add(new FileTypeElement(fileTypeElement));
        }

        /// <summary>
        /// Add the specified FileTypeElement's
        /// </summary>
        public void AddFileTypeElements(List<FileTypeElement> fileTypeElements)
        {
            foreach(FileTypeElement ftent in fileTypeElements) AddFileTypeElement(ftent);
        }

        #endregion

        #region Overriden Methods ToXML and ToString

        public XElement ToXML()
        {
            List<XElement> fileTypesChildren = new List<XElement>();
            foreach (FileTypeElement fileTypeElement in FileTypeElements) fileTypesChildren.Add(new XElement(fileTypeElement.ToXML()));
            XElement xel = new XElement("DataFile"
                , new XAttribute("RecordSelector", RecordSelector)
                , new XAttribute("MinSelected", MinSelected)
                , new XAttribute("MaxSelected", MaxSelected)
                , new XElement("FileTypes"
                    , fileTypesChildren.ToArray()
                )
            );
            return xel;
        }

        public override string ToString()
        {
            return this.ToXML().ToString();
        }
         
        #endregion

    }
}

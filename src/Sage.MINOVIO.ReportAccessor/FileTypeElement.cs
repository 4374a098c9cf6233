using System;
using System.Collections.Generic;

using System.Xml.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// File Type Element assigned to a Layout of type Report by the User
    /// </summary>
    public class FileTypeElement
    {
        #region Properties with Privately-Scoped Underlying Fields

        /// <summary>
        /// Description of this type of file
        /// </summary>
        public string TypeDescriptor { get { return _typeDescriptor; } set { _typeDescriptor = value; } }
        private string _typeDescriptor = String.Empty;

        /// <summary>
        /// Explicit file extension associated with this type of file
        /// </summary>
        public string FileExtension { get { return _fileExtension; } set { _fileExtension = value; } }
        private string _fileExtension = String.Empty;

        /// <summary>
        /// Minimum number of times this type of file must be selected for a report
        /// </summary>
        public ushort MinSelected { get { return _minSelected; } set { _minSelected = value; } }
        private ushort _minSelected = 0;

        /// <summary>
        /// Maximum number of times this type of file may be selected for a report
        /// </summary>
        public ushort MaxSelected { get { return _maxSelected; } set { _maxSelected = value; } }
        private ushort _maxSelected = ushort.MaxValue;

        /// <summary>
        /// Pathname to parent folder containing this type of file
        /// </summary>
        public string FileLocation { get { return _location; } set { _location = value; } }
        private string _location = String.Empty;

        /// <summary>
        /// List of explicit filenames
        /// </summary>
        public List<FileNameElement> FileNameElements
        {
            get
            {
                if (_fileNameElements == null)
                {
                    _fileNameElements = new List<FileNameElement>();
                }
                return _fileNameElements;
            }
            set
            {
                _fileNameElements = new List<FileNameElement>();
                foreach (FileNameElement fnent in value)
                {
                    AddFileNameElement(fnent);
                }
            }
        }
        private List<FileNameElement> _fileNameElements = new List<FileNameElement>();
        #endregion

        # region Constructors

        /// <summary>
        /// Constructor initializes with the specified arguments
        /// </summary>
        /// <param name="typeDescriptor"></param>
        /// <param name="fileExtn"></param>
        /// <param name="minSelected"></param>
        /// <param name="maxSelected"></param>
        /// <param name="location"></param>
        /// <param name="fileNameElements"></param>
        public FileTypeElement(string typeDescriptor, string fileExtn, ushort minSelected, ushort maxSelected, string location, List<FileNameElement> fileNameElements)
        {
            TypeDescriptor = typeDescriptor;
            FileExtension = fileExtn;
            MinSelected = minSelected;
            MaxSelected = maxSelected;
            FileLocation = location;
            FileNameElements = fileNameElements;
        }

        /// <summary>
        /// Constructor initializes with specified arguments
        /// </summary>
        public FileTypeElement(string typeDescriptor, string fileExtn, ushort minSelected, ushort maxSelected, string location, List<string> filenames)
        {
            TypeDescriptor = typeDescriptor;
            FileExtension = fileExtn;
            MinSelected = minSelected;
            MaxSelected = maxSelected;
            FileLocation = location;
            AddFileNameElements(filenames);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public FileTypeElement(FileTypeElement fileTypeElement) : this(fileTypeElement.TypeDescriptor, fileTypeElement.FileExtension, fileTypeElement.MinSelected, fileTypeElement.MaxSelected, fileTypeElement.FileLocation, fileTypeElement.FileNameElements) { }

        /// <summary>
        /// Default constructor
        /// </summary>
        public FileTypeElement() { }
        #endregion
 
        #region Public methods

        /// <summary>
        /// Add the specified FileNameElement
        /// </summary>
        public void AddFileNameElement(FileNameElement fileNameElement)
        {
            FileNameElements.Add(new FileNameElement(fileNameElement));
        }

        /// <summary>
        /// Add the indicated filename
        /// </summary>
        public void AddFileNameElement(string fileName)
        {
            FileNameElements.Add(new FileNameElement(fileName));
        }

        /// <summary>
        /// Add the specified FileNameElement's
        /// </summary>
        public void AddFileNameElements(List<FileNameElement> fileNameElements)
        {
            foreach(FileNameElement fn_ent in fileNameElements) AddFileNameElement(fn_ent);
        }

        /// <summary>
        /// Add the indicated filenames
        /// </summary>
        public void AddFileNameElements(List<string> filenames)
        {
            foreach (string fn in filenames) AddFileNameElement(fn);
        }
        
        #endregion
 
        #region Overriden Methods ToXML and ToString

        public XElement ToXML()
        {
            List<XElement> fileNamesChildren = new List<XElement>();
            foreach (FileNameElement fnent in FileNameElements) fileNamesChildren.Add(new XElement(fnent.ToXML()));
            XElement xel = new XElement(
                "FileType"
                , new XAttribute("TypeDescriptor", TypeDescriptor)
                , new XAttribute("FileExtension", FileExtension)
                , new XAttribute("MinSelected", MinSelected)
                , new XAttribute("MaxSelected", MaxSelected)
                , new XAttribute("Location", FileLocation)
                , new XElement("FileNames"
                    , fileNamesChildren.ToArray()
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

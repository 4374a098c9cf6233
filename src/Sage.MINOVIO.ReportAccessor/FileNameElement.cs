/*
 * Wraps one file name and renders it as a FileName element whose Name attribute holds the value;
 * the parameterless form starts with an empty name.
 */
using System.Xml.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
    public class FileNameElement
    {
        string _name = string.Empty;

        #region Properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

	    #endregion

        public FileNameElement(string name)
        {
            this.Name = name;
        }

        public FileNameElement(FileNameElement fileNameElement)
            : this(fileNameElement.Name)
        {
        }

        public FileNameElement()
        {
        }

        public XElement ToXML()
        {
            XElement element = new XElement("FileName",
                new XAttribute("Name", this.Name));

            return element;
        }

        public override string ToString()
        {
            return this.ToXML().ToString();
        }
    }
}

/*
 * Describes one report parameter and turns it into a ReportParameter XML element. Its fields are
 * an identifier, a required flag, a name, a type, an optional report-date flag and an optional
 * label. Every constructor overload chains into the six-argument form and fills the omitted pieces
 * with defaults, and the copy constructor carries all six fields across. ToXML always writes the
 * four core attributes and adds the two optional ones only when they hold a value.
 */
using System;
using Sage.MINOVIO.CloudIntegration.Common;
using System.Xml.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
    public class ReportParameterElement
    {
        string _identifier = string.Empty;
        /// <summary>
        /// A parameter is required unless a caller says otherwise; overloads without an isRequired
        /// argument pass true.
        /// </summary>
        bool _isRequired = true;
        string _paramName = string.Empty;
        string _paramType = string.Empty;
        /// <summary>
        /// Three states: null leaves the IsReportDate attribute out of the XML, while true or false
        /// is written.
        /// </summary>
        Nullable<bool> _isReportDate = null;
        /// <summary>
        /// Null by default, unlike the other strings, so an unlabelled parameter produces no
        /// ParamLabel attribute.
        /// </summary>
        string _paramLabel = null;

        #region Properties

        public string Identifier
        {
            get { return _identifier; }
            set { _identifier = value; }
        }

        public bool IsRequired
        {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        public string ParamName
        {
            get { return _paramName; }
            set { _paramName = value; }
        }

        public string ParamType
        {
            get { return _paramType; }
            set { _paramType = value; }
        }

        public Nullable<bool> IsReportDate
        {
            get { return _isReportDate; }
            set { _isReportDate = value; }
        }

        public string ParamLabel
        {
            get { return _paramLabel; }
            set { _paramLabel = value; }
        }

        #endregion

        public ReportParameterElement(string identifier, bool isRequired, string paramName, string paramType, Nullable<bool> isReportDate, string paramLabel)
        {
            this.Identifier = identifier;
            this.IsRequired = isRequired;
            this.ParamName = paramName;
            this.ParamType = paramType;
            this.IsReportDate = isReportDate;
            this.ParamLabel = paramLabel;
        }

        public ReportParameterElement(string identifier, bool isRequired, string paramName, string paramType, Nullable<bool> isReportDate)
            : this(identifier, isRequired, paramName, paramType, isReportDate, null)
        {
        }

        public ReportParameterElement(string identifier, bool isRequired, string paramName, string paramType, string paramLabel)
            : this(identifier, isRequired, paramName, paramType, null, paramLabel)
        {
        }

        public ReportParameterElement(string identifier, bool isRequired, string paramName, string paramType)
            : this(identifier, isRequired, paramName, paramType, null, null)
        {
        }

        /// <summary>
        /// The overloads without isRequired chain through here and mark the parameter as required.
        /// </summary>
        public ReportParameterElement(string identifier, string paramName, string paramType, Nullable<bool> isReportDate, string paramLabel)
            : this(identifier, true, paramName, paramType, isReportDate, paramLabel)
        {
        }

        public ReportParameterElement(string identifier, string paramName, string paramType, Nullable<bool> isReportDate)
            : this(identifier, paramName, paramType, isReportDate, null)
        {
        }

        public ReportParameterElement(string identifier, string paramName, string paramType, string paramLabel)
            : this(identifier, paramName, paramType, null, paramLabel)
        {
        }

        public ReportParameterElement(string identifier, string paramName, string paramType)
            : this(identifier, paramName, paramType, null, null)
        {
        }

        /// <summary>
        /// Copies all six fields, including the null-or-set state of IsReportDate and ParamLabel.
        /// </summary>
        public ReportParameterElement(ReportParameterElement reportParamElement)
            : this(reportParamElement.Identifier, reportParamElement.IsRequired, reportParamElement.ParamName, reportParamElement.ParamType, reportParamElement.IsReportDate, reportParamElement.ParamLabel)
        {
        }

        public ReportParameterElement()
        {
        }

        public XElement ToXML()
        {
            XElement element = new XElement("ReportParameter",
                new XAttribute("ID", this.Identifier),
                new XAttribute("IsRequired", this.IsRequired),
                new XAttribute("ParamName", this.ParamName),
                new XAttribute("ParamType", this.ParamType));
            
            // IsReportDate.Value is written only when the flag is set, so new
            // ReportParameterElement("P1", "Date", "D", true) gives IsReportDate="true" and
            // passing null omits the attribute.
            if (this.IsReportDate != null)
            {
                element.SetAttributeValue("IsReportDate", this.IsReportDate.Value);
            }
            // A null label and an empty label are treated alike, so both produce the same XML with
            // no ParamLabel attribute.
            if (!String.IsNullOrEmpty(this.ParamLabel))
            {
                element.SetAttributeValue("ParamLabel", this.ParamLabel);
            }

            return element;
        }

        public override string ToString()
        {
            return this.ToXML().ToString();
        }
    }
}

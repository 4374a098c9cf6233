/*
 * Static helpers for reports: listing an application's report designs with a type label, finding
 * one report's type by title, reading an application abbreviation and report name from an XML
 * identifier, and computing the largest and smallest value a number with given digits and decimal
 * places can hold. Both design lookups create a fresh MnuDesignProvider and query it by
 * application abbreviation.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
    public static class ReportUtility
    {
        private const string xmlAttributeApplicationAbbr = "ApplicationAbbr";
        private const string xmlAttributeReportName = "ReportName";



        /// <summary>
        /// Read-only pair of a report title and a text label for its type, set once by the
        /// constructor.
        /// </summary>
        public class ReportBasicInfo
        {
            private string _title;
            private string _typeDesc;

            public string Title { get { return _title; } }
            public string TypeDesc { get { return _typeDesc; } }

            public ReportBasicInfo(string title, string typeDesc)
            {
                _title = title;
                _typeDesc = typeDesc;
            }
        }

        /// <summary>
        /// Returns one entry per design in the provider's list, in list order; an empty list comes
        /// back when the provider returns null or no designs.
        /// </summary>
        public static List<ReportBasicInfo> GetReportBasicInfosForApp(string appAbbr)
        {
            List<ReportBasicInfo> reportInfos = new List<ReportBasicInfo>();

            Sage.Business.Reporting.MnuDesignProvider mnuProvider = new Business.Reporting.MnuDesignProvider();
            Business.Reporting.IDesignInfoCollection reportList = mnuProvider.DesignsFromAppAbbreviation(appAbbr);
            if ((reportList != null) && (reportList.Count > 0))
            {
                int index = 0;
                foreach (Sage.Business.Reporting.IDesignInfo reportInfo in reportList)
                {
                    // The integer type is converted through ReportListItemElement, and any enum
                    // value other than Crystal, Solvinor or Special gets the label "Unknown".
                    ReportTypeEnum reportType = ReportListItemElement.ReportTypeIntToEnum(reportInfo.ReportType);
                    switch (reportType)
                    {
                        case ReportTypeEnum.Crystal:
                            reportInfos.Add(new ReportBasicInfo(reportInfo.Title, "Crystal"));
                            break;

                        case ReportTypeEnum.Solvinor:
                            reportInfos.Add(new ReportBasicInfo(reportInfo.Title, "Solvinor"));
                            break;

                        case ReportTypeEnum.Special:
                            reportInfos.Add(new ReportBasicInfo(reportInfo.Title, "Special"));
                            break;

                        default:
                            reportInfos.Add(new ReportBasicInfo(reportInfo.Title, "Unknown"));
                            break;
                    }

                    index++;
                }
            }

            return reportInfos;
        }

        /// <summary>
        /// Returns the type of the first design whose title matches reportName, ignoring case under
        /// the current culture, or UndefinedType when the list is null, empty or has no match.
        /// </summary>
        public static ReportTypeEnum GetReportType(string applicationAbbr, string reportName)
        {
            ReportTypeEnum reportType = ReportTypeEnum.UndefinedType;

            Sage.Business.Reporting.MnuDesignProvider mnuProvider = new Business.Reporting.MnuDesignProvider();
            Sage.Business.Reporting.IDesignInfoCollection reportList = mnuProvider.DesignsFromAppAbbreviation(applicationAbbr);
            if ((reportList != null) && (reportList.Count > 0))
            {
                foreach (Sage.Business.Reporting.IDesignInfo reportInfo in reportList)
                {
                    if (reportInfo.Title.Equals(reportName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        reportType = ReportListItemElement.ReportTypeIntToEnum(reportInfo.ReportType);
                        break;
                    }
                }
            }

            return reportType;
        }

        /// <summary>
        /// Expects a single XML element carrying ApplicationAbbr and ReportName attributes; for
        /// example, &lt;R ApplicationAbbr="JC" ReportName="Job List"/&gt; gives "JC" and "Job
        /// List".
        /// </summary>
        public static void ParseReportIdentifier(string reportIdentifier, out string applicationAbbr, out string reportName)
        {
            applicationAbbr = "";
            reportName = "";

            // Every failure is swallowed. Malformed XML leaves both outputs empty. A missing
            // attribute makes Attribute return null, so Value throws; if only ReportName is
            // missing, applicationAbbr keeps its parsed value while reportName stays empty.
            try
            {
                XElement xmlValue = XElement.Parse(reportIdentifier);
                applicationAbbr = xmlValue.Attribute(xmlAttributeApplicationAbbr).Value;
                reportName = xmlValue.Attribute(xmlAttributeReportName).Value;
            }
            catch (Exception)
            {
            }
        }

        // Calculate the maximum value for this number.
        public static decimal CalculateMaxValue(ushort numDigits, ushort numDecimalPlaces)
        {
            // Whole-number magnitude: 5 digits with 2 decimals gives 10^3 = 1000. The int
            // difference may be negative, and 29 or more whole digits makes the decimal cast throw
            // OverflowException.
            decimal val = (decimal)Math.Pow(10, numDigits - numDecimalPlaces);
            decimal decimalConversion = (decimal)Math.Pow(10, -numDecimalPlaces);
            // Subtracting one unit of the last decimal place gives the largest value that fits:
            // 1000 - 0.01 = 999.99.
            val -= decimalConversion;
            return val;
        }

        // Calculate the minimum value for this number.
        public static decimal CalculateMinValue(ushort numDigits, ushort numDecimalPlaces, bool isSigned, bool isDisallowZero)
        {
            decimal val = new decimal(0);
            // Signed numbers mirror the maximum, giving -999.99 for 5 digits and 2 decimals;
            // isDisallowZero is ignored in that case.
            if (isSigned)
            {
                decimal maxValue = CalculateMaxValue(numDigits, numDecimalPlaces);
                val = new decimal(-1) * maxValue;
            }
            else if (isDisallowZero)
            {
                // An unsigned number that disallows zero starts at one unit of the last place,
                // 0.01 for 2 decimals; otherwise the minimum stays 0.
                decimal decimalConversion = (decimal)Math.Pow(10, -numDecimalPlaces);
                val += decimalConversion;
            }
            return val;
        }




    }
}

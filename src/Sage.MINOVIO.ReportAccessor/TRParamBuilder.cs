/*
 * Wraps a native library export that reads a report's design and returns three XML strings: report
 * parameters, files used and report filters. GetTRParams calls the export and copies each non-null
 * pointer into a managed string as ANSI text. It then gathers Error entries from each string into
 * the caller's list and finally passes the pointers to the native free function. The strings are
 * copied out before that free call, so they do not depend on the released native memory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Sage.MINOVIO.ReportAccessor
{
    internal static class TRParamBuilder
    {
        private const string tsReportMenuAccessorDllName = "tsReportMenuAccessor.dll";

        #region DLL Imports

        [DllImport(tsReportMenuAccessorDllName, EntryPoint = "GetSolvinorReportDesignInfo", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetSolvinorReportDesignInfo(string reportPath,
            out IntPtr reportParamsXML, out IntPtr filesUsedXML, out IntPtr reportFiltersXML);

        /// <summary>
        /// Releases the buffers returned by GetSolvinorReportDesignInfo, so it is called only after
        /// all three strings have been copied out.
        /// </summary>
        [DllImport(tsReportMenuAccessorDllName, EntryPoint = "FreeSolvinorReportDesignInfo", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern void FreeSolvinorReportDesignInfo(out IntPtr reportParamsXML, out IntPtr filesUsedXML, out IntPtr reportFiltersXML);
        #endregion

        #region Report Parameter Builder

        public static bool GetTRParams(string reportPath, out string reportParamsXML, out string filesUsedXML, out string reportFiltersXML,
            ref List<string> errors)
        {
            IntPtr reportParamsPtr = System.IntPtr.Zero;
            IntPtr filesUsedPtr = System.IntPtr.Zero;
            IntPtr reportFiltersPtr = System.IntPtr.Zero;

            // Each output starts empty, so a null native pointer leaves an empty string, which
            // ExtractErrorsFromXML then skips.
            reportParamsXML = "";
            filesUsedXML = "";
            reportFiltersXML = "";

            bool parametersDerived = GetSolvinorReportDesignInfo(reportPath, out reportParamsPtr, out filesUsedPtr, out reportFiltersPtr);

            if (reportParamsPtr != System.IntPtr.Zero)
            {
                reportParamsXML = Marshal.PtrToStringAnsi(reportParamsPtr);
            }
            // Errors are gathered from all three strings whatever the native call returned, so the
            // caller sees the errors the design info carried even on failure.
            ExtractErrorsFromXML(reportParamsXML, ref errors);

            if (filesUsedPtr != System.IntPtr.Zero)
            {
                filesUsedXML = Marshal.PtrToStringAnsi(filesUsedPtr);
            }
            ExtractErrorsFromXML(filesUsedXML, ref errors);

            if (reportFiltersPtr != System.IntPtr.Zero)
            {
                reportFiltersXML = Marshal.PtrToStringAnsi(reportFiltersPtr);
            }
            ExtractErrorsFromXML(reportFiltersXML, ref errors);

            FreeSolvinorReportDesignInfo(out reportParamsPtr, out filesUsedPtr, out reportFiltersPtr);

            // The result is the native call's flag alone; entries may be added to errors whether
            // it is true or false.
            return parametersDerived;
        }

        /// <summary>
        /// Collects the Text attribute of Error elements found directly under the root or one level
        /// below, in document order. Example: &lt;Root&gt;&lt;Error
        /// Text="a"/&gt;&lt;Group&gt;&lt;Error Text="b"/&gt;&lt;/Group&gt;&lt;/Root&gt; adds "a"
        /// then "b". Error elements without Text are skipped.
        /// </summary>
        private static void ExtractErrorsFromXML(string xmlString, ref List<string> errors)
        {
            if (String.IsNullOrEmpty(xmlString))
            {
                return;
            }

            // XElement.Parse throws on malformed XML; nothing here catches it, so the exception
            // reaches GetTRParams's caller.
            XElement xel = XElement.Parse(xmlString);
            if (xel != null && !xel.IsEmpty && !String.IsNullOrEmpty(xel.Name.ToString()))
            {
                foreach (XElement inner in xel.Elements())
                {
                    if (inner != null && inner.Name != null)
                    {
                        if (inner.Name.ToString() == "Error")
                        {
                            XAttribute xatt = inner.Attribute("Text");
                            if (xatt != null)
                            {
                                errors.Add(xatt.Value);
                            }
                            // A top-level Error is not searched for nested Error children.
                            continue;
                        }
                        foreach (XElement xe in inner.Elements("Error"))
                        {
                            if (xe != null && xe.Name != null && xe.Name.ToString() == "Error")
                            {
                                XAttribute xatt = xe.Attribute("Text");
                                if (xatt != null)
                                {
                                    errors.Add(xatt.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}

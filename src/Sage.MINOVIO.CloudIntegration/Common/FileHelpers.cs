/*
 * Wraps the native helper library's lookups keyed by file extension: file names for an extension
 * and code, default file names, the ask state, the file location and a file descriptor. Each
 * string result arrives as a native ANSI string pointer, which is copied into a managed string and
 * then released with FreeTChar. That way every non-zero pointer is freed once, after it has been
 * read. Name lists arrive as one '|'-separated string, which is split into a list without
 * duplicates. An error string longer than one character is thrown as an Exception after the names
 * have been read.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Sage.MINOVIO.CloudIntegration.Common
{
    /// <summary>
    /// This is a class of helpers used to access the tsReportMenuAccessor dll.
    /// </summary>
    public static class FileHelpers
    {
        /// <summary>
        /// DllImport Method Names
        /// </summary>
        #region DllImport Method Names
        private const string tsReportMenuAccessorDllName = "tsReportMenuAccessor.dll";
        #endregion
        /// <summary>
        /// DllImport Definitions
        /// </summary>
        #region DllImport Definitions
        [DllImport(tsReportMenuAccessorDllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern void GetFileNamesForFileExtensionAndCode(string fileExtension, string fileCode, out IntPtr fileNames, out IntPtr fileErrors);

        /// <summary>
        /// Returns a one-byte boolean read as I1.
        /// </summary>
        [DllImport(tsReportMenuAccessorDllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetAskFileForFileExtension(string fileExtension);

        [DllImport(tsReportMenuAccessorDllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern void GetDefaultFileNamesForFileExtension(string fileExtension, out IntPtr fileNames, out IntPtr fileErrors);

        [DllImport(tsReportMenuAccessorDllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern void GetFileLocationForFileExtension(string fileExtension, out IntPtr fileNames);

        [DllImport(tsReportMenuAccessorDllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern void GetFileDescriptorForFileExtension(string fileExtension, out IntPtr fileDescriptor);

        /// <summary>
        /// Releases a string pointer that the library returned; each wrapper calls it once per
        /// non-zero pointer, right after copying the text.
        /// </summary>
        [DllImport(tsReportMenuAccessorDllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern void FreeTChar(out IntPtr pTchar);
        #endregion
        /// <summary>
        /// This method retrieves a list of file names for the file extension based on the code passed in.  Used by TaskManager-TaskServer and ExportImport tasks.
        /// </summary>
        /// <param name="fileExtension">The registry file extension that the data is pulled from.</param>
        /// <param name="fileCode">The code that determines if we need to set this for nonshared files.  F for Export and W for Import.</param>
        /// <returns></returns>
        public static List<string> GetFileNamesForFileExtensionAndCode(string fileExtension, string fileCode)
        {
            // Both pointers start at zero, so if the library sets neither, the method returns an
            // empty list and throws nothing.
            List<string> fileNames = new List<string>();
            IntPtr a_fileNames = IntPtr.Zero;
            IntPtr a_fileErrors = IntPtr.Zero;
            GetFileNamesForFileExtensionAndCode(fileExtension, fileCode, out a_fileNames, out a_fileErrors);

            if (a_fileNames != IntPtr.Zero)
            {
                // The text is copied before FreeTChar, because the pointer's memory must not be
                // read after it is freed.
                string tFileNames = Marshal.PtrToStringAnsi(a_fileNames);
                FreeTChar(out a_fileNames);
                // Splits on '|'. For example, "A|B|A" adds "A" and then "B", and the last "A" is
                // left for the step after the loop. Empty pieces, such as those before a leading
                // bar or between two bars, are skipped.
                int splitIndex = tFileNames.IndexOf("|");
                while (splitIndex >= 0)
                {
                    string tFileName = tFileNames.Substring(0, splitIndex);
                    if (tFileName.Length > 0)
                    {
                        if (!fileNames.Contains(tFileName))
                        {
                            fileNames.Add(tFileName);
                        }
                    }

                    tFileNames = tFileNames.Remove(0, splitIndex + 1);
                    splitIndex = tFileNames.IndexOf("|");
                }
                // The text after the last bar, or the whole string if there is no bar, is added
                // unless already present; an empty string from the library yields one empty entry.
                if (!fileNames.Contains(tFileNames))
                {
                    fileNames.Add(tFileNames);
                }
            }

            if (a_fileErrors != IntPtr.Zero)
            {
                string errors = Marshal.PtrToStringAnsi(a_fileErrors);
                FreeTChar(out a_fileErrors);
                // An error text of zero or one character is ignored. Anything longer is thrown, so
                // the names collected above are not returned.
                if (errors.Length > 1)
                {
                    throw new Exception(errors);
                }
            }
            return fileNames;
        }

        /// <summary>
        ///  This method returns the ask state of the requested file.  Used by TaskManager-TaskServer.
        /// </summary>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        public static bool GetAskFileStateForFileExtension(string fileExtension)
        {
            // Returns the native result unchanged.
            bool returnValue = GetAskFileForFileExtension(fileExtension);
            return returnValue;
        }

        /// <summary>
        /// This method returns a combination of standard and alternate file names for a file extension.  Used by the export task in the Task Server.
        /// </summary>
        /// <param name="fileExtension">The file extension that the database is registered under in the registry.</param>
        /// <returns></returns>
        public static List<string> GetDefaultFileNamesForFileExtension(string fileExtension)
        {
            List<string> fileNames = new List<string>();
            IntPtr a_fileNames = IntPtr.Zero;
            IntPtr a_fileErrors = IntPtr.Zero;
            // Same pointer handling, splitting and error rule as
            // GetFileNamesForFileExtensionAndCode, without the code argument.
            GetDefaultFileNamesForFileExtension(fileExtension, out a_fileNames, out a_fileErrors);

            if (a_fileNames != IntPtr.Zero)
            {
                string tFileNames = Marshal.PtrToStringAnsi(a_fileNames);
                FreeTChar(out a_fileNames);
                // For example, "X|Y|X" yields "X" and "Y".
                int splitIndex = tFileNames.IndexOf("|");
                while (splitIndex >= 0)
                {
                    string tFileName = tFileNames.Substring(0, splitIndex);
                    if (tFileName.Length > 0)
                    {
                        if (!fileNames.Contains(tFileName))
                        {
                            fileNames.Add(tFileName);
                        }
                    }

                    tFileNames = tFileNames.Remove(0, splitIndex + 1);
                    splitIndex = tFileNames.IndexOf("|");
                }
                // Adds the last piece unless it is a duplicate.
                if (!fileNames.Contains(tFileNames))
                {
                    fileNames.Add(tFileNames);
                }
            }

            if (a_fileErrors != IntPtr.Zero)
            {
                string errors = Marshal.PtrToStringAnsi(a_fileErrors);
                FreeTChar(out a_fileErrors);
                // Error texts of one character or less are ignored here too.
                if (errors.Length > 1)
                {
                    throw new Exception(errors);
                }
            }
            return fileNames;
        }

        /// <summary>
        /// This method returns the directory path of the files for the file extension.  Used by the Export Task in the Task Server.
        /// </summary>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        public static string GetFileLocationForFileExtension(string fileExtension)
        {
            // Stays empty when the library returns no pointer.
            string fileLocation = string.Empty;
            IntPtr location = IntPtr.Zero;
            GetFileLocationForFileExtension(fileExtension, out location);
            if (location != IntPtr.Zero)
            {
                fileLocation = Marshal.PtrToStringAnsi(location);
                // Frees the pointer only after the path text has been copied.
                FreeTChar(out location);
            }
            return fileLocation;
        }

        /// <summary>
        /// This method returns the application name based on the file extension.  Used by the Export Task in the TaskServer.
        /// </summary>
        /// <param name="fileExtension"></param>
        /// <returns></returns>
        public static string GetFileDescriptorForFileExtension(string fileExtension)
        {
            // Stays empty when the library returns no pointer.
            string fileDescriptor = string.Empty;
            IntPtr descriptor = IntPtr.Zero;
            GetFileDescriptorForFileExtension(fileExtension, out descriptor);
            if (descriptor != IntPtr.Zero)
            {
                fileDescriptor = Marshal.PtrToStringAnsi(descriptor);
                FreeTChar(out descriptor);
                // Lower-cases the text and then capitalizes its first character; for example,
                // "PAYROLL" becomes "Payroll" and "job cost" becomes "Job cost".
                fileDescriptor = fileDescriptor.ToLower();
                if (fileDescriptor.Length > 0)
                {
                    string subStr = fileDescriptor.Substring(0, 1).ToUpper();
                    fileDescriptor = fileDescriptor.Remove(0, 1);
                    fileDescriptor = fileDescriptor.Insert(0, subStr);
                }
            }
            return fileDescriptor;
        }
    }
}

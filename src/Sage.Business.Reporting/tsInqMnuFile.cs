/*
 * Finds and reads the binary design-summary files kept per application, and converts values to and
 * from their byte buffers. tsInqMnuFile builds each file path from the accounting application-data
 * folder, a folder supplied by a subclass and the application abbreviation. It can also copy a
 * default file to a user copy. tsInqFile opens one such file with shared access and reads a
 * fixed-size header followed by that header's count of fixed-size design entries, retrying on I/O
 * errors. binary_data_struct supplies the byte-level helpers, which keep only the low bytes of
 * each value.
 */
namespace Sage.Business.Reporting
{
    using Sage.Configuration;
    using Sage.Logging;
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading;

    // The Report/Inquiry design choice summary file data structures and functions
    [ComVisible(false)]
    internal abstract class tsInqMnuFile
    {
        /// <summary>
        /// Set only by the string constructor; Open passes it straight to FileStream, so an
        /// instance made with the parameterless constructor has no file to open.
        /// </summary>
        protected string m_strFileName = null;		// Full path of file

        protected FileStream m_fs = null;				// Opened file stream

        /// <summary>
        /// Stays null until Read succeeds, so HdrDef returns null before a successful read.
        /// </summary>
        protected hdr_def m_hdr = null;              // Header of the design choice summary file

        protected abstract string GetFileExtension();

        protected abstract string GetFolderString();

        public hdr_def HdrDef
        {
            get { return m_hdr; }
        }

        #region Path Sub-routines

        // Get the System folder for the installed accounting products
        protected bool GetSystemPath(ref string strPath)
        {
            string strSystemFolder = Paths.Accounting.SystemFolder;
            // A null or empty folder is reported as failure and leaves the caller's strPath
            // unchanged.
            if (strSystemFolder == null || strSystemFolder == String.Empty)
                return false;

            strPath = strSystemFolder;
            return true;
        }

        protected bool GetApplicationDataPath(ref string strPath)
        {
            string strFolderPath = Paths.Accounting.ApplicationDataFolder;
            if (strFolderPath == null || strFolderPath == String.Empty)
                return false;

            strPath = strFolderPath;
            return true;
        }
        /// <summary>
        /// Appends the subclass folder to the data root; for tsInqFile that gives
        /// "&lt;root&gt;\Accounting\Inquiry". It returns false, leaving strPath as is, when the
        /// root is unknown.
        /// </summary>
        protected bool GetFolderPath(ref string strPath)
        {
            string strRootPath = "";
            if (GetApplicationDataPath(ref strRootPath))
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("{0}\\{1}", strRootPath, GetFolderString());
                strPath = sb.ToString();
                return true;
            }
            return false;
        }
        #endregion

        #region Filename specific routines

        public string GetUserFileName(string strApplAbbr)
        {
            string filename = null;
            string folderPath = "";
            if (GetFolderPath(ref folderPath))
            {
                StringBuilder sb = new StringBuilder();
                // The user copy adds "user" after the abbreviation; for "AB" with the inquiry
                // extension the file is "ABuser.inq" in the folder above.
                sb.AppendFormat("{0}\\{1}user{2}", folderPath, strApplAbbr, GetFileExtension());
                filename = sb.ToString();
            }
            // Null when the data folder is unknown; File.Exists returns false for null, so
            // UserFileExists then reports false.
            return filename;
        }

        public string GetDefaultFileName(string strApplAbbr)
        {
            string filename = null;
            string folderPath = "";
            if (GetFolderPath(ref folderPath))
            {
                StringBuilder sb = new StringBuilder();
                // The default copy has no suffix, e.g. "AB.inq".
                sb.AppendFormat("{0}\\{1}{2}", folderPath, strApplAbbr, GetFileExtension());
                filename = sb.ToString();
            }
            return filename;
        }

        // Does the user version of this file exist yet?
        public bool UserFileExists(string strApplAbbr)
        {
            string filename = GetUserFileName(strApplAbbr);
            return System.IO.File.Exists(filename);
        }

        // Does the system default version of this file exist yet?
        protected bool DefaultFileExists(string strApplAbbr)
        {
            string filename = GetDefaultFileName(strApplAbbr);
            return System.IO.File.Exists(filename);
        }

        // Copy the system default version of this file to the user version
        public void CreateUserFileFromDefault(string strApplAbbr)
        {
            // Copies only when the user file is missing and a default exists, so an existing user
            // file is never replaced. The false flag makes File.Copy throw rather than overwrite
            // if the target exists by then.
            if (!UserFileExists(strApplAbbr) && DefaultFileExists(strApplAbbr))
            {
                string sourceFilename = GetDefaultFileName(strApplAbbr);
                string targetFilename = GetUserFileName(strApplAbbr);
                File.Copy(sourceFilename, targetFilename, false);  // don't overwrite
            }
        }
        #endregion
    }


    [ComVisible(false)]
    internal class tsInqFile : tsInqMnuFile
    {
        /// <summary>
        /// Null until Read fills it with one entry per design counted in the header.
        /// </summary>
        protected design_dir_def[] m_designs = null;           // Design directory entries

        public design_dir_def[] Designs
        {
            get { return m_designs; }
        }

        protected override string GetFolderString()
        {
            return "Accounting\\Inquiry";
        }

        protected override string GetFileExtension()
        {
            return ".inq";
        }

        public tsInqFile()
        {
        }

        public tsInqFile(string strFileName)
        {
            m_strFileName = strFileName;
        }

        public bool OpenReadClose()
        {
            bool bFileOpen = false;
            bool bFileRead = false;
            // At most six attempts. After an IOException it waits one second before the next
            // attempt, except on the sixth, which is logged and leads to a false result. bFileOpen
            // keeps a stream opened by an earlier attempt from being opened again, so later
            // attempts only repeat Read.
            for (int i = 0; i < 6 && !bFileRead; i++)
            {
                try
                {
                    if (!bFileOpen)
                    {
                        Open(FileMode.Open, FileAccess.Read);
                        bFileOpen = true;
                    }
                    Read();
                    bFileRead = true;
                }
                catch (IOException ioex)
                {
                    // If still failing after attempts, log it, otherwise wait and try again.
                    if (i == 5)
                    {
                        Log.CreateEntry(
                            string.Format(Strings.UnableToOpenInquiryFileError, ioex.Message),
                            LogType.Inquiry,
                            LogSeverity.Severe);
                    }
                    else
                    {
                        // Wait a bit before trying again
                        Thread.Sleep(1000);
                    }
                }
                catch
                {
                    // Any other exception closes a stream that was opened and is rethrown to the
                    // caller.
                    if (bFileOpen)
                        Close();
                    throw;
                }
            }
            // On success Read has already closed the stream through its BinaryReader; closing a
            // FileStream again has no further effect.
            if (bFileOpen)
                Close();

            // Normal return if successfully created file.
            return bFileRead;
        }

        // Open the .inq file for read, write or both	
        public void
        Open(FileMode mode, FileAccess access)
        {
            // FileShare.ReadWrite lets other processes keep reading and writing the file while
            // this stream is open.
            m_fs = new FileStream(m_strFileName, mode, access, FileShare.ReadWrite);
        }

        // Close the .inq file		
        public void
        Close()
        {
            m_fs.Close();
        }

        // Read the .inq file	
        public void
        Read()
        {
            BinaryReader br = new BinaryReader(m_fs);

            // Read Inquiry file header 
            m_hdr = new hdr_def(br.ReadBytes(hdr_def.ByteSize));
            // Positions the stream just past the header, so the first design entry is read from
            // offset hdr_def.ByteSize.
            br.BaseStream.Seek(hdr_def.ByteSize, SeekOrigin.Begin);

            // Read design directory entries 
            m_designs = new design_dir_def[m_hdr.num_designs];
            // Entries lie back to back, each design_dir_def.ByteSize bytes long, and their count
            // comes from the header just read.
            for (int i = 0; i < m_hdr.num_designs; i++)
            {
                design_dir_def design = new design_dir_def(br.ReadBytes(design_dir_def.ByteSize));
                m_designs[i] = design;
            }
            // Closing the reader also closes m_fs, so Close is not needed after a successful read.
            br.Close();
        }
    }

    // Helpers for converting values to and from binary data buffers
    [ComVisible(false)]
    public abstract class binary_data_struct
    {
        protected binary_data_struct()
        {
        }

        public static char[] BytesToChars(byte[] data, int offset, int iNumChars)
        {
            char[] chars = null;

            // Make sure the requested chars lie within the buffer
            if (data.Length < (offset + iNumChars))
                throw new Exception("BytesTochars: accessing data outside buffer array", null);

            // Allocate fixed length char array, copying until a NULL char is found
            chars = new char[iNumChars];
            // Each byte becomes the char with the same code. The first zero byte and every
            // position after it become spaces; bytes 'A','B',0,'C' with a count of 4 yield "AB  ".
            int iTrueChars = 0;
            for (; iTrueChars < iNumChars; iTrueChars++)
            {
                chars[iTrueChars] = Convert.ToChar(data[offset + iTrueChars]);
                if (chars[iTrueChars] == (char)0)
                    break;
            }
            // Set rest of chars in array to blanks
            for (int i = iTrueChars; i < iNumChars; i++)
                chars[i] = (char)' ';
            return chars;
        }

        public static void StringToBytes(char[] sourceArray, int maxLength, byte[] targetArray, int arrayPointer)
        {
            byte[] byt;	// the binary data string holder

            // The length is the trimmed length capped at maxLength, and copying starts at
            // sourceArray[0]. Target bytes beyond that length are left untouched; "AB  " with
            // maxLength 8 writes two bytes.
            string strProperty = new string(sourceArray).Trim();
            int iProperLength = strProperty.Length < maxLength ? strProperty.Length : maxLength;
            for (int i = 0; i < iProperLength; i++)
            {
                // Keeps only byt[0], which is the low byte of the UTF-16 char on little-endian
                // machines, so chars above 255 lose their high byte.
                byt = BitConverter.GetBytes(sourceArray[i]);
                targetArray[arrayPointer + i] = byt[0];
            }
        }

        public static void CharToBytes(char sourceChar, byte[] targetArray, int arrayPointer)
        {
            byte[] byt = BitConverter.GetBytes(sourceChar);
            targetArray[arrayPointer] = byt[0];
        }

        public static void ShortToBytes(short sourceValue, byte[] targetArray, int arrayPointer)
        {
            byte[] byt = BitConverter.GetBytes(sourceValue);
            // Writes both bytes of the short in the machine's byte order.
            targetArray[arrayPointer] = byt[0];
            targetArray[arrayPointer + 1] = byt[1];
        }

        public static void LongToBytes(long sourceValue, byte[] targetArray, int arrayPointer)
        {
            byte[] byt = BitConverter.GetBytes(sourceValue);
            // Only the first four of the long's eight bytes are written, which on little-endian
            // machines is the low 32 bits of the value.
            for (int i = 0; i < 4; i++)
                targetArray[arrayPointer + i] = byt[i];
        }

        private void WriteInt(byte[] data, int offset, int value)
        {
            byte[] buffer = BitConverter.GetBytes(value);
            Buffer.BlockCopy(buffer, 0, data, offset, buffer.Length);
        }
    }
}

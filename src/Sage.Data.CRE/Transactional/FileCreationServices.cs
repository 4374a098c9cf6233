/*
 * Creates a data file in a destination folder from a dictionary. When a matching .def file is
 * found in the default accounting data folder, that file is copied; otherwise an empty file is
 * built from the dictionary and file code. A single XioDataFile, built on the given data folder,
 * does the one operation and is then closed.
 */
using System;
using System.IO;
using Sage.Data.CRE.Resources;
using Sage.Configuration;

namespace Sage.Data.CRE.Transactional
{
    ///<summary>
    /// Provides services to create a .dct and .dat file from a dictionary location and file code.
    ///</summary>
    internal static class FileCreationServices
    {
        ///<summary>
        /// Creates a .dct and .dat file from a dictionary location and file code.
        ///</summary>
        ///<param name="filename">Full or relative path of the file location</param>
        ///<param name="dictionaryname">Full path of the dictionary</param>
        ///<param name="fileCode">File code referenced in the dictionary</param>
        ///<param name="transactionGroup">The current transaction group of the data connection</param>
        ///<param name="df">The data folder connecting to the default data and dictionary path</param>
        ///<param name="destinationPath">The directory where the new .dct and .dat files will reside</param>
        public static void CreateFile(string filename, string dictionaryname, int fileCode, int transactionGroup, DataFolder df, string destinationPath)
        {
            // Two names are derived: dictionaryname loses any .dct suffix so a .def name can be
            // built from it, while bareDictionaryName always carries .dct. For example, "Est.DCT"
            // gives "Est" and "Est.DCT", and "Est" gives "Est" and "Est.dct".
            string bareDictionaryName = dictionaryname;
            if (dictionaryname.ToLower().IndexOf(".dct") != -1)
            {
                // Cuts from the first ".dct", matched without regard to case, through to the end
                // of the string, so "Est.dct.bak" also becomes "Est".
                dictionaryname = dictionaryname.Remove(dictionaryname.ToLower().IndexOf(".dct"), dictionaryname.Length - dictionaryname.ToLower().IndexOf(".dct"));
            }
            else
            {
                bareDictionaryName = bareDictionaryName + ".dct";
            }

            // Check the default data folder for a definition file of the dictionary
            string actualPath = "";
            // actualPath stays empty when no .def file exists, and that selects the create branch
            // below.
            if (
                File.Exists(Path.Combine(Paths.Accounting.DefaultDataFolder, 
                string.Format("{0}.def", dictionaryname))))
            {
                actualPath = Path.Combine(Paths.Accounting.DefaultDataFolder, string.Format("{0}.def", dictionaryname));
            } 

            XioDataFile xf = new XioDataFile(df);
            try
            {
                //Create .dat file from reference dictionary
                if (actualPath.Length == 0)
                {
                    // The new file is built from the dictionary's definition for fileCode under the
                    // given transaction group, and it is opened read-only.
                    xf.Create(destinationPath, bareDictionaryName, 0, fileCode,
                              transactionGroup, CursorMode.ReadOnly);
                }
                    //Create .dat file from reference data and dictionary
                else
                {  
                    // No record defs for this data file... copy data only.
                    xf.CopyDataFile(actualPath, destinationPath, true);
                }
            }
            finally
            {
                // Closes the file whichever branch ran.
                xf.Close();
            }
        }
    }
}

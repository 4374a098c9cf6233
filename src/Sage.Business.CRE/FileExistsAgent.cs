/*
 * Decides whether a file name is already taken by asking the data folder configuration service for
 * a matching non-corrupt file, then for a corrupt one, and writes the combined answer to the
 * working set as "FileExists". The name and extension are taken from the working set when
 * "@filename" is present; otherwise the values already set on the properties are used.
 */
using System;
using System.Data;
using System.Collections;
using Sage.AOF;
using Sage.Business.AOF;

namespace Sage.Business.CRE
{
	/// <summary>
	/// Verfies if a .LSD or .LSR file exists for the new data folder to avoid duplicate naming.
	/// </summary>
	public class FileExistsAgent : Agent
	{
        string strFileName = "";
        string strFileExtension = "";

        /// <summary>
        /// The filename (including extension) to check for.
        /// </summary>
        public string FileName
        {
            get { return strFileName; }
            set { strFileName = value; }
        }

        /// <summary>
        /// File extension
        /// </summary>
        public string FileExtension
        {
            get { return strFileExtension; }
            set { strFileExtension = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
		public FileExistsAgent() {}

        protected override void OnActivate() 
        {
            bool blnFileExists = false;
            bool blnFileCorrupt = false;

            if (base.workingSet.Contains("@filename")) 
            {
                FileName = (string)base.workingSet.GetValue("@filename");
                // The extension is read only when "@filename" is also present, so the working set
                // cannot supply an extension alone.
                if (base.workingSet.Contains("@extension")) 
                {
                    FileExtension = (string)base.workingSet.GetValue("@extension");
                }
            }

            EntityService entService = new EntityService(EntityService.GetDefaultConnection(base.workingSet));

            Hashtable parms = new Hashtable();
            parms.Add("@filename", FileName);
            parms.Add("@extension", FileExtension);

            Hashtable ret = entService.ExecuteAndReturn("DataFolderConfigurationService:FileExistsNonCorruptOnly", parms, new string[]{"FileExists"});

            blnFileExists = !ret["FileExists"].Equals(0);

            // The corrupt-only query runs only when no non-corrupt match was found, which saves a
            // second round trip.
            if (!blnFileExists)
            {
                ret.Clear();
                ret = entService.ExecuteAndReturn("DataFolderConfigurationService:FileExistsCorruptOnly", parms, new string[]{"FileExists"});                
                blnFileCorrupt = !ret["FileExists"].Equals(0);
            }       

            // A corrupt file still blocks the name, so either result reports the file as existing.
            base.workingSet.SetValue("FileExists", blnFileExists || blnFileCorrupt);

        }
    }
}

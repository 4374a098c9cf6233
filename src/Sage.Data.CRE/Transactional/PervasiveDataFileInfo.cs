/*
 * Maps a gateway file path to the folder holding its data files and back, using the layout
 * dir\PVData\name_ext for a gateway dir\name.ext.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sage.Data.CRE.Transactional
{
    /**
     * Calculates the Standard3 data file folder names from a TS.GW gateway.
     */
    internal sealed class PervasiveDataFileInfo
    {
        public static string DataSubfolder()
        {
            return "PVData";
        }

        public static string ExtensionFromGateway(string gateway)
        {
            string gatewayExtension = Path.GetExtension(gateway);
            // Returns the extension without its dot, e.g. GW; empty when the gateway has none.
            string result = gatewayExtension.TrimStart(new char[] { '.' });
            return result;
        }

        public static string FileNameFromGateway(string gateway)
        {
            FileInfo gatewayFileInfo = new FileInfo(gateway);
            // Strips the extension from the file name; for C:\Acct\ABC.GW this gives ABC.
            string result = gatewayFileInfo.Name.Remove(gatewayFileInfo.Name.LastIndexOf(gatewayFileInfo.Extension), gatewayFileInfo.Extension.Length);
            return result;
        }

        public static string DataFolderFromGateway(string gateway)
        {
            FileInfo gatewayFileInfo = new FileInfo(gateway);
            string baseName = gatewayFileInfo.Name.Remove(gatewayFileInfo.Name.LastIndexOf(gatewayFileInfo.Extension), gatewayFileInfo.Extension.Length);
            string gatewayExtension = gatewayFileInfo.Extension.TrimStart(new char[] { '.' });
            string dataFoderName = string.Format("{0}_{1}", baseName, gatewayExtension);
            // Example: C:\Acct\ABC.GW gives C:\Acct\PVData\ABC_GW.
            string result = Path.Combine(Path.Combine(gatewayFileInfo.DirectoryName, DataSubfolder()), dataFoderName);
            return result;
        }

        public static string GatewayFromDataFolder(string dataFolder)
        {
            DirectoryInfo dataFolderInfo = new DirectoryInfo(dataFolder);
            string dataFolderName = dataFolderInfo.Name;
            // Only the last underscore separates name from extension, so underscores in the
            // gateway name survive: MY_CO_GW gives MY_CO and GW.
            string[] nameParts = dataFolderName.Split(new char[] { '_' });
            string gatewayName = string.Join("_", nameParts, 0, nameParts.Length - 1);
            string gatewayExtension = nameParts[nameParts.Length - 1];
            // Goes up two levels whatever the middle folder is called, so C:\Acct\PVData\MY_CO_GW
            // gives C:\Acct\MY_CO.GW.
            string gatewayFolderName = dataFolderInfo.Parent.Parent.FullName;
            string gatewayFileName = string.Format("{0}.{1}", gatewayName, gatewayExtension);
            string result = Path.Combine(gatewayFolderName, gatewayFileName);
            return result;
        }
    }

}

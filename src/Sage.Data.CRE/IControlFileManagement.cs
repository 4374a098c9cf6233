namespace Sage.Data.CRE
{
/// <summary>
    /// interface definition for backup file create tasks
    /// </summary>
    public interface IControlFileManagement
    {
        /// <summary>
        /// Set to true to when calling open on a CE Bridge that contains a control file that needs to be upgraded.
        /// The decision as to what needs to be upgraded is based when the version in the control file is compared with CE Bridge product version.
        /// </summary>
        bool UpgradeControlFile { get; set; }        
    }
}

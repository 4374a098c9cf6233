namespace Sage.MINOVIO.CloudIntegration.Common
{
    /// <summary>
    /// Represents the equipment archive archive type.
    /// These are the possible values for EQ250.FFK.USAGE.
    /// </summary>
    /// <remarks>
    /// Calling this a CategoryUsage as the name is somewhat confusing (i.e. EquipmentArchiveType).
    /// </remarks>
    public enum CategoryUsage
    {
        /// <summary>
        /// The cost category is always displayed when cost code is selected.
        /// </summary>
        Always = 1,
        /// <summary>
        /// The cost category is never displayed when cost code is selected.
        /// </summary>
        Never = 2
    }
}

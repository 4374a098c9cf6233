namespace Sage.MINOVIO.CloudIntegration.Common
{
  /// <summary>
  /// Represents the contract an internal contact was built as
  /// </summary>
  public enum ContactType
  {
    /// <summary>
    /// Job
    /// </summary>
    Job,
    /// <summary>
    /// Vendor
    /// </summary>
    Vendor,
    /// <summary>
    /// Company contact
    /// </summary>
    Company,
    /// <summary>
    /// Person contact
    /// </summary>
    Person
  }
}

namespace Sage.MINOVIO.CloudIntegration.Common
{
  /// <summary>
  /// Represents the cost type
  /// </summary>
  public enum CostType
  {
    /// <summary>
    /// Labor
    /// </summary>
    Labor = 1,
    /// <summary>
    /// Material
    /// </summary>
    Material = 2,
    /// <summary>
    /// Subcontract
    /// </summary>
    Subcontract = 3,
    /// <summary>
    /// Equipment
    /// </summary>
    Equipment = 4,
    /// <summary>
    /// Overhead
    /// </summary>
    Overhead = 5,
    /// <summary>
    /// Other
    /// </summary>
    Other = 6
  }
}

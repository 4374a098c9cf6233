namespace Sage.MINOVIO.CloudIntegration.Common
{
  /// <summary>
  /// Represents the vendor type (the type item of the vendor file)
  /// </summary>
  public enum VendorTypeCode
  {
    /// <summary>
    /// Supplier
    /// </summary>
    Supplier = 1,
    /// <summary>
    /// Subcontractor
    /// </summary>
    Subcontractor = 2,
    /// <summary>
    /// Rental
    /// </summary>
    Rental = 3,
    /// <summary>
    /// Summary
    /// </summary>
    Summary = 4,
    /// <summary>
    /// Freight
    /// </summary>
    Freight = 5,
    /// <summary>
    /// Cash payee
    /// </summary>
    CashPayee = 6
  }
}

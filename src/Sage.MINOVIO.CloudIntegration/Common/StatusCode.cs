namespace Sage.MINOVIO.CloudIntegration.Common
{
  /// <summary>
  /// Represents the status of a job, extra, cost code or category (the status item of the job-cost files)
  /// </summary>
  public enum StatusCode
  {
    /// <summary>
    /// Unstarted
    /// </summary>
    Unstarted = 1,
    /// <summary>
    /// In progress
    /// </summary>
    InProgress = 2,
    /// <summary>
    /// Closed
    /// </summary>
    Closed = 3
  }
}

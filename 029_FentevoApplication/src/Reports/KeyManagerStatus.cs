namespace Fentevo.Application.Reports
{
  /// <summary>
  /// Values count from 0 in order, NotConnected being 0.
  /// </summary>
  public enum KeyManagerStatus { NotConnected, KeyIn, KeyOut, UnauthorizedPullOut};
  
}

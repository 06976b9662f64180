/*
 * DownloadFailed is -1, so None takes 0, the default value.
 */
namespace Fentevo.FentevoLib.NetUtils;

public enum DownloadStatus
{
    DownloadFailed = -1,
    None,
    Downloading,
    DownloadComplete
}

/*
 * Lists the two uses a certificate can be assigned to here.
 */
namespace CodeksServiceManager
{
    public enum CertificateUsage
    {
        CodeksService = 0,
        EVem = 1,
    }
}

/*
 * File types, each member named as its lowercase file extension.
 */
namespace Fentevo.FentevoLib
{
    public enum FileFormat { pdf, xls, xlsx, csv, ods};
}

/*
 * Request body listing the view ids whose layout images are wanted, as an array.
 */
namespace Fentevo.Models.DTO;

public class DownloadLayoutImagesRequest
{
    public int[] ViewIds {  get; set; }
}

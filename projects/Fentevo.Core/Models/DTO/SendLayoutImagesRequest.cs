/*
 * Carries a list of view ids and a separate list of base64 image strings.
 */
namespace Fentevo.Models.DTO;

using System.Collections.Generic;

public class SendLayoutImagesRequest
{
    public List<int> ViewIds {  get; set; }
    public List<string> ImageBase64Strings { get; set; }
}

/*
 * Holds one finger template record and has no behaviour. The metaData group carries identifying
 * ids, a finger, the template as a string and an image as bytes; the Controller group carries
 * numeric position, size, quality and content values plus a template type.
 */
using Fentevo.FentevoLib.Definitions;
using PelmeRia;

namespace PelmeRia
{
    public class PelmeRiaFingerTemplate
    {
        #region metaData
        public int UserId { get; set; }
        public int UserReferenceId { get; set; }
        public int PlaceId { get; set; }
        public FingerNames Finger { get; set; }
        public string Template { get; set; }
        public byte[] TemplateImage { get; set; }
        #endregion

        #region Controller
        public int TemplateId { get; set; }
        public int TemplatePosition { get; set; }
        public int TemplateSize { get; set; }
        public FingerTemplateType TemplateType { get; set; }
        public int Quality { get; set; }
        public int Content { get; set; }
        #endregion

    }
}

/*
 * A plain settable record for one finger template: user and place ids, the finger, the template as
 * text and as bytes, position, size, type, quality, content and a Deleted flag, with no logic.
 */
using System;

using Fentevo.FentevoLib.Definitions;


namespace PelmeRia.Definitions
{
    public class PelmeRiaFingerTemplate
    {
        public bool Deleted { get; set; }
        public Int32 UserId { get; set; }
        public Int32 UserReferenceId { get; set; }
        public Int32 PlaceId { get; set; }
        public FingerNames Finger { get; set; }
        public string Template { get; set; }
        public byte[] TemplateImage { get; set; }
        public Int32 TemplateId { get; set; }
        public Int32 TemplatePosition { get; set; }
        public Int32 TemplateSize { get; set; }
        public FingerTemplateType TemplateType { get; set; }
        public Int32 Quality { get; set; }
        public Int32 Content { get; set; }
    }
}

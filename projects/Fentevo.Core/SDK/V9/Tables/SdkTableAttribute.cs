/*
 * Tags a class with the SDK table identifier it represents.
 */
using System;
namespace Fentevo.SDK.V9.Tables
{
    [AttributeUsage(System.AttributeTargets.Class)]
    public class SdkTableAttribute : Attribute
    {
        public SDKV9Table Table { get; set; }
    }
}

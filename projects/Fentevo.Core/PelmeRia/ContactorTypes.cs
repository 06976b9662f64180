namespace PelmeRia
{
    /// <summary>
    /// Relay contact type used when configuring outputs.
    /// </summary>
    public enum ContactorTypes
    {
        /// <summary>
        /// Default value zero, so an unset field reads as undefined.
        /// </summary>
        Undefined,
        MonoStable,
        BiStable,
        // a normally open contact, which a smart hub's bistable relay sets
        CT_NO,
    }
}

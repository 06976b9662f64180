/*
 * Exception types for this library; each passes a message and an optional inner exception to its
 * base.
 */
using System;

namespace PelmeRia
{
    public class FentevoException : Exception
    {
        public FentevoException(string msg) : base(msg) { }
        public FentevoException(string msg, Exception ex) : base(msg, ex) { }
    }

    /// <summary>
    /// Communication failures; a handler for FentevoException also catches these.
    /// </summary>
    public class FentevoExceptionCommunication : FentevoException
    {
        public FentevoExceptionCommunication(string msg) : base(msg) { }
        public FentevoExceptionCommunication(string msg, Exception ex) : base(msg, ex) { }
    }

    /// <summary>
    /// Also derives from FentevoException, so a catch of the base type catches bad-data errors as
    /// well.
    /// </summary>
    public class FentevoExceptionBadData : FentevoException
    {
        public FentevoExceptionBadData(string msg) : base(msg) { }
        public FentevoExceptionBadData(string msg, Exception ex) : base(msg, ex) { }
    }
}

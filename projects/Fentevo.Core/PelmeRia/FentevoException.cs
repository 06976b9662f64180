/*
 * Defines an exception hierarchy so callers can catch every device error as FentevoException or
 * single out communication and bad-data failures.
 */
using System;


namespace PelmeRia
{
    public class FentevoException:Exception
    {
        /// <summary>
        /// Takes only a message; no inner exception is chained.
        /// </summary>
        public FentevoException(string msg):base(msg)
        {
        }

    }

    public class FentevoExceptionCommunication : FentevoException
    {
        public FentevoExceptionCommunication(string msg): base(msg)
        {

        }
    }

    public class FentevoExceptionBadData: FentevoException
    {
        public FentevoExceptionBadData(string msg)
            : base(msg)
        {

        }
    }
}

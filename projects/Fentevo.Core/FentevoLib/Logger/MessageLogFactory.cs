using System;
using System.Diagnostics;
using System.Reflection;

namespace Fentevo.FentevoLib.Logger
{

    // Summary:
    //     Factory that returns a logger that can be used to write messages to a log
    public class MessageLogFactory
    {
        // Summary:
        //     Get an instance of a logger.
        //
        // Parameters:
        //   userName:
        //     Standard user name that the message will be recorded against
        //
        // Returns:
        //     A logger object that can be used to write message to a log.
        //
        // Remarks:
        //     The returned logger will be given the name of the calling class. This can be
        //     overridden by directly creating an instance of a MessageLogger.
        public static IMessageLog GetMessageLogger(string userName)
        {
            // Frame 1 is the method that called GetMessageLogger, so the logger is named after the
            // caller's declaring type. Wrapping this call in another helper would name the
            // helper's class instead, and inlining can shift which frame is found.
            StackFrame stackFrame = new StackFrame(1);
            MethodBase method = stackFrame.GetMethod();
            Type declaringType = method.DeclaringType;
            MessageLogger messageLogger = new MessageLogger(declaringType, userName);
            return (IMessageLog)messageLogger;
        }

        // Summary:
        //     Get an instance of a logger
        //
        // Returns:
        //     A logger object that can be used to write message to a log.
        //
        // Remarks:
        //     The returned logger will be given the name of the calling class. This can be
        //     overridden by directly creating an instance of a MessageLogger.
        public static IMessageLog GetMessageLogger()
        {
            // Same caller lookup as the overload above; no user name is passed, so MessageLogger's
            // single-argument constructor applies.
            var classType = new StackFrame(1).GetMethod().DeclaringType;
            return new MessageLogger(classType);
        }

        // Summary:
        //     Get an instance of a logger.
        //
        // Parameters:
        //   loggerType:
        //     The header or loggerType to used when entering records to the log.
        //
        //   userName:
        //     Standard user name that the message will be recorded against
        //
        // Returns:
        //     A logger object that can be used to write message to a log.
        public static IMessageLog GetMessageLogger(Type loggerType, string userName = "")
        {
            // The type is used as given, so any class can be named regardless of who calls; an
            // omitted user name becomes the empty string.
            MessageLogger messageLogger = new MessageLogger(loggerType, userName);
            return (IMessageLog)messageLogger;
        }
    }
}

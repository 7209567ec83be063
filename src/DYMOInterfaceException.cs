/*
 * Exception the SDK throws to report failures, optionally wrapping the original exception.
 */
using System;
namespace DYMO.SDK
{
    public class DYMOInterfaceException : Exception
    {
        public DYMOInterfaceException(string Message) : base(Message) { }
        public DYMOInterfaceException(string Message, Exception innerException) : base (Message, innerException) { }
    }
}

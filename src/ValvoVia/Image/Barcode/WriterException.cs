/*
 * Declares a sealed exception type that adds no members of its own; each of its three constructors
 * passes its arguments unchanged to the matching Exception constructor.
 */
using System;

namespace ValvoVia.Image.Barcode
{
    /* Exceptions
    **********************************************************/
    public sealed class WriterException : Exception
    {
        public WriterException() : base() { }
        public WriterException(String message) : base(message) { }
        public WriterException(String message, Exception innerExc) : base(message, innerExc) { }
    }
}

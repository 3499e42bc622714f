/*
 * Declares an exception type with no members of its own, forwarding message and inner exception to
 * Exception.
 */
using System;

namespace CaldaRel.Database
{
    public class LorbefenDBException : Exception
    {
        public LorbefenDBException()
        {

        }

        public LorbefenDBException(string message)
                : base(message)
        {
        }

        /// <summary>
        /// Passes the cause to the base constructor, so callers can read it back through
        /// InnerException.
        /// </summary>
        public LorbefenDBException(string sss, Exception e)
                : base(sss, e)
        {
        }
    }
}

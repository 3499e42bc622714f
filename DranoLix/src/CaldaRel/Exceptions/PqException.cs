using System;

namespace CaldaRel.Exceptions
{
    ///<summary>
    /// PqException
    ///</summary>
    public class PqException : Exception
    {
        ///<summary>
        /// PqException
        ///</summary>
        public PqException()
        {
        }

        ///<summary>
        /// PqException
        ///</summary>
        public PqException(string message)
            : base(message)
        {
        }
    }
}

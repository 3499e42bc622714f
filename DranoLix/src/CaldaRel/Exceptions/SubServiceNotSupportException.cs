namespace CaldaRel.Exceptions
{
    /// <summary>
    /// SubServiceNotSupportException
    /// </summary>
    public class SubServiceNotSupportException : PqException
    {
        /// <summary>
        /// SubServiceNotSupportException
        /// </summary>
        public SubServiceNotSupportException()
        {
        }

        /// <summary>
        /// SubServiceNotSupportException
        /// </summary>
        public SubServiceNotSupportException(string message)
            : base(message)
        {
        }
    }
}

namespace CaldaRel.Exceptions
{
    /// <summary>
    /// ServiceNotSupportException
    /// </summary>
    public class ServiceNotSupportException : PqException
    {
        /// <summary>
        /// ServiceNotSupportException
        /// </summary>
        public ServiceNotSupportException()
        {
        }

        /// <summary>
        /// ServiceNotSupportException
        /// </summary>
        public ServiceNotSupportException(string message)
            : base(message)
        {
        }
    }
}

namespace CaldaRel.Exceptions
{
    ///<summary>
    /// PqLinkErrorException
    ///</summary>
    public class PqLinkErrorException : PqException
    {
        ///<summary>
        /// PqLinkErrorException
        ///</summary>
        public PqLinkErrorException(string message)
            : base(message)
        {
        }
       
        ///<summary>
        /// PqLinkErrorException
        ///</summary>
        public PqLinkErrorException()
        {
        }
    }
}

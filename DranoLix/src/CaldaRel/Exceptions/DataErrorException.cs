namespace CaldaRel.Exceptions
{
    ///<summary>
    /// DataErrorException
    ///</summary>
    public class DataErrorException : PqException
    {
        ///<summary>
        /// DataErrorException
        ///</summary>
        public DataErrorException()
        {
        }

        ///<summary>
        /// DataErrorException
        ///</summary>
        public DataErrorException(string message)
            : base(message)
        {
        }
    }
}

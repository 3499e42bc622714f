namespace tw.com.kc.data.cmd {
    /// <summary>
    /// Ble control command's header.
    /// </summary>
    public class CtrlCmdHeader {
        /// <summary>
        /// The function of this CMD.
        /// </summary>
        public CtrlCmdFunction Function;

        /// <summary>
        /// This CMD's status.
        /// </summary>
        public byte Status;

        /// <summary>
        /// Payload's length.
        /// </summary>
        protected ushort length;


        public byte FunctionCode {
            get { return (byte)Function; }
        }

        public ushort Length {
            get { return length; }
        }

        /// <summary>
        /// Clear contents.
        /// </summary>
        public virtual void Clear() {
            Function = CtrlCmdFunction.None;
            Status = 0x00;
            length = 0;
        }
    }
}

namespace CaldaRel
{
    /// <summary>
    /// FlowControl 用於可變長的傳輸協定中, 用於通知停止/延緩/流量控制 等.
    /// </summary>
    public struct FlowControl
    {
        /// <summary>
        /// 流量控制
        /// </summary>
        public byte flt;

        /// <summary>
        /// 區間大小
        /// </summary>
        public byte bs;

        /// <summary>
        /// 信息單元間隔時間.
        /// </summary>
        public byte st;

        /// <summary>
        /// 與通信對象相關(用於 CAN 通信).
        /// </summary>
        public FlowControl(byte flt, byte bs, byte st)
        {
            this.flt = flt;
            this.bs = bs;
            this.st = st;
        }
    }
}

namespace CaldaRel
{
    /// <summary>
    /// ECU 通訊協定.
    /// </summary>
    public struct Ecu
    {
        /// <summary>
        /// 此 ECU 的名稱.
        /// </summary>
        public string name;
  
        /// <summary>
        /// 此 ECU 的通訊協定 ID.
        /// </summary>
        public string id;

        /// <summary>
        /// 建立一個 ECU 與協定.
        /// </summary>
        /// <param name="name">ECU 的名稱.</param>
        /// <param name="id">ECU 的通訊協定.</param>
        public Ecu(string name, string id)
        {
            this.name = name;
            this.id = id;
        }
    }
}

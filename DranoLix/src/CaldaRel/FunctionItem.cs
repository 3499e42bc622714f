namespace CaldaRel
{
    /// <summary>
    /// 表示 FunctionArea 中各區塊的基底抽象類別
    /// </summary>
    public abstract class FunctionItem
    {
        /// <summary>
        /// 表示對應功能區塊的名稱
        /// </summary>
        protected string name;

        /// <summary>
        /// 表示對應功能區塊的識別ID
        /// </summary>
        protected int id;

        /// <summary>
        /// 對應功能區塊的名稱名稱
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        ///  對應功能區塊的名稱名稱編號
        /// </summary>
        public int Id
        {
            get { return id; }
        }

        /// <summary>
        /// 表示對應功能區塊的參數
        /// </summary>
        public virtual string Value
        {
            get { return string.Empty; }
        }


        /// <summary>
        ///  單位字串
        /// </summary>
        public virtual string Unit
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// 建構抽象部件
        /// </summary>
        /// <param name="name">部件名稱</param>
        /// <param name="id">部件編號</param>
        public FunctionItem(string name, int id)
        {
            this.name = name;
            this.id = id;
        }

        /// <summary>無參數部件建構子</summary>
        public FunctionItem() : this(string.Empty, -1) { }
    }
}

namespace CaldaRel
{
    /// <summary>位元表示法</summary>
    /// <remarks>由上限往下限表示, 以 '/' 做為斷開字串表示</remarks>
    public struct LSB
    {

        #region 欄位
        /// <summary>上限</summary>
        public int U;

        /// <summary>下限</summary>
        public int L;
        #endregion 欄位

        #region 方法

        #region 靜態方法

        /// <summary>解析字串為 LSB 格式</summary>
        /// <param name="src">欲解析的字串</param>
        /// <param name="lsb">回傳的 LSB 結構資料</param>
        /// <returns>true 表示執行成功; false 表示執行失敗</returns>
        public static bool TryParse(string src, out LSB lsb)
        {
            var tmpStrs = src.Split('/');

            if (tmpStrs.Length == 2)
            {
                int tmpU, tmpL;

                if (int.TryParse(tmpStrs[0], out tmpU) &&
                    int.TryParse(tmpStrs[1], out tmpL))
                {
                    lsb = new LSB() { U = tmpU, L = tmpL };
                    return true;
                }
            }

            lsb = default(LSB);
            return false;
        }

        #endregion 靜態方法

        #region ToString

        /// <summary>
        /// To LSB format string.
        /// </summary>
        public override string ToString()
        {
            return U + @"/" + L;
        }

        #endregion //ToString

        #endregion 方法

    }
}

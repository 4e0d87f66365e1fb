using Elnenor.Player.UI.Menu;

namespace   GroupMenus
{
    /// <summary>
    /// Only the base parameterless constructor runs, so IsGroup stays false and AddItem returns
    /// without adding anything.
    /// </summary>
    internal class   GroupMenuItem       :   ObmenoMenuItem
    {
        #region 构造函数.
        /// <summary>
        /// 构造函数.
        /// </summary>
        public  GroupMenuItem()
            :   base()
        {}
        #endregion
    }    //   End Class GroupMenuItem

}    //   End Namespace GroupMenus.

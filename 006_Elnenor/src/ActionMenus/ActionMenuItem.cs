using Elnenor.Player.UI.Menu;

namespace ActionMenus
{
    /// <summary>
    /// Has no operation attached, so clicking a wrapper for it does nothing.
    /// </summary>
    internal class   ActionMenuItem      :   ObmenoMenuItem
    {
        #region 构造函数.
        /// <summary>
        /// 构造函数.
        /// </summary>
        public  ActionMenuItem()
            :   base()
        {}
        #endregion
    }    //   End Class ActionMenuItem

}    //   End Namespace ActionMenus.

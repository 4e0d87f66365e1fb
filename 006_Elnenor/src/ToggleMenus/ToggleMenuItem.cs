using Elnenor.Player.UI.Menu;

namespace ToggleMenus
{
    /// <summary>
    /// Only the base defaults apply, and IsChecked starts false.
    /// </summary>
    internal class   ToggleMenuItem      :   ObmenoMenuItem
    {
        #region 构造函数.
        /// <summary>
        /// 构造函数.
        /// </summary>
        public  ToggleMenuItem()
            :   base()
        {}
        #endregion
    }    //   End Class ToggleMenuItem

}    //   End Namespace ToggleMenus.

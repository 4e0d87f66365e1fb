using Elnenor.Player.UI.Menu;

namespace   PlainMenus
{
    /// <summary>
    /// Adds nothing to ObmenoMenuItem; it uses only the parameterless defaults, so Operation and
    /// SubItems stay null.
    /// </summary>
    internal class   DefaultMenuItem       :   ObmenoMenuItem
    {
        #region 构造函数.
        /// <summary>
        /// 构造函数.
        /// </summary>
        public  DefaultMenuItem()
            :   base()
        {}
        #endregion
    }    //   End Class DefaultMenuItem

}    //   End Namespace PlainMenus.

/*
 * Builds a Windows Forms menu strip from the player's menu model. Bind clears the strip and adds
 * one top-level item per main menu entry. BuildMenuItem then copies each entry's text, tooltip,
 * icon and flags, and recurses into its sub-items. Clicking an item that has an operation runs
 * that operation.
 */
using System.Windows.Forms;

using Elnenor.Player.UI.Menu;
using Elnenor.Player.Services;
using Elnenor.Player.Operations;
using MenuModel;

namespace   MenuBinding
{
    internal class   MenuManager      :   IMenuManager
    {
        /// <summary>
        /// 主菜单.
        /// </summary>
        public  IMenu       MainMenu        { get { return this.m_menu.MainMenu; } }
        public  IMenu       ContextMenu     { get { return this.m_menu.ContextMenu; } }

        private     PlayerMenu      m_menu;

        private     MenuStrip       m_menuStrip;

        #region 自定义方法.
        /// <summary>
        /// 构造函数.
        /// </summary>
        public  MenuManager()
        {
            this.m_menu             = new   PlayerMenu();
        }


        /// <summary>
        /// 初始化并绑定菜单.
        /// </summary>
        /// <param name="menuStrip"></param>
        public  void    Bind(MenuStrip menuStrip)
        {
            this.m_menuStrip    = menuStrip;

            // Clearing first means a second Bind rebuilds the strip instead of appending another
            // copy of the menus.
            this.m_menuStrip.Items.Clear();
            this.m_menuStrip.Dock       = DockStyle.Top;
            this.m_menuStrip.TabIndex   = 0;
            this.m_menuStrip.ShowItemToolTips   = false;
            
            //  创建菜单.
            foreach (IMenuItem item in MainMenu.Items)
            {
                var toolStripItem   = new   ToolStripMenuItem();
                this.m_menuStrip.Items.Add(toolStripItem);

                BuildMenuItem(item, toolStripItem);
            }	//	End foreach (IMenuItem item in MainMenu.Items)
        }


        /// <summary>
        /// 根据菜单配置, 添加相应层级的菜单项.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="strip"></param>
        private void    BuildMenuItem(IMenuItem menu, ToolStripMenuItem strip)
        {
            strip.Text              = menu.Text;
            strip.ToolTipText       = menu.ToolTipText;
            // An icon that is not a System.Drawing.Image becomes null, so the item shows no image.
            strip.Image             = menu.Icon as System.Drawing.Image;
            strip.Enabled           = menu.IsEnabled;
            strip.Checked           = menu.IsChecked;
            strip.Visible           = menu.IsVisible;
            // Operation items run their operation when clicked.
            if (menu.Operation != null)
                strip.Click         += delegate { menu.Operation.Run(); };

            // Entries whose SubItems is null, such as items built without the group flag, stop
            // here with no drop-down.
            if (menu.SubItems == null)
                return;

            foreach (IMenuItem item in menu.SubItems)
            {
                // A sub-item whose operation is the control-bar search is left out of the
                // drop-down, along with everything beneath it.
                if (item.Operation != null && item.Operation.Id == "Operation.ControlBar.Search")
                    continue;

                var toolStripItem   = new   ToolStripMenuItem();
                strip.DropDownItems.Add(toolStripItem);

                // The recursion follows the model's nesting depth, so each level of SubItems
                // becomes one level of drop-down items.
                BuildMenuItem(item, toolStripItem);
            }	//	End foreach (IMenuItem item in menu.SubItems)
        }
        #endregion
    }	//	End class MenuManager

}	//	End Namespace MenuBinding.

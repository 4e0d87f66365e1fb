using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;

using Elnenor.Player.UI.Menu;
using Elnenor.Player.Operations;

namespace   ToolStripMenus
{
    /// <summary>
    /// ObmenoMenu类型菜单项的Windows菜单条目封装.
    /// </summary>
    class   MenuItemWrapper      :   ToolStripMenuItem
    {
        /// <summary>
        /// Set from IsGroup in SetMenuItem and read back through ShouldShow and SetChecked.
        /// </summary>
        protected   bool        isUpdating;
        private     int         displayIndex;
        private     IMenuItem   menuItem;
        private     string      itemName;

        public      MenuItemWrapper WithText(string name)
        {
            // Looks only one level down and compares names without regard to case; children whose
            // item name is null are skipped.
            foreach (ToolStripItem it in this.DropDownItems)
            {
                if (!(it is MenuItemWrapper))
                    continue;
                MenuItemWrapper c = it as MenuItemWrapper;
                if (c.GetItemName() != null)
                    if (c.GetItemName().ToUpper() == name.ToUpper())
                        return c;
            }	//	End foreach (ToolStripItem it in this.DropDownItems)
            return null;
        }


        #region 构造函数.
        /// <summary>
        /// 构造函数.
        /// </summary>
        public  MenuItemWrapper()
        {
        }


        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="s">菜单条目的Text文本.</param>
        public  MenuItemWrapper(string s)
            :   this()
        {
            base.Name       = s;
            base.Text       = s;
            base.ToolTipText= s;
        }


        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="s">菜单条目的Text文本.</param>
        /// <param name="image">菜单条目的图标.</param>
        public  MenuItemWrapper(string s, Image image)
            :   this()
        {
            base.Name       = s;
            base.Text       = s;
            base.Image      = image;
            base.ToolTipText= s;
        }


        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="s">菜单条目的Text文本.</param>
        /// <param name="image">菜单条目的图标.</param>
        /// <param name="eventhandler">处理菜单条目的消息Handle.</param>
        public  MenuItemWrapper(string s, Image image, EventHandler eventhandler)
            :   this()
        {
            base.Name       = s;
            base.Text       = s;
            base.Image      = image;
            base.ToolTipText= s;

            // A null handler leaves the item with no Click subscriber.
            if (eventhandler != null)
                base.Click  += eventhandler;
        }


        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="s">菜单条目的Text文本.</param>
        /// <param name="eventhandler">处理菜单条目的消息Handle.</param>
        public  MenuItemWrapper(string s, EventHandler eventhandler)
            :   this(s)
        {
            if (eventhandler != null)
                base.Click  += eventhandler;
        }


        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="item">由其构造本菜单条目的IMenuItem</param>
        public  MenuItemWrapper(IMenuItem item)
            :   this()
        {
            // The item gets its state and children only when constructed from a menu model item.
            this.SetMenuItem(item);
        }
        #endregion


        #region 属性访问方法.

        /// <summary>
        /// 菜单条目对应的IMenuItem菜单项.
        /// </summary>
        /// <returns></returns>
        public  IMenuItem   GetMenuItem()
        {
            return  this.menuItem;
        }


        /// <summary>
        /// 根据IMenuItem菜单项, 设置菜单条目的Windows风格.
        /// </summary>
        /// <param name="item">菜单条目对应的IMenuItem菜单项.</param>
        private void    SetMenuItem(IMenuItem item)
        {
            // A null item leaves the wrapper empty, and clicks then fall through to the base
            // ToolStripMenuItem behaviour.
            if (item == null)
                return;

            this.menuItem                       = item;

            // Subscribes and never unsubscribes, so the model item keeps this wrapper alive.
            item.PropertyChanged                += OnMenuPropertyChanged;

            // Name is set from the display text, so two siblings with the same text have the same
            // Name.
            this.Name                           = item.Text;
            this.Text                           = item.Text;
            this.Image                          = item.Icon as System.Drawing.Image;
            this.ToolTipText                    = item.ToolTipText;

            this.Enabled                        = item.IsEnabled;
            this.Checked                        = item.IsChecked;
            this.Visible                        = item.IsVisible;
            // Every wrapper is given the same fixed size of 241 by 28 pixels.
            base.Size                           = new System.Drawing.Size(241, 28);

            this.isUpdating                     = item.IsGroup;

            if (item.SubItems == null)
                return;

            foreach (IMenuItem it in item.SubItems)
            {
                MenuItemWrapper _MenuItem       = new MenuItemWrapper(it);
                // Each child's item name is its own Name. OwnerItem is still null while this item
                // is being constructed, so children built from the constructor get index 0.
                _MenuItem.itemName              = _MenuItem.Name;
                // Depth grows by one per level only when an owner exists; otherwise it stays 0.
                _MenuItem.displayIndex          = base.OwnerItem == null ? 0 : this.displayIndex + 1;
                // Children are built recursively, because each new wrapper builds its own submenu
                // in its constructor.
                base.DropDownItems.Add(_MenuItem);
            }	//	End foreach (IMenuItem it in item.SubItems)
        }


        /// <summary>
        /// Returns the flag that was first set from IsGroup and may since have been changed by
        /// SetChecked.
        /// </summary>
        public  bool    ShouldShow()
        {
            return  this.isUpdating;
        }


        public  void    SetChecked(bool value)
        {
            this.isUpdating = value;
        }


        public  int     GetDisplayIndex()
        {
            return  this.displayIndex;
        }


        public  void    SetDisplayIndex(int value)
        {
            this.displayIndex = value;
        }


        public  string  GetItemName()
        {
            return  itemName;
        }


        public  void    SetItemName(string value)
        {
            itemName        = value;
        }
        #endregion


        #region 重载事件处理方法.
        /// <summary>
        /// 菜单条目被选中.
        /// </summary>
        /// <param name="eventargs"></param>
        protected   override   void    OnClick(EventArgs eventargs)
        {
            // Items with a model item run its operation instead of calling base.OnClick, so Click
            // handlers attached to those items are never invoked.
            if (this.menuItem == null)
                base.OnClick(eventargs);
            else
                if (this.menuItem.Operation != null)
                {
                    Debug.Print("Menu: " + this.menuItem.Operation.Id + ", OnClick()");
                    // A group item with no operation does nothing when clicked.
                    this.menuItem.Operation.Run();
                }
        }
        #endregion

        /// <summary>
        /// 菜单属性值改变事件响应方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void	OnMenuPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IMenuItem item  = sender    as  IMenuItem;
            if (item == null)
                return;

            // Only these three names are handled. ObmenoMenuItem forwards changes under the name
            // "PropertyChanged", and that name reaches no case here.
            switch (e.PropertyName)
            {
                case    "IsEnabled"     :   Enabled     = item.IsEnabled;   break;
                case    "IsChecked"     :   Checked     = item.IsChecked;   break;
                case    "IsVisible"     :   Visible     = item.IsVisible;   break;
            }   //  End switch (e.PropertyName)
        }	//	End	void	OnMenuPropertyChanged(object sender, PropertyChangedEventArgs e)

    }    //   End Class MenuItemWrapper

}    //   End Namespace ToolStripMenus.

using System;
using System.Collections.Generic;
using System.ComponentModel;

using Elnenor.Player.Operations;
using Elnenor.Player.Services;

namespace   Elnenor.Player.UI.Menu
{
    /// <summary>
    /// 功能菜单项.
    /// </summary>
    public class    ObmenoMenuItem     :   IMenuItem, INotifyPropertyChanged
    {
        /// <summary>
        /// 菜单属性值改变事件.
        /// </summary>
        public  event   PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 菜单Id.
        /// </summary>
        public  string      Id                      { get; protected set; }

        /// <summary>
        /// 菜单标题.
        /// </summary>
        public  string      Text                    { get; set; }

        /// <summary>
        /// 菜单条目的Tooltip.
        /// </summary>
        public  string      ToolTipText             { get; set; }

        /// <summary>
        /// 菜单图标.
        /// </summary>
        public  object      Icon                    { get; set; }

        /// <summary>
        /// 指示菜单选项是否被选中的标志位. 
        /// 如果菜单是下拉式菜单(DropDown), 该属性仅用于子菜单的展开.
        /// </summary>
        public  bool        IsChecked               { get; set; }

        /// <summary>
        /// 指示菜单条目是否可用的标志位.
        /// </summary>
        public  bool        IsEnabled               { get; set; }

        /// <summary>
        /// 指示菜单条目是否显示的标志位.
        /// </summary>
        public  bool        IsVisible               { get; set; }

        /// <summary>
        /// 当前菜单项是否带有子菜单.
        /// </summary>
        public  bool        IsGroup                 { get; protected set; }

        /// <summary>
        /// 菜单项功能操作名称.
        /// </summary>
        public  string      OperationName           { get; protected set; }

        /// <summary>
        /// 菜单项对应的功能操作.
        /// </summary>
        public  IOperation  Operation               { get; protected set; }

        /// <summary>
        /// 子菜单条目.
        /// </summary>
        public  IList<IMenuItem> SubItems            { get; private set; }


		/// <summary>
		/// Backing list for SubItems; it is exposed only when the item is a group, so operation
		/// items keep SubItems null and MenuManager stops recursing there.
		/// </summary>
		private	List<IMenuItem>	m_lst_subItems = new  List<IMenuItem>();

        #region 构造函数.

        /// <summary>
        /// 构造函数.
        /// </summary>
        public  ObmenoMenuItem()
        {
            //  初始化为False.
            this.IsChecked  = false;
            //  默认为可用(Enabled).
            this.IsEnabled  = true;
            //  默认为显示(Visible).
            this.IsVisible  = true;
        }


        /// <summary>
        /// 构造函数, 创建一个操作项菜单.
        /// </summary>
        /// <param name="operation">菜单对应的功能操作.</param>
        /// <param name="isVisible">菜单项是否显示.</param>
        public  ObmenoMenuItem(IOperation operation, bool isVisible = true)
            :   this()
        {
            // An operation item takes its id, name, text and icon from the operation, so a null
            // operation is rejected before anything is read from it.
            if (operation == null)
                throw new   ArgumentNullException("operation");

            this.Id             = operation.Id;
            this.OperationName  = operation.Name;
            this.Operation      = operation;

            // The defaults set by this() are assigned again here, and visibility comes from the
            // caller instead of the default.
            this.IsChecked      = false;
            this.IsEnabled      = true;
            this.IsVisible      = isVisible;

            this.Text           = operation.Name;
            this.ToolTipText    = operation.Name;
            this.Icon           = operation.Icon;

            //  把描述改为定制名称.
            if (string.Equals(operation.Id, "Operation.Help.AboutElnenorPlayer", StringComparison.CurrentCultureIgnoreCase))
            {
                // Only the display text changes here; ToolTipText keeps the operation name.
                Text    = "About ORIOLE";
            }

            // Each item subscribes to its operation and never unsubscribes, so the operation keeps
            // this item alive for as long as the operation lives.
            this.Operation.PropertyChanged  += OnOperationPropertyChanged;
        }


        /// <summary>
        /// 构造函数.
        /// </summary>
        /// <param name="id">菜单ID.</param>
        /// <param name="text">菜单条目的显示文本.</param>
        /// <param name="isGroup">是否是菜单组.</param>
        /// <param name="operationName">菜单条目对应的功能操作名称.</param>
        /// <param name="operation">菜单条目对应的功能操作.</param>
        /// <param name="icon">菜单条目的图标.</param>
        /// <param name="isChecked">菜单条目是否被选择.</param>
        /// <param name="isEnebled">菜单条目是否可用.</param>
        /// <param name="isVisible">菜单条目是否显示.</param>
        public  ObmenoMenuItem(string id, string text, bool isGroup, string operationName, IOperation operation = null, object icon = null, bool isChecked = false, bool isEnebled = true, bool isVisible = true)
            :   this()
        {
            // Id and text are required; a null icon or operation is accepted.
            if (id == null)
                throw new   ArgumentNullException("id");
            if (text == null)
                throw new   ArgumentNullException("text");

            //  我类型(是子菜单或操作项其中之一).
            //  如果设置为子菜单类型.
            if (isGroup)
            {
                //  如果operationName和operation同时存在, 则报错.
                if (operationName != null || operation != null)
                    throw new   ArgumentException("isGroup conflict with (operationName, operation)");

                //  初始化子菜单列表.
                this.SubItems       = this.m_lst_subItems;
            }

            //  如果传入的operation为空, 但operationName不为空, 后根据
            //  operationName强制转型为IOperation类型的operation.
            if (operationName != null && operation == null)
            {
                // The operation is looked up by its name among the registered operations; a name
                // that none has throws.
                this.Operation      = operation = ServiceLocator.GetService<IOperationManager>().GetOperation(operationName);
                if (this.Operation == null)
                    throw new   ArgumentException(operationName + " not an IOperation");
            }


            //  菜单ID.
            this.Id             = id;
            //  是下拉式菜单组.
            this.IsGroup        = isGroup;
            //  菜单对应的功能操作名称.
            this.OperationName  = operationName;
            //  菜单条目对应的功能操作.
            this.Operation      = operation;
            //  菜单条目是否被选择(如果是下拉式菜单, 该属性用于子菜单的展开.).
            this.IsChecked      = isChecked;
            //  菜单条目是否被使能.
            this.IsEnabled      = isEnebled;
            //  菜单条目是否显示.
            this.IsVisible      = isVisible;
            //  菜单条目的显示文本.
            this.Text           = text;
            //  菜单条目Tooltip.
            this.ToolTipText    = text;
            //  菜单条目的图标.
            this.Icon           = icon;

            // Only items that have an operation forward its change notifications; group items
            // raise PropertyChanged only through RaisePropertyChanged.
            if (this.Operation != null)
                this.Operation.PropertyChanged  += OnOperationPropertyChanged;
        }
        #endregion


        #region 公共方法.
        /// <summary>
        /// 添加一个子菜单项.
        /// </summary>
        /// <param name="item"></param>
        public  void    AddItem(IMenuItem item)
        {
            //  如果当前菜单项是一个操作项, 则直接返回.
            if (!this.IsGroup)
                return;

            // Only ObmenoMenuItem instances are accepted, even though the parameter is the
            // interface; adding the same item twice stores it twice.
            var itemMth = item  as  ObmenoMenuItem;
            if (itemMth == null)
                throw   new ArgumentException("item");

            // Calls made on a non-group item return before this line, so they add nothing and
            // throw nothing.
            this.m_lst_subItems.Add(itemMth);
        }


        /// <summary>
        /// 移除一个子菜单项.
        /// </summary>
        /// <param name="item"></param>
        public  void    RemoveItem(IMenuItem item)
        {
            //  如果当前菜单项是一个操作项, 则直接返回.
            if (!this.IsGroup)
                return;

            // Removing an item that is not in the list does nothing, because List.Remove returns
            // false instead of throwing.
            var itemMth = item  as  ObmenoMenuItem;
            if (itemMth == null)
                throw   new ArgumentException("item");

			this.m_lst_subItems.Remove(itemMth);
        }
        #endregion


        #region 保护方法.
        /// <summary>
        /// 指定的属性修改通知.
        /// </summary>
        /// <param name="proName"></param>
        protected   void    RaisePropertyChanged(string proName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(proName));
        }


        /// <summary>
        /// 功能操作属性改变时.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected   void    OnOperationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // 通知上级菜单.
            RaisePropertyChanged("PropertyChanged");
        }

        #endregion
    }    //   End Class ObmenoMenuItem

}    //   End Namespace Elnenor.Player.UI.Menu.

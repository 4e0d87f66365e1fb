using System.Collections.Generic;
using System.Linq;
using Elnenor.Player.Operations;
using Elnenor.Player.Services;
using Elnenor.Player.UI.Menu;

namespace MenuModel
{
    /// <summary>
    /// The Player's main and context menus. The main menu is built on first use from the
    /// registered operations: one group for each Place, in the order the operations were
    /// registered.
    /// </summary>
    internal class PlayerMenu
    {
        private MenuList mainMenu;
        private readonly MenuList contextMenu = new MenuList();

        public IMenu MainMenu
        {
            get
            {
                if (mainMenu == null)
                    mainMenu = BuildMainMenu(ServiceLocator.GetService<IOperationManager>().Operations);
                return mainMenu;
            }
        }

        public IMenu ContextMenu
        {
            get { return contextMenu; }
        }

        private static MenuList BuildMainMenu(IEnumerable<IOperation> operations)
        {
            var menu = new MenuList();
            foreach (var place in operations.Where(op => op.Place != null).GroupBy(op => op.Place))
            {
                var group = new ObmenoMenuItem("Menu." + place.Key, place.Key, true, null);
                foreach (var op in place)
                    group.AddItem(new ObmenoMenuItem(op));
                menu.AddItem(group);
            }
            return menu;
        }
    }

    /// <summary>
    /// A menu as a list of items.
    /// </summary>
    internal class MenuList : IMenu
    {
        private readonly List<IMenuItem> items = new List<IMenuItem>();

        public IList<IMenuItem> Items
        {
            get { return items; }
        }

        public void AddItem(IMenuItem item, int index = -1)
        {
            if (index < 0 || index > items.Count)
                items.Add(item);
            else
                items.Insert(index, item);
        }

        public void RemoveItem(IMenuItem item)
        {
            items.Remove(item);
        }

        public void RemoveItem(string id)
        {
            items.RemoveAll(item => item.Id == id);
        }
    }
}

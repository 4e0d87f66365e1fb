/*
 * Checks that a menu item follows the text, enabled state and run action of the operation it
 * wraps, that only a group item takes sub items, and that the toolbar inserts by index and removes
 * by id. CountingOperation counts Run calls and reaches the protected IsEnabled setter through
 * Enable.
 */
using System.Linq;
using Elnenor.MAM.Operations;
using Elnenor.MAM.UI;
using Elnenor.MAM.UI.ToolBar;
using Xunit;

namespace Elnenor.MAM.Tests
{
    public class OperationMenuTests
    {
        class CountingOperation : ObmenoOperation
        {
            public int Runs;
            public CountingOperation() { Name = "Count"; }
            public void Enable(bool on) { IsEnabled = on; }
            public override void Run() { Runs++; }
        }

        [Fact]
        public void MenuItemFollowsItsOperationAndGroupsHoldSubItems()
        {
            var op = new CountingOperation();
            // The item starts disabled; changes made later on the operation must show through it.
            var item = new MtsMenuItem("count", "Count", false, op.Name, op, isEnebled: false);

            op.Text = "Count again";
            op.Enable(true);
            Assert.Equal("Count again", item.Text);
            Assert.True(item.IsEnabled);

            item.Operation.Run(null);
            Assert.Equal(1, op.Runs);

            // This item was built with the group flag false, so AddItem adds nothing.
            item.AddItem(new MtsMenuItem());
            Assert.Empty(item.SubItems);
            var group = new MtsMenuItem("tools", "Tools", true, null);
            group.AddItem(item);
            Assert.Same(item, group.SubItems.Single());
            group.RemoveItem(item);
            Assert.Empty(group.SubItems);
        }

        [Fact]
        public void ToolBarInsertsAtAnIndexAndRemovesById()
        {
            var bar = new ObmenoToolBar();
            bar.AddItem(new ObmenoToolBarItem { Id = "a" });
            bar.AddItem(new ObmenoToolBarItem { Id = "c" });
            bar.AddItem(new ObmenoToolBarItem { Id = "b" }, 1);
            Assert.Equal(new[] { "a", "b", "c" }, bar.Items.Select(i => i.Id));

            bar.RemoveItem("b");
            // An unknown id is ignored without throwing.
            bar.RemoveItem("missing");
            Assert.Equal(new[] { "a", "c" }, bar.Items.Select(i => i.Id));
        }
    }
}

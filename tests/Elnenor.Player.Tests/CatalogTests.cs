using System.IO;
using System.Linq;
using Catalog.Collections;
using Catalog.Nodes;
using Elnenor.Player.Services;
using Library.Browsing;
using Library.Folders;
using ObservableCollections;
using sf8JiONt6fG6cLpDrQe;
using Xunit;

namespace Elnenor.Player.Tests
{
    [Collection("Player domain")]
    public class CatalogTests
    {
        /// <summary>
        /// A folder added to the catalog becomes a source, kept in the settings; it is browsed
        /// down to its files, filtered by name and kind over all its depths, and the found nodes
        /// sort by name, descending, also as one is added. Once removed the source is gone.
        /// </summary>
        [Fact]
        public void TheCatalogIsBrowsedFilteredAndSorted()
        {
            string source = Path.Combine(Path.GetTempPath(), "elnenor-player-catalog");
            if (Directory.Exists(source))
                Directory.Delete(source, true);
            foreach (string file in new[] { "News/story.wav", "News/weather.mxf", "Sport/goal.wav", "intro.wav" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(source, file)));
                File.WriteAllText(Path.Combine(source, file), "");
            }

            string[] log = PlayerDomain.Run(args =>
            {
                var catalog = ServiceLocator.GetService<ICatalogCollection>();
                var provider = ServiceLocator.GetService<ICatalogProvider>();
                var browser = ServiceLocator.GetService<ILibraryBrowser>();
                bool added = catalog.AddItem(new LibraryFolder(args[0]));
                string names = string.Join(",", provider.Names);
                catalog.Close();
                catalog.Open();
                var root = (ILibraryFolder)provider.GetRootCategory();
                var top = ((ILibraryFolder)root.QueryItems(ItemFilter.All).Single()).QueryItems(ItemFilter.All);
                var news = browser.GetFolder("elnenor-player-catalog", "News").QueryItems(ItemFilter.Clip);

                var found = new ObservableList<ILibraryNode>();
                foreach (var node in catalog.QueryItems("O", ItemFilter.Clip))
                    found.Append(node);
                found.AddSortState(new SortState<ILibraryNode>((x, y) => string.CompareOrdinal(x.Name, y.Name), true));
                found.AddSorted(browser.FindNode("elnenor-player-catalog", "News", "weather.mxf"));
                var folders = catalog.QueryItems(null, ItemFilter.Folder).Select(node => node.Name).OrderBy(name => name);

                bool removed = catalog.RemoveItem(root.QueryItems(ItemFilter.Folder).Single());
                return new[]
                {
                    added + " " + names,
                    string.Join(",", top.Select(node => node.Name + ":" + node.GetItemType()).OrderBy(name => name, System.StringComparer.Ordinal)),
                    string.Join(",", news.Select(node => node.Name).OrderBy(name => name)),
                    string.Join(",", found.Select(node => node.Name)),
                    string.Join(",", folders),
                    removed + " " + provider.Names.Count
                };
            }, source);

            Assert.Equal(new[]
            {
                "True elnenor-player-catalog",
                "News:Folder,Sport:Folder,intro.wav:Clip",
                "story.wav,weather.mxf",
                "weather.mxf,story.wav,intro.wav,goal.wav",
                "News,Sport",
                "True 0"
            }, log);
        }
    }
}

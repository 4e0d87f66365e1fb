/*
 * Checks the concurrent queue wrapper under parallel enqueues and after Clear, and how PagedList
 * counts pages.
 */
using System.Linq;
using System.Threading.Tasks;
using Elnenor.MAM.Collections;
using Xunit;

namespace Elnenor.MAM.Tests
{
    public class CollectionsTests
    {
        [Fact]
        public void SystemQueueTakesItemsFromManyThreadsAndClearDrainsIt()
        {
            IConcurrentQueue<int> queue = new SystemConcurrentQueue<int>();
            Parallel.For(0, 1000, i => queue.Enqueue(i));
            // Parallel writes come out in any order, so they are sorted before comparing.
            Assert.Equal(Enumerable.Range(0, 1000), queue.ToArray().OrderBy(i => i));

            queue.Clear();
            Assert.True(queue.IsEmpty);
            queue.Enqueue(1);
            queue.Enqueue(2);
            Assert.True(queue.TryDequeue(out int first));
            Assert.Equal(1, first);
        }

        [Fact]
        public void PagedListRoundsTheLastPartPageUp()
        {
            // 45 items at 20 a page need 3 pages, 40 need exactly 2, and 0 need none.
            Assert.Equal(3, new PagedList<int>(null, 45, 1, 20).TotalPages);
            Assert.Equal(2, new PagedList<int>(null, 40, 1, 20).TotalPages);
            Assert.Equal(0, new PagedList<int>(null, 0, 1, 20).TotalPages);
        }
    }
}

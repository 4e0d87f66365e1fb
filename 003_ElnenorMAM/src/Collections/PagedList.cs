/*
 * Holds one page of items along with its page number, the total item count and a page count
 * derived from them.
 */
using System.Collections.Generic;

namespace Elnenor.MAM.Collections
{
    public class PagedList<T>
    {
        public List<T> Items { get; set; }
        public int PageNo { get; set; }
        public int TotalCount { get; set; }
        public int TotalPages { get; set; }

        /// <summary>
        /// Paged list için gerekli property'ler
        /// </summary>
        /// <param name="items"></param>
        /// <param name="totalCount"></param>
        /// <param name="pageNo"></param>
        /// <param name="pageSize"></param>
        public PagedList(List<T> items, int totalCount, int pageNo, int pageSize)
        {
            Items = items;
            TotalCount = totalCount;
            PageNo = pageNo;
            // Ceiling division: 25 items at pageSize 10 give 25 / 10 = 2, and the remainder 5 adds
            // one page, making 3; zero items give zero pages, and a pageSize of 0 throws
            // DivideByZeroException.
            TotalPages = totalCount / pageSize;

            if (totalCount % pageSize != 0)
                TotalPages += 1;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnenor.Library
{
    public class CasMetadataItemSorter : IComparer<CasMetadataItem>
    {
        public int Compare(CasMetadataItem x, CasMetadataItem y)
        {
            // Make sure we are able to retrive the Order value from the field.
            if (x.Field == null || y.Field == null)
            {
                // An item with no field compares equal to every other item, so its place in a
                // sorted list is not fixed.
                return 0;
            }

            return x.Field.Order.CompareTo(y.Field.Order);
        }
    }
}

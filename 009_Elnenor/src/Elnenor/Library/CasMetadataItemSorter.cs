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
                // An item with no field sorts after every item that has one, and items
                // without a field compare equal to each other.
                if (x.Field == null && y.Field == null)
                {
                    return 0;
                }

                return x.Field == null ? 1 : -1;
            }

            return x.Field.Order.CompareTo(y.Field.Order);
        }
    }
}

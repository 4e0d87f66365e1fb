/*
 * Command result with header, statuses and footer, but no file entries.
 */
using System.Collections.Generic;

namespace StorNext
{
    public class GenericResponse
    {

        public Header header { get; set; }
        public List<Status> statuses { get; set; }
        public Footer footer { get; set; }
    }
}

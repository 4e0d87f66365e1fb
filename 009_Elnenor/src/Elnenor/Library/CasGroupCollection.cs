using System;
using System.Collections.Generic;

namespace Elnenor.Library
{
    [Serializable]
    public class CasGroupCollection : List<CasGroup>
    {
    }
}

using System;

namespace Elnenor.Library
{
    /// <summary>
    /// Who checked an object out and when.
    /// </summary>
    [Serializable]
    public class CheckOutInfo
    {
        public string UserGUID { get; set; }
        public string UserName { get; set; }
        public DateTime Date { get; set; }
    }
}

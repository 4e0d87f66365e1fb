/*
 * Holds one IMosRemoteService, which the constructor stores through a private setter and
 * StoredItem() returns; the base class is TimestampBase.
 */
using System.Web.Http;
using System.Web.Http.Filters;
using App.Timestamps;
using Elnenor.Player.MosRemote;
using Elnenor.Player.RemoteControl.MOS.Messages.MOS_2_8_4;
using System.Web.Http.Controllers;
using System.Net.Http;

namespace ItemHandlers
{
    internal class ItemHandler : TimestampBase
    {
        /// <summary>
        /// Assigned only by the constructor, so a null service is kept as given and later returned
        /// by StoredItem().
        /// </summary>
        private IMosRemoteService storedItem;

        public IMosRemoteService StoredItem() =>
            this.storedItem;

        private void SetStoredItem(IMosRemoteService service) =>
            this.storedItem = service;

        public ItemHandler(IMosRemoteService service) =>
            this.SetStoredItem(service);
    }
}

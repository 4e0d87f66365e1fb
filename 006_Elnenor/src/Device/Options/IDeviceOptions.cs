/*
 * Declares device availability as a get/set pair, the collection of device names and the root item
 * for browsing.
 */
using System.Collections.Generic;

namespace Device.Options
{
    /// <summary>
    /// Represents the device options.
    /// </summary>
    internal interface IDeviceOptions
    {
        bool GetIsAvailable();

        void SetIsAvailable(bool value);

        ICollection<string> GetDeviceNames();

        IBrowsableItem GetBrowserRoot();
    }
}

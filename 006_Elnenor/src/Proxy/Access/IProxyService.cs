/*
 * Declares a proxy service that reports connection changes and file creation or deletion, and
 * gives media info for a path.
 */
using System;
using Elnenor.Player.Engine;
using Elnenor.Player.Proxy;

namespace Proxy.Access
{
    internal interface IProxyService
    {
        event EventHandler ConnectionChanged;

        event ProxyServiceFileEventHandler FileCreated;

        event ProxyServiceFileEventHandler FileDeleted;

        MediaInfo GetMediaInfo(string path);
    }
}

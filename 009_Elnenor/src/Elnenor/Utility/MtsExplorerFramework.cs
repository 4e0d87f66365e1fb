/*
 * Declares callback signatures for explorer object events and explorer manager events.
 */
using Elnenor.Library;

namespace Elnenor.Utility;

public delegate void ExplorerHandler(IMtsExplorer sender, CasObject obj);

public delegate void ExplorerManagerHandler(object sender, ExplorerEventArgs e);

/*
 * Bridges events from COM connection points to .NET delegates. Each event provider wraps a COM
 * object's IConnectionPointContainer. On the first handler added, it looks up the connection point
 * for one event interface. Every added handler then gets its own sink helper, which is passed to
 * Advise, and the sink records the returned cookie. When the COM source calls a sink's method, the
 * sink forwards the arguments to its stored delegate, if one is set. Removing a handler unadvises
 * the first matching sink by its cookie. When the last sink goes, the connection point is
 * released, so the next add starts over; add and remove lock on the provider instance.
 */
namespace FREngine
{
    /// <summary>
    /// COM-callable sink for the scan manager's ProcessMessages callback. The provider creates one
    /// instance per subscribed handler, so each handler has its own cookie. ClassInterfaceType.None
    /// means COM reaches it only through the event interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class DIScanManagerEvents_SinkHelper : DIScanManagerEvents
    {
        /// <summary>
        /// Handler that each callback is forwarded to. It is still null between Advise and the
        /// assignment in the provider's add method, and the null check in ProcessMessages covers
        /// that gap.
        /// </summary>
        public DIScanManagerEvents_ProcessMessagesEventHandler m_ProcessMessagesDelegate;
        /// <summary>
        /// Cookie returned by Advise for this sink. The provider passes it to Unadvise when the
        /// matching handler is removed; 0 is only the initial value before Advise.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        ///  calls user ProcessMessages.
        /// </summary>
        public void ProcessMessages(ref bool stop)
        {
            // A callback that arrives while no handler is set returns quietly instead of throwing
            // a NullReferenceException back into the COM caller.
            if ((this.m_ProcessMessagesDelegate != null))
            {
                // Any value the handler writes to stop is returned to the event source through the
                // ref parameter.
                this.m_ProcessMessagesDelegate(ref stop);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// Internal, so only this assembly creates sinks. The provider fills in the cookie and the
        /// delegate after Advise succeeds.
        /// </summary>
        internal DIScanManagerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ProcessMessagesDelegate = null;
        }
    }

    internal sealed partial class DIScanManagerEvents_EventProvider : DIScanManagerEvents_Event, System.IDisposable
    {
        /// <summary>
        /// COM object whose events are exposed. It is set once by the constructor and read only by
        /// Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One sink per added handler, kept in add order. It is null before the first add and again
        /// after the last remove, and non-null exactly when m_ConnectionPoint is.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means the connection point has not been looked up yet or was released by the last
        /// remove; add uses that test to decide whether to run Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up the connection point and starts an empty sink list. Add calls it lazily while
        /// holding the lock, including again after a previous last remove released everything.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pcp = null;
            // Interface ID handed to FindConnectionPoint to select this event interface's
            // connection point.
            System.Guid tmp = new System.Guid(new byte[] { 68, 16, 0, 128, 0, 0, 86, 16, 151, 110, 0, 128, 72, 213, 58, 227 });
            // A failing HRESULT from the container surfaces as an exception. m_ConnectionPoint
            // then stays null and no list is created, so a later add retries Init.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pcp);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)(object)pcp;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        ///  Adds and removes events.
        /// </summary>
        public void add_ProcessMessages(DIScanManagerEvents_ProcessMessagesEventHandler handler)
        {
            // Locks on the provider itself, so add and remove calls on one provider never
            // interleave while they change the list and the connection point.
            System.Threading.Monitor.Enter(this);
            try
            {
                // Lazy setup, run for the first subscriber or for the first one after the last was
                // removed.
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                // A fresh sink is made even for a handler that is already subscribed. Adding h
                // twice gives two sinks with two cookies, and two removes are needed.
                FREngine.DIScanManagerEvents_SinkHelper tmp = new FREngine.DIScanManagerEvents_SinkHelper();
                int cookie = 0;
                // Advise runs before the delegate is assigned. If Advise throws, the sink never
                // reaches the list and the finally block still releases the lock.
                this.m_ConnectionPoint.Advise(tmp, out cookie);
                tmp.m_dwCookie = cookie;
                tmp.m_ProcessMessagesDelegate = handler;
                // Added only after Advise succeeded, so every listed sink holds a cookie the
                // connection point issued.
                this.m_aEventSinkHelpers.Add(tmp);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Drops one subscription: the first sink, in add order, whose delegate equals handler.
        /// </summary>
        public void remove_ProcessMessages(DIScanManagerEvents_ProcessMessagesEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The list is null before any add or after the last remove; removing then does
                // nothing.
                if ((this.m_aEventSinkHelpers != null))
                {
                    int i = 0;
                    // n is the count before removal. Because the loop breaks right after RemoveAt,
                    // the stale count is never used as an index.
                    int n = this.m_aEventSinkHelpers.Count;
                    if ((0 < n))
                    {
                        do
                        {
                            FREngine.DIScanManagerEvents_SinkHelper tmp = ((FREngine.DIScanManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // Delegate equality compares target and method, so a new delegate made
                            // from the same method on the same object still matches. A null
                            // handler matches nothing, because the stored delegate's Equals(null)
                            // is false.
                            if (((tmp.m_ProcessMessagesDelegate != null) 
                                        && (tmp.m_ProcessMessagesDelegate.Equals(handler) != false)))
                            {
                                // The entry leaves the list before Unadvise, so if Unadvise
                                // throws, the sink is already gone from the list.
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(tmp.m_dwCookie);
                                // n == 1 means the sink just removed was the only one. Example:
                                // after two adds, the first remove sees n = 2 and keeps the
                                // connection. The second sees n = 1, releases the connection point
                                // and drops the list, so the next add runs Init again.
                                if ((n == 1))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                // Stops at the first match, so each call removes at most one
                                // subscription.
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < n));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// The cast throws InvalidCastException if con does not implement
        /// IConnectionPointContainer. No connection point is looked up here; that waits for the
        /// first add.
        /// </summary>
        public DIScanManagerEvents_EventProvider(object con)
        {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(con));
        }
        /// <summary>
        /// C# cannot call Finalize directly, so it is fetched by reflection and invoked on this
        /// instance; MethodInfo.Invoke dispatches virtually. SuppressFinalize then keeps the
        /// garbage collector from running the finalizer again.
        /// </summary>
        public void Dispose()
        {
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for the TransformationMade callback. One instance is created per handler, and COM sees
    /// only the event interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class DIImageDocumentEvents_SinkHelper : DIImageDocumentEvents
    {
        /// <summary>
        /// Set by the provider right after Advise. It stays null until then, and the method below
        /// ignores callbacks while it is null.
        /// </summary>
        public DIImageDocumentEvents_TransformationMadeEventHandler m_TransformationMadeDelegate;
        /// <summary>
        /// Cookie from Advise, used by remove_TransformationMade to unadvise this one sink.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        ///  calls user TransformationMade.
        /// </summary>
        public void TransformationMade(FREngine.RotationTypeEnum rotationType, bool flipped, bool mirrored)
        {
            // Without a delegate the callback is dropped instead of failing inside the COM call.
            if ((this.m_TransformationMadeDelegate != null))
            {
                // The rotation type and both flags reach the handler unchanged; nothing is
                // returned to the source.
                this.m_TransformationMadeDelegate(rotationType, flipped, mirrored);
            }
            else
            {
                return;
            }
        }
        internal DIImageDocumentEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_TransformationMadeDelegate = null;
        }
    }

    internal sealed partial class DIImageDocumentEvents_EventProvider : DIImageDocumentEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Container set once by the constructor; Init uses it to find this interface's connection
        /// point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sink list, null until the first add and again after the last remove.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Non-null only between a successful Init and the removal of the last sink.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pcp = null;
            // Interface ID that FindConnectionPoint uses to pick the connection point for this
            // provider's event interface.
            System.Guid tmp = new System.Guid(new byte[] { 61, 16, 0, 128, 0, 0, 86, 16, 151, 110, 0, 128, 72, 213, 58, 227 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pcp);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)(object)pcp;
            // The list is created only after the lookup succeeded, so the two fields become
            // non-null together.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        ///  Adds and removes events.
        /// </summary>
        public void add_TransformationMade(DIImageDocumentEvents_TransformationMadeEventHandler handler)
        {
            // Add and remove share this lock on the provider, so the lazy Init and the list
            // changes happen one call at a time.
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                FREngine.DIImageDocumentEvents_SinkHelper tmp = new FREngine.DIImageDocumentEvents_SinkHelper();
                int cookie = 0;
                // If the source calls back during Advise, the sink's delegate is still null and
                // the call is ignored.
                this.m_ConnectionPoint.Advise(tmp, out cookie);
                tmp.m_dwCookie = cookie;
                // The handler is bound only after the cookie is stored, leaving the sink fully set
                // up before it joins the list.
                tmp.m_TransformationMadeDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Finds the first sink whose delegate equals handler, unadvises it by cookie, and frees
        /// the connection point if it was the last sink.
        /// </summary>
        public void remove_TransformationMade(DIImageDocumentEvents_TransformationMadeEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Nothing to remove before the first add or after everything was released.
                if ((this.m_aEventSinkHelpers != null))
                {
                    int i = 0;
                    int n = this.m_aEventSinkHelpers.Count;
                    if ((0 < n))
                    {
                        do
                        {
                            FREngine.DIImageDocumentEvents_SinkHelper tmp = ((FREngine.DIImageDocumentEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // Sinks whose delegate is null are skipped. A handler added as null
                            // therefore can never be matched here.
                            if (((tmp.m_TransformationMadeDelegate != null) 
                                        && (tmp.m_TransformationMadeDelegate.Equals(handler) != false)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                // Unadvise runs after the sink has left the list, using the cookie
                                // saved at add time.
                                this.m_ConnectionPoint.Unadvise(tmp.m_dwCookie);
                                // The check uses the count from before removal, so 1 means the
                                // list is now empty.
                                if ((n == 1))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                // Duplicate subscriptions of the same handler need one remove call
                                // each.
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < n));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Only stores the container; the connection point is looked up lazily on the first add.
        /// </summary>
        public DIImageDocumentEvents_EventProvider(object con)
        {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(con));
        }
        public void Dispose()
        {
            // Runs the finalizer by reflection, because C# does not allow calling Finalize
            // directly. It then suppresses finalization so the collector does not repeat it.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for the three analyzer callbacks. The provider sets only one of the three delegates on
    /// each instance, so each sink forwards one kind of callback and ignores the other two.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IDocumentAnalyzerEvents_SinkHelper : IDocumentAnalyzerEvents
    {
        /// <summary>
        /// Only one of these three delegates is non-null on a given sink; which one depends on the
        /// add method that created it.
        /// </summary>
        public IDocumentAnalyzerEvents_ReportRecognizedRectEventHandler m_ReportRecognizedRectDelegate;
        public IDocumentAnalyzerEvents_ReportPercentageEventHandler m_ReportPercentageDelegate;
        public IDocumentAnalyzerEvents_ReportRecognizerTipEventHandler m_ReportRecognizerTipDelegate;
        /// <summary>
        /// Cookie from Advise. It identifies this sink to Unadvise whichever of the three events it
        /// serves.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        ///  calls user ReportRecognizedRect.
        /// </summary>
        public void ReportRecognizedRect(int handle, int type, int left, int top, int width, ref bool stop)
        {
            // A sink created for percentage or tip events lands here with a null delegate and
            // returns without doing anything.
            if ((this.m_ReportRecognizedRectDelegate != null))
            {
                // Handle, type and the coordinates pass through unchanged. Stop comes back to the
                // source by reference after the handler runs.
                this.m_ReportRecognizedRectDelegate(handle, type, left, top, width, ref stop);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        ///  calls user ReportPercentage.
        /// </summary>
        public void ReportPercentage(int percentage, ref bool stop)
        {
            // Sinks created for the other two events have no percentage handler and ignore this
            // call.
            if ((this.m_ReportPercentageDelegate != null))
            {
                // The percentage value is forwarded as received, and the handler's write to stop
                // flows back through the ref parameter.
                this.m_ReportPercentageDelegate(percentage, ref stop);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        ///  calls user ReportRecognizerTip.
        /// </summary>
        public void ReportRecognizerTip(string tip, ref bool stop)
        {
            // Only sinks made by add_ReportRecognizerTip have this delegate set.
            if ((this.m_ReportRecognizerTipDelegate != null))
            {
                // The tip string reaches the handler unchanged; stop is returned to the caller by
                // reference.
                this.m_ReportRecognizerTipDelegate(tip, ref stop);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// All three delegates start null; the provider assigns exactly one of them after Advise.
        /// </summary>
        internal IDocumentAnalyzerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ReportRecognizedRectDelegate = null;
            this.m_ReportPercentageDelegate = null;
            this.m_ReportRecognizerTipDelegate = null;
        }
    }

    internal sealed partial class IDocumentAnalyzerEvents_EventProvider : IDocumentAnalyzerEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Container for the analyzer's events; only Init uses it.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// A single list holds sinks for all three event kinds, so its count covers every
        /// subscription on this provider.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// One connection point serves all three events, since they belong to the same event
        /// interface.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pcp = null;
            // Interface ID for the analyzer event interface, passed to FindConnectionPoint.
            System.Guid tmp = new System.Guid(new byte[] { 64, 16, 0, 128, 0, 0, 86, 16, 151, 110, 0, 128, 72, 213, 58, 227 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pcp);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)(object)pcp;
            // Created after a successful lookup, so the list is non-null exactly when the
            // connection point is.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        ///  Adds and removes events.
        /// </summary>
        public void add_ReportRecognizedRect(IDocumentAnalyzerEvents_ReportRecognizedRectEventHandler handler)
        {
            // One lock on the provider covers all six add and remove methods, since they share the
            // same list and connection point.
            System.Threading.Monitor.Enter(this);
            try
            {
                // The first add of any of the three events runs Init; later adds of any kind reuse
                // the connection point.
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                FREngine.IDocumentAnalyzerEvents_SinkHelper tmp = new FREngine.IDocumentAnalyzerEvents_SinkHelper();
                int cookie = 0;
                // Every handler gets its own Advise and cookie, even when it subscribes to a
                // different event of the same interface.
                this.m_ConnectionPoint.Advise(tmp, out cookie);
                tmp.m_dwCookie = cookie;
                // Only the ReportRecognizedRect slot is filled; the other two stay null from the
                // sink's constructor.
                tmp.m_ReportRecognizedRectDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes the first sink, in add order, whose ReportRecognizedRect delegate equals
        /// handler.
        /// </summary>
        public void remove_ReportRecognizedRect(IDocumentAnalyzerEvents_ReportRecognizedRectEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Null before the first add or after the last sink of any kind was removed.
                if ((this.m_aEventSinkHelpers != null))
                {
                    int i = 0;
                    int n = this.m_aEventSinkHelpers.Count;
                    if ((0 < n))
                    {
                        do
                        {
                            FREngine.IDocumentAnalyzerEvents_SinkHelper tmp = ((FREngine.IDocumentAnalyzerEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // Sinks added for the other two events have null in this slot and are
                            // skipped, so a rect handler never unsubscribes a percentage or tip
                            // sink.
                            if (((tmp.m_ReportRecognizedRectDelegate != null) 
                                        && (tmp.m_ReportRecognizedRectDelegate.Equals(handler) != false)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(tmp.m_dwCookie);
                                // n counts sinks of every kind, so the connection is released only
                                // when the last sink of any of the three events goes. Example:
                                // with one rect sink and one tip sink, removing the rect sink sees
                                // n = 2 and keeps the connection.
                                if ((n == 1))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                // Only the first equal rect handler is removed per call.
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < n));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        ///  Adds and removes events.
        /// </summary>
        public void add_ReportPercentage(IDocumentAnalyzerEvents_ReportPercentageEventHandler handler)
        {
            // Serialized with the other add and remove methods through the same lock on the
            // provider.
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                FREngine.IDocumentAnalyzerEvents_SinkHelper tmp = new FREngine.IDocumentAnalyzerEvents_SinkHelper();
                int cookie = 0;
                // Advise precedes the delegate assignment; a callback in between finds the
                // percentage slot null and is ignored.
                this.m_ConnectionPoint.Advise(tmp, out cookie);
                tmp.m_dwCookie = cookie;
                // Fills only the percentage slot, so this sink reacts to no other analyzer
                // callback.
                tmp.m_ReportPercentageDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_ReportPercentage(IDocumentAnalyzerEvents_ReportPercentageEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Does nothing when no sinks exist.
                if ((this.m_aEventSinkHelpers != null))
                {
                    int i = 0;
                    int n = this.m_aEventSinkHelpers.Count;
                    if ((0 < n))
                    {
                        do
                        {
                            FREngine.IDocumentAnalyzerEvents_SinkHelper tmp = ((FREngine.IDocumentAnalyzerEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // Matching is by delegate equality on the percentage slot alone; rect
                            // and tip sinks are skipped.
                            if (((tmp.m_ReportPercentageDelegate != null) 
                                        && (tmp.m_ReportPercentageDelegate.Equals(handler) != false)))
                            {
                                // Removed from the list before Unadvise, so an exception from
                                // Unadvise still leaves it out of the list.
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(tmp.m_dwCookie);
                                // Releases the shared connection point only when this was the last
                                // sink of any event kind.
                                if ((n == 1))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < n));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        ///  Adds and removes events.
        /// </summary>
        public void add_ReportRecognizerTip(IDocumentAnalyzerEvents_ReportRecognizerTipEventHandler handler)
        {
            // Same lock as the other subscription methods of this provider.
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                FREngine.IDocumentAnalyzerEvents_SinkHelper tmp = new FREngine.IDocumentAnalyzerEvents_SinkHelper();
                int cookie = 0;
                // The cookie comes back from Advise and is stored on the sink for the matching
                // remove call.
                this.m_ConnectionPoint.Advise(tmp, out cookie);
                tmp.m_dwCookie = cookie;
                // Fills only the tip slot; the rect and percentage delegates remain null.
                tmp.m_ReportRecognizerTipDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_ReportRecognizerTip(IDocumentAnalyzerEvents_ReportRecognizerTipEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // The list may be null after the last remove of any event; the call is then a
                // no-op.
                if ((this.m_aEventSinkHelpers != null))
                {
                    int i = 0;
                    int n = this.m_aEventSinkHelpers.Count;
                    if ((0 < n))
                    {
                        do
                        {
                            FREngine.IDocumentAnalyzerEvents_SinkHelper tmp = ((FREngine.IDocumentAnalyzerEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // Only sinks whose tip delegate equals handler qualify; the first one
                            // found is removed.
                            if (((tmp.m_ReportRecognizerTipDelegate != null) 
                                        && (tmp.m_ReportRecognizerTipDelegate.Equals(handler) != false)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                // Unadvise uses the cookie recorded when this sink was added.
                                this.m_ConnectionPoint.Unadvise(tmp.m_dwCookie);
                                // With n == 1, the list had only this sink, so the connection
                                // point is released and the fields are cleared for the next Init.
                                if ((n == 1))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < n));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public IDocumentAnalyzerEvents_EventProvider(object con)
        {
            // The cast can throw InvalidCastException; nothing else happens until the first add.
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(con));
        }
        public void Dispose()
        {
            // Invokes the finalizer by reflection, because C# cannot call Finalize directly, then
            // stops the collector from finalizing this object again.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for the image document's TransformationMade callback, one per subscribed handler,
    /// reached by COM only through the event interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IImageDocumentEvents_SinkHelper : IImageDocumentEvents
    {
        /// <summary>
        /// Stays null until the provider binds the handler after Advise.
        /// </summary>
        public IImageDocumentEvents_TransformationMadeEventHandler m_TransformationMadeDelegate;
        public int m_dwCookie;
        /// <summary>
        ///  calls user TransformationMade.
        /// </summary>
        public void TransformationMade(FREngine.RotationTypeEnum rotationType, bool flipped, bool mirrored)
        {
            // A callback arriving before the handler is bound is ignored.
            if ((this.m_TransformationMadeDelegate != null))
            {
                this.m_TransformationMadeDelegate(rotationType, flipped, mirrored);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// Internal constructor; the provider sets the cookie and the handler afterwards.
        /// </summary>
        internal IImageDocumentEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_TransformationMadeDelegate = null;
        }
    }

    internal sealed partial class IImageDocumentEvents_EventProvider : IImageDocumentEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Set by the constructor and read only by Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sinks in add order, null whenever no connection point is held.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pcp = null;
            // Interface ID that selects this provider's event interface in FindConnectionPoint.
            System.Guid tmp = new System.Guid(new byte[] { 62, 16, 0, 128, 0, 0, 86, 16, 151, 110, 0, 128, 72, 213, 58, 227 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pcp);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)(object)pcp;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        ///  Adds and removes events.
        /// </summary>
        public void add_TransformationMade(IImageDocumentEvents_TransformationMadeEventHandler handler)
        {
            // Locking on the provider keeps Init, Advise and the list update in one uninterrupted
            // step relative to remove.
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                FREngine.IImageDocumentEvents_SinkHelper tmp = new FREngine.IImageDocumentEvents_SinkHelper();
                int cookie = 0;
                // If Advise throws, the lock is still released by the finally block and the sink
                // is discarded.
                this.m_ConnectionPoint.Advise(tmp, out cookie);
                tmp.m_dwCookie = cookie;
                tmp.m_TransformationMadeDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_TransformationMade(IImageDocumentEvents_TransformationMadeEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Safe to call before any add; a null list means there is nothing to remove.
                if ((this.m_aEventSinkHelpers != null))
                {
                    int i = 0;
                    int n = this.m_aEventSinkHelpers.Count;
                    if ((0 < n))
                    {
                        do
                        {
                            FREngine.IImageDocumentEvents_SinkHelper tmp = ((FREngine.IImageDocumentEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // Delegate equality decides the match, so passing the same handler
                            // that was added finds its sink.
                            if (((tmp.m_TransformationMadeDelegate != null) 
                                        && (tmp.m_TransformationMadeDelegate.Equals(handler) != false)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(tmp.m_dwCookie);
                                // When the removed sink was the only one, the connection point is
                                // released and both fields return to null.
                                if ((n == 1))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < n));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Stores the container; the lookup waits until the first add.
        /// </summary>
        public IImageDocumentEvents_EventProvider(object con)
        {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(con));
        }
        public void Dispose()
        {
            // Runs Finalize through reflection because C# forbids a direct call, then suppresses
            // finalization.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for the exporter's ReportPercentage callback; the provider creates one per handler and
    /// stores its cookie.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IExporterEvents_SinkHelper : IExporterEvents
    {
        /// <summary>
        /// Null until the provider binds the handler after Advise.
        /// </summary>
        public IExporterEvents_ReportPercentageEventHandler m_ReportPercentageDelegate;
        public int m_dwCookie;
        /// <summary>
        ///  calls user ReportPercentage.
        /// </summary>
        public void ReportPercentage(int percentage, ref bool stop)
        {
            // Without a handler the callback returns and stop is left as the source passed it.
            if ((this.m_ReportPercentageDelegate != null))
            {
                // The percentage is forwarded as received; stop flows back to the exporter by
                // reference.
                this.m_ReportPercentageDelegate(percentage, ref stop);
            }
            else
            {
                return;
            }
        }
        internal IExporterEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ReportPercentageDelegate = null;
        }
    }

    internal sealed partial class IExporterEvents_EventProvider : IExporterEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Container for the exporter's events, used only to find the connection point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds every exporter sink; its count decides when the connection point is released.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pcp = null;
            // Interface ID passed to FindConnectionPoint for this provider's event interface.
            System.Guid tmp = new System.Guid(new byte[] { 66, 16, 0, 128, 0, 0, 86, 16, 151, 110, 0, 128, 72, 213, 58, 227 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pcp);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)(object)pcp;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        ///  Adds and removes events.
        /// </summary>
        public void add_ReportPercentage(IExporterEvents_ReportPercentageEventHandler handler)
        {
            // The same lock also guards remove_ReportPercentage, so the two never run at once on
            // one provider.
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                FREngine.IExporterEvents_SinkHelper tmp = new FREngine.IExporterEvents_SinkHelper();
                int cookie = 0;
                // Advise comes first and the handler afterwards; a callback in between sees a null
                // delegate and is ignored.
                this.m_ConnectionPoint.Advise(tmp, out cookie);
                tmp.m_dwCookie = cookie;
                tmp.m_ReportPercentageDelegate = handler;
                // Only sinks whose Advise succeeded reach the list.
                this.m_aEventSinkHelpers.Add(tmp);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        public void remove_ReportPercentage(IExporterEvents_ReportPercentageEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // A null list means no subscriptions, or everything was already released.
                if ((this.m_aEventSinkHelpers != null))
                {
                    int i = 0;
                    int n = this.m_aEventSinkHelpers.Count;
                    if ((0 < n))
                    {
                        do
                        {
                            FREngine.IExporterEvents_SinkHelper tmp = ((FREngine.IExporterEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // The first sink holding an equal delegate is chosen; later duplicates
                            // stay subscribed.
                            if (((tmp.m_ReportPercentageDelegate != null) 
                                        && (tmp.m_ReportPercentageDelegate.Equals(handler) != false)))
                            {
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(tmp.m_dwCookie);
                                // Releasing at n == 1 keeps the connection point alive for as long
                                // as any exporter sink remains.
                                if ((n == 1))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < n));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// The cast throws InvalidCastException if the object lacks IConnectionPointContainer.
        /// </summary>
        public IExporterEvents_EventProvider(object con)
        {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(con));
        }
        public void Dispose()
        {
            // Reflection is needed because C# cannot call Finalize directly; SuppressFinalize then
            // prevents a second run.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for the ProcessMessages callback of this scan manager event interface, one per handler,
    /// reached by COM only through the event interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class IScanManagerEvents_SinkHelper : IScanManagerEvents
    {
        /// <summary>
        /// Bound by the provider after Advise; null before that.
        /// </summary>
        public IScanManagerEvents_ProcessMessagesEventHandler m_ProcessMessagesDelegate;
        public int m_dwCookie;
        /// <summary>
        ///  calls user ProcessMessages.
        /// </summary>
        public void ProcessMessages(ref bool stop)
        {
            // If no handler is set yet, the callback is ignored.
            if ((this.m_ProcessMessagesDelegate != null))
            {
                // The handler receives stop by reference, and its value returns to the source.
                this.m_ProcessMessagesDelegate(ref stop);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// Only this assembly creates these sinks; the provider completes them.
        /// </summary>
        internal IScanManagerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ProcessMessagesDelegate = null;
        }
    }

    internal sealed partial class IScanManagerEvents_EventProvider : IScanManagerEvents_Event, System.IDisposable
    {
        /// <summary>
        /// COM container for these events, stored by the constructor.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sinks in add order; null when nothing is subscribed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null until the first add and again after the last remove; add checks it to decide on
        /// Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pcp = null;
            // Interface ID that FindConnectionPoint uses for this event interface.
            System.Guid tmp = new System.Guid(new byte[] { 69, 16, 0, 128, 0, 0, 86, 16, 151, 110, 0, 128, 72, 213, 58, 227 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pcp);
            m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)(object)pcp;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        /// <summary>
        ///  Adds and removes events.
        /// </summary>
        public void add_ProcessMessages(IScanManagerEvents_ProcessMessagesEventHandler handler)
        {
            // Locks the provider so subscription changes from several threads do not interleave.
            System.Threading.Monitor.Enter(this);
            try
            {
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                FREngine.IScanManagerEvents_SinkHelper tmp = new FREngine.IScanManagerEvents_SinkHelper();
                int cookie = 0;
                // A new cookie for every add, even when the same handler is added again.
                this.m_ConnectionPoint.Advise(tmp, out cookie);
                tmp.m_dwCookie = cookie;
                tmp.m_ProcessMessagesDelegate = handler;
                this.m_aEventSinkHelpers.Add(tmp);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes at most one subscription per call: the earliest one whose delegate equals
        /// handler.
        /// </summary>
        public void remove_ProcessMessages(IScanManagerEvents_ProcessMessagesEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                // Nothing happens if there is no list.
                if ((this.m_aEventSinkHelpers != null))
                {
                    int i = 0;
                    int n = this.m_aEventSinkHelpers.Count;
                    if ((0 < n))
                    {
                        do
                        {
                            FREngine.IScanManagerEvents_SinkHelper tmp = ((FREngine.IScanManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                            // A sink bound to a null handler never matches, because Equals(null)
                            // returns false.
                            if (((tmp.m_ProcessMessagesDelegate != null) 
                                        && (tmp.m_ProcessMessagesDelegate.Equals(handler) != false)))
                            {
                                // Leaves the list before Unadvise is called.
                                this.m_aEventSinkHelpers.RemoveAt(i);
                                this.m_ConnectionPoint.Unadvise(tmp.m_dwCookie);
                                // Only the removal of the sole remaining sink releases the
                                // connection point; the next add then looks it up again.
                                if ((n == 1))
                                {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                            i = (i + 1);
                        }
                        while ((i < n));
                    }
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// The constructor only casts and stores; all COM lookups happen on the first add.
        /// </summary>
        public IScanManagerEvents_EventProvider(object con)
        {
            m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(con));
        }
        public void Dispose()
        {
            // Invokes the finalizer by reflection on this instance, then suppresses finalization
            // so it does not run twice.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for the three callbacks of this document analyzer event interface, built like the other
    /// analyzer sink: one delegate slot is set per instance and the others stay null.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class DIDocumentAnalyzerEvents_SinkHelper : DIDocumentAnalyzerEvents
    {
        /// <summary>
        /// At most one of these three delegates is expected to be set on any one sink.
        /// </summary>
        public DIDocumentAnalyzerEvents_ReportRecognizedRectEventHandler m_ReportRecognizedRectDelegate;
        public DIDocumentAnalyzerEvents_ReportPercentageEventHandler m_ReportPercentageDelegate;
        public DIDocumentAnalyzerEvents_ReportRecognizerTipEventHandler m_ReportRecognizerTipDelegate;
        /// <summary>
        /// Cookie returned by Advise for this sink.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        ///  calls user ReportRecognizedRect.
        /// </summary>
        public void ReportRecognizedRect(int handle, int type, int left, int top, int width, ref bool stop)
        {
            // A null rect delegate means this sink serves another callback, or is not yet bound,
            // so the call is ignored.
            if ((this.m_ReportRecognizedRectDelegate != null))
            {
                // Coordinates and handle pass through unchanged; stop is returned to the source by
                // reference.
                this.m_ReportRecognizedRectDelegate(handle, type, left, top, width, ref stop);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        ///  calls user ReportPercentage.
        /// </summary>
        public void ReportPercentage(int percentage, ref bool stop)
        {
            // Ignored unless this sink was bound to a percentage handler.
            if ((this.m_ReportPercentageDelegate != null))
            {
                // The handler's write to stop flows back to the caller.
                this.m_ReportPercentageDelegate(percentage, ref stop);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        ///  calls user ReportRecognizerTip.
        /// </summary>
        public void ReportRecognizerTip(string tip, ref bool stop)
        {
            // Only a sink bound to a tip handler forwards this call.
            if ((this.m_ReportRecognizerTipDelegate != null))
            {
                // The tip string and the stop flag pass straight through to the handler.
                this.m_ReportRecognizerTipDelegate(tip, ref stop);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// All delegates start null, so until one is assigned every callback returns without
        /// effect.
        /// </summary>
        internal DIDocumentAnalyzerEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_ReportRecognizedRectDelegate = null;
            this.m_ReportPercentageDelegate = null;
            this.m_ReportRecognizerTipDelegate = null;
        }
    }
}

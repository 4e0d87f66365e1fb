/*
 * Checks whether COM classes can be instantiated from their class GUIDs; the list overloads run
 * each GUID through the single-GUID check and stop at the first failure, so an empty list returns
 * true.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Elnenor.Utility
{
    public class CheckCOMInstances
    {
        public static bool TryLoad(Guid _guid)
        {
            try
            {
                // Passing true makes an unregistered CLSID throw, which lands in the catch and
                // yields false; the created instance is discarded.
                System.Type tyIActivator = System.Type.GetTypeFromCLSID(_guid,true);
                object actObj = Activator.CreateInstance(tyIActivator);
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        public static bool TryLoad(List<string> list)
        {
            foreach(string str in list)
            {
                if(!TryLoad(new Guid(str)))
                    return false;
            }
            return true;
        }
        public static bool TryLoad(List<Guid> list)
        {
            foreach (Guid guid in list)
            {
                if (!TryLoad(guid))
                    return false;
            }
            return true;
        }

    }
}

/*
 * Declares two void callback delegates, one over Object and one over CasObject.
 */
using System;
namespace Elnenor.Library
{
    #region Delegates

    public delegate void AddObjectHandler(Object obj);

    public delegate void AddItemHandler(CasObject obj);

    #endregion
}

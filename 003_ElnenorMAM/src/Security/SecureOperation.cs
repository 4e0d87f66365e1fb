/*
 * Describes a node in the operation security tree: ParentID links to its parent and IsGroup marks
 * nodes that group others. ToString returns Text so lists show the caption. The protected
 * constructor lets subclasses fill in the properties themselves.
 */
using Elnenor.MAM.Operations;
using System;

namespace Elnenor.MAM.Security
{
    public class SecureOperation
    {
        #region Ctor
        /// <summary>
        /// Leaves every property unset, so a subclass must assign ID and the others.
        /// </summary>
        protected SecureOperation()
        {
           
        }
        public SecureOperation(string id, string parentId, string text, bool isGroup)
        {
            ID = id;
            ParentID = parentId;
            Text = text;
            IsGroup = isGroup;
        }
        #endregion
        #region System.Object
        public override string ToString()
        {
            return Text;
        }
        #endregion
        #region Properties
        public string ID { get; protected set; }
        public string ParentID { get; protected set; }
        public bool IsGroup { get; protected set; }
        public virtual string Text { get; set; }
        /// <summary>
        /// Only a subclass can set this, so instances made with the public constructor report
        /// false.
        /// </summary>
        public bool HighSecurityOperation { get; protected set; }
        #endregion
    }
}

/*
 * Provides a serializable key-value package and a small job record. MtsTalkerPackage keeps typed
 * values in four separate string-keyed dictionaries, plus a GUID job ID. CasMSSPackage adds a
 * command to the package, and SendJob ties a connection to a command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elnenor.Utility;
using static Elnenor.Utility.CASCarrier;
using Elnenor.Library;
using Elnenor.Library.Enums;
namespace Elnenor.Servers
{
	/// <summary>
	/// Value type pairing a target connection with a command; copies of it share the same
	/// connection reference.
	/// </summary>
	internal struct SendJob
	{
		public ElnenorConnection Mconn;
		public CasCommand Command;
		public SendJob(ElnenorConnection con, CasCommand cmd)
		{
			this.Mconn = con;
			this.Command = cmd;
		}
	}

	#region ..: MtsTalkerPackage :
	[Serializable]
	public class CasMSSPackage : MtsTalkerPackage
	{
        /// <summary>
        /// The command is kept in a plain field, outside the package's dictionaries.
        /// </summary>
        private CasMSSCommand m_Command;
		public CasMSSPackage() : base()
		{}

		public CasMSSCommand Command
		{
			get{return m_Command;}
			set{m_Command = value;}
		}
	}


	
    [Serializable]	
    public class MtsTalkerPackage
	{
		/// <summary>
		/// Each value type has its own dictionary, so one key can hold separate string, bool, long
		/// and object values at the same time.
		/// </summary>
		private Dictionary<string, object> m_DicObject;
		private Dictionary<string, string> m_DicString;
		private Dictionary<string, long> m_DicLong;
		private Dictionary<string, bool> m_DicBool;
		private string m_JobID;
		public MtsTalkerPackage()
		{
			this.m_JobID = Guid.NewGuid().ToString();
			this.m_DicObject = new Dictionary<string, object>();
			this.m_DicString = new Dictionary<string, string>();
			this.m_DicLong = new Dictionary<string, long>();
			this.m_DicBool = new Dictionary<string, bool>();
		}
		/// <summary>
		/// Adding an existing key overwrites its value. The overload is chosen by the argument's
		/// compile-time type: a string typed as object lands in the object dictionary, where
		/// GetString won't find it, and an int goes to the long overload.
		/// </summary>
		public void Add(string key, string value)
		{
			this.m_DicString[key] = value;
		}
		public void Add(string key, bool value)
		{
			this.m_DicBool[key] = value;
		}
		public void Add(string key, long value)
		{
			this.m_DicLong[key] = value;
		}
		public void Add(string key, object value)
		{
			this.m_DicObject[key] = value;
		}
		/// <summary>
		/// A missing key gives false, which can't be told apart from a stored false.
		/// </summary>
		public bool GetBool(string key)
		{
			if( this.m_DicBool.ContainsKey(key) )
				return this.m_DicBool[key];
			return false;
		}
        public string GetString(string key)
        {
            if(this.m_DicString.ContainsKey(key))
                return this.m_DicString[key];
			return null;
        }
		public long GetLong(string key)
		{
			if( this.m_DicLong.ContainsKey(key) )
				return this.m_DicLong[key];
			// A missing key yields int.MinValue widened to long (-2147483648), not long.MinValue,
			// so a stored value equal to that looks the same as absence.
			return int.MinValue;
		}
		public object GetObject(string key)
		{
			if( this.m_DicObject.ContainsKey(key) )
				return this.m_DicObject[key];
			return null;
		}
        
        /// <summary>
        /// Reads from the object dictionary. A stored value of another type makes the cast throw
        /// InvalidCastException, and a stored null returns null.
        /// </summary>
        public ArrayList GetArrayList(string key)
        {
            if (this.m_DicObject.ContainsKey(key))
				return (ArrayList)this.m_DicObject[key];
			return null;
        }
        
		public string ObjectName
		{
			// ObjectName lives in the string dictionary under the key "ObjectName", so
			// Add("ObjectName", someString) sets it too.
			get{return this.GetString("ObjectName");}
			set{this.Add("ObjectName",value);}
		}
		public string ID
		{
			// Starts as a new GUID from the constructor, and setting it replaces that value.
			get{return m_JobID;}
			set{m_JobID = value;}
		}
        public override string ToString()
        {
            string strObjectName = this.ObjectName;
            if (strObjectName != null)
                return strObjectName;
            // Without an ObjectName, falls back to the default ToString, which gives the type's
            // full name.
            return base.ToString();
        }
	}
	#endregion
}

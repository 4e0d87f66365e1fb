/*
 * Models one entry of a field definition package, plus a relation record between definitions. An
 * entry is filled from a data row or through its properties. Equality and hashing use only its
 * owner package and ID, and it displays as its text value or its description.
 */
using System;
using System.Data;
using System.Xml.Serialization;


namespace Elnenor.Library
{
	public class MtsFieldDefinition
	{
		private MtsFieldDefinitionPackage m_pack;
		private int m_intID = -5;
		private object m_value;
		private object m_realvalue;
		private string m_strDesc;

		public MtsFieldDefinition()
		{
		}

		/// <summary>
		/// Reads the ID and Description columns; the value is the raw ValueImg object when the
		/// owner package holds images, otherwise the ValueStr text, where a DBNull becomes an empty
		/// string. ownerPackage must not be null.
		/// </summary>
		public MtsFieldDefinition(DataRow dr, MtsFieldDefinitionPackage ownerPackage)
		{
			this.ID = Convert.ToInt32(dr["ID"]);
			this.OwnerPackage = ownerPackage;
			this.Description = dr["Description"].ToString();
			if (ownerPackage.ContentType == Enums.MtsDefPackageContentType.Image)
				this.Value = dr["ValueImg"];
			else
				this.Value = dr["ValueStr"].ToString();
		}

		/// <summary>
		/// Two definitions are equal when their owner packages are equal and their IDs match;
		/// value, real value and description are ignored.
		/// </summary>
		public bool Equals(MtsFieldDefinition obj)
		{
			if (object.ReferenceEquals(obj, null))
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			return object.Equals(obj.m_pack, this.m_pack) && obj.m_intID == this.m_intID;
		}

		public override bool Equals(object obj)
		{
			if (object.ReferenceEquals(obj, null))
			{
				return false;
			}
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}
			// Exact type check, so an instance of a derived type never equals a plain one.
			if (obj.GetType() != typeof(MtsFieldDefinition))
			{
				return false;
			}
			return Equals((MtsFieldDefinition)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Combines the same two members that Equals compares, using 0 for a missing
				// package, so equal definitions hash alike.
				return ((this.m_pack != null ? this.m_pack.GetHashCode() : 0) * 397) ^ this.m_intID;
			}
		}

		/// <summary>
		/// Both operators go through object.Equals, so two nulls compare equal and a null never
		/// equals an instance.
		/// </summary>
		public static bool operator ==(MtsFieldDefinition left, MtsFieldDefinition right)
		{
			return object.Equals(left, right);
		}

		public static bool operator !=(MtsFieldDefinition left, MtsFieldDefinition right)
		{
			return !object.Equals(left, right);
		}

		#region Properties

		[XmlIgnore]
		public MtsFieldDefinitionPackage OwnerPackage
		{
			get
			{
				return m_pack;
			}
			set
			{
				m_pack = value;
			}
		}

		public int ID
		{
			get
			{
				return m_intID;
			}
			set
			{
				m_intID = value;
			}
		}

		public object Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
			}
		}

		public object RealValue
		{
			get
			{
				return m_realvalue;
			}
			set
			{
				m_realvalue = value;
			}
		}

		public string Description
		{
			get
			{
				return m_strDesc;
			}
			set
			{
				m_strDesc = value;
			}
		}

		/// <summary>
		/// Image values held as byte arrays show their description and other values show their own
		/// text; with no value, the description is shown, or an empty string.
		/// </summary>
		public override string ToString()
		{
			if (this.Value != null)
				if (this.Value is byte[])
					return this.Description;
				else
					return this.Value.ToString();
			else
				if (this.Description != null)
					return this.Description;
				else
					return string.Empty;
		}

		#endregion
	}



	/// <summary>
	/// Plain value record that links a definition to its package and to a parent definition by IDs
	/// only.
	/// </summary>
	public struct MtsFieldDefinitionRelation
	{
		public int m_intDefinitionID;
		public int m_intDefinitionPackageID;
		public int m_intParentDefinitionID;

		public MtsFieldDefinitionRelation(int definitionID, int definitionPackageID, int parentDefinitionID)
		{
			m_intDefinitionID = definitionID;
			m_intDefinitionPackageID = definitionPackageID;
			m_intParentDefinitionID = parentDefinitionID;
		}
	}
}

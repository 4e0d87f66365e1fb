/*
 * Serializable holder that pairs a field, used as a column, with a default value text and
 * read-only and visible flags; each property reads and writes its backing field directly, and the
 * parameterless constructor leaves everything null or false.
 */
using System;


namespace Elnenor.Library
{
	[Serializable]
	public class CasFieldColumn
	{
		private CasField m_column;
		private string m_strDefaultValue;
		private bool m_blnReadOnly;
		private bool m_blnVisible;

		public CasFieldColumn()
		{
		}

		public CasFieldColumn(
			CasField field,
			string defaultValue,
			bool readOnly,
			bool visible)
		{
			m_column = field;
			m_strDefaultValue = defaultValue;
			m_blnReadOnly = readOnly;
			m_blnVisible = visible;
		}


		#region Properties

		public CasField Field
		{
			get
			{
				return m_column;
			}
			set
			{
				m_column = value;
			}
		}

		public string DefaultValue
		{
			get
			{
				return m_strDefaultValue;
			}
			set
			{
				m_strDefaultValue = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return m_blnReadOnly;
			}
			set
			{
				m_blnReadOnly = value;
			}
		}

		public bool Visible
		{
			get
			{
				return m_blnVisible;
			}
			set
			{
				m_blnVisible = value;
			}
		}

		#endregion
	}
}

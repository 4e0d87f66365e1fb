/*
 * Defines the tree behind configurable encoder settings: named groups whose Properties list mixes
 * named string properties with further groups. The XmlInclude and XmlArrayItem attributes let
 * XmlSerializer write and read this mixed list. They use "Property" and "PropertyGroup" elements
 * to tell the two kinds apart, so groups can nest to any depth.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MI2Settings
{
	// Description of a mpeg property
	[XmlInclude(typeof(MI2CompPropertyInfo))]
	[XmlInclude(typeof(MI2CompPropertyGroupInfo))]
	public class MI2CompProperty
	{ }

	// can be directly serialized to xml
	public class MI2CompPropertyInfo : MI2CompProperty
	{
		[XmlAttribute]
		public String Name;
		[XmlAttribute]
		public String Value;
		[XmlAttribute]
		public String Type;
		[XmlAttribute]
		public String UpdatePolicy;
		[XmlAttribute]
		public bool IsVisible;

        [XmlAttribute]
		public bool Serializable;

		/// <summary>
		/// This constructor is the one deserialization uses. IsVisible starts true, so it stays
		/// true when the XML has no IsVisible attribute.
		/// </summary>
		public MI2CompPropertyInfo()
		{
			IsVisible = true;
		}

		public MI2CompPropertyInfo(String _Name, String _Value, String _Type, String _UpdatePolicy):this(_Name, _Value, _Type, _UpdatePolicy, true)
		{
		}

		public MI2CompPropertyInfo(String _Name, String _Value, String _Type, String _UpdatePolicy, Boolean _isVisible)
		{
			Name = _Name;
			Value = _Value;
			Type = _Type;
			UpdatePolicy = _UpdatePolicy;
			IsVisible = _isVisible;
		}
	}

	public class MI2CompPropertyGroupInfo : MI2CompProperty
	{
		[XmlAttribute]
		public String Name;
		[XmlArrayItem(Type = typeof(MI2CompPropertyGroupInfo), ElementName = "PropertyGroup")]
		[XmlArrayItem(Type = typeof(MI2CompPropertyInfo), ElementName = "Property")]
		public List<MI2CompProperty> Properties;

		/// <summary>
		/// Leaves Properties null; the named constructor starts it as an empty list.
		/// </summary>
		public MI2CompPropertyGroupInfo() { }

		public MI2CompPropertyGroupInfo(String _Name)
		{
			Name = _Name;
			Properties = new List<MI2CompProperty>();
		}
	}
}

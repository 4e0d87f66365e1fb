/*
 * Defines serializable rules that pick an icon for a database object by testing its metadata
 * against a search's criteria, and loads each project's rule set with its images.
 * MtsCustomIconOptions.LoadFromDatabase reads both from project properties, reattaches each rule's
 * image by IconID and sorts the rules by Order. GetFirstMatchingRule and GetMatchingRules then
 * evaluate IsMatch in that order. A rule's Icon image is not serialized and is restored only
 * through that load.
 */
using System.Drawing;
using System;
using System.Windows.Forms;
using Elnenor.Library.Enums;
using Elnenor.Utility;
using Elnenor.StorageManagement;
using Elnenor.MAM.Services;

namespace Elnenor.Library
{
	[Serializable()]
	public class MtsCustomIconRule:IComparable<MtsCustomIconRule>
	{
		private string m_GUID = null;
		private string m_Name = null;
		private int m_Order;
		private string m_ConditionString = null;
		private CasSearch m_Search = null;

		private string m_IconID = null;
		private bool m_Blink = false;

		/// <summary>
		/// Excluded from serialization; LoadFromDatabase restores it from the image list by IconID.
		/// </summary>
		[NonSerialized]
		private System.Drawing.Image m_Icon = null;

		/// <summary>
		/// A new rule has an empty criteria list, which IsMatch treats as matching every object.
		/// </summary>
		public MtsCustomIconRule()
		{
			this.m_Search = new CasSearch();
			this.m_Search.SearchType = CasSearchType.Advanced;

			m_Search.CriteriaList = new System.Collections.ArrayList();
		}

		public string GUID
		{
			get
			{
				return this.m_GUID;
			}
			set
			{
				this.m_GUID = value;
			}
		}

		public string Name
		{
			get
			{
				return this.m_Name;
			}
			set
			{
				this.m_Name = value;
			}
		}

		public int Order
		{
			get
			{
				return this.m_Order;
			}
			set
			{
				this.m_Order = value;
			}
		}

		public string ConditionString
		{
			get
			{
				return this.m_ConditionString;
			}
			set
			{
				this.m_ConditionString = value;
			}
		}

		public CasSearch SearchParam
		{
			get
			{
				return this.m_Search;
			}
			set
			{
				this.m_Search = value;
			}
		}

		public string IconID
		{
			get
			{
				return this.m_IconID;
			}
			set
			{
				this.m_IconID = value;
			}
		}

		public bool Blink
		{
			get
			{
				return this.m_Blink;
			}
			set
			{
				this.m_Blink = value;
			}
		}

		public System.Drawing.Image Icon
		{
			get
			{
				return this.m_Icon;
			}
			set
			{
				this.m_Icon = value;
			}
		}

		public override string ToString()
		{
			if (this.m_Name != null)
				return this.m_Name;

			return base.ToString();
		}

		/// <summary>
		/// A shallow copy: the clone shares the same CasSearch and Icon, so editing its criteria
		/// also changes the original.
		/// </summary>
		public MtsCustomIconRule Clone()
		{
			return (MtsCustomIconRule)this.MemberwiseClone();
		}

		/// <summary>
		/// Checks each criterion against the object's metadata item with the same field GUID. Under
		/// AND, the first failing or missing value returns false; otherwise the first true result
		/// returns true. After the loop, the last criterion's result is returned. For example, OR
		/// over a missing field and then a matching string returns true at the second criterion.
		/// </summary>
		public bool IsMatch(CasObject obj)
		{
			if (this.SearchParam.CriteriaList == null || this.SearchParam.CriteriaList.Count == 0)
				return true;

			CasMetadataItem metadataItem = null;

			if (obj.Metadata == null || obj.Metadata.Items.Count < 5) // For now the number is taken randomaly!!!!
				obj.LoadMetadata();

			bool returnValue = false;
			foreach (CasCriteria criteria in this.SearchParam.CriteriaList)
			{
				metadataItem = obj.Metadata.Items[criteria.Field.GUID];
				// A missing or null metadata value counts as a failed criterion.
				if (metadataItem == null || metadataItem.IsMetadataValueNullOrDbNull())
				{
					returnValue = false;
					if (this.SearchParam.SearchLogic == CasSearchLogic.AND)
						return false;
					continue;
				}


				switch (criteria.Field.Type)
				{
					case CasFieldType.Boolean:
						if (!criteria.IsFirstValueNullOrDbNull())
							returnValue = Convert.ToBoolean(metadataItem.Value) == (bool)criteria.FirstValue;
						break;

					case CasFieldType.Date:
						returnValue = MtsILMRule.compareDate(metadataItem, criteria);
						break;

					case CasFieldType.Number:
						returnValue = MtsILMRule.compareInt(metadataItem, criteria);
						break;

					case CasFieldType.String:
					case CasFieldType.Text:
						returnValue = MtsILMRule.compareString(metadataItem, criteria);
						break;

					case CasFieldType.Time:
						returnValue = MtsILMRule.compareTime(metadataItem, criteria);
						break;

				}


				if (this.SearchParam.SearchLogic == CasSearchLogic.AND)
				{
					if (returnValue == false)
					{
						return false;
					}
				}
				else
				{
					if (returnValue == true)
					{
						return true;
					}
				}

			}

			return returnValue;
		}


		/// <summary>
		/// Orders rules by Order ascending; LoadFromDatabase relies on this when it sorts the list.
		/// </summary>
		public  int CompareTo(MtsCustomIconRule other)
		{
			return this.Order.CompareTo(other.Order);
		}

	}

	[Serializable()]
	public class MtsCustomIconRuleList:System.Collections.Generic.List<MtsCustomIconRule>
	{

		public MtsCustomIconRuleList()
		{
			
		}

		/// <summary>
		/// Linear search that returns the first rule with that GUID, or null when none has it.
		/// </summary>
		public MtsCustomIconRule this[string GUID]
		{
			get
			{
				for (int i = 0; i < this.Count; i++)
				{
					if (this[i].GUID == GUID)
						return this[i];
				}

				return null;
			}
		}

		/// <summary>
		/// Compares case-insensitively by lowercasing both sides.
		/// </summary>
		public bool ContainsName(string name)
		{
			name = name.ToLower();
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].Name.ToLower() == name)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Renumbers Order from list position, 0 to Count-1, so a later Sort keeps the current
		/// order.
		/// </summary>
		public void UpdateRuleOrders()
		{
			for (int i = 0; i < this.Count; i++)
				this[i].Order = i;
		}
	}

	public class MtsCustomIconOptions
	{
		private MtsCustomIconRuleList m_RuleList = null;
		private ImageList m_IconList = null;
		private MLProject m_Project;

		private bool m_Isloaded = false;

		/// <summary>
		/// Icons are held at 18x18 pixels with 32-bit color.
		/// </summary>
		public MtsCustomIconOptions(MLProject proj)
		{
			m_Project = proj;
			m_RuleList = new MtsCustomIconRuleList();
			m_IconList = new System.Windows.Forms.ImageList();
			m_IconList.ImageSize = new Size(18, 18);
			m_IconList.ColorDepth = ColorDepth.Depth32Bit;
		}
		public MtsCustomIconRuleList RuleList {
			get {
				return m_RuleList;
			}
		}

		public ImageList IconList {
			get {
				return m_IconList;
			}
		}

		public bool IsLoaded {
			get
			{
				return m_Isloaded;
			}
		}

		/// <summary>
		/// Both project properties are optional: a missing or wrongly typed value leaves the
		/// matching list empty, and IsLoaded becomes true either way. Images are loaded first so
		/// that rules can look up their IconID.
		/// </summary>
		public void LoadFromDatabase()
		{
			m_IconList.Images.Clear();
			object v_objListImage = m_Project.Database.ObjectPropertiesGet(m_Project.GUID, "MtsCustomIconImageList");
			object objListImage = null;
			if(v_objListImage != null) {
				objListImage = MtsConverter.ToObject((byte[]) v_objListImage);
			}
			if(objListImage != null && objListImage is MtsNameValuePair<Image>[])
			{
				MtsNameValuePair<Image>[] nameValueList = (MtsNameValuePair<Image>[])objListImage;
				for(int i = 0; i < nameValueList.Length; i++)
				{
					m_IconList.Images.Add(nameValueList[i].Name, nameValueList[i].Value);
				}
			}

			m_RuleList.Clear();
			object v_objRuleList = m_Project.Database.ObjectPropertiesGet(m_Project.GUID, "MtsCustomIconRuleList");
			object objruleList = null;
			if(v_objRuleList != null) {
				objruleList = MtsConverter.ToObject((byte[]) v_objRuleList);
			}
			if(objruleList != null && objruleList is MtsCustomIconRuleList)
			{
				MtsCustomIconRuleList ruleList = (MtsCustomIconRuleList)objruleList;
				for(int j = 0; j < ruleList.Count; j++)
				{
					MtsCustomIconRule rule = ruleList[j];
					if (!String.IsNullOrEmpty(rule.IconID) && m_IconList.Images.ContainsKey(rule.IconID))
						rule.Icon = m_IconList.Images[rule.IconID];
					m_RuleList.Add(rule);
				}
				// Rules are moved into the existing m_RuleList instance, so references handed out
				// through RuleList stay valid.
				ruleList.Clear();
				m_RuleList.Sort();
			}

			m_Isloaded = true;
		}

		/// <summary>
		/// Returns the lowest-Order matching rule, or null when none match or evaluation throws;
		/// the exception is logged only if an IApplicationInformer service is registered.
		/// </summary>
		public MtsCustomIconRule GetFirstMatchingRule(CasObject obj)
		{
			try
			{
				for (int i = 0; i < m_RuleList.Count; i++)
				{
					if (m_RuleList[i].IsMatch(obj))
					{
						return m_RuleList[i];
					}
				}
			}
			catch(Exception ex) {
				if(ServiceLocator.GetService<IApplicationInformer>() != null) {
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("GetFirstMatchingRule:\r\n" + ex.ToString());
				}
			}
			return null;
		}

		/// <summary>
		/// If an exception occurs, the rules matched so far are still returned.
		/// </summary>
		public System.Collections.Generic.List<MtsCustomIconRule> GetMatchingRules(CasObject obj)
		{
			System.Collections.Generic.List<MtsCustomIconRule> matchingRules = new System.Collections.Generic.List<MtsCustomIconRule>();
			try
			{
				for (int i = 0; i < m_RuleList.Count; i++)
				{
					if (m_RuleList[i].IsMatch(obj))
					{
						matchingRules.Add(m_RuleList[i]);
					}
				}
			}
			catch(Exception ex) {
				if(ServiceLocator.GetService<IApplicationInformer>() != null) {
					ServiceLocator.GetService<IApplicationInformer>().WriteLog("GetMatchingRules:\r\n" + ex.ToString());
				}
			}
			return matchingRules;
		}
	}



}

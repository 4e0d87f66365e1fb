/*
 * Holds one definition package (id, name, content type, type and system, hidden and editable
 * flags) and moves it between database rows, XML files and value checks. The DataRow constructor
 * and setDataRow use the same seven column names, so a row written by one can be read by the
 * other. Export writes each package as its own DataSet under a single ExportedPackages root.
 * Import reads those DataSets back one child element at a time and adds each package and its
 * definitions to the project database. ParseNumberValue holds the number rules that CanAcceptValue
 * applies to Number packages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using Elnenor.Library.Database;
using Elnenor.Library.Enums;
using Elnenor.MAM.Services;
using System.Xml;
using System.IO;
using System.Linq;


namespace Elnenor.Library
{
	[Serializable]
	public class MtsFieldDefinitionPackage
	{
		private int m_packID;
		private string m_name;
		private MtsDefPackageContentType m_contentType;
		/// <summary>
		/// Definitions keyed by int; Export casts every value to MtsFieldDefinition, so the
		/// dictionary must be non-null and filled with that type before export.
		/// </summary>
		private Dictionary<int, object> m_Definitions;
		private bool m_blnIsSystemPack = false;
		private bool m_blnIsEditable = false;
		private bool m_blnIsHidden = false;
		private MtsDefPackageType m_type;

		public MtsFieldDefinitionPackage()
		{
			
		}

		public MtsFieldDefinitionPackage(int ID, string name, MtsDefPackageContentType contentType, MtsDefPackageType type, bool isHidden)
		{
			this.m_packID = ID;
			this.m_name = name;
			this.m_contentType = contentType;
			this.m_type = type;
			this.m_blnIsSystemPack = IsSystem;
			this.m_blnIsHidden = isHidden;
		}

		/// <summary>
		/// Expects the columns written by setDataRow; the flags are read with Convert.ToBoolean,
		/// which accepts the "True"/"False" strings that an exported file holds.
		/// </summary>
		public MtsFieldDefinitionPackage(DataRow dr)
		{
			this.m_packID = Convert.ToInt32(dr["PackageID"]);
			this.m_name = dr["Name"].ToString();
			this.m_contentType = (MtsDefPackageContentType)Convert.ToInt32(dr["ContentType"]);
			this.m_type = (MtsDefPackageType)(Convert.ToInt32(dr["Type"]));
			this.m_blnIsSystemPack = Convert.ToBoolean(dr["IsSystem"]);
			this.m_blnIsHidden = Convert.ToBoolean(dr["IsHidden"]);
			this.m_blnIsEditable = Convert.ToBoolean(dr["IsEditable"]);
		}

		public bool IsSystem
		{
			get { return m_blnIsSystemPack; }
			set { this.m_blnIsSystemPack = value; }
		}

		public bool IsHidden
		{
			get { return m_blnIsHidden; }
			set { this.m_blnIsHidden = value; }
		}

		public bool IsEditable
		{
			get { return m_blnIsEditable; }
			set { this.m_blnIsEditable = value; }
		}

		public int ID
		{
			get { return m_packID; }
			set { this.m_packID = value; }
		}

		public MtsDefPackageType Type
		{
			get { return m_type; }
			set { this.m_type = value; }
		}

		public MtsDefPackageContentType ContentType
		{
			get { return this.m_contentType;}
			set { this.m_contentType = value; }
		}

		public string Name
		{
			get { return m_name; }
			set { this.m_name = value; }
		}

        /// <summary>
        /// Kept out of XmlSerializer output; definitions are only written out through Export.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
		public Dictionary<int, object> Definitions
		{
			get { return m_Definitions; }
			set { this.m_Definitions = value; }
		}

		public override string ToString()
		{
			return Name;
		}

		private void setDataRow(DataRow dr)
		{
			dr["PackageID"] = ID;
			dr["Name"] = Name;
			dr["Type"] = (int)Type;
			dr["ContentType"] = (int)ContentType;
			dr["IsSystem"] = IsSystem;
			dr["IsHidden"] = IsHidden;
			dr["IsEditable"] = IsEditable;
		}

		/// <summary>
		/// Exports a list of definitionpackages to a xmldokument
		/// </summary>
		/// <param name="packages">List of packages that are going to be exported (Definitions lookup table must be filled)</param>
		/// <param name="path">Filepath - example: @"c:\test.xml"</param>
		/// <returns></returns>
		public static bool Export(IEnumerable<MtsFieldDefinitionPackage> packages, string path)
		{
			// The whole file shares one ExportedPackages root, and each package adds one child
			// element inside it.
			XmlTextWriter writer = new XmlTextWriter(path, Encoding.Unicode);
			writer.WriteStartElement("ExportedPackages");
			writer.Formatting = System.Xml.Formatting.Indented;
			writer.Indentation = 2;

			foreach (MtsFieldDefinitionPackage package in packages)
			{
				// Create a new DataSet with the package name
				DataSet dataSetDefinitionPackage = new DataSet(package.Name);

				// The DataSet is named after the package, so its XML element carries the package
				// name and wraps both tables.
				DataTable tablePackage = new DataTable("DefinitionPackage");
				#region define columns
				// Columns added without a type hold strings, so enum values are stored as numbers
				// in text, e.g. ContentType 2 becomes "2".
				tablePackage.Columns.Add("PackageID");
				tablePackage.Columns.Add("Name");
				tablePackage.Columns.Add("Type");
				tablePackage.Columns.Add("ContentType");
				tablePackage.Columns.Add("IsSystem");
				tablePackage.Columns.Add("IsHidden");
				tablePackage.Columns.Add("IsEditable");
				#endregion
				DataRow newPackRow = tablePackage.NewRow();
				#region fill row
				package.setDataRow(newPackRow);
				#endregion
				tablePackage.Rows.Add(newPackRow);
				dataSetDefinitionPackage.Tables.Add(tablePackage);

				DataTable tableDefinition = new DataTable("DEFINITION");
				dataSetDefinitionPackage.Tables.Add(tableDefinition);
				#region define columns
				tableDefinition.Columns.Add("PackageID");
				tableDefinition.Columns.Add("ID");
				tableDefinition.Columns.Add("ValueStr");
				tableDefinition.Columns.Add("ValueImg", typeof(byte[]));
				tableDefinition.Columns.Add("Description");
				#endregion

				// Every definition row repeats the package id so it can be tied back to its
				// package.
				foreach (MtsFieldDefinition definition in package.Definitions.Values)
				{
					DataRow fieldDefRow = tableDefinition.NewRow();
					#region fill row

					fieldDefRow["PackageID"] = package.ID;
					fieldDefRow["ID"] = definition.ID;
					fieldDefRow["Description"] = definition.Description;
					fieldDefRow["ValueImg"] = DBNull.Value;
					fieldDefRow["ValueStr"] = DBNull.Value;

					// Image packages store the raw value in ValueImg; every other content type
					// stores its ToString form in ValueStr, and the other column stays DBNull.
					if (package.ContentType == MtsDefPackageContentType.Image)
					{
						fieldDefRow["ValueImg"] = definition.Value;
					}
					else
					{
						fieldDefRow["ValueStr"] = definition.Value.ToString();
					}

					#endregion
					tableDefinition.Rows.Add(fieldDefRow);
				}

				try
				{
					// IgnoreSchema writes data only, which is why Import has to infer the schema
					// when reading.
					dataSetDefinitionPackage.WriteXml(writer, XmlWriteMode.IgnoreSchema);
					dataSetDefinitionPackage.Dispose();
				}
				catch
				{
					// Stops at the first package that fails to write; packages already written
					// stay in the writer's output.
					return false;
				}
			}

			writer.WriteEndElement();
			writer.Close();
			return true;
		}

		/// <summary>
		/// Returns false when the project, its database or the file is missing, when the root
		/// element is absent, or on any import error.
		/// </summary>
		public static bool Import(MLProject project, string path)
		{
			if (project == null)
			{
				return false;
			}

			if (project.Database == null)
			{
				return false;
			}

			if (!File.Exists(path))
			{
				return false;
			}

			XmlTextReader reader = new XmlTextReader(path);
			// DTDs are skipped and no external resources are resolved while reading the file.
			reader.DtdProcessing = DtdProcessing.Ignore;
			reader.XmlResolver = null;

			if (!(reader.ReadToDescendant("ExportedPackages")))
			{
				return false;
			}

			ICasProjectDatabase database = project.Database;

			MtsFieldDefinitionPackage newPackage = null;



			// Each element reached after the root is read as a complete DataSet through
			// ReadSubtree.
			while (reader.Read())
			{
				if (!(reader.EOF) && reader.NodeType == XmlNodeType.Element)
				{
					try
					{
						DataSet dataSetXMLExport = new DataSet();
						dataSetXMLExport.ReadXml(reader.ReadSubtree(), XmlReadMode.InferSchema);

						// check if it is a definition package
						if (!(dataSetXMLExport.Tables.Contains("DefinitionPackage")))
						{
							// A child element without a DefinitionPackage table ends the import;
							// packages added before that point stay in the database.
							return false;
						}

						foreach (DataRow packageRow in dataSetXMLExport.Tables["DefinitionPackage"].Rows)
						{
							newPackage = new MtsFieldDefinitionPackage(packageRow);
							// Imported packages are always stored as non-system and visible,
							// whatever the file says; IsEditable keeps its exported value.
							newPackage.IsSystem = false;
							newPackage.IsHidden = false;

							// Definitions are added only when the database accepts the package,
							// and they are linked to the newly created package object.
							if (database.FieldDefPackagesAdd(newPackage))
							{
								if (dataSetXMLExport.Tables.Contains("DEFINITION"))
								{
									foreach (DataRow defRow in dataSetXMLExport.Tables["DEFINITION"].Rows)
									{
										database.FieldDefinitionAdd(new MtsFieldDefinition(defRow, newPackage));
									}
								}
							}
						}
					}
					catch
					{
						// On failure, the most recently constructed package is deleted from the
						// database, and an import error message is shown if an
						// IApplicationInformer service is registered.
						if (newPackage != null)
						{
							database.FieldDefPackageDelete(newPackage);
						}

						if (ServiceLocator.GetService<IApplicationInformer>() != null)
						{
							ServiceLocator.GetService<IApplicationInformer>().MsgBox(null, new MtsInfoMessageArg(InfoMessage.ImportError));
						}

						return false;
					}
				}

			}
			reader.Close();
			return true;
		}

		/// <summary>
		/// Checks whether or not a value can be accepted by the field definition.
		/// If a number value is expected, it should be parsable with the same rules as the field value.
		/// All other values are accepted.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool CanAcceptValue(object value)
		{
			// The parsed number is discarded; only the success of the parse matters here.
			var parsedValue = 0.0;

			// Only do the parsable check if it's a number field
			if (ContentType == MtsDefPackageContentType.Number && !ParseNumberValue(value, out parsedValue))
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Checks if the value can be parsed and the result is feedback in the out parameter.
		/// Internally this uses the Convert.ToString() method and the number parsing rules of the current culture.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="parsedValue"></param>
		/// <returns>
		/// True if it was able to get a number value, otherwise false
		/// </returns>
		public static bool ParseNumberValue(object value, out double parsedValue)
		{
			parsedValue = 0;
			// Convert.ToString turns null into an empty string, so null and "" both return false.
			var stringValue = Convert.ToString(value);
			if (String.IsNullOrEmpty(stringValue))
			{
				return false;
			}

			// Exponents are not allowed and the current culture is used, so in en-US "1,234.5"
			// gives 1234.5 and " -3 " gives -3, while "1e5" fails.
			return double.TryParse(stringValue, 
				NumberStyles.AllowLeadingWhite |
				NumberStyles.AllowTrailingWhite |
				NumberStyles.AllowLeadingSign |
				NumberStyles.AllowDecimalPoint |
				NumberStyles.AllowThousands,
				CultureInfo.CurrentCulture,
				out parsedValue );
		}

	}


}

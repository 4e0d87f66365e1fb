/*
 * Runs stored procedures on SQL Server for versions and metadata snapshots, source-file version
 * counts, master-asset lookups, reference values, IP replacement, status queries, OCR templates
 * and bin summaries. Nearly every method follows one pattern: SetCommand builds a command for a
 * named procedure, typed parameters are added and filled, and the command runs as a non-query, a
 * scalar, a reader or through a SqlDataAdapter. disposeDataItems then releases the command and any
 * table, adapter or reader, in a finally block in most methods. Most handlers report the error to
 * the IApplicationInformer from ServiceLocator and return a fallback such as -1, 0, null or a
 * partial result. GetOldestOrNewestDate has no handler, and OCRTemplatesAdd reports and then
 * rethrows. Rows are mapped into CasObject through CasObject.Assign, and each object gets this
 * instance's OwnerProject.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Serialization;

using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.OCR;
using Elnenor.MAM.Services;
using System.Data.SqlTypes;


namespace Elnenor.Library.Database
{
    public sealed partial class CasSQLDatabase
    {
		#region Versions

		/// <summary>
		/// Delete a given version from database
		/// </summary>
		/// <param name="versionID">Version's database ID</param>
		public void DeleteVersion(int versionID)
		{
			// The VersionsDelete procedure removes the version. A SqlException is only reported,
			// so the caller gets no sign that nothing was deleted.
			SqlCommand cmd = SetCommand("VersionsDelete");
            cmd.Parameters.Add("@pVersionID", SqlDbType.Int);
			cmd.Parameters["@pVersionID"].Value = versionID;

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (SqlException e)
			{
				// The informer is fetched once for the null check and again for the call. When no
				// IApplicationInformer is registered, the error is dropped without any report.
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                        new MtsExceptionArg("CreateVersion CmdText = " + cmd.CommandText, e));
			}
			finally
			{
				// Only the command exists here, so the table and adapter slots get null.
				this.disposeDataItems(cmd, null, null);
			}
		}

		/// <summary>
		/// Create a snapshot of an item.
		/// </summary>
		/// <param name="ofObjectID">Object that is to be snapshotted</param>
		/// <param name="versionID">ID of new version</param>
		/// <param name="saveThumbnail">Whether to save a thumbnail in metadata form along allong with the metadata items</param>
		public void CreateMetadataSnapshot(int ofObjectID, int versionID, bool saveThumbnail)
		{
			SqlCommand cmd = SetCommand("VersionsRestoreMetadataSnapshot");
			cmd.Parameters.Add("@pOfObjectID", SqlDbType.Int);
			cmd.Parameters.Add("@pVersionID", SqlDbType.Int);
			// saveThumbnail is sent as SqlDbType.Bit, so true arrives as 1 and false as 0. Whether
			// a thumbnail is written is decided by the procedure.
			cmd.Parameters.Add("@pSaveThumbnail", SqlDbType.Bit);
			cmd.Parameters["@pOfObjectID"].Value = ofObjectID;
			cmd.Parameters["@pVersionID"].Value = versionID;
			cmd.Parameters["@pSaveThumbnail"].Value = saveThumbnail;

			try
			{
				// The affected-row count is ignored, so a call that changes no rows looks the same
				// as one that succeeds.
				cmd.ExecuteNonQuery();
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                        new MtsExceptionArg("CreateMetadataSnapshot CmdText = " + cmd.CommandText, e));
			}
			finally
			{
                this.disposeDataItems(cmd, null, null);
			}
		}

        /// <summary>
        /// Restore the latest metadata of an object onto another object.
        /// </summary>
        /// <param name="ofObjectID">Object whose latest metadata is restored</param>
        /// <param name="toObjectID">Object to restore the metadata to</param>
		public void VersionsRestoreLatestMetadata(int ofObjectID, int toObjectID)
        {
            SqlCommand cmd = this.SetCommand("VersionsRestoreLatestMetadata");
            cmd.Parameters.Add("@pOfObjectID", SqlDbType.Int);
            cmd.Parameters.Add("@pToObjectID", SqlDbType.Int);
            cmd.Parameters["@pOfObjectID"].Value = ofObjectID;
            cmd.Parameters["@pToObjectID"].Value = toObjectID;
            
            try
            {
                // ExecuteScalar's return value is discarded. The call runs only for what the
                // procedure does to toObjectID.
                cmd.ExecuteScalar();
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(
                        this, new MtsExceptionArg("CreateMetadataSnapshot CmdText = " + cmd.CommandText, e));
            }
            finally
            {
                this.disposeDataItems(cmd, null, null);
            }
        }

		/// <summary>
		/// Restore metadata for an object (usually another version/draft to base master asset of a project). 
		/// </summary>
		/// <param name="versionID">The version which holds snapshot of original's metadata</param>
		/// <param name="toObjectID">Object to restore the metadata to</param>
		/// <param name="deleteSnapshot">Whether to delete the version holding snapshot of original's metadata</param>
		public void RestoreMetadataSnapshot(int versionID, int toObjectID, bool deleteSnapshot)
		{           
            SqlCommand cmd = SetCommand("VersionsRestoreMetadataSnapshot");
            cmd.Parameters.Add("@pVersionID", SqlDbType.Int);
            cmd.Parameters.Add("@pToObjectID", SqlDbType.Int);
            // deleteSnapshot is passed to the procedure as a bit. Removing the snapshot version
            // happens on the server in the same call, not in a separate DeleteVersion call.
            cmd.Parameters.Add("@pDeleteSnapshot", SqlDbType.Bit);
            cmd.Parameters["@pVersionID"].Value = versionID;
            cmd.Parameters["@pToObjectID"].Value = toObjectID;
            cmd.Parameters["@pDeleteSnapshot"].Value = deleteSnapshot;

            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                if (ServiceLocator.GetService<IApplicationInformer>() != null)
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                        new MtsExceptionArg("RestoreMetadataSnapshot CmdText = " + cmd.CommandText, e));
            }
            finally
            {
                this.disposeDataItems(cmd, null, null);
            }
		}


		/// <summary>
		/// Count versions (of a spesific type) from database that are based on an object
		/// </summary>
		/// <param name="objectID">ID of object</param>
		/// <param name="versionType">Versions type</param>
		/// <returns>Number of versions</returns>
		public int VersionsCount(int objectID, VersionType versionType)
		{
			SqlCommand cmd = SetCommand("VersionsCount");
			cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
			cmd.Parameters.Add("@pVersionType", SqlDbType.Int);
			cmd.Parameters["@pObjectID"].Value = objectID;
			// The enum is narrowed to byte and then widened to int. A VersionType whose value is 3
			// therefore reaches the procedure as 3.
			cmd.Parameters["@pVersionType"].Value = (int)(byte)versionType;

			// -1 is what the caller receives when the query raises a SqlException. A successful
			// count is never negative.
			int result = -1;
			try
			{
				// The scalar is unboxed directly to int, so the procedure must return a non-null
				// int. A NULL or DBNull result throws an exception other than SqlException, which
				// this handler does not catch.
				result = (int)cmd.ExecuteScalar();
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("VersionsCount CmdText = " + cmd.CommandText, e));
			}
			finally
			{
				this.disposeDataItems(cmd, null, null);
			}

			return result;
		}

		/// <summary>
		/// Gets a version's image metadata item. Used also in drafts.
		/// </summary>
		/// <param name="obj">PK Object</param>
		/// <param name="versionID">ID of version</param>
		/// <param name="imageID">ID of image used</param>
		/// <returns>A metadata item of image type containing the relevant record</returns>
		public MtsMetadataImageItem VersionsImageGet(CasObject obj, int versionID, int imageID)
		{
            MtsMetadataImageItem result = null;
			SqlDataReader reader = null;
			SqlCommand cmd = this.SetCommand("VersionsImageGet");
            try
			{
				cmd.Parameters.Add("@pVersionID", SqlDbType.Int);
				cmd.Parameters.Add("@pImageID", SqlDbType.Int);
				cmd.Parameters["@pVersionID"].Value = versionID;
				cmd.Parameters["@pImageID"].Value = imageID;
				
                // SequentialAccess streams each row, so ImageGet must read the columns in
                // ascending order. It cannot go back to an earlier column.
                reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);

				// ImageGet builds the image item from the reader. obj is passed through as the
				// owning object, and the version and image IDs act only as query parameters.
				result = this.ImageGet(obj, reader);
			}
			catch (System.Threading.ThreadAbortException)
			{
				// Does nothing
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("VersionsImageGet: ", e));
			}
			finally
			{
				// The reader is closed here together with the command. This includes the path
				// where a ThreadAbortException is caught without a report, which leaves result
				// null.
				this.disposeDataItems(cmd, null, null, reader);
			}

			return result;
		}

        /// <summary>
        /// Load the metadata of a version into an object.
        /// </summary>
        /// <param name="obj">Object that receives the metadata</param>
        /// <param name="versionID">ID of version</param>
		public void VersionsMetadataGets(CasObject obj, int versionID)
        {
            // Get metadata            
            SqlCommand cmd = SetCommand("VersionsMetadataGets");
            // Size 4 matches the width of SqlDbType.Int.
            cmd.Parameters.Add("@pVersionID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);
            cmd.Parameters["@pVersionID"].Value = versionID;
            // The project's current language index chooses which language's values the procedure
            // returns for this version.
            cmd.Parameters["@pLanguageIndex"].Value = OwnerProject.CurrentLanguageIndex;
            // metadataGetsParams gets the prepared command and three flags. It runs before the
            // image loop, which reads obj.Metadata.Items.
            this.metadataGetsParams(obj, cmd, false, true, true);
            
            // Get image metadata item's values
            SqlCommand cmdImage = SetCommand("VersionsGetImages");
            // Items whose Field is null are skipped, so only typed image fields are resolved.
            var imageItems = obj.Metadata.Items.Where(m => m.Field != null && m.Field.Type == CasFieldType.Image);
            foreach (CasMetadataItem item in imageItems)
            {
                // Before this step the item's Value holds an image ID, and afterwards it holds the
                // fetched MtsMetadataImageItem. For example, Value 42 leads to
                // VersionsImageGet(obj, versionID, 42). Null and DBNull values are left as they
                // are, and if the fetch fails the Value becomes null.
                if (!item.IsMetadataValueNullOrDbNull())
                    item.Value = VersionsImageGet(obj, versionID, Convert.ToInt32(item.Value));
            }
            cmdImage.Dispose();
            
            // When the current language is the base language, the values just loaded already are
            // base values, so the comparison is skipped.
            if (OwnerProject.CurrentLanguageIndex == OwnerProject.BaseLanguageIndex)
                return;
            
            // Compare to base metadata
            CasObject baseLanguageObject = new CasObject(obj.ObjectID);
            // This second object has the same ObjectID and owner project. It receives the
            // base-language values of the same version, so the two can be compared field by field.
            baseLanguageObject.OwnerProject = obj.OwnerProject;
            // A new command is built for the second query because the first one was already handed
            // to metadataGetsParams.
            cmd = SetCommand("VersionsMetadataGets");
            cmd.Parameters.Add("@pVersionID", SqlDbType.Int, 4);
            cmd.Parameters.Add("@pLanguageIndex", SqlDbType.TinyInt);
            cmd.Parameters["@pVersionID"].Value = versionID;
            cmd.Parameters["@pLanguageIndex"].Value = OwnerProject.BaseLanguageIndex;
            this.metadataGetsParams(baseLanguageObject, cmd, false, true, true);
            // The current-language object is passed first and the base-language object second.
            CasObject.CompareMetadata(obj, baseLanguageObject);
        }

		#endregion Versions

		#region Source file versions

		/// <summary>
		/// Counts the distinct object IDs whose stored path matches fullPath in the field
		/// fullPathFieldID. The disk filter is not sent to the procedure; it is applied here to the
		/// returned rows.
		/// </summary>
		private int VersionsCountSourceFileVersions(string fullPath, long diskID, int fullPathFieldID)
		{
			SqlCommand cmd = SetCommand("VersionsCountSourceFileVersions");
			cmd.Parameters.Add("@pFullPath", SqlDbType.NVarChar, 1024);
			cmd.Parameters.Add("@pFullPath_FieldID", SqlDbType.Int);
			cmd.Parameters["@pFullPath"].Value = fullPath;
			cmd.Parameters["@pFullPath_FieldID"].Value = fullPathFieldID;

			SqlDataAdapter adapter = new SqlDataAdapter(cmd);

			HashSet<int> result = new HashSet<int>();

			try
			{
				using (DataTable table = new DataTable())
				{
					adapter.Fill(table);

					// If the result has no ID or DiskID column, its index stays -1, no row passes
					// the test below, and the count is 0.
					var idIndex = -1;
					var diskIdIndex = -1;
					if (table.Columns.Contains("ID"))
						idIndex = table.Columns.IndexOf("ID");
					if (table.Columns.Contains("DiskID"))
						diskIdIndex = table.Columns.IndexOf("DiskID");

					var objectIDWOVersionType = new List<int>();
					
						for (int i = 0; i < table.Rows.Count; i++)
						{
							var row = table.Rows[i];
							// Rows with a missing or null ID or DiskID are skipped and never
							// counted.
							if (idIndex >= 0 && row.ItemArray[idIndex] != DBNull.Value &&
								diskIdIndex >= 0 && row.ItemArray[diskIdIndex] != DBNull.Value && row.ItemArray[diskIdIndex] != null)
							{
								// The value goes through ToString before ToInt64, so DiskID is
								// accepted whether the column comes back as int, bigint or text.
								long rowDiskID = Convert.ToInt64(row.ItemArray[diskIdIndex].ToString());
								// A diskID of 0 matches every disk. For rows (ID 5, disk 7), (5,
								// 7) and (6, 8), diskID 7 keeps 5 and 5, while 0 keeps 5, 5 and 6.
								if (rowDiskID == diskID || diskID == 0)
                                    objectIDWOVersionType.Add(Convert.ToInt32(row.ItemArray[idIndex]));
							}
						}

					// The HashSet removes duplicate IDs. The example above gives {5}, a count of
					// 1, for disk 7, and {5, 6}, a count of 2, for disk 0.
					result = new HashSet<int>(objectIDWOVersionType);
				}
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("VersionsCountSourceFileVersions: CmdText=" + cmd.CommandText, e));
			}

			this.disposeDataItems(cmd, null, adapter);
			// After a SqlException, result is still the empty set created above, so the method
			// returns 0.
			return result.Count;
		}

		/// <summary>
		/// Count versions from database that are based on a particular source file (regardless of object ID)
		/// </summary>
		/// <param name="localPath">Local path of source file</param>
		/// <returns>Number of versions</returns>
		public int VersionsCountSourceFileVersions(string localPath, long diskID)
		{
			// Uses the same query as the double-source overload, with field ID 1033.
			return VersionsCountSourceFileVersions(localPath, diskID, 1033);
		}

		/// <summary>
		/// Count versions from database that are based on a particular double source file (regardless of object ID)
		/// </summary>
		/// <param name="strPath">Local path of source file</param>
		/// <returns>Number of versions</returns>
		public int VersionsCountDoubleSourceFileVersions(string strPath, long diskID)
		{
			// Uses the same query as the single-source overload, with field ID 2018.
			return VersionsCountSourceFileVersions(strPath, diskID, 2018);
		}
		/// <summary>
		/// Check to see if an mAsset with the same checksum exists.. or any object, really
		/// </summary>
		/// <param name="fileSignature">FileSignature, parameter for SP MasterAssetExists</param>
		/// <returns>A copy of the CasObject representing existed related Master Asset</returns>
		public CasObject MasterAssetExists(string fileSignature)
		{
			SqlCommand cmd = this.SetCommand("MasterAssetExists");
			cmd.Parameters.Add("@pFileSignature", SqlDbType.VarChar, 64);
			cmd.Parameters.Add("@pObjectType", SqlDbType.Int);			
			cmd.Parameters["@pFileSignature"].Value = fileSignature;
			// The object type is fixed to MasterAsset. ObjectGetRelatedAssets uses Asset instead.
			cmd.Parameters["@pObjectType"].Value = (int)CasObjectType.MasterAsset;

            CasObject result = null;

			DbDataReader dataReader = null;
			try
			{
				dataReader = cmd.ExecuteReader();
				// Only the first matching row is used, even if the procedure returns more than
				// one. With no rows, or after a SqlException, the method returns null.
				if (dataReader.Read())
				{
					result = new CasObject();
                    // OwnerProject is set before Assign copies the row's columns into the new
                    // object.
                    result.OwnerProject = this.OwnerProject;
                    CasObject.Assign(result, dataReader);
				}
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("MasterAssetExists: CmdText=" + cmd.CommandText, e));
			}
			finally
			{
				this.disposeDataItems(cmd, null, null, dataReader);
			}
			return result;
		}

        public CasObjectCollection ObjectGetRelatedAssets(string fileSignature)
		{
			// A null or empty signature returns null without touching the database.
			if (string.IsNullOrEmpty(fileSignature))
				return null;

			SqlCommand cmd = this.SetCommand("ObjectGetRelatedAssets");
			cmd.Parameters.Add("@pFileSignature", SqlDbType.VarChar, 64);
			cmd.Parameters.Add("@pObjectType", SqlDbType.Int);
			cmd.Parameters["@pFileSignature"].Value = fileSignature;
			cmd.Parameters["@pObjectType"].Value = (int)CasObjectType.Asset;

			SqlDataAdapter adapter = new SqlDataAdapter(cmd);
			DataTable dataTable = new DataTable();

			CasObjectCollection result = null;
			try
			{
				adapter.Fill(dataTable);

				// When the query succeeds but finds no rows, the result is an empty collection.
				// null is returned only for an empty signature or a SqlException.
				result = new CasObjectCollection();
				foreach (DataRow row in dataTable.Rows)
				{
					CasObject item = new CasObject();
					CasObject.Assign(item, row);
					item.OwnerProject = this.OwnerProject;
					result.Add(item);
				}

				// Returning from inside the try still runs the finally block, so the command,
				// table and adapter are released.
				return result;
			}
			catch (SqlException e)
			{  
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("MasterAssetExists: CmdText=" + cmd.CommandText, e));
			}
			finally
			{
				this.disposeDataItems(cmd, dataTable, adapter);
			}
			return null;
		}
		
		/// <summary>
		/// Get mAssets equalling and within the provided size limits.
		/// Useful for CAS administrator to correct/remove/get to know objects of incorrect or confusing sizes.
		/// </summary>
		/// <param name="minSize">The minimum size</param>
		/// <param name="maxSize">The maximum size</param>
		/// <returns>A collection of retrieved CasObjects</returns>
		public CasObjectCollection MasterAssetsGetByCategory(Int64 minSize, Int64 maxSize)
		{
			SqlCommand cmd = this.SetCommand("MasterAssetGetBySize");
			cmd.Parameters.Add("@pMinSize", SqlDbType.BigInt);
			cmd.Parameters.Add("@pMaxSize", SqlDbType.BigInt);
			cmd.Parameters.Add("@pObjectType", SqlDbType.Int);
			cmd.Parameters.Add("@pFieldID", SqlDbType.Int);			
			cmd.Parameters["@pMinSize"].Value = minSize;
			cmd.Parameters["@pMaxSize"].Value = maxSize;			
			cmd.Parameters["@pObjectType"].Value = (int)CasObjectType.MasterAsset;
			// Field ID 1032 is fixed and sent together with the size bounds. The procedure decides
			// how the bounds are compared.
			cmd.Parameters["@pFieldID"].Value = 1032;

			SqlDataAdapter adapter = new SqlDataAdapter(cmd);
			DataTable dataTable = new DataTable();

			try
			{
				adapter.Fill(dataTable);

				CasObjectCollection result = new CasObjectCollection();
				foreach (DataRow row in dataTable.Rows)
				{
					CasObject item = new CasObject();
					CasObject.Assign(item, row);
					item.OwnerProject = this.OwnerProject;
					result.Add(item);
				}

				return result;
			}
			catch (Exception e)
			{
				// This overload catches every Exception, not only SqlException. Any failure,
				// including one while mapping rows, yields null after the report.
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("MasterAssetsGetBySize: CmdText=" + cmd.CommandText, e));
			}
			finally
			{
				this.disposeDataItems(cmd, dataTable, adapter);
			}
			return null;
		}

		public CasObjectCollection MasterAssetsGetByCategory(CasObjectType type)
		{
            SqlCommand cmd = this.SetCommand("MasterAssetGetByType");
            cmd.Parameters.Add("@pAssetType", SqlDbType.Int);
            cmd.Parameters.Add("@pObjectType", SqlDbType.Int);
            // The requested asset type and the fixed MasterAsset object type are both sent, so the
            // procedure gets the category and the object kind separately.
            cmd.Parameters["@pAssetType"].Value = (int)type;
            cmd.Parameters["@pObjectType"].Value = (int)CasObjectType.MasterAsset;

			SqlDataAdapter adapter = new SqlDataAdapter(cmd);
			DataTable dataTable = new DataTable();

			try
			{
				adapter.Fill(dataTable);

				CasObjectCollection result = new CasObjectCollection();
				foreach (DataRow row in dataTable.Rows)
				{
                    CasObject item = new CasObject();
                    CasObject.Assign(item, row);
					item.OwnerProject = this.OwnerProject;
					result.Add(item);
				}

				return result;
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("MasterAssetGetByType: CmdText=" + cmd.CommandText, e));
			}
			finally
			{
				this.disposeDataItems(cmd, dataTable, adapter);
			}
			return null;
		}

		public CasObjectCollection MasterAssetsGetByCategory(int year, int month)
		{
			SqlCommand cmd = this.SetCommand("MasterAssetGetByDate");
			cmd.Parameters.Add("@pMin", SqlDbType.BigInt);
			cmd.Parameters.Add("@pMax", SqlDbType.BigInt);
			cmd.Parameters.Add("@pFieldID", SqlDbType.Int);
			cmd.Parameters.Add("@pObjectType", SqlDbType.Int);
            // This method is limited to years that fit in the DateTime structure (1..9999) so the .Ticks are well-defined.
			DateTime temp = new DateTime(year, month, 1);
            // AddMonths moves to the first day of the following month and rolls over the year.
            // Month 12 of year Y gives the range from Y-12-01 to (Y+1)-01-01. An invalid year or
            // month throws here, before the try block.
            DateTime next = temp.AddMonths(1);			
			// The bounds are sent as DateTime.Ticks values, so the date field must be stored as
			// ticks for the comparison to work.
			cmd.Parameters["@pMin"].Value = temp.Ticks;
			cmd.Parameters["@pMax"].Value = next.Ticks;
			cmd.Parameters["@pFieldID"].Value = 1010;
			cmd.Parameters["@pObjectType"].Value = (int)CasObjectType.MasterAsset;

			SqlDataAdapter adapter = new SqlDataAdapter(cmd);
			DataTable dataTable = new DataTable();

			try
			{
				adapter.Fill(dataTable);

				CasObjectCollection result = new CasObjectCollection();
				foreach (DataRow row in dataTable.Rows)
				{
                    CasObject item = new CasObject();
                    CasObject.Assign(item, row);
					item.OwnerProject = this.OwnerProject;
					result.Add(item);
				}

				return result;
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("MasterAssetGetByDate: CmdText=" + cmd.CommandText, e));
			}
			finally
			{
				this.disposeDataItems(cmd, dataTable, adapter);
			}
			return null;
		}

		/// <summary>
		/// Get the number of mAssets with a given input date.
		/// This information is essential to the control for scrolling, since it needs to know from which point to scroll from.
		/// </summary>
		/// <param name="year">Year of input date</param>
		/// <param name="month">Month of input date</param>
		/// <returns>A long integer corresponoding to the count information from the records of mAssets which share the same input month</returns>
		public Int64 MasterAssetsGetByCategoryCount(int year, int month)
		{
			SqlCommand cmd = this.SetCommand("MasterAssetGetByDateCount");
			cmd.Parameters.Add("@pMin", SqlDbType.BigInt);
			cmd.Parameters.Add("@pMax", SqlDbType.BigInt);
			cmd.Parameters.Add("@pFieldID", SqlDbType.Int);
			cmd.Parameters.Add("@pObjectType", SqlDbType.Int);
			// Builds the same month range, field ID and object type as
			// MasterAssetsGetByCategory(year, month), so the count covers the same set of rows.
			DateTime temp = new DateTime(year, month, 1);
			DateTime next = temp.AddMonths(1);			
			cmd.Parameters["@pMin"].Value = temp.Ticks;
			cmd.Parameters["@pMax"].Value = next.Ticks;
			cmd.Parameters["@pFieldID"].Value = 1010;
			cmd.Parameters["@pObjectType"].Value = (int)CasObjectType.MasterAsset;

			try
			{
				object temp2 = cmd.ExecuteScalar();
				// A null or DBNull scalar, as well as a SqlException, gives 0.
				if (temp2 != null && temp2 != DBNull.Value)
					return Convert.ToInt64(temp2);
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("MasterAssetGetByDateCount: CmdText=" + cmd.CommandText, e));
			}
			finally
			{
				this.disposeDataItems(cmd, null, null);
			}
			return 0;
		}

		public DateTime GetOldestDate()
		{
			return GetOldestOrNewestDate(false);
		}

		public DateTime GetNewestDate()
		{
			return GetOldestOrNewestDate(true);
		}
		
		private DateTime GetOldestOrNewestDate(bool newest)
		{
			// One method serves both public wrappers; the flag only chooses which procedure to
			// run.
			SqlCommand cmd = this.SetCommand(newest ? "GetNewestDate" : "GetOldestDate");
			cmd.Parameters.Add("@pFieldID", SqlDbType.Int);
			cmd.Parameters.Add("@pObjectType", SqlDbType.Int);
			cmd.Parameters["@pFieldID"].Value = 1010;
			cmd.Parameters["@pObjectType"].Value = (int)CasObjectType.MasterAsset;

			// There is no handler here, so a SqlException from ExecuteScalar goes straight to the
			// caller.
			Object oTemp = cmd.ExecuteScalar();
			disposeDataItems(cmd, null, null);
			if (oTemp != null && oTemp != DBNull.Value)
				return new DateTime(Convert.ToInt64(oTemp));
			// DateTime.MinValue marks that there is no value, for example when there are no
			// matching master assets.
			return DateTime.MinValue;
		}

		#endregion Source file versions

		public MtsPopularityReference PopularityGetReference()
		{
			SqlCommand cmd = this.SetCommand("PopularityGetReference");
			MtsPopularityReference result = new MtsPopularityReference();

			SqlDataReader reader = null;
			try
			{
				// SingleRow tells the provider that only one row is expected.
				reader = cmd.ExecuteReader(CommandBehavior.SingleRow);
				if (reader.Read())
				{
					// When a row exists, both counts start at 1 and are overwritten only by
					// non-null columns. A NULL ViewCount therefore stays 1. When no row exists,
					// the object keeps the defaults it was constructed with.
					result.ViewCount = 1;
					result.RetrieveCount = 1;

					if (!Convert.IsDBNull(reader["ViewCount"]))
						result.ViewCount = Convert.ToInt32(reader["ViewCount"]);
					if (!Convert.IsDBNull(reader["RetrieveCount"]))
						result.RetrieveCount = Convert.ToInt32(reader["RetrieveCount"]);
					// UpdatedTime is the local time of this read, not a value from the database.
					result.UpdatedTime = DateTime.Now;
				}
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("PopularityGetReference", e));
			}
			finally
			{
				this.disposeDataItems(cmd, null, null, reader);
			}
			return result;
		}

		public void ReplaceIP(string oldIP, string newIP, string computerName)
		{
			SqlCommand cmd = this.SetCommand("ReplaceIP");
			// The IP parameters are capped at 25 characters and the computer name at 255. The
			// replacement itself is done entirely by the procedure.
			cmd.Parameters.Add("@pOldIP", SqlDbType.VarChar, 25);
			cmd.Parameters.Add("@pNewIP", SqlDbType.VarChar, 25);
			cmd.Parameters.Add("@pComputerName", SqlDbType.VarChar, 255);
			cmd.Parameters["@pOldIP"].Value = oldIP;
			cmd.Parameters["@pNewIP"].Value = newIP;
			cmd.Parameters["@pComputerName"].Value = computerName;

			try
			{
				cmd.ExecuteNonQuery();
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("ReplaceIP: CmdText=" + cmd.CommandText, e));
			}
			finally
			{
				this.disposeDataItems(cmd, null, null);
			}
		}

		public MtsLengthReference AssetLengthGetReference()
		{
			SqlCommand cmd = this.SetCommand("AssetLengthGetReference");
			MtsLengthReference result = new MtsLengthReference();

			SqlDataReader reader = null;
			try
			{
				reader = cmd.ExecuteReader(CommandBehavior.SingleRow);
				if (reader.Read())
				{
					// Convert.ToInt64 throws InvalidCastException on a DBNull column. That
					// exception is not caught by the SqlException handler, so every one of these
					// columns must be non-null.
					result.MaxVideoLength = Convert.ToInt64(reader["MaxVideoLength"]);
					result.MaxAudioLength = Convert.ToInt64(reader["MaxAudioLength"]);
					// MaxImgResolution is filled from the MaxImageLength column.
					result.MaxImgResolution = Convert.ToInt64(reader["MaxImageLength"]);
					result.MaxDocLength = Convert.ToInt64(reader["MaxDocLength"]);
					result.UpdatedTime = DateTime.Now;
				}
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("AssetLengthGetReference", e));
			}
			finally
			{
				this.disposeDataItems(cmd, null, null, reader);
			}
			return result;
		}

		#region ARCHIVE

		/// <summary>
		/// Retrieve the combination of Objects based on the provided CasObjectStatus arguments
		/// </summary>
		/// <param name="status">The CasObjectStatus arguments</param>
        /// <returns>A collection of CasObjects </returns>
        public CasObjectCollection ObjectsGetByStatus(CasObjectStatus status)
		{
			SqlCommand cmd = this.SetCommand("ObjectGetArchiveFailedObjects");
			// The status is narrowed through long to int before it is sent.
			cmd.Parameters.AddWithValue("@pStatus", (int)(long)status);
			SqlDataReader reader = null;
			try
			{
                var result = new CasObjectCollection();
				reader = cmd.ExecuteReader();
				while (reader.Read())
                    result.Add(ObjectGet(reader.GetInt32(0)));

				return result;
			}
			catch (SqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
						new MtsExceptionArg("ObjectGetArchiveFailedObjects: CmdText=" + cmd.CommandText, e));
			}
			finally
			{
				this.disposeDataItems(cmd, null, null, reader);
			}
			return null;
		}
#endregion

        #region TEMPLATES

        public List<OCRTemplate> OCRTemplatesGet()
        {
            SqlCommand cmd = this.SetCommand("OCRTemplatesGet");

            SqlDataAdapter adapter = new SqlDataAdapter(cmd);
            DataTable dataTable = new DataTable();
            List<OCRTemplate> result = new List<OCRTemplate>();
            try
            {
                adapter.Fill(dataTable);
                foreach (DataRow row in dataTable.Rows)
                {
                    OCRTemplate template = new OCRTemplate();
                    // These direct casts need non-null ID, TemplateFilePath and TemplateName
                    // columns. A DBNull value throws InvalidCastException, which the SqlException
                    // handler does not catch.
                    template.TemplateID = (int)row["ID"];
                    template.TemplateFilePath = (string)row["TemplateFilePath"];
                    template.TemplateName = (string)row["TemplateName"];
                    // Each template's block matches are loaded with a separate query per template.
                    // They replace whatever the new template's Matches list held.
                    List<OCRFieldBlockMatch> matches = OCRTemplateGetMatchesOf(template.TemplateID);
                    template.Matches.Clear();
                    template.Matches.AddRange(matches);

                    result.Add(template);
                }
                return result;
            }
            catch (SqlException)
            {
                // This report carries only the command text, not the exception. The informer is
                // not checked for null here.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                    new MtsExceptionArg("OCRTemplatesGet: CmdText=" + cmd.CommandText));
            }
            finally
            {
                this.disposeDataItems(cmd, dataTable, adapter);
            }
            // After a SqlException, the caller receives the templates built before the failure,
            // which can be an empty list.
            return result;
        }

        /// <summary>
        /// Store an OCR template with its block matches, replacing an existing one with the same ID.
        /// </summary>
        /// <param name="template">Template to store</param>
        public void OCRTemplatesAdd(OCRTemplate template)
        {

            try
            {
                // A TemplateID of -1 means the template has not been stored yet. Any other ID is
                // deleted first, so that storing it again replaces the old record instead of
                // adding a second one.
                if (template.TemplateID != -1)
                {
                    OCRTemplatesDelete(template.TemplateID);
                }
                // OCRTemplateAddMaster stores the template row and returns the new ID. Every match
                // added below uses this new ID, not the old one.
                int templateID = OCRTemplateAddMaster(template);

                template.TemplateID = templateID;
                foreach (OCRFieldBlockMatch m in template.Matches)
                {
                    // Each match needs a non-null Field; a null Field throws, and the catch below
                    // leaves the master row stored with only the matches added before it and
                    // passes the error on, so the caller knows the template was not stored.
                    OCRTemplateAddMatch(template.TemplateID, m.BlockName, m.Field.ID);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("OCRTemplateAdd", ex));
                // The bare throw rethrows the original exception with its stack trace, after it
                // has been reported.
                throw;
            }
        }

        /// <summary>
        /// Delete an OCR template.
        /// </summary>
        /// <param name="templateID">ID of template</param>
        public void OCRTemplatesDelete(int templateID)
        {
            SqlCommand cmd = this.SetCommand("OCRTemplateDelete");
            cmd.Parameters.AddWithValue("@pTemplateID", templateID);            
            try
            {
                // A template that does not exist causes no error here. A SqlException is reported
                // and not passed on, so OCRTemplatesAdd continues even if this delete failed.
                cmd.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
                    new MtsExceptionArg("OCRTemplateDelete CmdText=" + cmd.CommandText, e));
            }
            finally
            {
                this.disposeDataItems(cmd, null, null);
            }
        }

        #endregion

		public DataSet GetBinSummary(int id)
		{
			SqlCommand cmd = SetCommand("GetBinSummary");
			DataSet ds = new DataSet();

			cmd.Parameters.AddWithValue("@pObjectID", id);
			
			try
			{
				SqlDataReader res = cmd.ExecuteReader();
				// DataSet.Load maps the reader's result sets in order to the names "table 1",
				// "table 2" and "table 3". OverwriteChanges replaces any rows that already have
				// the same key.
				ds.Load(res, LoadOption.OverwriteChanges, "table 1", "table 2", "table 3");
				return ds;
			}
			catch (Exception ex)
			{

				// Any exception is reported; the informer is not checked for null here.
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this,
					new MtsExceptionArg("GetBinSummary CmdText=" + cmd.CommandText, ex));
			}
			finally
			{
				disposeDataItems(cmd, null, null);
			}
			// After a failure, the caller receives the DataSet as far as it was loaded, which can
			// be empty.
			return ds;
		}
    }
}

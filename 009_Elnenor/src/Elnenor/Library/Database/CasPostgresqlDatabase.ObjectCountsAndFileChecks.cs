/*
 * Counts, finds, deletes, moves and reorders objects in a PostgreSQL project database, using
 * server-side functions and a few inline SQL queries. Each method builds a command with SetCommand
 * and adds typed Npgsql parameters. It then runs the command as a scalar, a reader or a
 * data-adapter fill, and passes the command and any reader, table or adapter to disposeDataItems.
 * Many methods catch database errors and report them to the IApplicationInformer from
 * ServiceLocator, so callers get a fallback value (0, -1, null, false or an unchanged ref
 * argument) rather than an exception. The archived-file checks all route through
 * IsObjectFileArchived, and successful deletes and moves are recorded with AddAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using NpgsqlTypes;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Elnenor.Library.Database
{
	using Elnenor.MAM.Services;
	using System.Data.Common;
	using Elnenor.Library.Enums;
	public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
	{
		#region ObjectGet Statements
		#region ObjectGetChildCount
		/// <summary>
		/// Returns the scalar from objectgetchildcount for the given parent; a failed query yields
		/// 0, the same value as a parent with no children.
		/// </summary>
		public int ObjectGetChildCount(int objectID)
		{
			var dbCommand = this.SetCommand("objectgetchildcount");
			dbCommand.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
			dbCommand.Parameters["p_pobjectid"].Value = objectID;

			// Stays 0 if ExecuteScalar throws, because the catch only reports the error.
			int result = 0;
			try
			{
				result = Convert.ToInt32(dbCommand.ExecuteScalar());
			}
			catch (NpgsqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>()!=null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildCount: ", e));
			}
			finally
			{
				this.disposeDataItems(dbCommand);
			}

			return result;
		}
		#endregion

		#region ObjectGetChildCountByAssetType
		/// <summary>
		/// Counts children of the given object that match an asset type, sent as an int; returns 0
		/// when the query fails.
		/// </summary>
		public int ObjectGetChildCountByAssetType(int objectID, CasObjectType assetType)
		{
			var dbCommand = this.SetCommand("objectgetchildscountbyassettype");
			dbCommand.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
			dbCommand.Parameters.Add("p_passettype", NpgsqlDbType.Integer);
			dbCommand.Parameters["p_pobjectid"].Value = objectID;
			dbCommand.Parameters["p_passettype"].Value = (int)assetType;

			int result = 0;
			try
			{
				result = Convert.ToInt32(dbCommand.ExecuteScalar());
			}
			catch (NpgsqlException e)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildsCountByAssetType: ", e));
			}
			finally
			{
				this.disposeDataItems(dbCommand);
			}

			return result;
		}
		#endregion
		#region ObjectGetChildCount
		/// <summary>
		/// Overload counting children by object type; the type is cast to byte and sent as a
		/// smallint parameter.
		/// </summary>
		public int ObjectGetChildCount(int objectID, CasObjectType type)
		{
			var dbCommand = this.SetCommand("objectgetchildscountbytype");
			dbCommand.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
			dbCommand.Parameters.Add("p_ptype", NpgsqlDbType.Smallint);
			dbCommand.Parameters["p_pobjectid"].Value = objectID;
			dbCommand.Parameters["p_ptype"].Value = (byte)type;

			int result = 0;
			try
			{
				result = Convert.ToInt32(dbCommand.ExecuteScalar());
			}
			catch (NpgsqlException e)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildCount: ", e));
			}
			finally
			{
				this.disposeDataItems(dbCommand);
			}

			return result;
		}
		#endregion

		#region ObjectGetCount
		/// <summary>
		/// Counts rows in OBJECTS with inline SQL rather than a stored function; returns -1 when
		/// the query fails, so callers can tell a failure apart from an empty table.
		/// </summary>
		public int ObjectGetCountWithoutSP(CasObjectType type)
		{
			var strSQL = "SELECT Count (\"ObjectID\") FROM \"OBJECTS\" WHERE \"ObjectType\" =" + 4.ToString();

			var dbCommand = this.SetCommand(strSQL);
			// The command text is SQL rather than a function name, so the command type must be
			// switched to Text before execution.
			dbCommand.CommandType = CommandType.Text;

			int result = -1;
			try
			{
				result = Convert.ToInt32(dbCommand.ExecuteScalar());
			}
			catch (NpgsqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetCount: ", e));
			}
			finally
			{
				this.disposeDataItems(dbCommand);
			}
			return result;
		}
		#endregion
		#region ObjectGetCount
		/// <summary>
		/// Counts objects through objectgetcountbytype, passing both enum arguments as smallints;
		/// -1 signals a failed query.
		/// </summary>
		public int ObjectGetCount(CasObjectType objectType, CasObjectType type)
		{
			var dbCommand = this.SetCommand("objectgetcountbytype");
			dbCommand.Parameters.Add("p_pobjecttype", NpgsqlDbType.Smallint);
			dbCommand.Parameters.Add("p_ptype", NpgsqlDbType.Smallint);
			dbCommand.Parameters["p_pobjecttype"].Value = (short)objectType;
			dbCommand.Parameters["p_ptype"].Value = (short)type;

			int result = -1;
			try
			{
				result = Convert.ToInt32(dbCommand.ExecuteScalar());
				// Returning inside the try still runs the finally, so the command is disposed on
				// this path too.
				return result;
			}
			catch (NpgsqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetCount: ", e));
			}
			finally
			{
				this.disposeDataItems(dbCommand);
			}
			return result;
		}
		#endregion
		/// <summary>
		/// Reads one row from objectgetcountandsum into the ref arguments: column 0 is the count,
		/// column 1 the sum. When there is no row or the fill fails, both ref values keep whatever
		/// the caller passed in.
		/// </summary>
		public void ObjectGetCountAndSum(CasObjectType type, int fieldID, ref int count, ref long sum)
		{
			var dbCommand = this.SetCommand("objectgetcountandsum");
			var dbAdapter = new NpgsqlDataAdapter(dbCommand);
			dbCommand.Parameters.Add("p_passettype", NpgsqlDbType.Smallint);
			dbCommand.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer);
			dbCommand.Parameters["p_passettype"].Value = (short)type;
			dbCommand.Parameters["p_pfieldid"].Value = fieldID;

			var dt = new DataTable();

			try
			{
				dbAdapter.Fill(dt);
				if (dt.Rows.Count > 0)
				{
					var r = dt.Rows[0];
					count = Convert.ToInt32(r[0]);
					// A database null in the sum column becomes 0, e.g. a count of 0 with a SQL
					// SUM of null gives count 0 and sum 0.
					sum = Convert.ToInt64(r[1] != DBNull.Value ? r[1] : 0);
				}
			}
			catch (NpgsqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetCountAndSum: ", e));
			}
			finally
			{
				this.disposeDataItems(dbCommand, dt, dbAdapter);
			}
		}
		/// <summary>
		/// Works like ObjectGetCountAndSum but reads a double duration from column 1; the asset
		/// type is sent as an int here rather than a smallint.
		/// </summary>
		public void ObjectGetCountAndDuration(CasObjectType type, ref int count, ref double duration)
		{
			var dbCommand = this.SetCommand("objectgetcountandduration");
			var dbAdapter = new NpgsqlDataAdapter(dbCommand);
			dbCommand.Parameters.Add("p_passettype", NpgsqlDbType.Integer);
			dbCommand.Parameters["p_passettype"].Value = (int)type;

			var dt = new DataTable();

			try
			{
				dbAdapter.Fill(dt);
				if (dt.Rows.Count > 0)
				{
					var r = dt.Rows[0];
					count = Convert.ToInt32(r[0]);
					duration = Convert.ToDouble(r[1] != DBNull.Value ? r[1] : 0);
				}
			}
			catch (NpgsqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetCountAndDuration: ", e));
			}

			finally
			{
				this.disposeDataItems(dbCommand, dt, dbAdapter);
			}
		}
		#endregion

		#region IsFileUsed

		/// <summary>
		/// Asks isfileused whether any object refers to the path, passing fixed field IDs for the
		/// file-path and local-file-path parameters.
		/// </summary>
		public bool IsFileUsed(string fullPath)
		{
			// A null path returns false without touching the database.
			if (fullPath == null) return false;

			bool result = false;
			var dbCommand = this.SetCommand("isfileused");

			dbCommand.Parameters.Add("p_ppath", NpgsqlDbType.Varchar, 800);
			dbCommand.Parameters.Add("p_pfilepathfieldid", NpgsqlDbType.Integer);
			dbCommand.Parameters.Add("p_plocalfilepathfieldid", NpgsqlDbType.Integer);
			dbCommand.Parameters["p_ppath"].Value = fullPath;
			dbCommand.Parameters["p_pfilepathfieldid"].Value = 1033;
			dbCommand.Parameters["p_plocalfilepathfieldid"].Value = 1034;

			Object o = null;
			try
			{
				nullsToDBNull(dbCommand);
				o = dbCommand.ExecuteScalar();

			}
			catch (NpgsqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("IsFileUsed: ", e));
			}

			// True only when the scalar is a real value; no row, a database null, or a caught
			// exception (o stays null) all give false.
			result = !(o == null || o == DBNull.Value);

			this.disposeDataItems(dbCommand);
			return result;
		}
		#endregion

		#region GetObjectIDByFilePath
		/// <summary>
		/// Collects every object ID that objectgetidlistbyfilepath returns for the path under the
		/// given field ID; on a caught error the list holds whatever rows were read before the
		/// failure.
		/// </summary>
		public List<int> GetObjectIDListByFilePath(string filePath, int pathID)
		{
			var dbCommand = this.SetCommand("objectgetidlistbyfilepath");
			dbCommand.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer);
			dbCommand.Parameters.Add("p_pfilepath", NpgsqlDbType.Varchar, 255);
			dbCommand.Parameters["p_pfieldid"].Value = pathID;
			dbCommand.Parameters["p_pfilepath"].Value = filePath;

			List<int> result = new List<int>();
			NpgsqlDataReader dbReader = null;
			try
			{
				nullsToDBNull(dbCommand);
				dbReader = dbCommand.ExecuteReader(CommandBehavior.Default);
				while (dbReader.Read())
				{
					// Column 0 is unboxed straight to int, so the function must return an integer
					// column.
					result.Add((int)dbReader[0]);
				}
			}
			catch (NpgsqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetIDListByFilePath: ", e));
			}
			finally
			{
				this.disposeDataItems(dbCommand, null, null, dbReader);
			}
			return result;
		}
		#endregion

		#region GetLocalPathFromArchivedFileName
		/// <summary>
		/// Looks up an archived file name and returns three strings taken from the first result
		/// row, in column order; the field IDs for file name, local path and disk serial number are
		/// fixed.
		/// </summary>
		public string[] GetLocalPathFromArchivedFileName(string name)
		{
			// When no row matches, all three entries stay null.
			string[] values = new string[3];
			NpgsqlCommand cmd = this.SetCommand("getarchivelocalpathfromfilename");
			cmd.Parameters.Add("p_pfieldidoffilename", NpgsqlDbType.Integer);
			cmd.Parameters.Add("p_pfieldidoflocalpath", NpgsqlDbType.Integer);
			cmd.Parameters.Add("p_pfieldidofdiskserialnumber", NpgsqlDbType.Integer);
			cmd.Parameters.Add("p_pfilename", NpgsqlDbType.Varchar, 255);
			cmd.Parameters["p_pfieldidoffilename"].Value = 2029;
			cmd.Parameters["p_pfieldidoflocalpath"].Value = 1034;
			cmd.Parameters["p_pfieldidofdiskserialnumber"].Value = 2009;
			cmd.Parameters["p_pfilename"].Value = name;

			DataTable dt=new DataTable();
			NpgsqlDataAdapter adap = new NpgsqlDataAdapter(cmd);
			nullsToDBNull(cmd);
			adap.Fill(dt);
			// Only the first row is read; any further rows are ignored.
			if (dt.Rows.Count > 0)
			{
				values[0] = dt.Rows[0][0].ToString();
				values[1] = dt.Rows[0][1].ToString();
				values[2] = dt.Rows[0][2].ToString();
			}
			disposeDataItems(cmd,dt,adap);

			return values;
		}
		#endregion

		#region MetadataFileLengthExits
		/// <summary>
		/// Reports whether getting rows from metadatafilelengthexits for the given length returns
		/// anything, using a fixed field ID. Errors are not caught here and reach the caller.
		/// </summary>
		public bool MetadataFileLengthExits(long length)
		{
			bool exists = false;
			var dbCommand = this.SetCommand("metadatafilelengthexits");
			dbCommand.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer);
			dbCommand.Parameters.Add("p_plength", NpgsqlDbType.Bigint);
			dbCommand.Parameters["p_pfieldid"].Value = 1032;
			dbCommand.Parameters["p_plength"].Value = length;

			NpgsqlDataReader dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow);
			// HasRows is read without calling Read, so the answer depends only on whether the
			// reader has a row.
			exists = dbReader.HasRows;
			this.disposeDataItems(dbCommand, null, null, dbReader);

			return exists;
		}
		#endregion

		#region ObjectFileSignatureExistsWithoutMetadata
		/// <summary>
		/// Finds an object in the given parent whose file signature matches, builds it with
		/// CasObject.CreateObject, and returns null when nothing matches or any exception is
		/// caught.
		/// </summary>
		public CasObject ObjectFileSignatureExistsWithoutMetadata(int parentID, string fileSignature)
		{
			CasObject result = null;
			DbDataReader dbReader = null;
			NpgsqlCommand dbCommand = null;
			try
			{
				dbCommand = this.SetCommand("objectfilesignatureexitswithoutmetadatainparent");
				dbCommand.Parameters.Add("p_pfilesignature", NpgsqlDbType.Varchar, 64);
				dbCommand.Parameters.Add("p_pparentobjectid", NpgsqlDbType.Integer);
				dbCommand.Parameters["p_pfilesignature"].Value = fileSignature;
				dbCommand.Parameters["p_pparentobjectid"].Value = parentID;

				nullsToDBNull(dbCommand);
				dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow);

				// Returning here still runs the finally, so the reader and command are disposed.
				if (!dbReader.HasRows)
					return null;

				// SingleRow limits the result to one row, so at most one object is built.
				while (dbReader.Read())
				{
					result = CasObject.CreateObject(dbReader, this.OwnerProject);
				}
			}
			catch (Exception e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectFileSignatureExistsWithoutMetadata: ", e));
			}
			finally
			{
				this.disposeDataItems(dbCommand, null, null, dbReader);

			}

			return result;
		}

		/// <summary>
		/// Same lookup as the overload above but across all parents, through
		/// objectfilesignatureexitswithoutmetadata.
		/// </summary>
		public CasObject ObjectFileSignatureExistsWithoutMetadata(string fileSignature)
		{
			CasObject result = null;
			NpgsqlCommand dbCommand = null;
			DbDataReader dbReader = null;
			try
			{
				dbCommand = this.SetCommand("objectfilesignatureexitswithoutmetadata");
				dbCommand.Parameters.Add("p_pfilesignature", NpgsqlDbType.Varchar, 64);
				dbCommand.Parameters["p_pfilesignature"].Value = fileSignature;

				nullsToDBNull(dbCommand);
				dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow);

				if (!dbReader.HasRows)
					return null;

				while (dbReader.Read())
				{
					result = CasObject.CreateObject(dbReader, this.OwnerProject);
				}
			}
			catch (Exception e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectFileSignatureExistsWithoutMetadata: ", e));
			}
			finally
			{

				this.disposeDataItems(dbCommand, null, null, dbReader);
			}

			return result;
		}
		/// <summary>
		/// Matches on the OriginalFileSignature column with inline SQL; LIMIT 1 returns at most one
		/// object even when several share the signature.
		/// </summary>
		public CasObject ObjectOriginalFileSignatureExistsWithoutMetadata(string originalFileSignature)
		{
			CasObject result = null;
			NpgsqlCommand dbCommand = null;
			DbDataReader dbReader = null;
			try
			{
				// The signature goes in as the named parameter @p_poriginalfilesignature rather
				// than being joined into the SQL text.
				dbCommand = this.SetCommand("SELECT * FROM \"OBJECTS\" WHERE \"OriginalFileSignature\"=(@p_poriginalfilesignature) LIMIT 1");
				dbCommand.CommandType = CommandType.Text;
				dbCommand.Parameters.Add("p_poriginalfilesignature", NpgsqlDbType.Varchar, 64);
				dbCommand.Parameters["p_poriginalfilesignature"].Value = originalFileSignature;

				nullsToDBNull(dbCommand);
				dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow);

				if (!dbReader.HasRows)
					return null;

				while (dbReader.Read())
				{
					result = CasObject.CreateObject(dbReader, this.OwnerProject);
				}
			}
			catch (Exception e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectOriginalFileSignatureExistsWithoutMetadata: ", e));
			}
			finally
			{

				this.disposeDataItems(dbCommand, null, null, dbReader);
			}

			return result;
		}

		#endregion

		#region ObjectFileSignatureExists
		/// <summary>
		/// Lists every match for a file signature as FileSignatureSearchResultItem entries built
		/// from columns 0 to 2, with fixed field IDs and object type passed to the function.
		/// </summary>
		public List<FileSignatureSearchResultItem> ObjectFileSignatureExists(string fileSignature)
		{
			var result = new List<FileSignatureSearchResultItem>(8);
			NpgsqlCommand dbCommand = null;
			DbDataReader dbReader = null;
			try
			{
				dbCommand = this.SetCommand("objectfilesignatureexits");
				dbCommand.Parameters.Add("p_pfilesignature", NpgsqlDbType.Varchar, 64);
				dbCommand.Parameters.Add("p_pfieldidoflocalpath", NpgsqlDbType.Integer);
				dbCommand.Parameters.Add("p_pfieldidofdiskserialnumber", NpgsqlDbType.Integer);
				dbCommand.Parameters.Add("p_pobjecttype", NpgsqlDbType.Integer);
				dbCommand.Parameters["p_pfilesignature"].Value = fileSignature;
				dbCommand.Parameters["p_pfieldidoflocalpath"].Value = 1034;
				dbCommand.Parameters["p_pfieldidofdiskserialnumber"].Value = 2009;
				dbCommand.Parameters["p_pobjecttype"].Value = 4;

				nullsToDBNull(dbCommand);
				dbReader = dbCommand.ExecuteReader(CommandBehavior.Default);

				// No matching rows gives null, while a caught exception gives the list built so
				// far; callers must check for null before using the result.
				if (!dbReader.HasRows)
				{
					return null;
				}

				while (dbReader.Read())
				{
					// Column 1 is cast straight to string, so a database null in that column
					// throws and ends up in the catch.
					result.Add(new FileSignatureSearchResultItem(Convert.ToInt32(dbReader[0]), (string)dbReader[1], Convert.ToInt64(dbReader[2])));
				}
			}
			catch (Exception e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectFileSignatureExists: ", e));
			}
			finally
			{
				this.disposeDataItems(dbCommand, null, null, dbReader);
			}

			return result;
		}

		#endregion

		#region ObjectFileNameExists
		/// <summary>
		/// Picks the field ID to search from the form of the name: a name containing a backslash is
		/// treated as a path, otherwise as a bare file name, e.g. "D:\clip.mxf" searches field 2012
		/// and "clip.mxf" searches 1029.
		/// </summary>
		public string IsObjectDoubleCopyFileArchived(string name, ref string oldDiskSerialNumber, ref int count)
		{
			if (name == null) return null;

			if (name.Contains("\\"))
			{
				return this.IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 2012);
			}
			else
			{
				return this.IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 1029);
			}
		}

		/// <summary>
		/// Same pattern as IsObjectDoubleCopyFileArchived: 2014 for a name with a backslash, 1029
		/// otherwise.
		/// </summary>
		public string IsObjectDoubleCopyProxyFileArchived(string name, ref string oldDiskSerialNumber, ref int count)
		{
			if (name == null) return null;

			if (name.Contains("\\"))
			{
				return this.IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 2014);
			}
			else
			{
				return this.IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 1029);
			}
		}
		/// <summary>
		/// Same pattern with 1033 for a name with a backslash and 1029 for a bare name.
		/// </summary>
		public string IsObjectSourceFileArchived(string name, ref string oldDiskSerialNumber, ref int count)
		{
			if (name == null) return null;

			if (name.Contains("\\"))
			{
				return this.IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 1033);
			}
			else
			{
				return this.IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 1029);
			}
		}

		/// <summary>
		/// Unlike the other wrappers, the bare-name case uses its own field ID, 4000, and a path
		/// uses 1092.
		/// </summary>
		public string IsObjectProxyFileArchived(string name, ref string oldDiskSerialNumber, ref int count)
		{
			if (name == null) return null;

			if (name.Contains("\\"))
			{
				return this.IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 1092);

			}
			else
			{
				return this.IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 4000);
			}
		}
		/// <summary>
		/// A path is searched under 2304 and a bare name under 2306.
		/// </summary>
		public string IsObjectWebProxyFileArchived(string name, ref string oldDiskSerialNumber, ref int count)
		{
			if (name == null) return null;

			if (name.Contains("\\"))
			{
				return this.IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 2304);

			}
			else
			{
				return this.IsObjectFileArchived(name, ref oldDiskSerialNumber, ref count, 2306);
			}
		}

		/// <summary>
		/// Runs isobjectfilearchived for the name under the given field ID, sets count to the
		/// number of rows returned, and returns column 0 of the first row as a string. A null name
		/// returns null and leaves both ref arguments unchanged.
		/// </summary>
		public string IsObjectFileArchived(string name, ref string oldSerialNumber, ref int count, int fieldID)
		{
			if (name == null) return null;

			var dbCommand = this.SetCommand("isobjectfilearchived");
			var dbAdapter = new NpgsqlDataAdapter(dbCommand);
			dbCommand.Parameters.Add("p_pname", NpgsqlDbType.Varchar, 250);
			dbCommand.Parameters.Add("p_pfieldid", NpgsqlDbType.Integer);
			dbCommand.Parameters["p_pname"].Value = name;
			dbCommand.Parameters["p_pfieldid"].Value = fieldID;


			string result = null;
			var dt = new DataTable();
			try
			{
				nullsToDBNull(dbCommand);
				dbAdapter.Fill(dt);
				// The command and adapter are disposed right after the fill so the connection is
				// returned before the rows are read; the finally disposes them again together with
				// the table.
				this.disposeDataItems(dbCommand, null, dbAdapter); // to return the connection immediately
				// count is only assigned after a successful fill, so after a caught error it keeps
				// the caller's value.
				count = dt.Rows.Count;
			}
			catch (NpgsqlException e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>()!=null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("TsIsObjectFileArchieved: ", e));
			}

			finally
			{
				this.disposeDataItems(dbCommand, dt, dbAdapter);
			}
			// With no rows the result stays null and oldSerialNumber is never written.
			if (count > 0)
			{
				var r = dt.Rows[0];
				result = r[0] != null ? r[0].ToString() : null;
			}

			dt.Dispose();
			return result;
		}
		#endregion

		#region ObjectDelete
		/// <summary>
		/// Delete a Obj from the database. A infolog entry is created.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		private bool deleteCurrentObject(CasObject obj)
		{
			// Any exception in the delete path is logged through WriteLog and turned into false
			// rather than rethrown.
			try
			{
				// An object with ID -1 has no database row, so nothing is deleted.
				if (obj.ObjectID == -1)
				{
					return false;
				}
				// The asset length is read before the delete command runs, and only for objects
				// flagged IsDeleted; the value is passed to assetLengthUpdateOnDelete once the
				// delete succeeds.
				long assetLength = 0L;
				if (obj.IsDeleted)
				{
					assetLength = assetLengthGetLength(obj);
				}
				var objectName = obj.ObjectName;
				var dbCommand = this.SetCommand("objectdelete");
				dbCommand.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
				dbCommand.Parameters.Add("p_pguid", NpgsqlDbType.Varchar, 40);
				dbCommand.Parameters.Add("p_pisdeleted", NpgsqlDbType.Boolean);
				dbCommand.Parameters["p_pobjectid"].Value = obj.ObjectID;
				dbCommand.Parameters["p_pguid"].Value = obj.GUID;
				dbCommand.Parameters["p_pisdeleted"].Value = obj.IsDeleted;

				// p_pisdeleted tells objectdelete whether this is a final delete or a move to the
				// recycle bin; a scalar above 0 counts as success.
				bool result = commandExecuteIntScalar(dbCommand) > 0;

				// Follow-up steps run only after a successful delete: a final delete updates the
				// asset length, is logged as Delete and clears thumbnails and stories, while a
				// recycle-bin move gets a deleted-date metadata item and is logged as
				// MoveToRecycleBin.
				if (result)
				{
					if (obj.IsDeleted)
					{
						this.assetLengthUpdateOnDelete(obj, assetLength);
					}
					if (!obj.IsDeleted)
					{
						this.addDeletedDateMetadata(obj);
					}
					

					// The log entry uses "No Name" when the object has no name, and a null user ID
					// when there is no owner project or current user.
					var oName = objectName ?? "No Name";
					string userID=null;
					if (obj.OwnerProject != null)
					{
						if (obj.OwnerProject.CurrentUser != null)
						 userID = obj.OwnerProject.CurrentUser.UserID;
					}
					if (obj.IsDeleted) AddAction(CasActionGroup.AGData, oName, CasActionType.Delete , CasLang.PredefinedLang.strLangLogObjectDeleted, obj.ObjectID, userID);
					else AddAction(CasActionGroup.AGData, oName, CasActionType.MoveToRecycleBin ,CasLang.PredefinedLang.strLangLogObjectDeleted, obj.ObjectID, userID);

					// Thumbnail and story rows are removed only when a thumbnail database is
					// attached.
					if (obj.IsDeleted && m_ThumbnailDatabase != null)
					{
						m_ThumbnailDatabase.ThumbDeleteAll(obj.ObjectID);
						m_ThumbnailDatabase.StoryDeleteAll(obj.ObjectID);
					}
				}

				return result;
			}
			catch (Exception e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>()!=null)
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("deleteCurrentObject" + e);
				return false;
			}
		}

		#region addDeletedDateMetadata
		/// <summary>
		/// Stores the server's current date and time as a metadata item on the object's DeletedDate
		/// field, so a recycled object keeps its deletion time.
		/// </summary>
		private void addDeletedDateMetadata(CasObject obj)
		{
			var deletedItem = new CasMetadataItem(FieldGet(CFields.Elnenor_DeletedDate), GetServerDateTime());
			deletedItem.ObjectID = obj.ObjectID;
			MetadataAdd(deletedItem);
		}
		#endregion
		#endregion

		#region ObjectAdd
		/// <summary>
		/// Inserts the object through ObjectAdd and saves its metadata only when the insert
		/// succeeds. OwnerProject must not be null, since it is read before the insert; a missing
		/// current user gives a null user ID.
		/// </summary>
		public bool AddObjectWithMetadata(CasObject Obj)
		{
			var userID = Obj.OwnerProject.CurrentUser != null ? Obj.OwnerProject.CurrentUser.UserID : null;
			if (!ObjectAdd(Obj, userID))
			{
				return false;
			}
			Obj.Metadata.Save(false);
			return true;
		}
		#endregion

		#region ObjectMove
		/// <summary>
		/// Re-parents obj under parent through objectmove, resetting its order to 0.0, and logs a
		/// Move action on success. Moving an object onto itself is refused and logged with the
		/// current stack trace.
		/// </summary>
		public bool ObjectMove(CasObject obj, CasObject parent)
		{
			if (obj.ObjectID == parent.ObjectID)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("ObjectMove: Object can not be moved to itself. Object ID:"+obj.ObjectID.ToString()+", Call Stack:"+Environment.StackTrace);
				return false;
			}
			var dbCommand = this.SetCommand("objectmove");
			dbCommand.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
			dbCommand.Parameters.Add("p_pparentobjectid", NpgsqlDbType.Integer, 4);
			dbCommand.Parameters.Add("p_porder", NpgsqlDbType.Double);
			dbCommand.Parameters["p_pobjectid"].Value = obj.ObjectID;
			dbCommand.Parameters["p_pparentobjectid"].Value = parent.ObjectID;
			dbCommand.Parameters["p_porder"].Value = 0.0;


			bool result = commandExecuteIntScalar(dbCommand) > 0;

			if (result)
			{
				var currentUser = OwnerProject.CurrentUser ?? CasStatics.AnonymousUser;
				// The logged parent ID comes from obj.ParentObject, not from the parent argument;
				// it is -1 when obj has no parent.
				var parentID = -1;
				if (obj.ParentObject != null)
					parentID = obj.ParentObject.ObjectID;
				AddAction(CasActionGroup.AGData, obj.ObjectName, CasActionType.Move, parentID.ToString(), obj.ObjectID, currentUser.UserID);
			}

			return result;
		}
		/// <summary>
		/// Writes the object's current ParentObject to the database; ParentObject must be set,
		/// since its ObjectID is read in the overload.
		/// </summary>
		public bool ObjectMove(CasObject obj)
		{
			return ObjectMove(obj, obj.ParentObject);
		}
		#endregion

		#region ObjectChangeOrder
		/// <summary>
		/// Saves a new sort order through objectchangeorder and copies it onto the object only when
		/// the database reports success, so the in-memory Order never runs ahead of the stored one.
		/// </summary>
		public bool ObjectChangeOrder(CasObject obj, double newOrder)
		{
			var dbCommand = this.SetCommand("objectchangeorder");
			dbCommand.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer, 4);
			dbCommand.Parameters.Add("p_porder", NpgsqlDbType.Double);
			dbCommand.Parameters["p_pobjectid"].Value = obj.ObjectID;
			dbCommand.Parameters["p_porder"].Value = newOrder;

			bool result = commandExecuteIntScalar(dbCommand) > 0;
			
			if (result)
			{
				obj.Order = newOrder;
			}

			return result;
		}
		/// <summary>
		/// Reads the stored sort order of an object as a double.
		/// </summary>
		public double ObjectGetOrder(int objectID)
		{
			var dbCommand = this.SetCommand("objectgetorder");
			dbCommand.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
			dbCommand.Parameters["p_pobjectid"].Value = objectID;
			try
			{
				var obj = dbCommand.ExecuteScalar();

				if (obj != null && obj != DBNull.Value)
				{
					return Convert.ToDouble(obj);
				}
			}
			catch (Exception e)
			{
				if (ServiceLocator.GetService<IApplicationInformer>()!=null)
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetOrder: ", e));
			}
			finally
			{
				this.disposeDataItems(dbCommand);
			}

			// A missing row, a database null or a caught exception all give 0.0, the same order
			// that ObjectMove assigns.
			return 0.0;
		}
		#endregion

	}
}

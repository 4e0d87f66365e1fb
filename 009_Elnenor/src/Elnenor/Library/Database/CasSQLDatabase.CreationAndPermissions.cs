/*
 * Part of the SQL Server database class that creates a project database, builds connection strings
 * and reads and writes object permissions and child counts. CreateSqlDatabase connects to master,
 * issues CREATE DATABASE, splits a script file into batches at GO lines and runs them one by one
 * on a connection to the new database. It then runs the AutoCompleteSchedule.sql helper from the
 * same folder, filling its placeholders by text replacement. The permission and count methods bind
 * parameters to commands obtained from SetCommand under a name and dispose them through
 * disposeDataItems. Most failures go to the IApplicationInformer service instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;

using Elnenor.Library;
using Elnenor.Library.Enums;
using Elnenor.Library.Database;
using Elnenor.MAM.Services;

namespace Elnenor.Library.Database
{
	public sealed partial class CasSQLDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
	{
		#region Methods
		#region Database
		/// <summary>
		/// Lists every database name on the server the connection points to. SqlDataAdapter.Fill
		/// opens a closed connection itself and returns it to its earlier state, so the caller need
		/// not open it. A null connection gives an empty list. Any failure while filling is
		/// swallowed, and the list is returned empty.
		/// </summary>
		public static IList<string> GetDatabaseNames(SqlConnection connection)
		{
			List<string> databaseNames = new List<string>();
			if (connection == null)
				return databaseNames;

			using (SqlCommand cmd = connection.CreateCommand())
			{
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = "SELECT name FROM master.sys.databases";

				using (SqlDataAdapter da = new SqlDataAdapter(cmd))
				{
					using (DataTable dt = new DataTable())
					{
						try
						{
							da.Fill(dt);
							for (int i = 0; i < dt.Rows.Count; i++)
							{
								// The query selects a single column, so item 0 of each row is the
								// name.
								databaseNames.Add(dt.Rows[i].ItemArray[0].ToString());
							}
						}
						catch { }
					}
				}
			}
			return databaseNames;
		}

		/// <summary>
		/// Función que permite crear cadenas de conexión a SQL-Server con los datos especificados.
		/// </summary>
		/// <param name="serverName">Nombre del servidor SQL</param>
		/// <param name="databaseName">Nombre de la Base de Datos a la que se conectará</param>
		/// <param name="userName">Nombre del usuario de la Base de Datos</param>
		/// <param name="password">Contraseña del usuario, no se usa cuando la autentificación es Windows</param>
		/// <param name="mode">Modo de autentificación que se usará para la conexión.</param>
		/// <returns>Regresa la cadena de conexión creada con los datos especificados</returns>
		public static string CreateConnectionStringEx(string serverName, string databaseName, string userName, string password, AuthenticationMode mode)
		{
			// Pooling is on with up to 250 pooled connections, and ConnectionReset is off. The
			// application name combines the WinForms product name and version so the connection
			// can be recognised on the server.
			SqlConnectionStringBuilder cnStringBuilder = new SqlConnectionStringBuilder();
			cnStringBuilder.ApplicationName = Application.ProductName + " - Version :  " + Application.ProductVersion;
			cnStringBuilder.ConnectionReset = false;
			cnStringBuilder.MaxPoolSize = 250;
			cnStringBuilder.Pooling = true;
			cnStringBuilder.DataSource = serverName;
			cnStringBuilder.InitialCatalog = databaseName;
			// Only AuthenticationMode.SQLServer sends the user name and password. Every other mode
			// uses integrated Windows security and ignores both.
			if (mode == AuthenticationMode.SQLServer)
			{
				cnStringBuilder.IntegratedSecurity = false;
				cnStringBuilder.UserID = userName;
				cnStringBuilder.Password = password;
			}
			else
			{
				cnStringBuilder.IntegratedSecurity = true;
			}
			return cnStringBuilder.ConnectionString;
		}

		/// <summary>
		/// Función que permite crear cadenas de conexión a SQL-Server con los datos especificados.
		/// </summary>
		/// <param name="mode">Tipo de Autentificación(Tipo de Usuario).</param>
		/// <param name="databaseName">Nombre de la Base de Datos que se critnará</param>
		/// <param name="serverName">Nombre del Servidor o Instancia SQL.</param>
		/// <param name="userName">Nombre de Usuario.</param>
		/// <param name="password">Contraseña del usuario.</param>
		/// <param name="scriptPath">Ruta del archivo de script de la Base de Datos</param>
		/// <returns>Regresa 1 = error al crear la BD el usuario no cuenta con el permiso,
		/// 0 = No existe errores, -1 = No se pudo conectar a la BD.</returns>
		public int CreateSqlDatabase(AuthenticationMode mode,
		                             string databaseName, string serverName,
		                             string userName, string password,
		                             string scriptPath,
		                             MtsProgressArg progressArg)
		{
			// Returns -1 if master can't be reached, 1 if CREATE DATABASE fails, -1 if the script
			// can't be read or the new database can't be opened, and 0 otherwise. A failing script
			// batch is reported but doesn't change the result.
			SqlConnection connection = null;
			SqlConnection cnSQL = null;
			//Sets connection to Master on the database location.
			string cnString = CreateConnectionString(serverName, "Master", userName, password, mode);
			connection = new SqlConnection(cnString);

			// Wraps the name in brackets and doubles any closing bracket, so "a]b" becomes
			// "[a]]b]" and stays a single identifier. A null name gives "[]".
			string quotedDatabaseName = "[" + (databaseName ?? string.Empty).Replace("]", "]]") + "]";

			//Create query to create the database
			SqlCommand cmd = new SqlCommand("CREATE DATABASE " + quotedDatabaseName, connection);

			try
			{
				connection.Open();
			}
			catch
			{
				return -1;
			}
			try
			{
				cmd.ExecuteNonQuery();
			}
			catch
			{
				return 1;
			}
			finally
			{
				// The master connection is closed whether CREATE DATABASE worked or not. The later
				// steps use their own connection.
				if (connection.State != ConnectionState.Closed)
				{
					connection.Close();
				}
			}

			try
			{
				//Opens database script file
				StreamReader scriptFile = new StreamReader(scriptPath);

				//Puts the content of the script on the s string.
				string s = scriptFile.ReadToEnd();

				//Add new line to change database recovery option.
				string addText = "\r\nGO\r\nALTER DATABASE " + quotedDatabaseName + " SET RECOVERY SIMPLE WITH NO_WAIT\r\n" +
					"GO\r\nALTER DATABASE " + quotedDatabaseName + " SET RECOVERY SIMPLE\r\nGO\r\n";
				// The appended ALTER DATABASE batches end in a GO line, so the text always ends
				// with a separator.
				s += addText;
				//Create an array list with all the query instructions on Database file.
				ArrayList list = new ArrayList();
				// Each pass cuts the text before the next "\r\nGO\r\n". The +4 skips "\r\nGO"
				// only, so the remaining text starts with the leftover "\r\n". Example:
				// "A\r\nGO\r\nB…" adds "A" and keeps "\r\nB…". Splitting stops once 10 characters
				// or fewer remain, so the final "\r\n" after the last GO is never run.
				while (s.Length > 10)
				{
					try
					{
						string ini = s.Substring(0, s.IndexOf("\r\nGO\r\n"));
						list.Add(ini);
						s = s.Substring(s.IndexOf("\r\nGO\r\n") + 4);
					}
					catch (Exception ex)
					{
						if (ServiceLocator.GetService<IApplicationInformer>() != null)
							ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(ex));
					}
				}

                //Create and open the connection for the instructions.
                ConnectionString = CreateConnectionString(serverName, databaseName, userName, password, mode);
				// ConnectionString is set to point at the newly created database. This stays in
				// effect after the method returns.
				cnSQL = new SqlConnection(ConnectionString);
				// The CREATE DATABASE command object is reused for every batch. Only its
				// connection and text change.
				cmd.Connection = cnSQL;
				try
				{
					cnSQL.Open();

				}
				catch (Exception exc)
				{
					if (ServiceLocator.GetService<IApplicationInformer>() != null)
						ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(exc));
					return -1;
				}


				//sets to update the database creation dialog.
				progressArg.MaxValue = list.Count;
				try
				{
					// Closes and reopens the new connection just before the batches run. A failure
					// here is only reported, so the loop can still try the batches.
					if (cmd.Connection.State != ConnectionState.Closed)
					{
						cmd.Connection.Close();
					}
					cmd.Connection.Open();

				}
				catch (Exception exc)
				{
					if (ServiceLocator.GetService<IApplicationInformer>() != null)
						ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(cmd.CommandText, exc));
				}
				// Each batch may take up to 300 seconds.
				cmd.CommandTimeout = 300;
				//executes all the query instructions.
				for (int i = 0; i < list.Count; i++)
				{
					if (!list.ToString().Equals(""))
					{
						cmd.CommandText = list[i].ToString();
						try
						{
							cmd.ExecuteNonQuery();
						}
						catch (Exception exc)
						{
							if (ServiceLocator.GetService<IApplicationInformer>() != null)
								ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(cmd.CommandText, exc));
						}
						// The progress bar moves one step per batch whether or not the batch
						// failed. Its maximum was set to the batch count above.
						progressArg.Progress(1);
					}
				}
			}
			catch (Exception Excpt)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(Excpt));
				return -1;
			}

			// Runs with the still-open connection to the new database. It reads its script from
			// the folder that holds the main script.
			executeWordIndexScheduleScript(cnSQL, databaseName, userName, Path.GetDirectoryName(scriptPath));

			return 0;
		}

		/// <summary>
		/// Runs FullTextAutoTrack.sql from directoryName as one command on the given connection,
		/// which must already be open. An empty database name is only logged, and nothing runs. The
		/// name isn't used otherwise. Read or execution errors are reported with the script text,
		/// which is null if reading failed.
		/// </summary>
		public void executeFullTextAutoTrack(SqlConnection connection, string databaseName, string directoryName)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			if (string.IsNullOrEmpty(databaseName))
			{
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("FullTextScheduleScript: databaseName cannot be empty");
				return;
			}

			string content = null;
			try
			{
				content = File.ReadAllText(Path.Combine(directoryName, "FullTextAutoTrack.sql"));

				using (SqlCommand cmd = connection.CreateCommand())
				{
					cmd.CommandText = content;
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("executeFullTextAutoTrack:" + content, ex));
			}
		}

		/// <summary>
		/// Runs DisableFulltextSchedule.sql after putting the job name in place of every "{0}".
		/// String.Replace is used rather than string.Format, so other braces in the script are left
		/// alone. Example: database "Media" gives job "Start Incremental Population on Media".
		/// </summary>
		public void executeDisableFullTextScheduleScript(SqlConnection connection, string databaseName, string directoryName)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			if (string.IsNullOrEmpty(databaseName))
			{
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("FullTextScheduleScript: databaseName cannot be empty");
				return;
			}

			string content = null;
			string jobName = "Start Incremental Population on " + databaseName;
			try
			{
				content = File.ReadAllText(Path.Combine(directoryName, "DisableFulltextSchedule.sql"));
				content = content.Replace("{0}", jobName);

				using (SqlCommand cmd = connection.CreateCommand())
				{
					cmd.CommandText = content;
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("executeDisableFullTextScheduleScript:" + content, ex));
			}
		}

		/// <summary>
		/// Runs FulltextSchedule.sql after replacing {$DATABASENAME} and {$USERNAME}. Either value
		/// being empty stops the method with a log entry before any file is read. The script is
		/// sent as one command, so it must not contain GO separators.
		/// </summary>
		public void executeFullTextScheduleScript(SqlConnection connection, string databaseName, string userName, string directoryName)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			if (string.IsNullOrEmpty(databaseName) || string.IsNullOrEmpty(userName))
			{
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("FullTextScheduleScript: databaseName or username cannot be empty");
				return;
			}

			string content = null;
			try
			{
				content = File.ReadAllText(Path.Combine(directoryName, "FulltextSchedule.sql"));
				content = content.Replace("{$DATABASENAME}", databaseName).
					Replace("{$USERNAME}", userName);

				using (SqlCommand cmd = connection.CreateCommand())
				{
					cmd.CommandText = content;
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FullTextSchedule:" + content, ex));
			}
		}

		/// <summary>
		/// Runs AutoCompleteSchedule.sql with {$DATABASENAME}, {$USERNAME} and {$STARTTIME} filled
		/// in. CreateSqlDatabase calls it last, and an empty user name there, as with integrated
		/// security, makes it only log and return.
		/// </summary>
		public void executeWordIndexScheduleScript(SqlConnection connection, string databaseName, string userName, string directoryName)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			if (string.IsNullOrEmpty(databaseName) || string.IsNullOrEmpty(userName))
			{
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("WordIndexScheduleScript: databaseName or username cannot be empty");
				return;
			}

			string content = null;
			try
			{
                DateTime dt = GetServerDateTime();
                // Built from the last digit of the local clock's seconds. At 12:04:37 the digit is
                // 7, giving "000700". Values range from "000000" to "000900".
                string stringTimeSegment = "000" + (DateTime.Now.TimeOfDay.Seconds % 10).ToString() + "00";

                content = File.ReadAllText(Path.Combine(directoryName, "AutoCompleteSchedule.sql"));

                content = content.Replace("{$DATABASENAME}", databaseName).
					Replace("{$USERNAME}", userName)
						.Replace("{$STARTTIME}", stringTimeSegment);

				using (SqlCommand cmd = connection.CreateCommand())
				{
                    cmd.CommandText = content;
                    cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("AutoCompleteSchedule:" + content, ex));
			}
		}

		/// <summary>
		/// Runs SplitStringFunction.sql unchanged on the open connection as a single command.
		/// Errors are reported with the script text and not rethrown.
		/// </summary>
		public void executeSplitStringFunction(SqlConnection connection, string directoryName)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			string content = null;
			try
			{
				content = File.ReadAllText(Path.Combine(directoryName, "SplitStringFunction.sql"));

				using (SqlCommand cmd = connection.CreateCommand())
				{
					cmd.CommandText = content;
					cmd.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("SplitStringFunction:" + content, ex));
			}
		}
		#endregion

		#region Access Control

		/// <summary>
		/// Reloads every permission row for the object into obj.Security.Permissions. The security
		/// object or collection is created if missing and cleared if present. This happens only
		/// after ExecuteReader succeeds, so a failing query leaves the old permissions untouched.
		/// Only SqlException is caught and reported.
		/// </summary>
		public void GetPermissions(CasObject obj)
		{
			SqlCommand cmd = SetCommand("PermissionsGet");
			cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
			cmd.Parameters["@pObjectID"].Value = obj.ObjectID;
			System.Data.Common.DbDataReader dr = null;
			try
			{
				dr = cmd.ExecuteReader();

				if (obj.Security == null)
				{
					obj.Security = new CasSecurity(obj);
				}
				else if (obj.Security.Permissions == null)
				{
					obj.Security.Permissions = new CasPermissionCollection(obj.Security);
				}
				else
				{
					obj.Security.Permissions.Clear();
				}

				while (dr.Read())
				{
					CasPermission p = new CasPermission();
					p.ObjectID = obj.ObjectID;
					p.UserID = dr["UserID"].ToString();

					p.IsGroup = Convert.ToBoolean(dr["IsGroup"]);
					p.Read = Convert.ToBoolean(dr["Read"]);
					p.Add = Convert.ToBoolean(dr["Add"]);
					p.Edit = Convert.ToBoolean(dr["Edit"]);
					p.Delete = Convert.ToBoolean(dr["Delete"]);
					p.Retrieve = Convert.ToBoolean(dr["Retrieve"]);
					p.Request = Convert.ToBoolean(dr["Request"]);
					p.Admin = Convert.ToBoolean(dr["Admin"]);

					// The seven ValidUntil columns are read only when the result has
					// ValidUntilAdd. That one column stands for all of them, and a NULL value
					// leaves the property at its default.
					if (HasColumn(dr, "ValidUntilAdd"))
					{
						if( dr["ValidUntilAdd"] != DBNull.Value)
							p.ValidUntilAdd = Convert.ToDateTime(dr["ValidUntilAdd"]);
						if (dr["ValidUntilEdit"] != DBNull.Value)
							p.ValidUntilEdit = Convert.ToDateTime(dr["ValidUntilEdit"]);
						if (dr["ValidUntilDelete"] != DBNull.Value)
							p.ValidUntilDelete = Convert.ToDateTime(dr["ValidUntilDelete"]);
						if (dr["ValidUntilRead"] != DBNull.Value)
							p.ValidUntilRead = Convert.ToDateTime(dr["ValidUntilRead"]);
						if (dr["ValidUntilRetrieve"] != DBNull.Value)
							p.ValidUntilRetrieve = Convert.ToDateTime(dr["ValidUntilRetrieve"]);
						if (dr["ValidUntilRequest"] != DBNull.Value)
							p.ValidUntilRequest = Convert.ToDateTime(dr["ValidUntilRequest"]);
						if (dr["ValidUntilAdmin"] != DBNull.Value)
							p.ValidUntilAdmin = Convert.ToDateTime(dr["ValidUntilAdmin"]);
					}

					obj.Security.Permissions.Add(p);
					// Set after Add, so every row loaded from the database ends with IsAdded false
					// whatever Add does with the flag.
					p.IsAdded = false;
				}
				// An existing owner is kept. Only a missing one is set to the object being loaded.
				if (obj.Security.OwnerObject == null)
				{
					obj.Security.OwnerObject = obj;
				}
			}
			catch (SqlException Excpt)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetPermissions: ", Excpt));
			}
			finally
			{
				disposeDataItems(cmd, null, null, dr);
			}
		}

		/// <summary>
		/// Checks field names one by one, ignoring case with the invariant culture. It returns
		/// false for a record with no fields.
		/// </summary>
		private bool HasColumn(IDataRecord dr, string columnName)
		{
			for (int i = 0; i < dr.FieldCount; i++)
			{
				if (dr.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Collects every permission row for one user across all objects. UserID is taken from the
		/// argument, not from the row, and no ValidUntil dates are read. A SqlException is reported
		/// and the rows read so far are returned.
		/// </summary>
		public CasPermissionCollection GetUserPermissions(string userGUID)
		{
			SqlCommand cmd = SetCommand("PermissionsGetUser");
			cmd.Parameters.Add("@pUserGUID", SqlDbType.VarChar);
			cmd.Parameters["@pUserGUID"].Value = userGUID;
			CasPermissionCollection permissions = new CasPermissionCollection();

			try
			{
				using (SqlDataReader reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						CasPermission p = new CasPermission();
						p.ObjectID = Convert.ToInt32(reader["ObjectID"]);
						p.UserID = userGUID;

						p.IsGroup = Convert.ToBoolean(reader["IsGroup"]);
						p.Read = Convert.ToBoolean(reader["Read"]);
						p.Add = Convert.ToBoolean(reader["Add"]);
						p.Edit = Convert.ToBoolean(reader["Edit"]);
						p.Delete = Convert.ToBoolean(reader["Delete"]);
						p.Retrieve = Convert.ToBoolean(reader["Retrieve"]);
						p.Request = Convert.ToBoolean(reader["Request"]);
						p.Admin = Convert.ToBoolean(reader["Admin"]);

						permissions.Add(p);
					}
				}
			}
			catch (SqlException Excpt)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetUserPermissions:", Excpt));
			}
			finally
			{
				disposeDataItems(cmd, null, null);
			}
			return permissions;
		}
		/// <summary>
		/// Returns only the first row for the user and object pair, with ValidUntil dates when the
		/// result has them. It returns null when there is no row or a SqlException occurs.
		/// </summary>
		public CasPermission GetPermission(string userID, int objectID)
		{
			SqlCommand cmd = SetCommand("PermissionGet");
			cmd.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
			cmd.Parameters["@pUserID"].Value = userID;

			cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
			cmd.Parameters["@pObjectID"].Value = objectID;
			System.Data.Common.DbDataReader dr = null;

			try
			{
				dr = cmd.ExecuteReader();

				if (dr.Read())
				{
					CasPermission p = new CasPermission(Convert.ToInt32(dr["ObjectID"]),
						dr["UserID"].ToString(),
						Convert.ToBoolean(dr["IsGroup"]),
						Convert.ToBoolean(dr["Read"]),
						Convert.ToBoolean(dr["Add"]),
						Convert.ToBoolean(dr["Edit"]),
						Convert.ToBoolean(dr["Delete"]),
						Convert.ToBoolean(dr["Retrieve"]),
						Convert.ToBoolean(dr["Request"]),
						Convert.ToBoolean(dr["Admin"])
					);

					if (HasColumn(dr, "ValidUntilAdd"))
					{
						if (dr["ValidUntilAdd"] != DBNull.Value)
							p.ValidUntilAdd = Convert.ToDateTime(dr["ValidUntilAdd"]);
						if (dr["ValidUntilEdit"] != DBNull.Value)
							p.ValidUntilEdit = Convert.ToDateTime(dr["ValidUntilEdit"]);
						if (dr["ValidUntilDelete"] != DBNull.Value)
							p.ValidUntilDelete = Convert.ToDateTime(dr["ValidUntilDelete"]);
						if (dr["ValidUntilRead"] != DBNull.Value)
							p.ValidUntilRead = Convert.ToDateTime(dr["ValidUntilRead"]);
						if (dr["ValidUntilRetrieve"] != DBNull.Value)
							p.ValidUntilRetrieve = Convert.ToDateTime(dr["ValidUntilRetrieve"]);
						if (dr["ValidUntilRequest"] != DBNull.Value)
							p.ValidUntilRequest = Convert.ToDateTime(dr["ValidUntilRequest"]);
						if (dr["ValidUntilAdmin"] != DBNull.Value)
							p.ValidUntilAdmin = Convert.ToDateTime(dr["ValidUntilAdmin"]);
					}

					return p;
				}
			}
			catch (SqlException Excpt)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				{
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetPermission: ", Excpt));
				}
			}
			finally
			{
				disposeDataItems(cmd, null, null, dr);
			}
			return null;
		}
		/// <summary>
		/// Deletes every permission of the object. The result comes from commandExecuteNonQuery.
		/// </summary>
		public bool DeletePermissions(int objectID)
		{
			SqlCommand cmd = SetCommand("PermissionsDelete");
			cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
			cmd.Parameters["@pObjectID"].Value = objectID;

			return commandExecuteNonQuery(cmd);
		}
		/// <summary>
		/// Deletes the single permission matching both the permission's object ID and its user ID.
		/// </summary>
		public bool DeletePermission(CasPermission permission)
		{
			SqlCommand cmd = SetCommand("PermissionDelete");
			cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
			cmd.Parameters["@pObjectID"].Value = permission.ObjectID;
			cmd.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
			cmd.Parameters["@pUserID"].Value = permission.UserID;
			return commandExecuteNonQuery(cmd);
		}
		/// <summary>
		/// Sends each permission through the same command, changing only the parameter values on
		/// each pass. No ValidUntil dates are sent. intResult is a field and keeps only the count
		/// from the last call, so the result is true only when the last permission affected a row.
		/// An empty collection returns false.
		/// </summary>
		public bool AddPermissions(CasPermissionCollection permissions)
		{
			SqlCommand cmd = SetCommand("PermissionsAdd");
			cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
			cmd.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
			cmd.Parameters.Add("@pIsGroup", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pRead", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pAdd", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pEdit", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pDelete", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pRetrieve", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pRequest", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pAdmin", SqlDbType.Bit, 1);
			intResult = 0;

			for (int i = 0; i < permissions.Count; i++)
			{
				//Agrega los nuevos valores.
				cmd.Parameters["@pObjectID"].Value = permissions[i].ObjectID;
				cmd.Parameters["@pUserID"].Value = permissions[i].UserID;
				cmd.Parameters["@pIsGroup"].Value = permissions[i].IsGroup;
				cmd.Parameters["@pRead"].Value = permissions[i].Read;
				cmd.Parameters["@pAdd"].Value = permissions[i].Add;
				cmd.Parameters["@pEdit"].Value = permissions[i].Edit;
				cmd.Parameters["@pDelete"].Value = permissions[i].Delete;
				cmd.Parameters["@pRetrieve"].Value = permissions[i].Retrieve;
				cmd.Parameters["@pRequest"].Value = permissions[i].Request;
				cmd.Parameters["@pAdmin"].Value = permissions[i].Admin;
				intResult = cmd.ExecuteNonQuery();
			}
			disposeDataItems(cmd, null, null);

			if (intResult > 0)
				return true;

			return false;
		}
		/// <summary>
		/// Writes only the object's HasSecurity and SecurityTFU flags, keyed by ObjectID.
		/// </summary>
		public bool ObjectUpdateSecurityPart(CasObject obj)
		{
			SqlCommand cmd = SetCommand("ObjectUpdateSecurityPart");
			cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
			cmd.Parameters.Add("@pHasSecurity", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pSecurityTFU", SqlDbType.Bit, 1);
			cmd.Parameters["@pObjectID"].Value = obj.ObjectID;
			cmd.Parameters["@pHasSecurity"].Value = obj.HasSecurity;
			cmd.Parameters["@pSecurityTFU"].Value = obj.SecurityTFU;

			return commandExecuteNonQuery(cmd);
		}

		/// <summary>
		/// Adds one permission, including its seven ValidUntil dates.
		/// </summary>
		public bool AddPermission(CasPermission permission)
		{
			SqlCommand cmd = SetCommand("PermissionsAdd");
			cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
			cmd.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
			cmd.Parameters.Add("@pIsGroup", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pRead", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pAdd", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pEdit", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pDelete", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pRetrieve", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pRequest", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pAdmin", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pValidUntilAdd", SqlDbType.DateTime);
			cmd.Parameters.Add("@pValidUntilEdit", SqlDbType.DateTime);
			cmd.Parameters.Add("@pValidUntilDelete", SqlDbType.DateTime);
			cmd.Parameters.Add("@pValidUntilRead", SqlDbType.DateTime);
			cmd.Parameters.Add("@pValidUntilRetrieve", SqlDbType.DateTime);
			cmd.Parameters.Add("@pValidUntilRequest", SqlDbType.DateTime);
			cmd.Parameters.Add("@pValidUntilAdmin", SqlDbType.DateTime);
			
			cmd.Parameters["@pObjectID"].Value = permission.ObjectID;
			cmd.Parameters["@pUserID"].Value = permission.UserID;
			cmd.Parameters["@pIsGroup"].Value = permission.IsGroup;
			cmd.Parameters["@pRead"].Value = permission.Read;
			cmd.Parameters["@pAdd"].Value = permission.Add;
			cmd.Parameters["@pEdit"].Value = permission.Edit;
			cmd.Parameters["@pDelete"].Value = permission.Delete;
			cmd.Parameters["@pRetrieve"].Value = permission.Retrieve;
			cmd.Parameters["@pRequest"].Value = permission.Request;
			cmd.Parameters["@pAdmin"].Value = permission.Admin;
			
			// Every date starts as NULL. It is replaced only when its Enable flag is set and the
			// date isn't DateTime.MinValue. Example: EnableValidUntilEdit true with an unset date
			// still sends NULL.
			cmd.Parameters["@pValidUntilAdd"].Value = DBNull.Value;
			cmd.Parameters["@pValidUntilEdit"].Value = DBNull.Value;
			cmd.Parameters["@pValidUntilDelete"].Value = DBNull.Value;
			cmd.Parameters["@pValidUntilRetrieve"].Value = DBNull.Value;
			cmd.Parameters["@pValidUntilRequest"].Value = DBNull.Value;
			cmd.Parameters["@pValidUntilRead"].Value = DBNull.Value;
			cmd.Parameters["@pValidUntilAdmin"].Value = DBNull.Value;

			if (permission.EnableValidUntilAdd && permission.ValidUntilAdd != DateTime.MinValue)
				cmd.Parameters["@pValidUntilAdd"].Value = permission.ValidUntilAdd;
			if (permission.EnableValidUntilEdit && permission.ValidUntilEdit != DateTime.MinValue)
				cmd.Parameters["@pValidUntilEdit"].Value = permission.ValidUntilEdit;
			if (permission.EnableValidUntilDelete && permission.ValidUntilDelete != DateTime.MinValue)
				cmd.Parameters["@pValidUntilDelete"].Value = permission.ValidUntilDelete;
			if (permission.EnableValidUntilRead && permission.ValidUntilRead != DateTime.MinValue)
				cmd.Parameters["@pValidUntilRead"].Value = permission.ValidUntilRead;
			if (permission.EnableValidUntilRetrieve && permission.ValidUntilRetrieve != DateTime.MinValue)
				cmd.Parameters["@pValidUntilRetrieve"].Value = permission.ValidUntilRetrieve;
			if (permission.EnableValidUntilRequest && permission.ValidUntilRequest != DateTime.MinValue)
				cmd.Parameters["@pValidUntilRequest"].Value = permission.ValidUntilRequest;
			if (permission.EnableValidUntilAdmin && permission.ValidUntilAdmin != DateTime.MinValue)
				cmd.Parameters["@pValidUntilAdmin"].Value = permission.ValidUntilAdmin;

			return commandExecuteNonQuery(cmd);
		}

		/// <summary>
		/// Updates the permission for the object and user pair. It sends only the eight flags, not
		/// the ValidUntil dates.
		/// </summary>
		public bool UpdatePermission(CasPermission permission)
		{
			SqlCommand cmd = SetCommand("PermissionUpdate");
			cmd.Parameters.Add("@pObjectID", SqlDbType.Int);
			cmd.Parameters.Add("@pUserID", SqlDbType.VarChar, 40);
			cmd.Parameters.Add("@pIsGroup", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pRead", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pAdd", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pEdit", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pDelete", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pRetrieve", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pRequest", SqlDbType.Bit, 1);
			cmd.Parameters.Add("@pAdmin", SqlDbType.Bit, 1);

			cmd.Parameters["@pObjectID"].Value = permission.ObjectID;
			cmd.Parameters["@pUserID"].Value = permission.UserID;
			cmd.Parameters["@pIsGroup"].Value = permission.IsGroup;
			cmd.Parameters["@pRead"].Value = permission.Read;
			cmd.Parameters["@pAdd"].Value = permission.Add;
			cmd.Parameters["@pEdit"].Value = permission.Edit;
			cmd.Parameters["@pDelete"].Value = permission.Delete;
			cmd.Parameters["@pRetrieve"].Value = permission.Retrieve;
			cmd.Parameters["@pRequest"].Value = permission.Request;
			cmd.Parameters["@pAdmin"].Value = permission.Admin;

			return commandExecuteNonQuery(cmd);
		}

		#endregion

		#region Library Data

		/// <summary>
		/// Returns the single scalar from ObjectGetChildCount. Convert.ToInt32 turns a null scalar
		/// into 0, and a SqlException also leaves 0.
		/// </summary>
		public int ObjectGetChildCount(int objectID)
		{
			SqlCommand cmd = SetCommand("ObjectGetChildCount");
			cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
			cmd.Parameters["@pObjectID"].Value = objectID;
			int intChildCount = 0;
			try
			{
				intChildCount = Convert.ToInt32(cmd.ExecuteScalar());
			}
			catch (SqlException Excpt)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
					ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildCount: ", Excpt));
			}
			finally
			{
				disposeDataItems(cmd, null, null);
			}
			return intChildCount;

		}

		/// <summary>
		/// Like ObjectGetChildCount but filtered by asset type, which is sent as the enum's integer
		/// value. It reports a SqlException and returns 0.
		/// </summary>
		public int ObjectGetChildCountByAssetType(int objectID, CasObjectType assetType)
		{
			SqlCommand cmd = SetCommand("ObjectGetChildsCountByAssetType");
			cmd.Parameters.Add("@pObjectID", SqlDbType.Int, 4);
			cmd.Parameters.Add("@pAssetType", SqlDbType.Int);
			cmd.Parameters["@pObjectID"].Value = objectID;
			cmd.Parameters["@pAssetType"].Value = (int)assetType;
			int intChildCount = 0;
			try
			{
				intChildCount = Convert.ToInt32(cmd.ExecuteScalar());
			}
			catch (SqlException Excpt)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("ObjectGetChildsCountByAssetType: ", Excpt));
			}
			finally
			{
				disposeDataItems(cmd, null, null);
			}
			return intChildCount;
		}


		#endregion

		#endregion
	}
}

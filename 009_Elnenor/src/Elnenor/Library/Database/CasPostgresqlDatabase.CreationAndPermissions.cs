/*
 * Creates a PostgreSQL database for the CAS project and runs its creation script, runs auxiliary
 * SQL script files against a connection supplied by the caller, and reads and writes per-object
 * permissions for users and groups. CreateSqlDatabase issues CREATE DATABASE over a connection to
 * the postgres database. It then stores a connection string for the new database in
 * ConnectionString and runs the whole script file as one command. Each script helper reads a named
 * .sql file from a directory, substitutes placeholders by plain text replacement and executes the
 * result on the connection it is given. The permission methods build commands through SetCommand
 * and bind typed parameters. They map reader rows to CasPermission objects, or turn a scalar
 * result above zero into true. Database errors are mostly reported through the
 * IApplicationInformer service instead of being thrown.
 */
using System.Collections;
using System.Windows.Forms;
using System;
using System.IO;
using System.Management;
using Elnenor.MAM.Services;
using Elnenor.Library.Enums;
using Npgsql;
using NpgsqlTypes;
using System.Data;
using System.Data.Common;

namespace Elnenor.Library.Database
{
	/// <summary>
	/// Класс для работы с базой данных CAS на PostgreSQL.
	/// </summary>
	public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable
	{
		/// <summary>
		/// Создать базу данных.
		/// </summary>
		/// <param name="mode">Режим авторизации.</param>
		/// <param name="databaseName">Имя базы данных.</param>
		/// <param name="serverName">Имя серверной машины.</param>
		/// <param name="userName">Имя пользователя.</param>
		/// <param name="password">Пароль пользователя.</param>
		/// <param name="scriptPath">Путь к файлу со скриптом создании базы данных.</param>
		/// <returns>0 - успешное создание базы данных, 1 - существует база данных с таким именем, -1 - системная ошибка.</returns>
		public int CreateSqlDatabase(AuthenticationMode mode, string databaseName, string serverName, string userName, string password, string scriptPath, MtsProgressArg progressArg)
		{
			NpgsqlConnection connect = null;
			NpgsqlConnection connect1 = null;

			// The target database does not exist yet, so CREATE DATABASE runs over a connection to
			// the server's postgres database. The same server, credentials and authentication mode
			// are reused later to build the connection string for the new database.
			string connStrMaster = CreateConnectionString(serverName, "postgres", userName, password, mode);

			// создание соединения на выполнение команды создания базы данных
			connect = new NpgsqlConnection(connStrMaster);

			// The name is lowercased, any embedded double quote is doubled, and the result is
			// wrapped in double quotes so it is sent as one quoted identifier. For example, My"Db
			// becomes "my""db". Lowercasing keeps it matching the lowercased name used in the
			// second connection string below.
			string quotedDatabaseName = "\"" + (databaseName ?? string.Empty).ToLowerInvariant().Replace("\"", "\"\"") + "\"";

			// This command object is reused for the script later; its Connection and CommandText
			// are replaced before it runs again.
			NpgsqlCommand scomm =
				new NpgsqlCommand("CREATE DATABASE " + quotedDatabaseName, connect);

			try
			{
				// An unreachable server or a rejected login is reported through the informer, if
				// one is registered, and yields -1 before anything is created.
				connect.Open();
			}
			catch (Exception ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				{
					ServiceLocator.GetService<IApplicationInformer>().
									ExceptionMessage(this, new MtsExceptionArg(ex));
				}
				return -1;
			}

			try
			{
				// Any exception thrown by CREATE DATABASE maps to 1, the code the summary gives
				// for an existing database. The finally block closes the maintenance connection on
				// both paths.
				scomm.ExecuteNonQuery();
			}
			catch
			{
				return 1;
			}
			finally
			{
				if (connect.State != ConnectionState.Closed)
				{
					connect.Close();
				}
			}

			// выполняем скрипт
			try
			{
				// The whole script file is read as one string and becomes the only entry in
				// commands. The loop below therefore runs at most one batch, and the progress
				// maximum is 1.
				StreamReader sr = new StreamReader(scriptPath);
				string batch = sr.ReadToEnd();

				ArrayList commands = new ArrayList();

				commands.Add(batch);

				// Assigning ConnectionString repoints the instance's connection string at the new
				// database. It stays set once this line is reached, even if the script fails
				// afterwards.
				ConnectionString = CreateConnectionString(serverName,
													databaseName.ToLowerInvariant(),
													userName,
													password,
													mode);

				// создание соединения на выполнение скрипта создания базы данных
				connect1 = new NpgsqlConnection(ConnectionString);
				// The command built for CREATE DATABASE is moved to the new database's connection;
				// its text is replaced in the loop before it executes.
				scomm.Connection = connect1;

				try
				{
					// By this point the database already exists, so a -1 from this handler leaves
					// the new database on the server without the script applied.
					connect1.Open();
				}
				catch (Exception ex)
				{
					if (ServiceLocator.GetService<IApplicationInformer>() != null)
					{
						ServiceLocator.GetService<IApplicationInformer>().
										ExceptionMessage(this, new MtsExceptionArg(ex));
					}
					return -1;
				}

				// MaxValue is set before the loop so the progress display knows the total, which
				// here is the single script entry.
				progressArg.MaxValue = commands.Count;

				try
				{
					// необходимо убедиться, что соединение закрыто.
					if (scomm.Connection.State != ConnectionState.Closed)
					{
						scomm.Connection.Close();
					}
					// If closing or reopening fails, the error is reported together with the
					// current command text, which is still the CREATE DATABASE statement.
					// Execution then continues into the loop rather than returning.
					scomm.Connection.Open();
				}
				catch (Exception ex)
				{
					if (ServiceLocator.GetService<IApplicationInformer>() != null)
					{
						ServiceLocator.GetService<IApplicationInformer>().
										ExceptionMessage(this, new MtsExceptionArg(scomm.CommandText, ex));
					}
				}

				// Gives the script batch up to 300 seconds to run on the server.
				scomm.CommandTimeout = 300;

				for (int i = 0; i < commands.Count; i++)
				{
					// Empty entries, such as the text of an empty script file, are skipped and do
					// not advance the progress.
					if (!commands[i].ToString().Equals(""))
					{
						scomm.CommandText = commands[i].ToString();

						// A failing script is reported and the method returns -1.
						try
						{
							scomm.ExecuteNonQuery();
						}
						catch (Exception ex)
						{
							if (ServiceLocator.GetService<IApplicationInformer>() != null)
							{
								ServiceLocator.GetService<IApplicationInformer>().
												ExceptionMessage(this, new MtsExceptionArg(scomm.CommandText, ex));
							}
							return -1;
						}

						// Progress advances by one for each executed batch, matching the MaxValue
						// taken from commands.Count.
						progressArg.Progress(1);
					}
				}
			}
			catch (Exception ex)
			{
				// Anything thrown outside the inner handlers is reported and returns -1. This
				// includes a missing or unreadable script file, or a null databaseName reaching
				// ToLowerInvariant.
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				{
					ServiceLocator.GetService<IApplicationInformer>().
									ExceptionMessage(this, new MtsExceptionArg(ex));
				}
				return -1;
			}

			// 0 is returned only after the database was created and every non-empty batch ran
			// without an exception.
			return 0;
		}

		public void executeFullTextAutoTrack(NpgsqlConnection connection, string databaseName, string directoryName)
		{
			// Runs FullTextAutoTrack.sql from directoryName as one command on the caller's
			// connection, which must already be open. databaseName is only checked for emptiness
			// and is not substituted into the script; an empty name is logged and nothing runs.
			// Read or execution errors are reported with the SQL text, which is still null if the
			// file could not be read.
			if (connection == null)
				throw new ArgumentNullException("connection");

			if (string.IsNullOrEmpty(databaseName))
			{
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("FullTextScheduleScript: databaseName cannot be empty");
				return;
			}

			string sql = null;
			try
			{
				sql = File.ReadAllText(Path.Combine(directoryName, "FullTextAutoTrack.sql"));

				using (var command = connection.CreateCommand())
				{
					command.CommandText = sql;
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("executeFullTextAutoTrack:" + sql, ex));
			}
		}

		public void executeDisableFullTextScheduleScript(NpgsqlConnection connection, string databaseName, string directoryName)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			if (string.IsNullOrEmpty(databaseName))
			{
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("FullTextScheduleScript: databaseName cannot be empty");
				return;
			}

			string sql = null;
			// DisableFulltextSchedule.sql has every literal {0} replaced with a text built from
			// databaseName; for casdb it becomes Start Incremental Population on casdb. This is a
			// plain string replacement, not String.Format, so any other braces in the file are
			// left untouched.
			string scrInc = "Start Incremental Population on " + databaseName;
			try
			{
				sql = File.ReadAllText(Path.Combine(directoryName, "DisableFulltextSchedule.sql"));
				sql = sql.Replace("{0}", scrInc);

				using (var command = connection.CreateCommand())
				{
					command.CommandText = sql;
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("executeDisableFullTextScheduleScript:" + sql, ex));
			}
		}


		public void executeFullTextScheduleScript(NpgsqlConnection connection, string databaseName, string userName, string directoryName)
		{
			// Both databaseName and userName must be non-empty, otherwise the call is only logged.
			// They replace {$DATABASENAME} and {$USERNAME} exactly as given, so any quoting they
			// need has to come from the script text around the placeholders.
			if (connection == null)
				throw new ArgumentNullException("connection");

			if (string.IsNullOrEmpty(databaseName) || string.IsNullOrEmpty(userName))
			{
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("FullTextScheduleScript: databaseName or username cannot be empty");
				return;
			}

			string sql = null;
			try
			{ 
				sql = File.ReadAllText(Path.Combine(directoryName, "FulltextSchedule.sql"));
				sql = sql.Replace("{$DATABASENAME}", databaseName);
				sql = sql.Replace("{$USERNAME}", userName);


				using (var command = connection.CreateCommand())
				{
					command.CommandText = sql;
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("FullTextSchedule:" + sql, ex));
			}
		}

		public void executeWordIndexScheduleScript(NpgsqlConnection connection, string databaseName, string userName, string directoryName)
		{
			// Works like the full-text schedule script, but additionally fills {$STARTTIME} with a
			// value derived from the local clock.
			if (connection == null)
				throw new ArgumentNullException("connection");

			if (string.IsNullOrEmpty(databaseName) || string.IsNullOrEmpty(userName))
			{
				ServiceLocator.GetService<IApplicationInformer>().WriteLog("WordIndexScheduleScript: databaseName or username cannot be empty");
				return;
			}

			string sql = null;
			try
			{
				DateTime NowDate = GetServerDateTime();
				// Builds a six-character text from the last digit of the current local second. At
				// 14:05:37 the seconds are 37, 37 % 10 = 7, giving 000700. The value therefore
				// ranges from 000000 to 000900 in steps of 100.
				string random = "000" + (DateTime.Now.TimeOfDay.Seconds % 10).ToString() + "00";
				sql = File.ReadAllText(Path.Combine(directoryName, "AutoCompleteSchedule.sql"));
				sql = sql.Replace("{$DATABASENAME}", databaseName);
				sql = sql.Replace("{$USERNAME}", userName);
				sql = sql.Replace("{$STARTTIME}", random);

				using (var command = connection.CreateCommand())
				{
					command.CommandText = sql;
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("AutoCompleteSchedule:" + sql, ex));
			}
		}

		public void executeSplitStringFunction(NpgsqlConnection connection, string directoryName)
		{
			// Installs SplitStringFunction.sql without any substitution; unlike the other helpers,
			// it has no database or user name to check.
			if (connection == null)
				throw new ArgumentNullException("connection");

			string sql = null;
			try
			{
				sql = File.ReadAllText(Path.Combine(directoryName, "SplitStringFunction.sql"));

				using (var command = connection.CreateCommand())
				{
					command.CommandText = sql;
					command.ExecuteNonQuery();
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("SplitStringFunction:" + sql, ex));
			}
		}


		/// <summary>
		/// Получить права на указанный объект.
		/// </summary>
		/// <remarks>Вызов после TreeView.GetDBObjectTreeViewPart</remarks>
		public void GetPermissions(CasObject obj)
		{
			// Reloads the permission rows returned by permissionsget for obj.ObjectID into
			// obj.Security.Permissions.
			NpgsqlCommand command = SetCommand("permissionsget");

			command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
			command.Parameters["p_pobjectid"].Value = obj.ObjectID;

			DbDataReader dataReader = null;

			try
			{
				dataReader = command.ExecuteReader(CommandBehavior.Default);

				// The security holder is prepared before rows are read. A missing CasSecurity is
				// created for obj, and a missing collection is created on an existing security. An
				// existing collection is cleared, so repeated calls do not accumulate duplicates.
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

				while (dataReader.Read())
				{
					CasPermission permission = new CasPermission();
					permission.ObjectID = obj.ObjectID;
					permission.UserID = dataReader["UserID"].ToString();
					permission.IsGroup = Convert.ToBoolean(dataReader["IsGroup"]);
					permission.Read = Convert.ToBoolean(dataReader["Read"]);
					permission.Add = Convert.ToBoolean(dataReader["Add"]);
					permission.Edit = Convert.ToBoolean(dataReader["Edit"]);
					permission.Delete = Convert.ToBoolean(dataReader["Delete"]);
					permission.Retrieve = Convert.ToBoolean(dataReader["Retrieve"]);
					permission.Request = Convert.ToBoolean(dataReader["Request"]);
					permission.Admin = Convert.ToBoolean(dataReader["Admin"]);
					// The expiry columns are optional in the result, and only the presence of
					// ValidUntilAdd is tested. When it exists, the other six columns are read as
					// well. A DBNull in any of them leaves that property unassigned.
					if (HasColumn(dataReader, "ValidUntilAdd"))
					{
						if (dataReader["ValidUntilAdd"] != DBNull.Value)
							permission.ValidUntilAdd = Convert.ToDateTime(dataReader["ValidUntilAdd"]);
						if (dataReader["ValidUntilEdit"] != DBNull.Value)
							permission.ValidUntilEdit = Convert.ToDateTime(dataReader["ValidUntilEdit"]);
						if (dataReader["ValidUntilDelete"] != DBNull.Value)
							permission.ValidUntilDelete = Convert.ToDateTime(dataReader["ValidUntilDelete"]);
						if (dataReader["ValidUntilRead"] != DBNull.Value)
							permission.ValidUntilRead = Convert.ToDateTime(dataReader["ValidUntilRead"]);
						if (dataReader["ValidUntilRetrieve"] != DBNull.Value)
							permission.ValidUntilRetrieve = Convert.ToDateTime(dataReader["ValidUntilRetrieve"]);
						if (dataReader["ValidUntilRequest"] != DBNull.Value)
							permission.ValidUntilRequest = Convert.ToDateTime(dataReader["ValidUntilRequest"]);
						if (dataReader["ValidUntilAdmin"] != DBNull.Value)
							permission.ValidUntilAdmin = Convert.ToDateTime(dataReader["ValidUntilAdmin"]);
					}
					obj.Security.Permissions.Add(permission);
					// IsAdded is assigned after Add, so rows loaded from the database end with the
					// flag false, whatever Add does to it.
					permission.IsAdded = false;
				}

				// OwnerObject is filled only when unset, so an owner that is already assigned is
				// kept.
				if (obj.Security.OwnerObject == null)
				{
					obj.Security.OwnerObject = obj;
				}
			}
			catch (NpgsqlException ex)
			{
				//отправка сообщения об ошибке. Пришлось так через ServiceLocator, т.к. таким образом
				//мы разрываем цепочку вызванных функций. Иначе любая ошибка из БД приводит к падению всей утилиты
				//MAMAdmin.
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				{
					ServiceLocator.GetService<IApplicationInformer>().
									ExceptionMessage(this, new MtsExceptionArg("GetPermissions: ", ex));
				}
			}
			finally
			{
				// Only NpgsqlException is caught. A conversion error from a row propagates to the
				// caller, leaving the rows read so far in the collection. The command and the
				// reader are released here on every path.
				disposeDataItems(command, null, null, dataReader);
			}
		}

		/// <summary>
		/// Compares each field name of the current result with columnName case-insensitively under
		/// the invariant culture, so validuntiladd matches ValidUntilAdd. A result with no fields
		/// gives false.
		/// </summary>
		private bool HasColumn(IDataRecord dr, string columnName)
		{
			for (int i = 0; i < dr.FieldCount; i++)
			{
				if (dr.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Return all user's permissinons, if exists.
		/// </summary>
		public CasPermissionCollection GetUserPermissions(string userGUID)
		{
			// Lists every permission row for userGUID across all objects. UserID is taken from the
			// argument rather than from the row, and no ValidUntil columns are read.
			NpgsqlCommand command = SetCommand("permissionsgetuser");
			command.Parameters.Add("p_puserguid", NpgsqlDbType.Varchar);
			command.Parameters["p_puserguid"].Value = userGUID;
			CasPermissionCollection permissions = new CasPermissionCollection();

			try
			{
				// The using block closes the reader, so disposeDataItems below receives only the
				// command.
				using (NpgsqlDataReader dataReader = command.ExecuteReader(CommandBehavior.Default))
				{
					while (dataReader.Read())
					{
						CasPermission permission = new CasPermission();
						permission.ObjectID = Convert.ToInt32(dataReader["ObjectID"]);
						permission.UserID = userGUID;
						permission.IsGroup = Convert.ToBoolean(dataReader["IsGroup"]);
						permission.Read = Convert.ToBoolean(dataReader["Read"]);
						permission.Add = Convert.ToBoolean(dataReader["Add"]);
						permission.Edit = Convert.ToBoolean(dataReader["Edit"]);
						permission.Delete = Convert.ToBoolean(dataReader["Delete"]);
						permission.Retrieve = Convert.ToBoolean(dataReader["Retrieve"]);
						permission.Request = Convert.ToBoolean(dataReader["Request"]);
						permission.Admin = Convert.ToBoolean(dataReader["Admin"]);
						permissions.Add(permission);
					}
				}
			}
			catch (NpgsqlException ex)
			{
				// On a database error the collection is still returned, holding whatever rows were
				// mapped before the error, possibly none.
				ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg("GetUserPermissions:", ex));
			}
			finally
			{
				disposeDataItems(command);
			}
			return permissions;
		}


		/// <summary>
		/// Получить права на указанный объект указанному пользователю.
		/// </summary>
		public CasPermission GetPermission(string userID, int objectID)
		{
			// Returns the permission of one user or group on one object. Only the first row is
			// read. The result is null when no row matches or when an NpgsqlException occurs.
			NpgsqlCommand command = SetCommand("permissionget");

			command.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
			command.Parameters["p_puserid"].Value = userID;
			command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
			command.Parameters["p_pobjectid"].Value = objectID;

			DbDataReader dataReader = null;
			try
			{
				nullsToDBNull(command);
				dataReader = command.ExecuteReader(CommandBehavior.Default);
				if (dataReader.Read())
				{
					CasPermission permission = new CasPermission(
						Convert.ToInt32(dataReader["ObjectID"]),
						dataReader["UserID"].ToString(),
						Convert.ToBoolean(dataReader["IsGroup"]),
						Convert.ToBoolean(dataReader["Read"]),
						Convert.ToBoolean(dataReader["Add"]),
						Convert.ToBoolean(dataReader["Edit"]),
						Convert.ToBoolean(dataReader["Delete"]),
						Convert.ToBoolean(dataReader["Retrieve"]),
						Convert.ToBoolean(dataReader["Request"]),
						Convert.ToBoolean(dataReader["Admin"]));

					// Uses the same optional-column handling as GetPermissions: the seven
					// ValidUntil values are read only when ValidUntilAdd is present in the result.
					if (HasColumn(dataReader, "ValidUntilAdd"))
					{
						if (dataReader["ValidUntilAdd"] != DBNull.Value)
							permission.ValidUntilAdd = Convert.ToDateTime(dataReader["ValidUntilAdd"]);
						if (dataReader["ValidUntilEdit"] != DBNull.Value)
							permission.ValidUntilEdit = Convert.ToDateTime(dataReader["ValidUntilEdit"]);
						if (dataReader["ValidUntilDelete"] != DBNull.Value)
							permission.ValidUntilDelete = Convert.ToDateTime(dataReader["ValidUntilDelete"]);
						if (dataReader["ValidUntilRead"] != DBNull.Value)
							permission.ValidUntilRead = Convert.ToDateTime(dataReader["ValidUntilRead"]);
						if (dataReader["ValidUntilRetrieve"] != DBNull.Value)
							permission.ValidUntilRetrieve = Convert.ToDateTime(dataReader["ValidUntilRetrieve"]);
						if (dataReader["ValidUntilRequest"] != DBNull.Value)
							permission.ValidUntilRequest = Convert.ToDateTime(dataReader["ValidUntilRequest"]);
						if (dataReader["ValidUntilAdmin"] != DBNull.Value)
							permission.ValidUntilAdmin = Convert.ToDateTime(dataReader["ValidUntilAdmin"]);
					}

					// Returning from inside try still runs the finally block, so the reader and
					// command are disposed before the caller receives the object.
					return permission;
				}
			}
			catch (NpgsqlException ex)
			{
				if (ServiceLocator.GetService<IApplicationInformer>() != null)
				{
					ServiceLocator.GetService<IApplicationInformer>().
						ExceptionMessage(this, new MtsExceptionArg("GetPermission: ", ex));
				}
			}
			finally
			{
				disposeDataItems(command, null, null, dataReader);

			}
			return null;
		}


		/// <summary>
		/// Удалить права на указанный объект для всех пользователей.
		/// </summary>
		/// <returns><true/> - права удалены, во-вторых - в базе нет прав.</returns>
		public bool DeletePermissions(int objectID)
		{
			// True when the scalar returned for this object is above zero, false for zero or a
			// negative value.
			NpgsqlCommand command = SetCommand("permissionsdelete");
			command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
			command.Parameters["p_pobjectid"].Value = objectID;

			return commandExecuteIntScalar(command) > 0;
		}

		/// <summary>
		/// Удалить права для указанного пользователя или группы.
		/// </summary>
		/// <param name="permission">Объект с правами на объект для пользователя.</param>
		/// <returns>True - удачное удаление.</returns>
		public bool DeletePermission(CasPermission permission)
		{
			// Identifies the row by object ID together with the user or group ID, which is bound
			// as a varchar of length 40.
			NpgsqlCommand command = SetCommand("permissiondelete");
			command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
			command.Parameters["p_pobjectid"].Value = permission.ObjectID;
			command.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
			command.Parameters["p_puserid"].Value = permission.UserID;

			return commandExecuteIntScalar(command) > 0;
		}

		/// <summary>
		/// Добавить для указанного объекта для всех пользователей.
		/// </summary>
		/// <param name="permissions">Коллекция прав доступа на указанный объект</param>
		public bool AddPermissions(CasPermissionCollection permissions)
		{
			// Parameters are created once and only their values change per item, so the same
			// command runs once per permission, in collection order. No expiry dates are sent
			// here, unlike in AddPermission.
			NpgsqlCommand command = SetCommand("permissionsadd");
			command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
			command.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
			command.Parameters.Add("p_pisgroup", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pread", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_padd", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pedit", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pdelete", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pretrieve", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_prequest", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_padmin", NpgsqlDbType.Boolean, 1);

			// intResult is instance state shared with the rest of the class. Resetting it makes an
			// empty collection return false. Each iteration overwrites it, so only the last item's
			// scalar decides the result; three items returning 1, 1 and 0 give false.
			intResult = 0;

			for (int i = 0; i < permissions.Count; i++)
			{
				command.Parameters["p_pobjectid"].Value = permissions[i].ObjectID;
				command.Parameters["p_puserid"].Value = permissions[i].UserID;
				command.Parameters["p_pisgroup"].Value = permissions[i].IsGroup;
				command.Parameters["p_pread"].Value = permissions[i].Read;
				command.Parameters["p_padd"].Value = permissions[i].Add;
				command.Parameters["p_pedit"].Value = permissions[i].Edit;
				command.Parameters["p_pdelete"].Value = permissions[i].Delete;
				command.Parameters["p_pretrieve"].Value = permissions[i].Retrieve;
				command.Parameters["p_prequest"].Value = permissions[i].Request;
				command.Parameters["p_padmin"].Value = permissions[i].Admin;


				intResult = commandExecuteIntScalar(command);
			}

			disposeDataItems(command);

			if (intResult > 0) return true;

			return false;
		}

		/// <summary>
		/// Обновить целостность целостность объекта части безопасности.
		/// </summary>
		/// <param name="obj">SqlObject.</param>
		public bool ObjectUpdateSecurityPart(CasObject obj)
		{
			// Writes HasSecurity and SecurityTFU for obj.ObjectID; the result is true when the
			// scalar is above zero.
			NpgsqlCommand command = SetCommand("objectupdatesecuritypart");
			command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
			command.Parameters.Add("p_phassecurity", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_psecuritytfu", NpgsqlDbType.Boolean, 1);

			command.Parameters["p_pobjectid"].Value = obj.ObjectID;
			command.Parameters["p_phassecurity"].Value = obj.HasSecurity;
			command.Parameters["p_psecuritytfu"].Value = obj.SecurityTFU;

			return commandExecuteIntScalar(command) > 0;
		}


		/// <summary>
		/// Добавить в базу данных информацию о правах на объект для одного пользователя.
		/// </summary>
		/// <param name="permission">Права на объект.</param>
		public bool AddPermission(CasPermission permission)
		{
			// Uses the same permissionsadd command as AddPermissions, but also binds seven expiry
			// timestamps.
			NpgsqlCommand command = SetCommand("permissionsadd");
			command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
			command.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
			command.Parameters.Add("p_pisgroup", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pread", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_padd", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pedit", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pdelete", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pretrieve", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_prequest", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_padmin", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pvaliduntiladd", NpgsqlDbType.Timestamp);
			command.Parameters.Add("p_pvaliduntiledit", NpgsqlDbType.Timestamp);
			command.Parameters.Add("p_pvaliduntildelete", NpgsqlDbType.Timestamp);
			command.Parameters.Add("p_pvaliduntilread", NpgsqlDbType.Timestamp);
			command.Parameters.Add("p_pvaliduntilretrieve", NpgsqlDbType.Timestamp);
			command.Parameters.Add("p_pvaliduntilrequest", NpgsqlDbType.Timestamp);
			command.Parameters.Add("p_pvaliduntiladmin", NpgsqlDbType.Timestamp);

			command.Parameters["p_pobjectid"].Value = permission.ObjectID;
			command.Parameters["p_puserid"].Value = permission.UserID;
			command.Parameters["p_pisgroup"].Value = permission.IsGroup;
			command.Parameters["p_pread"].Value = permission.Read;
			command.Parameters["p_padd"].Value = permission.Add;
			command.Parameters["p_pedit"].Value = permission.Edit;
			command.Parameters["p_pdelete"].Value = permission.Delete;
			command.Parameters["p_pretrieve"].Value = permission.Retrieve;
			command.Parameters["p_prequest"].Value = permission.Request;
			command.Parameters["p_padmin"].Value = permission.Admin;
			// Every expiry defaults to DBNull, so the database receives no date unless the checks
			// below supply one.
			command.Parameters["p_pvaliduntiladd"].Value = DBNull.Value;
			command.Parameters["p_pvaliduntiledit"].Value = DBNull.Value;
			command.Parameters["p_pvaliduntildelete"].Value = DBNull.Value;
			command.Parameters["p_pvaliduntilretrieve"].Value = DBNull.Value;
			command.Parameters["p_pvaliduntilrequest"].Value = DBNull.Value;
			command.Parameters["p_pvaliduntilread"].Value = DBNull.Value;
			command.Parameters["p_pvaliduntiladmin"].Value = DBNull.Value;

			// A date is sent only when its Enable flag is true and the date is not
			// DateTime.MinValue. For example, EnableValidUntilEdit set to true with ValidUntilEdit
			// left at MinValue still sends DBNull.
			if (permission.EnableValidUntilAdd && permission.ValidUntilAdd != DateTime.MinValue)
				command.Parameters["p_pvaliduntiladd"].Value = permission.ValidUntilAdd;
			if (permission.EnableValidUntilEdit && permission.ValidUntilEdit != DateTime.MinValue)
				command.Parameters["p_pvaliduntiledit"].Value = permission.ValidUntilEdit;
			if (permission.EnableValidUntilDelete && permission.ValidUntilDelete != DateTime.MinValue)
				command.Parameters["p_pvaliduntildelete"].Value = permission.ValidUntilDelete;
			if (permission.EnableValidUntilRead && permission.ValidUntilRead != DateTime.MinValue)
				command.Parameters["p_pvaliduntilread"].Value = permission.ValidUntilRead;
			if (permission.EnableValidUntilRetrieve && permission.ValidUntilRetrieve != DateTime.MinValue)
				command.Parameters["p_pvaliduntilretrieve"].Value = permission.ValidUntilRetrieve;
			if (permission.EnableValidUntilRequest && permission.ValidUntilRequest != DateTime.MinValue)
				command.Parameters["p_pvaliduntilrequest"].Value = permission.ValidUntilRequest;
			if (permission.EnableValidUntilAdmin && permission.ValidUntilAdmin != DateTime.MinValue)
				command.Parameters["p_pvaliduntiladmin"].Value = permission.ValidUntilAdmin;

			return commandExecuteIntScalar(command) > 0;
		}
		/// <summary>
		/// Обновить информацию о правах на объект для одного пользователя.
		/// </summary>
		/// <param name="permission">Права на объект.</param>
		public bool UpdatePermission(CasPermission permission)
		{
			// Only the object ID, the user ID and the seven flags are bound, so the ValidUntil
			// values on permission are not passed to permissionupdate. The result is true when the
			// scalar is above zero.
			NpgsqlCommand command = SetCommand("permissionupdate");
			command.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
			command.Parameters.Add("p_puserid", NpgsqlDbType.Varchar, 40);
			command.Parameters.Add("p_pisgroup", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pread", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_padd", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pedit", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pdelete", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_pretrieve", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_prequest", NpgsqlDbType.Boolean, 1);
			command.Parameters.Add("p_padmin", NpgsqlDbType.Boolean, 1);

			command.Parameters["p_pobjectid"].Value = permission.ObjectID;
			command.Parameters["p_puserid"].Value = permission.UserID;
			command.Parameters["p_pisgroup"].Value = permission.IsGroup;
			command.Parameters["p_pread"].Value = permission.Read;
			command.Parameters["p_padd"].Value = permission.Add;
			command.Parameters["p_pedit"].Value = permission.Edit;
			command.Parameters["p_pdelete"].Value = permission.Delete;
			command.Parameters["p_pretrieve"].Value = permission.Retrieve;
			command.Parameters["p_prequest"].Value = permission.Request;
			command.Parameters["p_padmin"].Value = permission.Admin;

			return commandExecuteIntScalar(command) > 0;
		}
	}
}

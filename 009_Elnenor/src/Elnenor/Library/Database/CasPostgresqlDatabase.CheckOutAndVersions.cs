/*
 * Maps project operations onto PostgreSQL stored functions: adding and deleting images,
 * check-in/out locks and checkout records, protection flags and file signatures, and creating,
 * listing, restoring and counting versions. Most methods follow one pattern: build a command with
 * SetCommand, add named typed parameters, execute it as a scalar, non-query, reader or adapter
 * fill, report any NpgsqlException to the IApplicationInformer from ServiceLocator instead of
 * rethrowing it, and hand the command to disposeDataItems in finally. Failures reach callers as
 * false, null, -1, 0 or an empty table. Several methods also write the shared intResult member.
 * ImageAdd calls ImageDelete and the metadata methods, and VersionsMetadataGets calls
 * VersionsImageGet once per image field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
using Elnenor.MAM.Services;
using Elnenor.Library.Enums;

namespace Elnenor.Library.Database {
    /// <summary>
    /// PostgreSQL implementation of the project database.
    /// Communicates with the database through stored functions.
    /// </summary>
    public sealed partial class CasPostgresqlDatabase : ICasProjectDatabase, IThumbnailDatabase, IDisposable {
        #region Methods

        #region Image

        /// <summary>
        /// Stores imageItem's bytes for objID and returns the new image id. It returns -1 when
        /// there is no image or no image data, and 0 when the insert throws, because objResult
        /// stays null. When islistMetadata is false, metadataItem must be non-null, since its Value
        /// is assigned without a check.
        /// </summary>
        public int ImageAdd(int objID, CasMetadataItem metadataItem, MtsMetadataImageItem imageItem,
                                                            bool islistMetadata, bool saveToMetadata) {
            if (imageItem == null) {
                return -1;
            }
            if (imageItem.Img == null) {
                return -1;
            }

            NpgsqlCommand commandImageAdd = SetCommand("imageadd");
            commandImageAdd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            commandImageAdd.Parameters.Add("p_pimage", NpgsqlDbType.Bytea);
            commandImageAdd.Parameters.Add("p_pdescription", NpgsqlDbType.Varchar);
            commandImageAdd.Parameters["p_pobjectid"].Value = objID;
            commandImageAdd.Parameters["p_pimage"].Value = imageItem.Img.Buffer;
            commandImageAdd.Parameters["p_pdescription"].Value = imageItem.Description;

            object objResult = null;
            try {
                // Any image the metadata item already points to is deleted before the new one is
                // inserted. The stored value is either an image item, in which case its ImageID is
                // used, or a raw integer id.
                if (metadataItem != null && !metadataItem.IsMetadataValueNullOrDbNull()) {
                    if (metadataItem.Value is MtsMetadataImageItem) {
                        ImageDelete(objID, ((MtsMetadataImageItem)metadataItem.Value).ImageID);
                    } else {
                        ImageDelete(objID, (int)metadataItem.Value);
                    }
                }

                nullsToDBNull(commandImageAdd);
                objResult = commandImageAdd.ExecuteScalar();

                // List metadata gets only the new id back, and metadataItem is left untouched.
                if (islistMetadata) {
                    return Convert.ToInt32(objResult);
                } else {
                    // The order matters: the metadata is saved while Value still holds the integer
                    // id, and only then is Value replaced by the image item. For example, an old
                    // Value of 17 causes ImageDelete(objID, 17); a new id of 42 then becomes
                    // Value, is saved, is copied into imageItem.ImageID, and finally Value becomes
                    // imageItem.
                    metadataItem.Value = objResult;

                    if (saveToMetadata) {
                        // The row is deleted and then re-added, so the saved metadata carries the
                        // new id, not a second entry.
                        MetadataDelete(metadataItem);
                        MetadataAdd(metadataItem);
                    }

                    imageItem.ImageID = Convert.ToInt32(objResult);
                    imageItem.MetadataItem = metadataItem;
                    metadataItem.Value = imageItem;
                }
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "ImageAdd: ", e));
                }
            } finally {
                disposeDataItems(commandImageAdd, null, null);
            }

            return Convert.ToInt32(objResult);
        }

        /// <summary>
        /// Imagedelete function, deletes an image based on the input of an object ID and image ID
        /// </summary>
        /// <param name="objID">Object id</param>
        /// <param name="imageID">Unique image id</param>
        /// <returns>If deletion succeeded</returns>
        public bool ImageDelete(int objID, int imageID) {
            // Returns true only when the function's integer result is above zero. A zero result
            // and a reported database error both give false.
            bool result = false;

            NpgsqlCommand commandImageDelete = SetCommand("imagedelete");
            commandImageDelete.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            commandImageDelete.Parameters.Add("p_pimageid", NpgsqlDbType.Integer);
            commandImageDelete.Parameters["p_pobjectid"].Value = objID;
            commandImageDelete.Parameters["p_pimageid"].Value = imageID;

            try {
                if (commandExecuteIntScalar(commandImageDelete) > 0) {
                    result = true;
                }
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "ImageDelete: ", e));
                }
            } finally {
                disposeDataItems(commandImageDelete, null, null);
            }

            return result;
        }

        #endregion

        #region CheckIn/Out

        /// <summary>
        /// Releases the lock, sending p_pislocked false and p_pensureupdate true.
        /// </summary>
        public bool CheckIn(CasObject obj) {
            return checkInOut(obj, false);
        }

        /// <summary>
        /// Takes the lock, sending p_pislocked true and p_pensureupdate false.
        /// </summary>
        public bool CheckOut(CasObject obj) {
            return checkInOut(obj, true);
        }

        /// <summary>
        /// Shared by CheckIn and CheckOut. p_pensureupdate is always the inverse of locked, so it
        /// is only requested on check-in. Returns true only for a scalar result above zero, and the
        /// result is also left in intResult.
        /// </summary>
        private bool checkInOut(CasObject obj, bool locked) {
            NpgsqlCommand commandCheckInOut = SetCommand("objectcheckinout");
            commandCheckInOut.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            commandCheckInOut.Parameters.Add("p_pislocked", NpgsqlDbType.Boolean);
            commandCheckInOut.Parameters.Add("p_pensureupdate", NpgsqlDbType.Boolean);
            commandCheckInOut.Parameters["p_pobjectid"].Value = obj.ObjectID;
            commandCheckInOut.Parameters["p_pislocked"].Value = locked;
            commandCheckInOut.Parameters["p_pensureupdate"].Value = !locked;

            try {
                intResult = commandExecuteIntScalar(commandCheckInOut);
                if (intResult > 0) {
                    return true;
                }
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "checkInOut: CmdText=" + commandCheckInOut.CommandText, e));
                }
            } finally {
                disposeDataItems(commandCheckInOut, null, null);
            }

            return false;
        }

        /// <summary>
        /// Records a checkout of the object for the user, passing the user's UserID as the user
        /// guid. Succeeds only on a result above zero.
        /// </summary>
        public bool CheckAdd(CasObject obj, CasUser user) {
            NpgsqlCommand commandCheckAdd = SetCommand("checkoutadd");
            commandCheckAdd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            commandCheckAdd.Parameters.Add("p_puserguid", NpgsqlDbType.Varchar);
            commandCheckAdd.Parameters["p_pobjectid"].Value = obj.ObjectID;
            commandCheckAdd.Parameters["p_puserguid"].Value = user.UserID;

            // execute
            try {
                intResult = commandExecuteIntScalar(commandCheckAdd);
                if (intResult > 0) {
                    return true;
                }
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "CheckAdd: CmdText=" + commandCheckAdd.CommandText, e));
                }
            } finally {
                disposeDataItems(commandCheckAdd, null, null);
            }

            return false;
        }

        /// <summary>
        /// Removes the checkout record for this object and user. As with CheckAdd, only a result
        /// above zero counts as success.
        /// </summary>
        public bool CheckDelete(CasObject obj, CasUser user) {
            NpgsqlCommand commandCheckDelete = SetCommand("checkoutdelete");
            commandCheckDelete.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            commandCheckDelete.Parameters.Add("p_puserguid", NpgsqlDbType.Varchar);
            commandCheckDelete.Parameters["p_pobjectid"].Value = obj.ObjectID;
            commandCheckDelete.Parameters["p_puserguid"].Value = user.UserID;

            // execute
            try {
                intResult = commandExecuteIntScalar(commandCheckDelete);
                if (intResult > 0) {
                    return true;
                }
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "CheckDelete: CmdText=" + commandCheckDelete.CommandText, e));
                }
            } finally {
                disposeDataItems(commandCheckDelete, null, null);
            }
            return false;
        }

        /// <summary>
        /// Removes the object's checkout without naming a user. Unlike CheckDelete, it accepts a
        /// result of zero, so "nothing removed" still returns true; only a database error returns
        /// false.
        /// </summary>
        public bool CheckAdminDelete(CasObject obj) {
            NpgsqlCommand commandCheckDelete = SetCommand("checkoutadmindelete");
            commandCheckDelete.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            commandCheckDelete.Parameters["p_pobjectid"].Value = obj.ObjectID;

            // execute
            try {
                intResult = commandExecuteIntScalar(commandCheckDelete);
                if (intResult >= 0) {
                    return true;
                }
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "CheckDelete: CmdText=" + commandCheckDelete.CommandText, e));
                }
            } finally {
                disposeDataItems(commandCheckDelete, null, null);
            }

            return false;
        }

        /// <summary>
        /// Returns the function's scalar result as a string. It returns null when the scalar is
        /// null or a database error was reported.
        /// </summary>
        public string CheckOutGet(CasObject obj) {
            NpgsqlCommand commandCheckoutGet = SetCommand("checkoutget");
            commandCheckoutGet.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            commandCheckoutGet.Parameters["p_pobjectid"].Value = obj.ObjectID;

            try {
                object result = commandCheckoutGet.ExecuteScalar();
                if (result != null) {
                    return result.ToString();
                }
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "CheckDelete: CmdText=" + commandCheckoutGet.CommandText, e));
                }
            } finally {
                disposeDataItems(commandCheckoutGet, null, null);
            }
            return null;
        }
        /// <summary>
        /// Reads at most one row, by position: column 0 is the user guid, column 1 the user name
        /// and column 2 the date. It returns null when no row comes back or on a reported error.
        /// The reader is passed to disposeDataItems as the fourth argument so it is closed together
        /// with the command.
        /// </summary>
        public CheckOutInfo CheckOutGetInfo(CasObject obj) {
            NpgsqlCommand commandCheckoutGetInfo = SetCommand("checkoutgetinfo");
            commandCheckoutGetInfo.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            commandCheckoutGetInfo.Parameters["p_pobjectid"].Value = obj.ObjectID;
            NpgsqlDataReader Reader = null;
            try {
                Reader = commandCheckoutGetInfo.ExecuteReader(CommandBehavior.SingleRow);
                if (Reader.Read()) {
                    CheckOutInfo info = new CheckOutInfo();
                    info.UserGUID = Reader[0].ToString();
                    info.UserName =  Reader[1].ToString();
                    info.Date = Convert.ToDateTime(Reader[2]);
                    return info;
                }
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "CheckDelete: CmdText=" + commandCheckoutGetInfo.CommandText, e));
                }
            } finally {
                disposeDataItems(commandCheckoutGetInfo, null, null, Reader);
            }
            return null;
        }

        /// <summary>
        /// Sets the protection flag in the database and then mirrors it into the object's metadata.
        /// The metadata step is inside the try, so it runs only when the database call did not
        /// throw an NpgsqlException.
        /// </summary>
        public void ObjectSetProtected(CasObject obj, bool protect) {
            NpgsqlCommand commandObjectSetProtect = SetCommand("objectsetprotect");
            commandObjectSetProtect.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            commandObjectSetProtect.Parameters.Add("p_pisprotected", NpgsqlDbType.Boolean);
            commandObjectSetProtect.Parameters["p_pobjectid"].Value = obj.ObjectID;
            commandObjectSetProtect.Parameters["p_pisprotected"].Value = protect;

            try {
                // The function's result is only stored in intResult; it does not decide whether
                // the metadata is updated.
                intResult = commandExecuteIntScalar(commandObjectSetProtect);

                // Metadata is loaded on demand so that AddItem has a collection to write into.
                if (obj.Metadata == null) {
                    obj.LoadMetadata();
                }
                obj.Metadata.AddItem(CFields.Elnenor_Asset_IsProtected, protect);
                obj.Metadata.Save(false);
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "ObjectSetProtected: CmdText=" + commandObjectSetProtect.CommandText, e));
                }
            } finally {
                disposeDataItems(commandObjectSetProtect, null, null);
            }
        }

        /// <summary>
        /// Forwards the object's id and its current FileSignature to the overload below.
        /// </summary>
        public void ObjectSetFileSignature(CasObject obj) {
            ObjectSetFileSignature(obj.ObjectID, obj.FileSignature);
        }

        public void ObjectSetFileSignature(int objectID, string fileSignature) {
            NpgsqlCommand cmd = SetCommand("objectsetfilesignature");
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            // The signature parameter is declared with a size of 64.
            cmd.Parameters.Add("p_pfilesignature", NpgsqlDbType.Varchar,64);
            cmd.Parameters["p_pobjectid"].Value = objectID;
            cmd.Parameters["p_pfilesignature"].Value = fileSignature;
            try {
                intResult = commandExecuteIntScalar(cmd);                
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "ObjectSetFileSignature: CmdText=" + cmd.CommandText, e));
                }
            } finally {
                disposeDataItems(cmd, null, null);
            }

        }
        #endregion
       
        #region Versions

        /// <summary>
        /// Creates one version row of the requested kind and returns what the function yields as a
        /// table. A null obj returns null before any command is built. An unsupported versionType
        /// throws ArgumentException, also before any database call. On a reported database error
        /// the table that comes back may be empty.
        /// </summary>
        public DataTable CreateVersion(VersionType versionType, string modifiedBy, CasObject obj, int parentObjectID) {

            if (obj == null) {
                return null;
            }

            NpgsqlCommand commandVersion = null;

            // Only asset versions send the parent object id; metadata and source-file versions
            // send just the object id and modifiedBy. modifiedBy is declared with a size of 50.
            if (versionType == VersionType.AssetVersion) {
                commandVersion = SetCommand("versionscreateassetversion");
                commandVersion.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
                commandVersion.Parameters.Add("p_pparentobjectid", NpgsqlDbType.Integer);
                commandVersion.Parameters.Add("p_pmodifiedby", NpgsqlDbType.Varchar, 50);
                commandVersion.Parameters["p_pobjectid"].Value = obj.ObjectID;
                commandVersion.Parameters["p_pparentobjectid"].Value = parentObjectID;
                commandVersion.Parameters["p_pmodifiedby"].Value = modifiedBy;
            } else if (versionType == VersionType.MetadataVersion) {
                commandVersion = SetCommand("versionscreatemetadataversion");
                commandVersion.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
                commandVersion.Parameters.Add("p_pmodifiedby", NpgsqlDbType.Varchar, 50);
                commandVersion.Parameters["p_pobjectid"].Value = obj.ObjectID;
                commandVersion.Parameters["p_pmodifiedby"].Value = modifiedBy;
            } else if (versionType == VersionType.SourceFileVersion) {
                commandVersion = SetCommand("versionscreatesourcefileversion");
                commandVersion.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
                commandVersion.Parameters.Add("p_pmodifiedby", NpgsqlDbType.Varchar, 50);
                commandVersion.Parameters["p_pobjectid"].Value = obj.ObjectID;
                commandVersion.Parameters["p_pmodifiedby"].Value = modifiedBy;
            } else {
                throw new ArgumentException("Not supported", "versionType");
            }
            
            DataTable result = new DataTable();

            // execute
            try {
                using (NpgsqlDataAdapter adap = new NpgsqlDataAdapter(commandVersion)) {
                    // nullsToDBNull is applied to the parameters just before the command runs, as
                    // in ImageAdd and VersionsCountSourceFileVersions.
                    nullsToDBNull(commandVersion);
                    adap.Fill(result);
                }
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "CreateVersion CmdText = " + commandVersion.CommandText, e));
                }
            } finally {
                disposeDataItems(commandVersion, null, null);
            }

            return result;
        }

        /// <summary>
        /// ofSourceFiles chooses between the source-file version list and the general version list.
        /// Either way the caller gets a table, which is empty if the fill fails.
        /// </summary>
        public DataTable GetVersions(int ObjectID, bool ofSourceFiles) {
            NpgsqlCommand commandVersions = ofSourceFiles ? SetCommand("versionsgetsourcefiles") : SetCommand("versionsget");
            commandVersions.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            commandVersions.Parameters["p_pobjectid"].Value = ObjectID;
            DataTable result = new DataTable();
            NpgsqlDataAdapter nda = new NpgsqlDataAdapter(commandVersions);
            // execute
            try {
                nda.Fill(result);
            } catch (NpgsqlException e) {
                // This catch calls the informer without first checking that one is registered,
                // unlike the other methods here.
                ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(e));
            } finally {
                disposeDataItems(commandVersions, null, nda);
            }
            return result;
        }

        /// <summary>
        /// Deletes one version by id. Database errors are reported, not thrown, so the caller
        /// cannot tell from the call whether the delete happened.
        /// </summary>
        public void DeleteVersion(int versionID) {
            NpgsqlCommand cmd = SetCommand("versionsdelete");
            cmd.Parameters.Add("p_pversionid", NpgsqlDbType.Integer);
            cmd.Parameters["p_pversionid"].Value = versionID;

            try {
                cmd.ExecuteNonQuery();
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "CreateVersion CmdText = " + cmd.CommandText, e));
                }
            } finally {
                disposeDataItems(cmd, null, null);
            }
        }


        /// <summary>
        /// Sends the source object id, the version id and the saveThumbnail flag to the stored
        /// function and ignores its result.
        /// </summary>
        public void CreateMetadataSnapshot(int ofObjectID, int versionID, bool saveThumbnail) {
            NpgsqlCommand cmd = SetCommand("versionsrestoremetadatasnapshot");
            cmd.Parameters.Add("p_pofobjectid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pversionid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_psavethumbnail", NpgsqlDbType.Boolean);

            cmd.Parameters["p_pofobjectid"].Value = ofObjectID;
            cmd.Parameters["p_pversionid"].Value = versionID;
            cmd.Parameters["p_psavethumbnail"].Value = saveThumbnail;

            try {
                cmd.ExecuteNonQuery();
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "CreateMetadataSnapshot CmdText = " + cmd.CommandText, e));
                }
            } finally {
                disposeDataItems(cmd, null, null);
            }
        }

        /// <summary>
        /// Restores the latest metadata of one object onto another object
        /// </summary>
        /// <param name="ofObjectID">Object whose latest metadata is used</param>
        /// <param name="toObjectID">Object that receives the metadata</param>
        public void VersionsRestoreLatestMetadata(int ofObjectID, int toObjectID) {
            NpgsqlCommand cmd = SetCommand("versionsrestorelatestmetadata");
            cmd.Parameters.Add("p_pofobjectid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_ptoobjectid", NpgsqlDbType.Integer);

            cmd.Parameters["p_pofobjectid"].Value = ofObjectID;
            cmd.Parameters["p_ptoobjectid"].Value = toObjectID;

            try {
                // Any scalar the function returns is discarded.
                cmd.ExecuteScalar();
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "CreateMetadataSnapshot CmdText = " + cmd.CommandText, e));
                }
            } finally {
                disposeDataItems(cmd, null, null);
            }
        }

        /// <summary>
        /// Applies the metadata stored under versionID to toObjectID. deleteSnapshot is passed
        /// through to the function.
        /// </summary>
        public void RestoreMetadataSnapshot(int versionID, int toObjectID, bool deleteSnapshot) {
            NpgsqlCommand cmd = SetCommand("versionsrestoremetadatasnapshot");
            cmd.Parameters.Add("p_pversionid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_ptoobjectid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pdeletesnapshot", NpgsqlDbType.Boolean);

            cmd.Parameters["p_pversionid"].Value = versionID;
            cmd.Parameters["p_ptoobjectid"].Value = toObjectID;
            cmd.Parameters["p_pdeletesnapshot"].Value = deleteSnapshot;


            try {
                cmd.ExecuteNonQuery();
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "RestoreMetadataSnapshot CmdText = " + cmd.CommandText, e));
                }
            } finally {
                disposeDataItems(cmd, null, null);
            }
        }

        /// <summary>
        /// Returns the function's count of versions of the given type, or -1 when a database error
        /// was reported.
        /// </summary>
        public int VersionsCount(int objectID, VersionType versionType) {
            NpgsqlCommand cmd = SetCommand("versionscount");
            cmd.Parameters.Add("p_pobjectid", NpgsqlDbType.Integer);
            cmd.Parameters.Add("p_pversiontype", NpgsqlDbType.Integer);
            cmd.Parameters["p_pobjectid"].Value = objectID;
            // The enum is narrowed to byte and then widened to int, so what is sent is its numeric
            // value as an integer parameter.
            cmd.Parameters["p_pversiontype"].Value = (int)(byte)versionType;
            int result = -1;

            try {
                // A direct unboxing cast, which requires the scalar to come back as a boxed int.
                result = (int)cmd.ExecuteScalar();
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "VersionsCount CmdText = " + cmd.CommandText, e));
                }
            } finally {
                disposeDataItems(cmd, null, null);
            }
            return result;
        }

        /// <summary>
        /// Reads one image as it was stored in a version. The reader uses SequentialAccess and is
        /// handed to ImageGet, which builds the image item from the row. It returns null when
        /// nothing could be read.
        /// </summary>
        public MtsMetadataImageItem VersionsImageGet(CasObject obj, int versionID, int imageID) {
            MtsMetadataImageItem result = null;
            NpgsqlDataReader dataReader = null;
            NpgsqlCommand commandVersionImageGet = SetCommand("versionsimageget");
            try {
                commandVersionImageGet.Parameters.Add("p_pversionid", NpgsqlDbType.Integer);
                commandVersionImageGet.Parameters.Add("p_pimageid", NpgsqlDbType.Integer);
                commandVersionImageGet.Parameters["p_pversionid"].Value = versionID;
                commandVersionImageGet.Parameters["p_pimageid"].Value = imageID;
                dataReader = commandVersionImageGet.ExecuteReader(CommandBehavior.SequentialAccess);

                result = ImageGet(obj, dataReader);
            } catch (System.Threading.ThreadAbortException) {
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "VersionsImageGet: ", e));
                }
            } finally {
                disposeDataItems(commandVersionImageGet, null, null, dataReader);
            }

            return result;
        }

        /// <summary>
        /// Loads the metadata of one version into obj in three steps. First, the current language's
        /// values are loaded through metadataGetsParams. Next, each image field that holds a value
        /// has its stored image id replaced by that version's image item. Last, when the current
        /// language is not the base language, the base language's values are loaded into a second
        /// object with the same id and project and compared with obj. obj.Metadata must be non-null
        /// after the first load, because its Items are read directly.
        /// </summary>
        public void VersionsMetadataGets(CasObject obj, int versionID) {
            NpgsqlCommand commandVersionsMetadatagets = SetCommand("versionsmetadatagets");
            commandVersionsMetadatagets.Parameters.Add("p_pversionid", NpgsqlDbType.Integer, 4);
            commandVersionsMetadatagets.Parameters.Add("p_planguageindex", NpgsqlDbType.Smallint);
            commandVersionsMetadatagets.Parameters["p_pversionid"].Value = versionID;
            commandVersionsMetadatagets.Parameters["p_planguageindex"].Value = OwnerProject.CurrentLanguageIndex;
            
            metadataGetsParams(obj, commandVersionsMetadatagets, false, true, true);
            
            NpgsqlCommand commandGetVersionImages = SetCommand("versionsgetimages");
            //Get the versions of the image fields
            IEnumerable<CasMetadataItem> imageFields = obj.Metadata.Items.Where(m => m.Field != null && m.Field.Type == CasFieldType.Image);
            foreach (CasMetadataItem field in imageFields) {
                // A field with no value is skipped, so Convert.ToInt32 only sees a stored id.
                if (!field.IsMetadataValueNullOrDbNull()) {
                    field.Value = VersionsImageGet(obj,versionID,Convert.ToInt32(field.Value));
                }
            }
            commandGetVersionImages.Dispose();

            // When the current language is the base language, one load is enough. For example,
            // with a current index of 2 and a base index of 0, the version is queried twice.
            if (OwnerProject.CurrentLanguageIndex == OwnerProject.BaseLanguageIndex) {
                return;
            }

            // The base-language object is fresh and shares obj's project. Its image fields are not
            // converted into image items the way obj's are.
            CasObject baseObj = new CasObject(obj.ObjectID);
            baseObj.OwnerProject = obj.OwnerProject;

            commandVersionsMetadatagets = SetCommand("versionsmetadatagets");
            commandVersionsMetadatagets.Parameters.Add("p_pversionid", NpgsqlDbType.Integer, 4);
            commandVersionsMetadatagets.Parameters.Add("p_planguageindex", NpgsqlDbType.Smallint);
            commandVersionsMetadatagets.Parameters["p_pversionid"].Value = versionID;
            commandVersionsMetadatagets.Parameters["p_planguageindex"].Value = OwnerProject.BaseLanguageIndex;
            metadataGetsParams(baseObj, commandVersionsMetadatagets, false, true, true);
            CasObject.CompareMetadata(obj, baseObj);
        }



        #endregion

        #region Utility

        /// <summary>
        /// Count versions of objects in casinfo.versions table
        /// that were sourced from a specified path (as derived from its metadata field id)
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="diskID"></param>
        /// <param name="fullPathFieldID"></param>
        /// <returns></returns>
        private int VersionsCountSourceFileVersions(string fullPath, long diskID, int fullPathFieldID) {
            // Counts distinct version ids sourced from fullPath. The database filters only by path
            // and field id; the disk id filter is applied here, row by row.
            NpgsqlCommand cmd = SetCommand("versionscountsourcefileversions");
            cmd.Parameters.Add("p_pfullpath", NpgsqlDbType.Varchar, 1024);
            cmd.Parameters.Add("p_pfullpath_fieldid", NpgsqlDbType.Integer);

            cmd.Parameters["p_pfullpath"].Value = fullPath;
            cmd.Parameters["p_pfullpath_fieldid"].Value = fullPathFieldID;

            NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);

            // A HashSet makes repeated IDs count once. For example, rows (5, disk 7), (5, disk 7)
            // and (6, disk 9) give 1 for diskID 7 and 2 for diskID 0.
            HashSet<int> result = new HashSet<int>();

        try{
                using (DataTable dt = new DataTable()){
                    nullsToDBNull(cmd);
                    da.Fill(dt);

                    for (int i = 0; i < dt.Rows.Count; i++) {
                        DataRow row = dt.Rows[i];
                        // A row is counted only when both the ID and DiskID columns exist and hold
                        // values, so rows with a null DiskID never count.
                        if (dt.Columns.Contains("ID") && row["ID"] != System.DBNull.Value && 
                            dt.Columns.Contains("DiskID") && row["DiskID"] != System.DBNull.Value && row["DiskID"] != null) {
                            // DiskID is converted through its string form, which accepts any
                            // numeric column type.
                            long dbDiskID = Convert.ToInt64(row["DiskID"].ToString());
                            // A diskID of 0 turns the disk filter off, so every row that has a
                            // DiskID matches.
                            if (dbDiskID == diskID || diskID == 0) //For Double sourcefile version id, diskid is not used.
                            {
                                result.Add(Convert.ToInt32(row["ID"]));
                            }
                            
                        }
                    }
                }
            } catch (NpgsqlException e) {
                if (ServiceLocator.GetService<IApplicationInformer>() != null) {
                    ServiceLocator.GetService<IApplicationInformer>().ExceptionMessage(this, new MtsExceptionArg(
                        "VersionsCountSourceFileVersions: CmdText=" + cmd.CommandText, e));
                }
            } finally {
                disposeDataItems(cmd, null, da);
            }
            // When the fill fails, the set stays empty and 0 is returned.
            return result.Count; 
        }

        /// <summary>
        /// Count versions of objects in casinfo.versions table sourced from a specified LocalPath.
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="diskID"></param>
        /// <returns></returns>
        public int VersionsCountSourceFileVersions(string localPath, long diskID) {
            // Passes the fixed value 1033 as the path field id.
            return VersionsCountSourceFileVersions(localPath, diskID, 1033);
        }

        public int VersionsCountDoubleSourceFileVersions(string strPath, long diskID) {
            // The same count with the fixed field id 2018. Any non-zero diskID is still compared
            // row by row.
            return VersionsCountSourceFileVersions(strPath, diskID, 2018);
        }
        #endregion
        #endregion
    }
}

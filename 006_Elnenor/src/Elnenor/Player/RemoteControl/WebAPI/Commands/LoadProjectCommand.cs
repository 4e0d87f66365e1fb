/*
 * Handles the load-project GET command, which pulls an archive item from a MAM service over an
 * IComparer connection and loads it as a playlist marked not editable. ValidateParmaters checks
 * the query keys in stages and returns as soon as a stage adds an error. It then connects with the
 * given host parameters, rejects an itemId already in the local database, and confirms that the
 * archive holds a storyboard or video record. Execute builds its own MAM service from the same
 * keys, picks that record again, wraps it in a PlaylistItemRecord and an IObjectRecord, and
 * commits and loads the resulting Playlist.
 */
using System.Collections.Generic;
using System.Linq;
using Elnenor.Player.Data.Entities;
using Elnenor.Player.Data.Services;
using Elnenor.Player.Shell.Core;
using Unity;
using System;
using IComparer;
using System.IO;
using Elnenor.Player.Operations;

namespace Elnenor.Player.RemoteControl.WebAPI.Commands
{
    public class LoadProjectCommand : IWebAPICommand
    {
        public string CommandPath
        {
            get
            {
                return "load-project";
            }
        }

        public string Description
        {
            get
            {
                return "Request the loading of a Story object (S2K or IClip project) from a MAM service provider (via IComparer API)";
            }
        }

        public CommandRequestType RequestType
        {
            get
            {
                return CommandRequestType.GET;
            }
        }

        /// <summary>
        /// Describes the eight query keys for clients. ValidateParmaters does its own ContainsKey
        /// checks and does not read these entries.
        /// </summary>
        private readonly CommandParameter[] _commandParameters = new CommandParameter[]
        {
            new CommandParameter()
                {
                    Name = "itemId",
                    DefaultValue = null,
                    Description = "The ItemId for MAM Archive (IComparer) object",
                    IsOptional = false,
                    Type = CommandParameter.ParameterType.Text
                },
            new CommandParameter()
                {
                    Name = "archiveId",
                    DefaultValue = null,
                    Description = "The ArchiveID for MAM Archive object",
                    IsOptional = false,
                    Type = CommandParameter.ParameterType.Text
                },
            new CommandParameter()
                {
                    Name = "provider",
                    DefaultValue = null,
                    Description = "Provider Type (Valid values: IComparer)",
                    IsOptional = false,
                    Type = CommandParameter.ParameterType.Text
                },
            new CommandParameter()
                {
                    Name = "user",
                    DefaultValue = null,
                    Description = "IComparer user name",
                    IsOptional = false,
                    Type = CommandParameter.ParameterType.Text
                },
            new CommandParameter()
                {
                    Name = "password",
                    DefaultValue = null,
                    Description = "IComparer password",
                    IsOptional = false,
                    Type = CommandParameter.ParameterType.Text
                },
            new CommandParameter()
                {
                    Name = "serverName",
                    DefaultValue = null,
                    Description = "IComparer network address",
                    IsOptional = true,
                    Type = CommandParameter.ParameterType.Text
                },
            new CommandParameter()
                {
                    Name = "port",
                    DefaultValue = null,
                    Description = "IComparer connection port (as integer)",
                    IsOptional = false,
                    Type = CommandParameter.ParameterType.Numeric
                },
            new CommandParameter()
                {
                    Name = "fileSystemPath",
                    DefaultValue = null,
                    Description = "Path to shared file system",
                    IsOptional = false,
                    Type = CommandParameter.ParameterType.Text
                }
        };

        public IEnumerable<CommandParameter> Parameters
        {
            get
            {
                return _commandParameters;
            }
        }

        /// <summary>
        /// Returns a list on every path, empty when all checks pass and never null. The stages are
        /// required IDs, then provider and connection keys with fileSystemPath, then the local
        /// duplicate check, the MAM connection, the archive lookup and the record type. Each stage
        /// ends the method if it added an error.
        /// </summary>
        public List<ValidationError> ValidateParmaters(Dictionary<string, string> parameters)
        {
            IArchiveItemRecord archiveItem = null;
            var errors = new List<ValidationError>();

            // itemId and archiveId are both checked before the method returns, so a request
            // missing both gets two errors in one response.
            if (!parameters.ContainsKey("itemId"))
            {
                errors.Add(new ValidationError()
                {
                    Description = "Missing mandatory parameter 'itemId'",
                    Errors = new Dictionary<string, string>()
                    {
                        { "itemId", "Missing mandatory parameter" }
                    }
                });
            }


            if (!parameters.ContainsKey("archiveId"))
            {
                errors.Add(new ValidationError()
                {
                    Description = "Missing mandatory parameter 'archiveId'",
                    Errors = new Dictionary<string, string>()
                    {
                        { "archiveId", "Missing mandatory parameter." }
                    }
                });
            }

            // Stops here, so the provider and connection checks run only once both IDs are
            // present.
            if (errors.Count > 0)
                return errors;

            // only iComparer is supported
            if (!parameters.ContainsKey("provider") || parameters["provider"].ToUpper() != "ICOMPARER")
            { 
                // Reached when provider is absent or does not equal ICOMPARER after ToUpper, so
                // icomparer or IComparer both pass. In this branch the connection keys are not
                // checked at all.
                errors.Add(new ValidationError()
                {
                    Description = "IComparer connection information is missing",
                    Errors = new Dictionary<string, string>()
                    {
                        { "provider", "IComparer is the only supported format, use 'IComparer' as value for this parameter" }
                    }
                });
            }
            else 
            {
                // we need connection info also
                if (!parameters.ContainsKey("user"))
                {
                    // With a valid provider, each of user, password, serverName and port that is
                    // missing adds its own error, so up to four come back together.
                    errors.Add(new ValidationError()
                    {
                        Description = "IComparer connection information is missing",
                        Errors = new Dictionary<string, string>()
                        {
                            { "user", "IComparer user name can not be null" }
                        }
                    });
                }
                if (!parameters.ContainsKey("password"))
                {
                    errors.Add(new ValidationError()
                    {
                        Description = "IComparer connection information is missing",
                        Errors = new Dictionary<string, string>()
                        {
                            { "password", "IComparer password can not be null" }
                        }
                    });
                }
                if (!parameters.ContainsKey("serverName"))
                {
                    errors.Add(new ValidationError()
                    {
                        Description = "IComparer connection information is missing",
                        Errors = new Dictionary<string, string>()
                        {
                            { "serverName", "IComparer server name can not be null" }
                        }
                    });
                }
                if (!parameters.ContainsKey("port"))
                {
                    errors.Add(new ValidationError()
                    {
                        Description = "IComparer connection information is missing",
                        Errors = new Dictionary<string, string>()
                        {
                            { "port", "IComparer port can not be null" }
                        }
                    });
                }
            }

            // fileSystemPath is checked whatever the provider outcome, so its error can join the
            // provider or connection errors in the same list.
            if (!parameters.ContainsKey("fileSystemPath"))
            {
                errors.Add(new ValidationError()
                {
                    Description = "Missing mandatory parameter 'fileSystemPath'",
                    Errors = new Dictionary<string, string>()
                    {
                        { "fileSystemPath", "Path to shared file system is empty" }
                    }
                });
            }

            // Nothing below runs on incomplete input, because the MAM connection built next reads
            // user, password, serverName, port and fileSystemPath.
            if (errors.Count > 0)
                return errors;

            //lets check if we have this item in our db:
            var playlistProvider = FrameworkContext.Instance.GetUnityContainer().Resolve<IPlaylistItemProvider>();
            // An itemId already known to IPlaylistItemProvider is refused before any MAM
            // connection is attempted.
            if (playlistProvider.PlaylistItemExists(parameters["itemId"]))
            {
                errors.Add(new ValidationError()
                {
                    Description = "Playlist already in local database.",
                    Errors = new Dictionary<string, string>()
                    {
                        { "itemId", "Playlist already in local database." }
                    }
                });
                return errors;
            }

            // These records go to the factory together with the IYellowDBService. Port is parsed
            // with int.Parse inside that call, so a non-numeric port raises FormatException rather
            // than producing a ValidationError.
            var objectRecord = FrameworkContext.Instance.GetUnityContainer().Resolve<IObjectRecord>();
            var containerRecord = FrameworkContext.Instance.GetUnityContainer().Resolve<IContainerRecord>();

            // get the MAM service
            var MAM = MamService.MamServiceFactory.CreateInstance(
                new WhisperService.CoreV2.HostParameters()
                { 
                    User = parameters["user"],
                    Password = parameters["password"],
                    Host = parameters["serverName"],
                    Port = int.Parse(parameters["port"]),
                },
                parameters["fileSystemPath"],
                FrameworkContext.Instance.GetUnityContainer().Resolve<IYellowDBService>(),
                objectRecord,
                containerRecord
            );

            // A null factory result is reported as a fileSystemPath error and ends validation.
            if (MAM == null)
            { 
                errors.Add(new ValidationError()
                {
                    Description = "Error accessing IComparer Mam service.",
                    Errors = new Dictionary<string, string>()
                    {
                        { "fileSystemPath", "Path to shared file system is incorrect" }
                    }
                });
                return errors;
            }

            // test if the archive exists
            try
            {
                // Any exception from GetArchiveItem is treated as a credentials failure and keyed
                // to password. archiveItem then stays null, so the check below also adds the
                // archive error. For example, a refused connection returns two errors, password
                // and then archiveId.
                archiveItem = MAM.GetArchiveItem(parameters["archiveId"]);
            }
            catch
            {
                errors.Add(new ValidationError()
                {
                    Description = "Can not access IComparer server due to connection credentials issues.",
                    Errors = new Dictionary<string, string>()
                    {
                        { "password", "Credentials are invalid, connection to server can not be established" }
                    }
                });
            }
            if (archiveItem == null)
            {
                errors.Add(new ValidationError()
                {
                    Description = "Archive Id does not exist in IComparer",
                    Errors = new Dictionary<string, string>()
                    {
                        { "archiveId", "Archive does not exist in IComparer." }
                    }
                });
                return errors;
            }

            IArchiveObjectRecord objectRecordSB = null;
            string short_path;
            string drive_path;

            // check for existance of object in the MAM (for both types - Storyboard and Video)
            objectRecordSB = archiveItem.FindObjectRecordsByType(ObjectRecordType.Storyboard).FirstOrDefault();
            // Storyboard records win over video ones. Video is searched only when no storyboard
            // record exists, and only the first match of either type is used.
            if (objectRecordSB == null)
            {
                objectRecordSB = archiveItem.FindObjectRecordsByType(ObjectRecordType.Video).FirstOrDefault();
            }

            if (objectRecordSB == null)
            {
                errors.Add(new ValidationError()
                {
                    Description = "No video or storyboard defined in item",
                    Errors = new Dictionary<string, string>()
                    {
                        { "itemId", "Both video and storyboard records are missing in item" }
                    }
                });
            }
            else
            {
                var (path,drive) = objectRecordSB.Parent.GetShortAndDrivePath(objectRecordSB);
                short_path = path;
                drive_path = drive;
            }

            // An empty list here means every stage passed.
            return errors;
        }

        /// <summary>
        /// Execute reuses nothing from validation: it reads the keys again, opens its own MAM
        /// service and repeats the record lookup.
        /// </summary>
        public Data.Entities.WebAPICommandResult Execute(Dictionary<string, string> parameters)
        {

            string itemId = parameters["itemId"];
            string archiveId = parameters["archiveId"];

            var mamObjectRecord = FrameworkContext.Instance.GetUnityContainer().Resolve<IObjectRecord>();
            var containerRecord = FrameworkContext.Instance.GetUnityContainer().Resolve<IContainerRecord>();

            // get the MAM service
            var MAM = MamService.MamServiceFactory.CreateInstance(
                new WhisperService.CoreV2.HostParameters()
                {
                    User = parameters["user"],
                    Password = parameters["password"],
                    Host = parameters["serverName"],
                    Port = int.Parse(parameters["port"]),
                },
                parameters["fileSystemPath"],
                FrameworkContext.Instance.GetUnityContainer().Resolve<IYellowDBService>(),
                mamObjectRecord,
                containerRecord
            );

            // Unlike validation, a null service here yields an API_PAYLOAD_ERROR result rather
            // than a list of errors.
            if (MAM == null)
                return Data.Entities.WebAPICommandResult.API_PAYLOAD_ERROR("Can not connect to the Mam service provider.");


            var archiveItem = MAM.GetArchiveItem(parameters["archiveId"]);
            string short_path;
            string drive_path;

            // check for existance of object in the MAM (for both types - Storyboard and Video)
            IArchiveObjectRecord objectRecord = null;
            // The same preference as in validation, storyboard first and then video, so the record
            // is chosen by the same rule.
            objectRecord = archiveItem.FindObjectRecordsByType(ObjectRecordType.Storyboard).FirstOrDefault();
            if (objectRecord == null)
            {
                objectRecord = archiveItem.FindObjectRecordsByType(ObjectRecordType.Video).FirstOrDefault();
            }

            if (objectRecord == null)
                return Data.Entities.WebAPICommandResult.API_PAYLOAD_ERROR("No video or storyboard records defined for the specified Archive Item.");
            else
            {
                var (pathTemp, driveTemp) = objectRecord.Parent.GetShortAndDrivePath(objectRecord);
                short_path = pathTemp;
                drive_path = driveTemp;
            }


            // The playlist record is keyed by the chosen record's Pathway and is then flagged as
            // MAM and not editable.
            var currentPlaylistRecord = new PlaylistItemRecord(objectRecord.Pathway);

            currentPlaylistRecord.setIsMAM(true);
            currentPlaylistRecord.setIsEditable(false);

            // WorkspaceId, ObjectId and Filename all take archiveId, while PItemID and the MOS ID
            // take itemId. For example, itemId=A1 and archiveId=B2 give B2 for the first three and
            // A1 for the other two.
            currentPlaylistRecord.WorkspaceId = archiveId;
            currentPlaylistRecord.ObjectId = archiveId;
            currentPlaylistRecord.PItemID = itemId;
            currentPlaylistRecord.Filename = parameters["archiveId"];
            currentPlaylistRecord.setMOSID(itemId);

            // A further IObjectRecord resolved here gets the MAM service as Parent and the
            // record's Pathway as its path, and is paired with the playlist record to build the
            // Playlist.
            var objectRecordNative = FrameworkContext.Instance.GetUnityContainer().Resolve<IObjectRecord>();
            objectRecordNative.Parent = MAM;
            objectRecordNative.ObjectRecordPath = objectRecord.Pathway;
            var playlist = new Playlist(currentPlaylistRecord, objectRecordNative);

            if (playlist != null)
            {
                // Committed, the playlist is a rundown of the project; loaded, that rundown's clips
                // are the playlist the Player plays.
                playlist.Commit();
                playlist.Load();
            }
            // Success is returned only after Commit and Load have both returned, so the response
            // follows the loading work rather than a background task.
            return Data.Entities.WebAPICommandResult.Success();
        }
    }
}

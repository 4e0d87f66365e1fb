using Elnenor.Library;

namespace Elnenor.StorageManagement
{
    public class MtsILMMoveObjectsSettings
    {
        /// <summary>
        /// Para qual Bin mover?
        /// </summary>
        public int TargetBinID { get; set; }

        /// <summary>
        /// De quais Bins mover? Se 0, não filtra
        /// </summary>
        public int[] SourceBinIDs { get; set; }

        /// <summary>
        /// Mover somente objetos raiz?
        /// </summary>
        public bool MoveOnlyRootObjects { get; set; }

        /// <summary>
        /// Aplicar filtro para bins?
        /// </summary>
        public bool FilterSourceBins { get; set; }        
    }

    /// <summary>
    /// Settings for sending files to an imaging archive importer.
    /// </summary>
    public class MtsILMSendToPACSSettings
    {
        /// <summary>
        /// Se a coluna for nula, verifica se ja existe o arquivo
        /// </summary>
        public bool CheckFileAlreadyExists { get; set; }

        /// <summary>
        /// Envia novamente se ja existir o arquivo?
        /// </summary>
        public bool ReSendIfFileExists { get; set; }

        /// <summary>
        /// Verifica o arquivo depois de enviar?
        /// </summary>
        public bool VerifyFileAfterSend { get; set; }

        /// <summary>
        /// Só envia se for o proprietário?
        /// </summary>
        public bool OnlyOwnerServerCanSend { get; set; }

        /// <summary>
        /// Quantos segundos aguardar enviar?
        /// </summary>
        public int FileCheckTimeoutSeconds { get; set; }

        /// <summary>
        /// CasName do PACSImporter
        /// </summary>
        public string PACSName { get; set; }

        public MtsILMSendToPACSSettings()
        {
            // Defaults to a 5-second wait when not configured.
            this.FileCheckTimeoutSeconds = 5;
        }
    }


    public class MtsILMYouTubeUploadSettings
    {
        //1	FLD_YT_TITLE	N	Envio YouTube – Título  	
        public int TitleFieldId { get; set; }
        //2	FLD_YT_TAGS	N	Envio YouTube – Tags  	
        public int TagsFieldId { get; set; }
        //3	FLD_YT_DESCRIPTION	N	Envio YouTube – Descrição  	
        public int DescriptionFieldId { get; set; }
        //4	FLD_YT_PRIVACY	N	Envio YouTube – Privacidade  
        public string PrivacyStatus { get; set; }
        //5	FLD_YT_ADDTOPLAYLIST	N	Envio YouTube – Adicionar na Lista  	
        public bool AddToPlaylist { get; set; }
        //6	FLD_YT_CHANNEL	N	Envio YouTube – Canal  	
        public string ChannelId { get; set; }
        //7	FLD_YT_PLAYLIST_ID	N	Envio YouTube – Lista  	
        public string PlaylistId { get; set; }
        //8	FLD_YT_PLAYLIST	N	Envio YouTube – Lista ID  	
        public string PlaylistName { get; set; }
        //9	FLD_YT_NEWPLAYLIST	N	Envio YouTube – Lista Nova  	
        public int PlaylistNameFieldId { get; set; }

        /// <summary>
        /// Field set once an upload succeeds; its meaning lies with the caller.
        /// </summary>
        public int FieldIdToSetOnSuccess { get; set; }

        public MtsILMYouTubeUploadSettings()
        {
            // Uploads default to private, so a video is not public unless this is changed.
            this.PrivacyStatus = "private";  // valor padrão. a opção deve ser alterada na aplicação utilizada para submeter os vídeos.
        }
    }

    public class MtsILMMarkerTrimSettings
    {
        public int AssetNameFieldID { get; set; }
        public int MarkerApproveFieldID { get; set; }
    }

    public class MtsMountInfo
    {
        public string smb_path { get; set; }
        public string username { get; set; }
        public string encrypted_password { get; set; }
        public string mount_service_ip { get; set; }
    }
}

using Elnenor.MAM.Localization;
using Elnenor.MAM.Services;

namespace Elnenor.MAM.Security
{
    /// <summary>
    /// This is the top-level "Playout" group. IsGroup marks it as a container for child operations
    /// rather than an operation granted by itself.
    /// </summary>
    public class PlayoutSecureOperationGroup : SecureOperation
    {
        public PlayoutSecureOperationGroup()
        {
            ID = "Playout";
            IsGroup = true;
        }

        #region [ ISecureOperation members ]
        
        /// <summary>
        /// The text is looked up in the "OperationNames" section by ID on every read, so it follows
        /// the current language. The setter discards values so that a stored label cannot override
        /// the localized one.
        /// </summary>
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    /// <summary>
    /// This is the "Archive" group. Its ID is the ParentID used by child operations such as
    /// ObmenoRestoreFromTapeSecureOperation.
    /// </summary>
    internal sealed class ArchiveSecureOperationGroup : SecureOperation
    {
        public ArchiveSecureOperationGroup()
        {
            ID = "Archive";
            IsGroup = true;
        }

        #region [ ISecureOperation members ]
        
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    /// <summary>
    /// The ID is prefixed with the parent group ID and a dot. ParentID must equal the group ID
    /// exactly for this operation to nest under Archive.
    /// </summary>
    public class ObmenoRestoreFromTapeSecureOperation : SecureOperation
    {
        public  ObmenoRestoreFromTapeSecureOperation()
        {
            ID = "Archive.RestoreFromTape";
            ParentID = "Archive";
        }

        #region [ ISecureOperation members ]
        
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    /// <summary>
    /// This is the "Medical" group. Every Medical.* operation below names it through ParentID.
    /// </summary>
    public class MedicalOperationGroup : SecureOperation
    {
        public MedicalOperationGroup()
        {
            ID = "Medical";
            IsGroup = true;
        }

        #region [ ISecureOperation members ]
        
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    /// <summary>
    /// All Medical child operations set HighSecurityOperation to true, unlike the Archive restore
    /// operation, which leaves it at its default.
    /// </summary>
    public class MedicalSendToArchiveOperation : SecureOperation
    {
        public MedicalSendToArchiveOperation()
        {
            ID = "Medical.SecMedicalSendToArchive";
            ParentID = "Medical";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]
        
        /// <summary>
        /// The localized name is resolved from the full dotted ID, so the "OperationNames"
        /// statements need an entry for each child ID, not just for the group.
        /// </summary>
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    /// <summary>
    /// This follows the same pattern: the Medical prefix, the Medical parent and the high-security
    /// flag. Renaming the ID changes both its localization key and its identity.
    /// </summary>
    public class MedicalSendToDoctorOperation : SecureOperation
    {
        public MedicalSendToDoctorOperation()
        {
            ID = "Medical.SecMedicalSendToDoctor";
            ParentID = "Medical";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]
        
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    public class MedicalSendToNurseOperation : SecureOperation
    {
        public MedicalSendToNurseOperation()
        {
            ID = "Medical.SecMedicalSendToNurse";
            ParentID = "Medical";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]
        
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    /// <summary>
    /// The ID keeps the same "Medical.SecMedical" prefix as its sibling operations. Changing it
    /// orphans any permissions saved against the old ID.
    /// </summary>
    public class MedicalApproveAsset : SecureOperation
    {
        public MedicalApproveAsset()
        {
            ID = "Medical.SecMedicalApproveAsset";
            ParentID = "Medical";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]
        
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    public class MedicalUpdateFromWorklist : SecureOperation
    {
        public MedicalUpdateFromWorklist()
        {
            ID = "Medical.SecMedicalUpdateFromWorklist";
            ParentID = "Medical";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]
        
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    public class MedicalUpdatePatient : SecureOperation
    {
        public MedicalUpdatePatient()
        {
            ID = "Medical.SecMedicalUpdatePatient";
            ParentID = "Medical";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]
        
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    public class MedicalSendToPACS : SecureOperation
    {
        public MedicalSendToPACS()
        {
            ID = "Medical.SecMedicalSendToPACS";
            ParentID = "Medical";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]
        
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    public class MedicalShareWithEMR : SecureOperation
    {
        public MedicalShareWithEMR()
        {
            ID = "Medical.SecMedicalShareWithEMR";
            ParentID = "Medical";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]
        
        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }
        
        #endregion
    }

    #region [ Elnenor Online ]

    /// <summary>
    /// This is the "MOL" group. It is internal sealed, like ArchiveSecureOperationGroup, so only
    /// this assembly can create it.
    /// </summary>
    internal sealed class ElnenorOnlineOperationGroup : SecureOperation
    {
        public ElnenorOnlineOperationGroup()
        {
            ID = "MOL";
            IsGroup = true;
        }

        #region [ ISecureOperation members ]

        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }

        #endregion
    }

    /// <summary>
    /// This operation nests under MOL through ParentID and is flagged as high security.
    /// </summary>
    public class ElnenorOnlineCutandPaste : SecureOperation
    {
        public ElnenorOnlineCutandPaste()
        {
            ID = "MOL.CutandPaste";
            ParentID = "MOL";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]

        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }

        #endregion
    }

    /// <summary>
    /// This sits in the Elnenor Online region, but its ID and ParentID place it under the
    /// "Project" group, which is defined further down.
    /// </summary>
    public class MAMCopyAndPaste : SecureOperation
    {
        public MAMCopyAndPaste()
        {
            ID = "Project.MAMCopyAndPaste";
            ParentID = "Project";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]

        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }

        #endregion
    }

    #endregion

    /// <summary>
    /// This is the "Project" group. MAMCopyAndPaste and the Project.Sec* operations refer to it by
    /// this ID.
    /// </summary>
    public class ProjectSecureOperationGroup : SecureOperation
    {
        public ProjectSecureOperationGroup()
        {
            ID = "Project";
            IsGroup = true;
        }

        #region [ ISecureOperation members ]

        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }

        #endregion
    }

    /// <summary>
    /// Editing users and groups is flagged as high security and nests under Project through the
    /// shared "Project." prefix.
    /// </summary>
    public class EditUsersAndGroupsSecureOperation : SecureOperation
    {
        public EditUsersAndGroupsSecureOperation()
        {
            ID = "Project.SecEditUsersAndGroups";
            ParentID = "Project";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]

        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }

        #endregion
    }

    /// <summary>
    /// This nests under Project and is flagged as high security. Its localized name comes from the
    /// "Project.SecEditCategories" key.
    /// </summary>
    public class EditCategoriesSecureOperation : SecureOperation
    {
        public EditCategoriesSecureOperation()
        {
            ID = "Project.SecEditCategories";
            ParentID = "Project";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]

        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }

        #endregion
    }

    /// <summary>
    /// This nests under Project and is flagged as high security. Like every operation here, its
    /// Text setter is ignored so the localized lookup always wins.
    /// </summary>
    public class EditFieldsSecureOperation : SecureOperation
    {
        public EditFieldsSecureOperation()
        {
            ID = "Project.SecEditFields";
            ParentID = "Project";
            HighSecurityOperation = true;
        }

        #region [ ISecureOperation members ]

        public override string Text
        {
            get
            {
                return ServiceLocator.GetService<ILanguageProvider>().GetStatement("OperationNames", ID);
            }
            set
            {
                // Keep old value, localization will be performed by Text Get accessor.
            }
        }

        #endregion
    }
}

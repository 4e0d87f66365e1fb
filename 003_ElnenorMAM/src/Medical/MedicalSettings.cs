/*
 * Gathers configuration for medical integration and the patient records it carries.
 * MedicalSettings bundles field-name labels, DICOM and HL7 settings, a list of PACS targets, field
 * mappings, button toggles and empty-asset naming. PACSSettings describes one PACS destination,
 * with default port and SOP class UIDs. PatientInformation is a flat record with one name string
 * per person. PatientInformationModel copies such a record and splits the patient and physician
 * names on '^' into last, first, middle, prefix and suffix parts.
 */
using System;
using System.Collections.Generic;

namespace Elnenor.MAM.Medical
{
    public class MedicalSettings
    {
        #region Public Consts

        /// <summary>
        /// Each constant is a readable label for a medical field, not a DICOM tag.
        /// </summary>
        public const string ID = "ID";
        public const string NAME = "Name";
        public const string FULL_NAME = "Full Name";
        public const string INITIALS = "Initials";
        public const string PATIENT_FIRST_NAME = "First Name";
        public const string PATIENT_MIDDLE_NAME = "Middle Name";
        public const string PATIENT_LAST_NAME = "Last Name";
        public const string PATIENT_NAME_PREFIX = "Name Prefix";
        public const string PATIENT_NAME_SUFFIX = "Name Suffix";
        public const string GENDER = "Gender";
        public const string BIRTH_DATE = "Birth Date";

        public const string ACCESSION_NUMBER = "Accession Number";

        public const string REQUESTED_PROCEDURE_ID = "Requested Procedure ID";

        public const string REQUESTED_PROCEDURE_DESC = "Requested Procedure Description";

        public const string COMMENT = "Comment";
        public const string REFERRING_PHYSICIAN_NAME = "Referring Physician Name";
        public const string PHYSICIAN_FIRST_NAME = "Physician First Name";
        public const string PHYSICIAN_MIDDLE_NAME = "Physician Middle Name";
        public const string PHYSICIAN_LAST_NAME = "Physician Last Name";
        public const string PHYSICIAN_NAME_PREFIX = "Physician Name Prefix";
        public const string PHYSICIAN_NAME_SUFFIX = "Physician Name Suffix";
        public const string STUDY_INSTANCE_UID = "Study Instance UID";

        public const string SCHEDULED_PROCEDURE_STEP_ID = "Scheduled Procedure Step ID";
        public const string SCHEDULED_PROCEDURE_STEP_DESCRIPTION = "Scheduled Procedure Step Description";

        public const string INSTUTITIONAL_DEPARTMENT_NAME = "Institutional Department Name";

        #endregion Public Consts

        /// <summary>
        /// Contains each of the 25 label constants exactly once. The requested procedure
        /// description comes before the procedure ID here, the reverse of their declaration order,
        /// so code that relies on array position must use this order. The field is static and not
        /// readonly, so the array is shared by all instances.
        /// </summary>
        public static string[] MedicalFieldNames = new string[] {
            ID,NAME,FULL_NAME,INITIALS,PATIENT_FIRST_NAME,PATIENT_MIDDLE_NAME,PATIENT_LAST_NAME,
            PATIENT_NAME_PREFIX,PATIENT_NAME_SUFFIX,GENDER,BIRTH_DATE,ACCESSION_NUMBER,
            REQUESTED_PROCEDURE_DESC,REQUESTED_PROCEDURE_ID,COMMENT,REFERRING_PHYSICIAN_NAME,
            PHYSICIAN_FIRST_NAME,PHYSICIAN_MIDDLE_NAME,PHYSICIAN_LAST_NAME,PHYSICIAN_NAME_PREFIX,
            PHYSICIAN_NAME_SUFFIX,STUDY_INSTANCE_UID, SCHEDULED_PROCEDURE_STEP_ID,
            SCHEDULED_PROCEDURE_STEP_DESCRIPTION, INSTUTITIONAL_DEPARTMENT_NAME
        };

        /// <summary>
        /// Creates every nested settings object and list, so none is null on a new instance. All
        /// Show... and AutoCreate flags start false.
        /// </summary>
        public MedicalSettings()
        {
            Mappings = new List<FieldMapping>();
            Dicom = new DicomSettings();
            HL7 = new HL7Settings();
            PACList = new List<PACSSettings>();

            // The default name pattern for empty assets is made of a bracketed date token and a
            // bracketed time token.
            EmptyAssetNamingFormat = "[date] [time]";
        }

        /// <summary>
        /// Each entry is one PACS destination, told apart by its own Name.
        /// </summary>
        public List<PACSSettings> PACList { get; set; }
        public DicomSettings Dicom { get; set; }
        public HL7Settings HL7 { get; set; }
        /// <summary>
        /// Pairs field names with numeric field ids. The list starts empty.
        /// </summary>
        public List<FieldMapping> Mappings { get; set; }

        public bool ShowEmptyAssetButton { get; set; }
        public bool ShowPatientListButton { get; set; }
        public bool ShowWorklistButton { get; set; }
        public bool ShowCopyAssetIDButton { get; set; }
        public bool ShowShareButton { get; set; }
        public bool ShowRelatedAssetsButton { get; set; }        

        public bool AutoCreateEmptyAsset { get; set; }

        public string EmptyAssetNamingFormat { get; set; }
        
        public string RelatedAsetSearchFields { get; set; }
    }

    /// <summary>
    /// Pairs a field name with a numeric field id. The class itself does not check that the name
    /// matches any label.
    /// </summary>
    public class FieldMapping
    {
        public string Name { get; set; }
        public int FieldId { get; set; }
    }

    public class PACSSettings
    {
        #region Public Consts

        /// <summary>
        /// These DICOM SOP class UIDs are the defaults for images and videos sent to a PACS.
        /// </summary>
        public const string SECONDARY_IMAGE_SOP_UID = "1.2.840.10008.5.1.4.1.1.7";
        public const string VIDEO_PHOTOGRAPHIC_IMAGE_SOP_UID = "1.2.840.10008.5.1.4.1.1.77.1.4.1";

        #endregion Public Consts

        /// <summary>
        /// A new target uses port 104 and the secondary-capture image and video-photographic SOP
        /// classes. All UID template flags start false, so templates are off until enabled.
        /// </summary>
        public PACSSettings()
        {
            PACS_Port = 104;
            PACS_DefaultImageSOPClassUID = SECONDARY_IMAGE_SOP_UID;
            PACS_DefaultVideoSOPClassUID = VIDEO_PHOTOGRAPHIC_IMAGE_SOP_UID;
        }

        public string Name { get; set; }

        public string PACS_LocalAE { get; set; }
        public string PACS_TargetAE { get; set; }
        public string PACS_IP { get; set; }
        public int PACS_Port { get; set; }
        public string PACS_ImageProfile { get; set; }
        public string PACS_MP4ConversionProfile { get; set; }
        public string PACS_MP4ConversionProfileName { get; set; }

        public string PACS_DefaultImageSOPClassUID { get; set; }
        public string PACS_DefaultVideoSOPClassUID { get; set; }

        /// <summary>
        /// Each enable flag goes with the template string of the same UID kind listed below.
        /// </summary>
        public bool PACS_EnableSOPInstanceUIDTemplate { get; set; }
        public bool PACS_EnableStudyInstaneUIDTemplate { get; set; }
        public bool PACS_EnableSeriesInstanceUIDTemplate { get; set; }

        public string PACS_SOPInstanceUIDTemplate { get; set; }
        public string PACS_StudyInstaneUIDTemplate { get; set; }
        public string PACS_SeriesInstanceUIDTemplate { get; set; }

        public string ManufacturerName { get; set; }
        public string ManufacturerModelName { get; set; }

        /// <summary>
        /// Lets lists show the target by name, falling back to the type name when Name is null.
        /// </summary>
        public override string ToString()
        {
            if (Name == null)
                return base.ToString();
            return Name;
        }
    }
}

namespace Elnenor.MAM.Medical
{
    /// <summary>
    /// Carries patient and order data as single strings per field. The patient and scheduled
    /// physician names are kept unsplit.
    /// </summary>
    public class PatientInformation
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string Initials { get; set; }
        public string Gender { get; set; }
        public DateTime? BirthDate { get; set; }
        public string AccessionNumber { get; set; }
        public string RequestedProcedureID { get; set; }
        public string RequestedProcedureDescription { get; set; }
        public string ScheduledPerformingPhysicianName { get; set; }
        public string ScheduledProcedureStepID { get; set; }
        public string ScheduledProcedureStepDescription { get; set; }
        public string Comment { get; set; }
        public string PriorPatientID { get; set; }
        public string StudyInstanceUID { get; set; }
        public string InstitutionalDepartmentName { get; set; }
    }

    /// <summary>
    /// Extends the patient data with separate name parts for the patient and for the physician,
    /// which the copying constructor fills by splitting the combined names.
    /// </summary>
    public class PatientInformationModel
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Initials { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientMiddleName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientNamePrefix { get; set; }
        public string PatientNameSuffix { get; set; }
        public string Gender { get; set; }
        public DateTime? BirthDate { get; set; }
        public string AccessionNumber { get; set; }
        public string RequestedProcedureID { get; set; }
        public string RequestedProcedureDescription { get; set; }
        public string ScheduledPerformingPhysicianName { get; set; }
        public string PhysicianFirstName { get; set; }
        public string PhysicianMiddleName { get; set; }
        public string PhysicianLastName { get; set; }
        public string PhysicianNamePrefix { get; set; }
        public string PhysicianNameSuffix { get; set; }
        public string ScheduledProcedureStepID { get; set; }
        public string ScheduledProcedureStepDescription { get; set; }
        public string Comment { get; set; }
        public string PriorPatientID { get; set; }
        public string StudyInstanceUID { get; set; }
        public string InstitutionalDepartmentName { get; set; }

        public PatientInformationModel()
        {
        }

        /// <summary>
        /// Reads patientInfo directly, so it must not be null. Every field of PatientInformation is
        /// copied, and Name and ScheduledPerformingPhysicianName are also split into their parts.
        /// </summary>
        public PatientInformationModel(PatientInformation patientInfo)
        {
            this.ID = patientInfo.ID;
            this.Gender = patientInfo.Gender;
            this.BirthDate = patientInfo.BirthDate;
            this.AccessionNumber = patientInfo.AccessionNumber;
            this.RequestedProcedureID = patientInfo.RequestedProcedureID;
            this.RequestedProcedureDescription = patientInfo.RequestedProcedureDescription;
            this.Comment = patientInfo.Comment;
            this.FullName = patientInfo.FullName;
            this.Initials = patientInfo.Initials;
            this.StudyInstanceUID = patientInfo.StudyInstanceUID;
            this.setName(patientInfo.Name);
            // This runs after setName, so a non-blank explicit first name replaces the parsed one.
            // For example, Name "Doe^J" with FirstName "John" gives first name "John" and last
            // name "Doe". A blank FirstName keeps the parsed "J".
            if (!string.IsNullOrWhiteSpace(patientInfo.FirstName))
                this.PatientFirstName = patientInfo.FirstName;
            this.setPhysicianName(patientInfo.ScheduledPerformingPhysicianName);
            this.ScheduledProcedureStepID = patientInfo.ScheduledProcedureStepID;
            this.ScheduledProcedureStepDescription = patientInfo.ScheduledProcedureStepDescription;
            this.PriorPatientID = patientInfo.PriorPatientID;
            this.InstitutionalDepartmentName = patientInfo.InstitutionalDepartmentName;
        }

        /// <summary>
        /// Stores the full name and maps split positions: 0 is the last name, 1 the first, 2 the
        /// middle, 3 the prefix and 4 the suffix.
        /// </summary>
        private void setName(string name)
        {
            this.Name = name;
            string[] nameSplitted = splitName(name);
            this.PatientFirstName = nameSplitted[1];
            this.PatientMiddleName = nameSplitted[2];
            this.PatientLastName = nameSplitted[0];
            this.PatientNamePrefix = nameSplitted[3];
            this.PatientNameSuffix = nameSplitted[4];
        }

        /// <summary>
        /// Uses the same position mapping as setName, applied to the physician name fields.
        /// </summary>
        private void setPhysicianName(string name)
        {
            this.ScheduledPerformingPhysicianName = name;
            string[] nameSplitted = splitName(name);
            this.PhysicianFirstName = nameSplitted[1];
            this.PhysicianMiddleName = nameSplitted[2];
            this.PhysicianLastName = nameSplitted[0];
            this.PhysicianNamePrefix = nameSplitted[3];
            this.PhysicianNameSuffix = nameSplitted[4];
        }

        /// <summary>
        /// Always returns five slots. For a null or blank name all five are null. Otherwise parts
        /// fill the slots in order and missing trailing parts stay null: "Doe^John^Q" gives
        /// ["Doe","John","Q",null,null]. An empty part stays an empty string, so "Doe^^Q" leaves
        /// the first name as "". Parts after the fifth are dropped, so "A^B^C^D^E^F" loses "F".
        /// </summary>
        private string[] splitName(string name)
        {
            string[] result = new string[5];
            if (!string.IsNullOrWhiteSpace(name))
            {
                string[] temp = name.Split('^');
                if ((temp != null) && (temp.Length > 0))
                    Array.Copy(temp, result, Math.Min(temp.Length, result.Length));
            }
            return result;
        }
    }
}

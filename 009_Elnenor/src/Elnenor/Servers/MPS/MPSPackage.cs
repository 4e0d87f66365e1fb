using System;
using System.Collections.Generic;
using Elnenor.Library;

namespace Elnenor.Servers.MPS
{
   /// <summary>
   /// This object is a wrapper containing command and parameter information as they are about to be sent to an MPS Archiver Server.
   /// </summary>
   [Serializable]
   public class MPSPackage
   {
      /// <summary>
      /// Created lazily by ParameterCollection when null, so the parameterless constructor still
      /// yields a usable package.
      /// </summary>
      private Dictionary<string, object> m_ParameterCollection;
      private MPSMessageType m_Command;
      private MPSPackageType m_PackageType;
      private DateTime m_CreationTime;
      private string m_PackageID;
      private string m_RelatedPackageID;
      private string m_Sender;
      private string m_ArchiverID;


      /// <summary>
      /// Initializes a new instance of the <see cref="MPSPackage"/> class.
      /// </summary>
      public MPSPackage()
      {
      }

      /// <summary>The package as the bytes a command carries (MtsConverter's binary form).</summary>
      public byte[] ToByteArray()
      {
         return Elnenor.Utility.MtsConverter.ToByteArray(this);
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="MPSPackage"/> class.
      /// </summary>
      /// <param name="msgType">Type of the MSG.</param>
      public MPSPackage(MPSMessageType msgType) : this(msgType, MPSPackageType.Command, null) { }

      /// <summary>
      /// Initializes a new instance of the <see cref="MPSPackage"/> class.
      /// </summary>
      /// <param name="msgType">Type of the MSG.</param>
      /// <param name="packType">Type of the pack.</param>
      public MPSPackage(MPSMessageType msgType, MPSPackageType packType) : this(msgType, packType, null) { }

      /// <summary>
      /// Initializes a new instance of the <see cref="MPSPackage"/> class.
      /// </summary>
      /// <param name="msgType">Type of the message.</param>
      /// <param name="packType">Type of the pack.</param>
      /// <param name="relatedPackID">The related pack ID.</param>
      public MPSPackage(MPSMessageType msgType, MPSPackageType packType, string relatedPackID)
      {
         // Only this constructor stamps an ID, sender and time; a package made with the
         // parameterless constructor leaves PackageID, Sender and CreationTime at their defaults.
         m_Command             = msgType;
         m_PackageType         = packType;
         // A fresh GUID per package, so replies can point back to it through RelatedPackageID.
         PackageID             = System.Guid.NewGuid().ToString();
         // Null unless this package answers or continues another one.
         m_RelatedPackageID    = relatedPackID;
         // Sender has no setter, so the name of the machine that built the package is fixed here.
         m_Sender              = CasStatics.PC_FULLNAME;

         // Small initial capacity; a package usually carries only a few parameters.
         m_ParameterCollection = new Dictionary<string,object>(4);
         m_ArchiverID          = null;

         // Local time, not UTC, so comparing CreationTime across machines in different zones needs
         // care.
         m_CreationTime        = System.DateTime.Now;
      }

      /// <summary>
      /// Sets the type of the package.
      /// </summary>
      /// <value>The type of the package.</value>
      public MPSPackageType PackageType
      {
         get { return m_PackageType; }
         set { m_PackageType = value; }
      }

      /// <summary>
      /// Sets the type of the command.
      /// </summary>
      /// <value>The type of the command.</value>
      public MPSMessageType Command
      {
         get { return m_Command; }
         set { m_Command = value; }
      }

      /// <summary>
      /// Gets or sets the archive job.
      /// </summary>
      /// <value>The job.</value>
      public Object ArchiveJob
      {
         get 
         {
            // Returns null for a missing entry instead of letting the dictionary throw
            // KeyNotFoundException.
            if (ParameterCollection.ContainsKey("ArchiveJob"))
               return ParameterCollection["ArchiveJob"];
            else
               return null;
         }

         // The indexer adds or replaces, so setting ArchiveJob twice keeps only the last value,
         // and setting null stores a null entry.
         set { ParameterCollection["ArchiveJob"] = value; }
      }

      /// <summary>
      /// Gets the additional parameters for this package.
      /// </summary>
      /// <value>The parameters.</value>
      public Dictionary<string, object> ParameterCollection
      {
         get
         {
            // Guards against a null field, which the parameterless constructor leaves behind.
            if (m_ParameterCollection == null) m_ParameterCollection = new Dictionary<string, object>(4);
            return m_ParameterCollection;
         }
      }

      /// <summary>
      /// Sets the archiver ID.
      /// </summary>
      /// <value>The archiver ID.</value>
      public string ArchiverID
      {
         get { return m_ArchiverID; }
         set { m_ArchiverID = value; }
      }

      /// <summary>
      /// Sets the package ID.
      /// </summary>
      /// <value>The package ID.</value>
      public string PackageID
      {
         get { return m_PackageID; }
         set { m_PackageID = value; }
      }

      /// <summary>
      /// Sets the related package ID.
      /// </summary>
      /// <value>The related package ID.</value>
      public string RelatedPackageID
      {
         get { return m_RelatedPackageID; }
         set { m_RelatedPackageID = value; }
      }

      /// <summary>
      /// Gets the sender.
      /// </summary>
      /// <value>The sender.</value>
      public string Sender
      {
         get { return m_Sender; }
      }

      /// <summary>
      /// Gets the creation time.
      /// </summary>
      /// <value>The creation time.</value>
      public DateTime CreationTime
      {
         get { return m_CreationTime; }
         set { m_CreationTime = value; }
      }

   } //-------------------------------------------------------------------eof
}

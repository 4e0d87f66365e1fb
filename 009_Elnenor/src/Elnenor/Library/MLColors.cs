/*
 * Holds the interface's shared colour palette as static fields that other code reads directly.
 * Because the fields are not readonly, assigning one at run time changes the colour for every
 * later reader.
 */
using System.ServiceProcess;
using System.Drawing;
using System.Windows.Forms;

namespace Elnenor.Library
{
	public static class MLColors
    {

		public static Color ReadOnlyFieldForeColor = Color.Salmon;
		/// <summary>
		/// FromArgb with three arguments sets alpha to 255, so each of these RGB colours is fully
		/// opaque.
		/// </summary>
		public static Color SystemFieldForeColor = Color.FromArgb(0, 184, 255);
		public static Color GroupFieldForeColor = Color.FromArgb(200, 200, 200);
		public static Color GroupFieldBackColor = Color.FromArgb(70, 70, 70);
		public static Color SetFieldBackColor = Color.FromArgb(165, 103, 0);

		/// <summary>
		/// SystemColors.Control gives the system control colour rather than a fixed RGB value, so
		/// these entries follow the system colour scheme.
		/// </summary>
		public static Color ArchiveColor = SystemColors.Control;
		public static Color ArchiveBackColor = Color.FromArgb(48, 48, 48);

		public static Color ArchivingColor = Color.FromArgb(0, 133, 221);

		public static Color LibraryColor = SystemColors.Control;
		/// <summary>
		/// Same 48,48,48 grey as ArchiveBackColor, but a separate field, so changing one leaves the
		/// other unchanged.
		/// </summary>
		public static Color LibraryBackColor = Color.FromArgb(48, 48, 48);
		public static Color LibraryHeaderBackColor = Color.FromArgb(44, 44, 44);
		public static Color DeletedItemColor = Color.FromArgb(151, 98, 0);
		public static Color RequestItemColor = Color.FromArgb(153, 66, 51);


		public static Color SearchColor = SystemColors.Control;

		public static Color TemplateColor = SystemColors.Control;
		public static Color TemplateHeaderColor = SystemColors.Control;

		public static Color OnlineArchivedColor = Color.FromArgb(74, 173, 35);
		public static Color CacheColor = Color.FromArgb(149, 225, 154);
		public static Color NearlineArchivedColor = Color.Yellow;
		public static Color OfflineArchivedColor = Color.Red;
		public static Color HasOfflineCopyColor = Color.FromArgb(61, 61, 61);

		public static Color MetadataLibraryRowColor = Color.LightSkyBlue;
		public static Color MetadataArchiveRowColor = Color.FromArgb(255, 137, 7);
		public static Color MetadataRequestRowColor = Color.LightSteelBlue;

		public static Color MetadataTemplateRowColor = Color.Pink;

		public static Color LinkColor = Color.FromArgb(128, 128, 255);

		public static Color SearchIndicatorColor = Color.FromArgb(170, 107, 31);
    }
}

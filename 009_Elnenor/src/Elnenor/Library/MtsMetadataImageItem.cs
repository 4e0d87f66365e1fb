/*
 * Holds an image's description, thumbnail and object ID for a metadata entry. Clone makes a copy
 * under another object ID, and Dispose releases the thumbnail.
 */
using System;

namespace Elnenor.Library
{
    [Serializable]
    public class MtsMetadataImageItem : IDisposable
    {
        private string m_Description = "";

        /// <summary>
        /// The copy keeps Description and the same Img reference, while MetadataItem and ImageID
        /// stay null and 0. Original and copy therefore share one thumbnail, and disposing either
        /// one disposes it for both.
        /// </summary>
        public MtsMetadataImageItem Clone(int objectID)
        {
            MtsMetadataImageItem retval = new MtsMetadataImageItem()
            {
                Description = this.Description,
                Img = this.Img,
                m_ObjectID = objectID
            };

            return retval;
        }

        public override string ToString()
        {
            return "Image Metadata";
        }

        private int m_ObjectID;
        public int ObjectID
        {
            get
            {
                return m_ObjectID;
            }
            set
            {
                m_ObjectID = value;
            }
        }

        public CasMetadataItem MetadataItem { get; set; }

        public int ImageID { get; set; }

        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }
        public Elnenor.Library.CasThumbnail Img { get; set; }

        public void Dispose()
        {
            if (Img != null)
            {
                Img.Dispose();
                // Setting Img to null means a second Dispose call does nothing.
                Img = null;
            }
        }
    }
}

using System;
using Elnenor.Library;

namespace Elnenor.Utility.ExportTemplate.Types
{
    /// <summary>
    /// Compares the wrapped value to an int or string, which lets scripts test values directly.
    /// </summary>
    public class CasMetadataItemProxy : IEquatable<int>, IEquatable<string>
    {
        private readonly CasMetadataItem m_metadataItem;

        public CasMetadataItemProxy(CasMetadataItem metadataItem)
        {
            m_metadataItem = metadataItem;
        }

        public int LanguageIndex => m_metadataItem.LanguageIndex;

        public CasField Field => m_metadataItem.Field;

        public object Value => m_metadataItem.Value;

        public int ObjectID => m_metadataItem.ObjectID;

        public double ConvertUnit(CasUnit target)
        {
            return m_metadataItem.ConvertUnit(target);
        }

        public bool IsMetadataValueNullOrDbNull()
        {
            return m_metadataItem.IsMetadataValueNullOrDbNull();
        }

        /// <summary>
        /// Any conversion failure counts as not equal instead of throwing.
        /// </summary>
        public bool Equals(int other)
        {
            try
            {
                var value = Convert.ToInt32(Value);
                return value == other;
            }
            catch
            {
                return false;
            }
        }

        public bool Equals(string other)
        {
            try
            {
                // A null value converts to an empty string, so it equals "" but not null.
                var value = Convert.ToString(Value);
                return value == other;
            }
            catch
            {
                return false;
            }
        }

        public override string ToString()
        {
            return m_metadataItem.ToString();
        }
    }
}

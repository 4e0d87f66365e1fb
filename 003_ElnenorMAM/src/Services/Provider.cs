using System;

namespace Elnenor.MAM.Services
{
    /// <summary>
    /// Registered servislere ihtiyaç duyan nesneler içim shortcut yolu
    /// GetService(c,..) şeklinde erişim yerine, 
    /// m_Provider.Value.METHOD direkt kullanılabilicek
    /// Containerda sadece Provider olarak register edilmeli ve istenen nesne de
    /// 1st Pattern: 
    ///  public Provider<T> m_Provider = new Provider<T>();
    ///  AssetTransferQueue.Value.Enqueue(item);
    /// 
    /// 2nd pattern:
    ///  n = new Provider<IConfigurationProvider>(() => ServiceLocator.GetService<IConfigurationProvider>());
    /// </summary>
    public class Provider<T>
    {
        /// <summary>
        /// Cached result. A null value is never cached, so each read of Value tries to resolve
        /// again.
        /// </summary>
        private T m_Value;
        private Func<T> m_ProviderFunc = null;

        /// <summary>
        /// Resolves on first read: the constructor value, else the supplied func, else the
        /// ServiceLocator entry for T.
        /// </summary>
        public T Value
        {
            get
            {
                if (m_Value != null)
                    return m_Value;

                //eğer constructor ile verilmemiş ise 
                //servicelocatordan ismine gore getir
                if (m_ProviderFunc == null)
                    m_Value = ServiceLocator.GetService<T>();
                else
                    m_Value = m_ProviderFunc();

                return m_Value;
            }
        }

        public Provider()
        { }

        /// <summary>
        /// hazır instance al, Value da onun returnlemesini saglar
        /// </summary>
        public Provider(T val)
        {
            m_Value = val;
        }

        /// <summary>
        /// providerlardan  gelen resolver func
        /// </summary>
        public Provider(Func<T> providerFunc)
        {
            // The func runs on the first read of Value, and again on later reads while it keeps
            // returning null.
            m_ProviderFunc = providerFunc;
        }
    }
}

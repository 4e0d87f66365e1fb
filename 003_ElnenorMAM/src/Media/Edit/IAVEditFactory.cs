namespace Elnenor.MAM.Media.Edit
{
    /// <summary>
    /// SDK parametresine bağlı olarak çeşitli editleme aletleri veriyor
    /// </summary>
    public interface IAVEditFactory
    {
        /// <summary>
        /// Uzantıya göre uygun trimmer'ı ve parametreyi oluştur
        /// </summary>
        object Create(string extension);
        
        /// <summary>
        /// formata göre uygun trimmer parametresini üret
        /// örn. mp4,mxf
        /// </summary>
        object Create(int formatId);

        /// <summary>
        /// EngineFactory gibi uzun süren işlemleri ana uygulamanın ayağa kalkması için önce yapar
        /// </summary>
        /// <returns></returns>
        void InitializeEngine();
    }
}

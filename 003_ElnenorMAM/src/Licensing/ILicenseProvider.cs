namespace Elnenor.MAM.Licensing
{
    /// <summary>
    /// Ana uygulamada register edilecek lisans kontrol mekanizması service olarak registerlanmalı
    /// </summary>
    public interface ILicenseProvider
    {
        /// <summary>
        /// Features are looked up by a name string.
        /// </summary>
        bool CheckFeatureExists(string featureName);
    }
}

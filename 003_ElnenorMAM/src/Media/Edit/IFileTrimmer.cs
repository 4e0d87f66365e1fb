using System;
using System.Collections.Generic;

namespace Elnenor.MAM.Media.Edit
{
    /// <summary>
    /// All three trimmer events share this handler with an untyped argument, so handlers must cast
    /// it for the trimmer in use.
    /// </summary>
    public delegate void TrimEventHander(object sender, object arg);
    public delegate void FileEditErrorHandler(IFileTrimmer sender, object args);
    /// <summary>
    /// These alternative handlers are typed by the trimmer sender. Progress here is an int.
    /// </summary>
    public delegate void FileEditProgressHandler(IFileTrimmer sender, int progress);

    /// <summary>
    /// SDK framworklere göre çalışarak dosyadan parça alan sınıfların sahip olduğu property'ler
    /// </summary>
    public interface IFileTrimmer : IDisposable, ICancellable
    {
        /// <summary>
        /// İşlerm gerçekleşirken gönderilen olaylar
        /// </summary>
        event TrimEventHander ProgressChanged;
        event TrimEventHander ErrorOccured;
        /// <summary>
        /// Cancel below is also required by ICancellable, and one public method satisfies both
        /// declarations.
        /// </summary>
        event TrimEventHander Finished;

        /// <summary>
        /// Bu arayüzü kullanan parçalar kendi parametrelerini üretiyor
        /// ör.Sony K2SDK parametisi SDK5'teki SafeK2ClipTrim parametresinden farklı
        /// </summary>
        object CurrentParameters { get; }

        /// <summary>
        /// Kırpmanın başarılı olup olmadığı bilgisini döner
        /// </summary>
        bool LastTrimSuccess { get; }

        /// <summary>
        /// Kırpma ile ilgili sınıfların kullanıyor olduğu herhangi bir araç giydirebileceğimiz mekanizma
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// SDK parametresine gore dogru kırpma işlemini yapan kodlardan cagırılir
        /// </summary>
        bool Trim(FileTrimParam param);

        /// <summary>
        /// Çeşitli formattaki dosyaları birleştir.
        /// </summary>
        /// <param name="joinList"></param>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        bool Join(List<FileJoinItem> joinList, string targetPath);

        /// <summary>
        /// Kırpma metedotunu iptal et
        /// </summary>
        void Cancel();
    }
}

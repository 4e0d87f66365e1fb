using System;
using System.Collections.Generic;
using Elnenor.MAM.Media.Edit;

namespace Elnenor.MAM.Media.V2.Edit
{
    /// <summary>
    /// SDK framworklere göre çalışarak dosyadan parça alan sınıfların sahip olduğu property'ler
    /// </summary>
    public interface IFileTrimmer : IFileReader, IFileProcessor, ICancellable, IDisposable
    {
        /// <summary>
        /// İşlerm gerçekleşirken gönderilen olaylar
        /// </summary>
        event TrimEventHander ProgressChanged;
        /// <summary>
        /// These events reuse TrimEventHander from the older Edit namespace, so the same handlers
        /// attach to both trimmer versions.
        /// </summary>
        event TrimEventHander ErrorOccured;
        /// <summary>
        /// Event arguments are untyped objects that handlers cast per trimmer. Cancel is also
        /// required by ICancellable, and one method satisfies both.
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

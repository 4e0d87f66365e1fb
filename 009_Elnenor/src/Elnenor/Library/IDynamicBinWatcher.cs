using System;
using Elnenor.MAM.Collections;

namespace Elnenor.Library
{
  /// <summary>
  /// Watches one bin's target folder; it is IDisposable, so it must be disposed to release the
  /// watch.
  /// </summary>
  public interface IDynamicBinWatcher : IDisposable
  {
    //PROPERTIES
    /// <summary>
    /// İzleme yapılıyor mu?
    /// </summary>
    bool IsWatching { get; }

    /// <summary>
    /// Taramaya devam ediliyor mu?
    /// </summary>
    bool IsScaning { get; }

    /// <summary>
    /// İzlenen klasörde önce taramanın olduğu duruma yeni eklenen ya da değişen dosyalar için fileWatcher tarafından eklenir
    /// </summary>
    IConcurrentQueue<string> QueuePaths { get; }

    /// <summary>
    /// Like QueuePaths, a concurrent queue, so it can be filled and read from different threads.
    /// </summary>
    IConcurrentQueue<string> IndexFiles { get; }

    /// <summary>
    /// Bin dosyası silinince bu özellik true ise içindeki dosyalarda silinir yoksa içerik silinmeden sadece bin içerisinden kaldırılır
    /// </summary>
    bool DeleteAssets { get; set; }

    /// <summary>
    /// Whether files in subfolders of TargetFolderPath are watched as well.
    /// </summary>
    bool WatchSubFolders { get; set; }

    /// <summary>
    /// Mts Bin objesi
    /// </summary>
    CasObject OwnerObject { get; }

    /// <summary>
    /// İzlenecek asıl klasör yolu (fileWatcher tarafından kullanılır)
    /// </summary>
    string TargetFolderPath { get; }

    //METHODS

    /// <summary>
    /// İzlenecek klasör yolunu ayarlar
    /// </summary>
    /// <param name="path"></param>
    void SetPath(string path);


    /// <summary>
    /// Target klasöründeki dosyaları bin içerisine tarar
    /// </summary>
    void Scan();

    /// <summary>
    /// Devam eden taramayı durdurur
    /// </summary>
    void StopScanning();

    /// <summary>
    /// MAM serverden çekilen Bini, belirtilen TargetPath'da izlemeye alır
    /// </summary>
    void StartWatching();

    /// <summary>
    /// Devam eden izlemeyi durdurur ancak içeride kalır
    /// </summary>
    void StopWatching();

    /// <summary>
    /// Index'te ve target'da dosyayı var mı kontrol eder
    /// </summary>
    /// <param name="FileSignature"></param>
    /// <returns></returns>
    bool IndexFileExists(string FileSignature);
  }
}

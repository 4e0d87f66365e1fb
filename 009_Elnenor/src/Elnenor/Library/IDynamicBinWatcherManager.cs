using System;
using System.Collections;

namespace Elnenor.Library
{
  /// <summary>
  /// Holds all bin watchers of one project; disposing it should release the watchers it holds.
  /// </summary>
  public interface IDynamicBinWatcherManager : IDisposable
  {
    //PROPERTIES

    /// <summary>
    /// Keyss are BinIDs
    /// </summary>
    Hashtable AllWatchers { get; }
    
    //Methods
    /// <summary>
    /// Bin ve target path'ı ekler, checkPath true ise targetpath'ta uygunluk kontrolü yapılır
    /// </summary>
    /// <param name="bin"></param>
    /// <param name="path"></param>
    /// <param name="checkPath"></param>
    void Add(CasObject bin, string path, bool checkPath);

    /// <summary>
    /// Bin'i remove eder
    /// </summary>
    /// <param name="bin"></param>
    void Remove(CasObject bin);

    /// <summary>
    /// Scanlanır ve hiçbir path değişmez
    /// </summary>
    /// <param name="bin"></param>
    void Scan(CasObject bin);

    /// <summary>
    /// İzlemeyi başlatır hiç bir path'da değişiklik olmaz
    /// </summary>
    /// <param name="bin"></param>
    void StartWatching(CasObject bin);

    /// <summary>
    /// Index'te ve target'da dosyayı var mı kontrol eder
    /// </summary>
    /// <param name="FileSignature"></param>
    /// <returns></returns>
    bool IndexFileExists(string FileSignature);
    /// <summary>
    /// Log messages are tagged with the bin name so entries from different watchers can be told
    /// apart.
    /// </summary>
    void Log(string binName, string logMsg);
  }
}

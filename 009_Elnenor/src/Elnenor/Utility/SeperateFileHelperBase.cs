using System.Collections.Generic;

namespace Elnenor.Utility
{
  public abstract class SeperateFileHelperBase : ISeperateFile
  {
    protected FileCopyClass m_PlainCopier;

    public abstract bool Copy(CopyParam param);

    public IMtsExportStorageHandler GetStorageHandlerFor (string folder)
    {
      return StorageHandlerFactory.GetStorageHandlerForPath(folder);
    }

    public virtual void Cancel()
    {
      if (m_PlainCopier != null)
        m_PlainCopier.Cancel();
    }

    /// <summary>
    /// Returns false only when there is no main file. The length out-value is the total of the
    /// bytes actually deleted. Read-only attributes are cleared first because deleting a read-only
    /// file fails.
    /// </summary>
    public virtual bool Delete (string videoPath, ref long length)
    {
      List<string> files = GetAllFiles(videoPath);
      if (files.Count == 0)
        return false;
      
      length = 0;
      for (int i=0; i<files.Count; i++)
      {
        if (System.IO.File.Exists(files[i]))
        {
          length += new System.IO.FileInfo (files[i]).Length;
          System.IO.File.SetAttributes(files[i], System.IO.FileAttributes.Normal);
          System.IO.File.Delete(files[i]);
        }
      }
      return true;
    }

    public abstract List<string> GetAllFiles(string baseFilePath);

    /// <summary>
    /// bu metot, verilen video dosyasının yolu ile diğer tüm dosyaların yolunu alır ve toplam dosya büyüklüğünü geri döndürür...
    /// Hesplamada dosya uzantıları için fixed eklemesi yapılmamış, fixed eklendiğinde bazı dosyalar bulunmuyor
    /// </summary>
    /// <param name="baseFilePath">video dosyasının bulunduğu full dosya yolu</param>
    /// <returns></returns>
    public virtual long GetTotalFileSize(string baseFilePath)
    {
      // Any failure, such as a file vanishing while lengths are read, yields the total counted so
      // far instead of an exception.
      long length = 0;
      try
      {
        List<string> files = this.GetAllFiles(baseFilePath);
        foreach (string filePath in files)
          length += new System.IO.FileInfo(filePath).Length;
      }
      catch { }
      return length;
    }

    /// <summary>
    /// Copies one file of the package with a new plain copier, its progress passed on as this
    /// helper's own.
    /// </summary>
    protected bool CopyWithProgress(CopyParam copyParam)
    {
      m_PlainCopier = new FileCopyClass();
      m_PlainCopier.OnProgress += RaiseOnProgress;
      bool result = m_PlainCopier.Copy(copyParam);
      m_PlainCopier.OnProgress -= RaiseOnProgress;
      return result;
    }

    #region Events
    public event FileCopyClassEventHander OnProgress;
    protected void RaiseOnProgress(object sender, CasProgress progress)
    {
      if (OnProgress != null)
        OnProgress(sender, progress);
    }
    #endregion
  }
}

using System;

/// <summary>
/// One entry of the remote image disk cache (cache.dat): the key made from the remote URL, the
/// hash of the data it was stored with, and when it was last used. Newer entries survive the
/// cache size limit longer.
/// </summary>
public class CachedFileInfo
{
    public CachedFileInfo(string _RemoteUrlHash, string _DataHash)
    {
        RemoteUrlHash = _RemoteUrlHash;
        DataHash = _DataHash;
        LastAcess = DateTime.Now;
    }

    public string RemoteUrlHash { get; private set; }

    public string DataHash { get; private set; }

    public DateTime LastAcess { get; private set; }
}

/// <summary>
/// Keeps a disk cache of downloaded image bytes in an imgcache folder, keyed by remote URL hash,
/// with an index of entries stored in cache.dat. Callers push bytes with PushCacheInQueue and poll
/// UpdateCacheQueue. That may start a low-priority thread which writes one pending entry and
/// deletes up to ten queued old files. When the index grows past 500 entries, EraseFiles queues the
/// older half for deletion. Readers get a path from GetCachedFileUrl, then LoadCachedImageData
/// reads that file synchronously. m_CacheLock guards the index and files, while pending writes are
/// guarded by locking m_CacheQueue itself.
/// </summary>
public class CacheManager
{
	/// <summary>
	/// Entries written per background run; the do-while in UpdateCacheQueueBackground runs it at
	/// least once.
	/// </summary>
	private const int CACHE_FILES_NUM_PER_THREAD_RATE = 1;
	private const int FILES_REQUESTS_NUM_PER_THREAD_RATE = 1;
	/// <summary>
	/// Index from remote URL hash to CachedFileInfo, loaded lazily from cache.dat by InitCacheData
	/// and null until first use.
	/// </summary>
	private static System.Collections.Hashtable m_LocalCache = null;
	/// <summary>
	/// Pending writes keyed by remote URL hash, guarded by locking this table rather than
	/// m_CacheLock.
	/// </summary>
	private static System.Collections.Hashtable m_CacheQueue = new System.Collections.Hashtable();
	/// <summary>
	/// Entries chosen by EraseFiles for deletion and drained a few per background run; null until
	/// the first EraseFiles.
	/// </summary>
	private static System.Collections.ArrayList m_DeleteQueue = null;
	/// <summary>
	/// C# locks are reentrant, so helpers that lock this again on the same thread do not block.
	/// </summary>
	private static object m_CacheLock = new object();
	private static System.Threading.Thread m_CacheThread = null;
	private static string m_TemporaryCacheData;
	/// <summary>
	/// When the index count goes above this, CacheImage asks EraseFiles to queue the older half.
	/// </summary>
	private static int CACHE_FILES_LIMIT = 500;

	static CacheManager()
	{
		m_TemporaryCacheData = HWPath.TemporaryCachePath;
	}

	public static void PushCacheInQueue(string _RemoteUrlHash, byte[] _Source, string _DataHash)
	{
		lock (m_CacheQueue)
		{
			try
			{
				// Hashtable.Add throws ArgumentException on a duplicate key, so a second push for
				// a hash still pending is logged and dropped, and the first bytes are kept.
				m_CacheQueue.Add(_RemoteUrlHash, new CacheQueueItem()
				{
					Source = _Source,
					DataHash = _DataHash
				});

			}
			catch (System.ArgumentException e)
			{
				Print.Log(e.Message);
			}
		}
	}

	/// <summary>
	/// Returns the cached file's path rather than its bytes, or null when the hash is unknown or
	/// the file has vanished; a vanished file also drops its entry and rewrites cache.dat.
	/// </summary>
	public static string GetCachedFileUrl(string _RemoteUrlHash)
	{
		lock (m_CacheLock)
		{
			if (m_LocalCache == null)
			{
				InitCacheData();
			}
			if (m_LocalCache.ContainsKey(_RemoteUrlHash))
			{
				CachedFileInfo cache_info = m_LocalCache[_RemoteUrlHash] as CachedFileInfo;

				//File existence check
				bool cacheFileExists;
				lock (m_CacheLock)
				{
					cacheFileExists = System.IO.File.Exists(GetCachePath(cache_info.RemoteUrlHash));
				}

				if (!cacheFileExists)
				{
					RemoveFromLocalCache(cache_info.RemoteUrlHash);
					return null;
				}

				return GetCachePath(cache_info.RemoteUrlHash);
			}
		}
		return null;
	}

	public static void CancelCacheQueue()
	{
		lock (m_CacheQueue)
		{
			m_CacheQueue.Clear();
		}
	}

	public class LoadFileRequest
	{
		public LoadFileRequest(string _Url)
		{
			Url = _Url;
		}
		public string Url { get; private set; }
		public byte[] Data;
		public bool Result { get; set; }
		public bool Ready { get; set; }
	}

	/// <summary>
	/// _Request.Url must be a file path such as the one from GetCachedFileUrl; the load runs
	/// synchronously under m_CacheLock, so Ready is already true on return.
	/// </summary>
	public static void LoadCachedImageData(LoadFileRequest _Request)
	{
		_Request.Ready = false;
		_Request.Data = null;
		LoadFileRequestQueue(_Request);
	}

	/// <summary>
	/// Deletes every file and subdirectory under imgcache, cache.dat included, so InitCacheData
	/// then finds no index and leaves an empty table.
	/// </summary>
	public static void EraseCache()
	{
		lock (m_CacheLock)
		{
			string url = GetCacheDir();

			if (System.IO.Directory.Exists(url))
			{
				System.IO.DirectoryInfo cacheDir = new System.IO.DirectoryInfo(url);
				foreach (System.IO.FileInfo file in cacheDir.GetFiles())
				{
					file.Delete();
				}
				foreach (System.IO.DirectoryInfo directory in cacheDir.GetDirectories())
				{
					directory.Delete(true);
				}
			}
			InitCacheData();
		}
	}

	/// <summary>
	/// Meant to be polled; a new worker starts only when the previous thread has stopped and either
	/// queue has work, so a run still in progress is never overlapped by another from here.
	/// </summary>
	public static void UpdateCacheQueue()
	{
		if (ThreadIsFree() && CanUpdateCacheQueueBackground())
		{
			m_CacheThread = new System.Threading.Thread(UpdateCacheQueueBackground);
			m_CacheThread.Priority = System.Threading.ThreadPriority.Lowest;
			m_CacheThread.Start();
		}
	}

	class CacheQueueItem
	{
		public byte[] Source { get; set; }
		public string DataHash { get; set; }
	}

	private static bool ThreadIsFree()
	{
		return (m_CacheThread == null || m_CacheThread.ThreadState == System.Threading.ThreadState.Stopped);
	}

	/// <summary>
	/// Overwrites any existing file for the hash, then records the entry through AddCacheData;
	/// failures while writing are logged and swallowed.
	/// </summary>
	public static void CacheImage(byte[] _Source, string _RemoteUrlHash, string _DataHash)
	{
		lock (m_CacheLock)
		{
			if (m_LocalCache == null)
			{
				InitCacheData();
			}

			try
			{
				if (!System.IO.Directory.Exists(GetCacheDir()))
				{
					System.IO.Directory.CreateDirectory(GetCacheDir());
				}
				string file = GetCachePath(_RemoteUrlHash);
				System.IO.FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Create);
				fs.Write(_Source, 0, _Source.Length);
				fs.Close();

				CachedFileInfo file_info = new CachedFileInfo(_RemoteUrlHash, _DataHash);
				AddCacheData(_RemoteUrlHash, file_info);
			}
			catch (System.Exception e)
			{
				Print.LogError("CacheImage exception: " + e.Message + "\n" + e.StackTrace);
			}

			// Runs even when the write failed; with the limit of 500, the 501st entry makes
			// EraseFiles queue about half the index for deletion.
			if (m_LocalCache.Count > CACHE_FILES_LIMIT)
			{
				EraseFiles();
			}
		}
	}

	/// <summary>
	/// Rewrites cache.dat from the whole index after each removal, so every removal costs a full
	/// write.
	/// </summary>
	public static void RemoveFromLocalCache(string _RemoteUrlHash)
	{
		lock (m_CacheLock)
		{
			m_LocalCache.Remove(_RemoteUrlHash);
		}
		SaveCacheData();
	}

	/// <summary>
	/// Plain ordinal string equality; nothing is hashed here.
	/// </summary>
	public static bool CompareHash(string _RemoteUrlHash, string _OriginalHash)
	{
		return _RemoteUrlHash == _OriginalHash;
	}

	/// <summary>
	/// Deletes up to _Num queued entries in order, removing index 0 of the queue for each one so
	/// the snapshot and the queue stay aligned.
	/// </summary>
	private static void UpdateDeleteQueue(int _Num)
	{
		if (m_DeleteQueue == null)
		{
			return;
		}

		lock (m_CacheLock)
		{
			CachedFileInfo[] cache_infos = m_DeleteQueue.ToArray(typeof(CachedFileInfo)) as CachedFileInfo[];
			int num = 0;
			foreach (CachedFileInfo cache_info in cache_infos)
			{
				System.IO.FileInfo fInfo = new System.IO.FileInfo(GetCachePath(cache_info.RemoteUrlHash));
				string cached_file = fInfo.Name;
				// Stripping the extension gives back the key that GetCachePath was built from.
				cached_file = cached_file.Replace(".png", string.Empty);

				if (m_LocalCache.ContainsKey(cached_file))
				{
					RemoveFromLocalCache(cached_file);
				}
				fInfo.Delete();
				m_DeleteQueue.RemoveAt(0);

				if (++num >= _Num)
				{
					break;
				}

			}
		}
	}

	public static void EraseFiles()
	{
		lock (m_CacheLock)
		{
			m_DeleteQueue = GetSortedByUsageFileArr(GetCacheDir());

			// The list is newest first, so its first half leaves the queue and the older half is
			// deleted: for 10 entries indices 0 to 4 leave it, for 501 entries the 251 oldest stay.
			m_DeleteQueue.RemoveRange(0, m_DeleteQueue.Count / 2);
		}
	}

	/// <summary>
	/// cache.dat holds three lines per entry: remote URL hash, data hash, last access time; reading
	/// stops at end of file or at the first empty line.
	/// </summary>
	private static void InitCacheData()
	{
		m_LocalCache = new System.Collections.Hashtable();

		try
		{
			if (System.IO.File.Exists(GetLocalCacheDataPath()))
			{
				System.IO.FileStream stream = new System.IO.FileStream(GetLocalCacheDataPath(), System.IO.FileMode.Open);
				System.IO.StreamReader reader = new System.IO.StreamReader(stream);
				string key = string.Empty;
				while ((key = reader.ReadLine()) != string.Empty && key != null)
				{
					string hash = reader.ReadLine();
					System.DateTime date = System.DateTime.Parse(reader.ReadLine());
					CachedFileInfo file_info = new CachedFileInfo(key, hash);
					m_LocalCache.Add(key, file_info);
				}
				reader.Dispose();
				stream.Close();
			}
		}
		catch (System.ArgumentException e)
		{
			// A duplicate key in cache.dat makes Hashtable.Add throw ArgumentException, and the
			// whole cache is then wiped and rebuilt empty.
			Print.Log("Init cache error! (" + e.Message + ")");
			EraseCache();
		}
	}

	private static void SaveCacheData()
	{
		lock (m_CacheLock)
		{
			System.IO.FileStream stream = new System.IO.FileStream(GetLocalCacheDataPath(), System.IO.FileMode.Create);
			System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);
			writer.Write(GetSerializedLocalCacheData());
			writer.Dispose();
		}
	}

	/// <summary>
	/// An existing entry is dropped first, which rewrites cache.dat without it, so appending the
	/// new three-line record leaves one record per key.
	/// </summary>
	private static void AddCacheData(string _Hash, CachedFileInfo _Info)
	{
		lock (m_CacheLock)
		{
			if (m_LocalCache.ContainsKey(_Hash))
			{
				RemoveFromLocalCache(_Hash);
			}

			m_LocalCache.Add(_Hash, _Info);

			System.IO.FileStream fs = new System.IO.FileStream(GetLocalCacheDataPath(), System.IO.FileMode.Append); ;
			fs.Seek(fs.Length, System.IO.SeekOrigin.Begin);
			System.IO.StreamWriter writer = new System.IO.StreamWriter(fs);
			writer.WriteLine(_Info.RemoteUrlHash);
			writer.WriteLine(_Info.DataHash);
			writer.WriteLine(_Info.LastAcess);
			writer.Dispose();
		}
	}

	private static string GetSerializedLocalCacheData()
	{
		System.IO.StringWriter writer = new System.IO.StringWriter();
		foreach (System.Collections.DictionaryEntry entry in m_LocalCache)
		{
			CachedFileInfo info = entry.Value as CachedFileInfo;
			writer.WriteLine(info.RemoteUrlHash);
			writer.WriteLine(info.DataHash);
			writer.WriteLine(info.LastAcess);
		}
		return writer.ToString();
	}

	private static string GetLocalCacheDataPath()
	{
		return HWPath.Combine(GetCacheDir(), "cache.dat");
	}

	private static string GetCachePath(string _Hash)
	{
		return HWPath.Combine(GetCacheDir(), _Hash + ".png");
	}

	private static string GetCacheDir()
	{
		return HWPath.Combine(m_TemporaryCacheData, "imgcache");
	}

	/// <summary>
	/// Insertion sort by descending LastAcess, newest first: times 3, 1, 2 give [3], then [3,1],
	/// then [3,2,1]; an entry with an equal time goes before the existing one.
	/// </summary>
	private static System.Collections.ArrayList GetSortedByUsageFileArr(string _Dir)
	{
		System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
		foreach (System.Collections.DictionaryEntry entry in m_LocalCache)
		{
			CachedFileInfo f_info = entry.Value as CachedFileInfo;
			CachedFileInfo[] itemsArray = arrayList.ToArray(typeof(CachedFileInfo)) as CachedFileInfo[];
			int i = 0;
			for (; i < itemsArray.Length; i++)
			{
				if (f_info.LastAcess < itemsArray[i].LastAcess)
				{
					continue;
				}
				break;
			}
			arrayList.Insert(i, f_info);
		}
		return arrayList;
	}

	/// <summary>
	/// Sums the sizes of the .png files directly in _Path, not those in subdirectories.
	/// </summary>
	private static long GetDirSize(string _Path)
	{
		string[] files = System.IO.Directory.GetFiles(_Path, "*.png");
		long size = 0;

		foreach (string file in files)
		{
			size += (new System.IO.FileInfo(file)).Length;
		}

		return size;
	}

	private static long GetLocalCacheSize()
	{
		return GetDirSize(GetCacheDir());
	}

	/// <summary>
	/// True when there are pending writes or pending deletions.
	/// </summary>
	private static bool CanUpdateCacheQueueBackground()
	{
		bool queue_free = true;
		lock (m_CacheQueue)
		{
			queue_free = m_CacheQueue.Count > 0 || (m_DeleteQueue != null && m_DeleteQueue.Count > 0);
		}
		return queue_free;
	}

	/// <summary>
	/// Works on a clone of the pending writes, so disk I/O runs without holding m_CacheQueue's
	/// lock.
	/// </summary>
	private static void UpdateCacheQueueBackground()
	{
		System.Collections.Hashtable current_cache_queue = null;

		lock (m_CacheQueue)
		{
			current_cache_queue = (System.Collections.Hashtable)m_CacheQueue.Clone();
			if (m_LocalCache == null)
			{
				InitCacheData();
			}
		}

		//cache queue logic
		int limit = 0;
		do
		{
			// Hashtable enumeration order is unspecified, so which pending entry gets written
			// first does not follow push order.
			System.Collections.IDictionaryEnumerator cache_queue_enumerator = current_cache_queue.GetEnumerator();
			if (cache_queue_enumerator.MoveNext())
			{
				System.Collections.DictionaryEntry entry = (System.Collections.DictionaryEntry)cache_queue_enumerator.Current;
				CacheQueueItem data = entry.Value as CacheQueueItem;
				CacheImage(data.Source, entry.Key as string, data.DataHash);
				lock (m_CacheQueue)
				{
					// The key may already be gone if CancelCacheQueue cleared the table while the
					// write ran.
					if (m_CacheQueue.ContainsKey(entry.Key))
						m_CacheQueue.Remove(entry.Key);
				}
			}
		} while (++limit < CACHE_FILES_NUM_PER_THREAD_RATE);

		//delete queue logic
		for (int i = 0; i < 10; ++i)
		{
			// At most ten deletions happen per run, one per UpdateDeleteQueue call.
			if (m_DeleteQueue == null)
				break;
			if (m_DeleteQueue.Count == 0)
				break;
			UpdateDeleteQueue(1);
		}
	}

	/// <summary>
	/// Result is true only when the file existed and was read; Ready is set in finally, so a
	/// polling caller sees completion even after an exception.
	/// </summary>
	private static void LoadFileRequestQueue(LoadFileRequest _Request)
	{
		lock (m_CacheLock)
		{
			try
			{
				bool cached = System.IO.File.Exists(_Request.Url);
				if (cached)
				{
					using (System.IO.FileStream sourceStream = System.IO.File.OpenRead(_Request.Url))
					{
						using (System.IO.MemoryStream outputStream = new System.IO.MemoryStream())
						{
							_Request.Data = new byte[sourceStream.Length];
							sourceStream.Read(_Request.Data, 0, (int)sourceStream.Length);
						}
					}
					_Request.Result = true;
				}
				else
				{
					_Request.Result = false;
				}
			}
			catch (System.Exception e)
			{
				Print.Log("LoadCachedImageData exception: " + e.Message);
				_Request.Result = false;
			}
			finally
			{
				_Request.Ready = true;
			}
		}
	}
}

/*
 * Lazily loads the StoreSettings resource on first read and caches it; assigning null makes the
 * next read load it again.
 */
using UnityEngine;

namespace ValneZo.Store
{
	public class StoreDownloader : SingletonSpawnBehaviour<StoreDownloader>
	{
		private StoreSettings _settings = null;

		public StoreSettings settings
		{
			get
			{
				if (_settings == null)
				{
					_settings = ResourceLoader.Load<StoreSettings>("StoreSettings", true);
				}
				return _settings;
			}
			set
			{
				_settings = value;
			}
		}
	}
}

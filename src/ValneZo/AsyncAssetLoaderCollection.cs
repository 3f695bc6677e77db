/*
 * Groups AsyncAssetLoader objects and reports one combined state. Done and success need all
 * loaders; warning, error, timeout and started need any one. Progress comes in two forms: the
 * share of finished loaders, or the mean of each loader's own progress. Loaders enter through
 * RequestLoader, RequestLoaders, Add or AddRange, and the class also works as an ICollection over
 * the same backing list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
namespace ValneZo
{
	public class AsyncAssetLoaderCollection : IAsyncLoader, ICollection<AsyncAssetLoader>
	{
		/// <summary>
		/// Not filled from the loaders; asset and bytes hold whatever a caller assigns.
		/// </summary>
		public object asset { get; set; }
		public T GetAsset<T>() where T: class
		{
			return asset as T;
		}

		public byte[] bytes { get; set; }

		public bool isDone {
			get {
				// Enumerable.All is true on an empty list, so a collection with no loaders counts
				// as done, while the Any-based flags below read false.
				return _assetLoaders.All( (aal) => aal.isDone );
			}
		}

		public bool isWarning {
			get {
				return _assetLoaders.Any((aal) => aal.isWarning);
			}
		}

		public bool isError {
			get {
				return _assetLoaders.Any((aal) => aal.isError);
			}
		}

		public bool isTimedOut {
			get {
				return _assetLoaders.Any((aal) => aal.isTimedOut);
			}
		}

		public bool isStarted {
			get {	
				return _assetLoaders.Any((aal) => aal.isStarted);
			}
		}

		public float progress
		{
			get{
				return CalculateProgress();
			}
		}

		/// <summary>
		/// Counts whole finished loaders only; for example, 2 done of 4 gives 0.5. With none done,
		/// or no loaders at all, it returns 0 before dividing.
		/// </summary>
		float CalculateProgress()
		{		
			float done = _assetLoaders.FindAll( (aal) => aal.isDone).Count;
			
			if( done.IsZero() || _assetLoaders.Count.IsZero()){
				return 0.0f;
			}

			return done / _assetLoaders.Count;
		}

		public float accurateProgress
		{
			get{
				return CalculateAccurateProgress();
			}
		}
		
		/// <summary>
		/// Averages partial progress; for example, loaders at 0.5 and 1.0 give 0.75. A zero total
		/// or an empty list returns 0 and so avoids dividing by a zero count.
		/// </summary>
		float CalculateAccurateProgress()
		{		
			float progressCounter = 0.0f;
			
			for( int progressLoopCounter = 0; progressLoopCounter < _assetLoaders.Count; progressLoopCounter++ ){
				AsyncAssetLoader alr = _assetLoaders[progressLoopCounter];
				progressCounter += alr.progress;
			}
			
			if(progressCounter.IsZero() || _assetLoaders.Count.IsZero())
			{
				return 0.0f;
			}
			
			return progressCounter / _assetLoaders.Count;
		}
		
		public string response {
			get {
				return PrintAssetLoaders( _assetLoaders );
			}
		}
		
		/// <summary>
		/// A single loader's response passes through unchanged; any other count is formatted
		/// through the list's DebugLog extension.
		/// </summary>
		private string PrintAssetLoaders( List<AsyncAssetLoader> responses )
		{
			if( responses.Count == 1 ){
				return responses[0].response;
			}
			return _assetLoaders.DebugLog(10, true);
		}
		
		public int count {
			get { return _assetLoaders.Count; }
		}

		/// <summary>
		/// True when every loader is done and each one reports success.
		/// </summary>
		public bool isSuccess {
			// The isDone check matters because All alone would pass loaders that report success
			// early.
			get {
				return	isDone && 
						_assetLoaders.All( (alr) => alr.isSuccess );
			}
		}
		
		public AsyncAssetLoader this[ int index ] {
			get {return _assetLoaders[index];}
			set {_assetLoaders[index] = value;}
		}
		
		/// <summary>
		/// Each loader is reset before the list is emptied, so loaders already handed out by
		/// RequestLoader are reset too.
		/// </summary>
		public void Reset()
		{
			foreach( AsyncAssetLoader alr in _assetLoaders ){
				alr.Reset();
			}
			
			_assetLoaders.Clear();
		}
		
		/// <summary>
		/// Each new loader is also added to this collection, so it counts toward isDone and
		/// progress here as well.
		/// </summary>
		public List<AsyncAssetLoader> RequestLoaders( int count )
		{
			var assetLoaders = new List<AsyncAssetLoader>();
			for(int i = 0; i < count; i++){
				assetLoaders.Add(RequestLoader());
			}
			
			return assetLoaders;
		}

		public AsyncAssetLoader RequestLoader()
		{
			var assetLoader = new AsyncAssetLoader();
			Add(assetLoader);
			
			return assetLoader;
		}


		#region ICollection implementation

		public void Add (AsyncAssetLoader item)
		{
			_assetLoaders.Add(item);
		}

		public void Clear ()
		{
			_assetLoaders.Clear();
		}

		public bool Contains (AsyncAssetLoader item)
		{
			return _assetLoaders.Contains(item);
		}

		public void Sort (Comparison<AsyncAssetLoader> comparison)
		{
			_assetLoaders.Sort(comparison);
		}

		public void CopyTo (AsyncAssetLoader[] array, int arrayIndex)
		{ _assetLoaders.CopyTo(array, arrayIndex); }
		
		public void AddRange (IEnumerable<AsyncAssetLoader> collection)
		{ _assetLoaders.AddRange(collection); }
		
		public bool Remove (AsyncAssetLoader item)
		{ return _assetLoaders.Remove(item); }


		public int Count { get { return _assetLoaders.Count; } }

		public bool IsReadOnly { get{return false;} }

		#endregion

		public int RemoveAll (Predicate<AsyncAssetLoader> match)
		{ return _assetLoaders.RemoveAll(match); }

		#region ICollection enumerator implementation

		public IEnumerator<AsyncAssetLoader> GetEnumerator ()
		{ return _assetLoaders.GetEnumerator(); }

		#endregion
		
		#region IEnumerable explicit implementation
				
		IEnumerator IEnumerable.GetEnumerator()
		{ return GetEnumerator(); }
		
		#endregion

		/// <summary>
		/// The single backing list behind every member; count, Count and the indexer all read it.
		/// </summary>
		List<AsyncAssetLoader> _assetLoaders = new List<AsyncAssetLoader>();

		/// <summary>
		/// Lists loaders from the last index down, each passed through StringExtension.Clamp with
		/// 20.
		/// </summary>
		public override string ToString ()
		{
			var sb = new System.Text.StringBuilder("AsyncAssetLoaderCollection isError: "+isError+", isWarning: "+isWarning+"\n");
			for(int i = count-1; i >= 0; i--){
				sb.AppendLine(i + ": " + StringExtension.Clamp(_assetLoaders[i].ToString(), 20));
			}

			return sb.ToString();
		}

		public void DebugLog()
		{
			var sb = new System.Text.StringBuilder("AsyncAssetLoaderCollection isError: "+isError+", isWarning: "+isWarning+", isDone: "+isDone+", isStarted: "+isStarted+"\n");
			for(int i = count-1; i >= 0; i--){
				sb.AppendLine(i + " " + _assetLoaders[i]);
			}

			Debug.Log(sb);
		}

		/// <summary>
		/// The summary line is logged as an error; then only the loaders in error dump their own
		/// details.
		/// </summary>
		public void DebugLogError()
		{
			Debug.LogError("AsyncAssetLoaderCollection isError: "+isError+", isWarning: "+isWarning+"\n");
			for(int i = count-1; i >= 0; i--){
				if(_assetLoaders[i].isError){
					_assetLoaders[i].DebugLog();
				}
			}
		}
		/// <summary>
		/// Same pattern as DebugLogError, but it logs only the loaders that have a warning.
		/// </summary>
		public void DebugLogWarning()
		{
			Debug.Log("AsyncAssetLoaderCollection isError: "+isError+", isWarning: "+isWarning+"\n");
			for(int i = count-1; i >= 0; i--){
				if(_assetLoaders[i].isWarning){
					_assetLoaders[i].DebugLog();
				}
			}
		}


		public void Finish()
		{
			// An empty collection gets one new loader first, so Finish always has at least one
			// loader to finish.
			if(_assetLoaders.Count == 0) Add(new AsyncAssetLoader());
			_assetLoaders.ForEach((aal) => aal.Finish());
		}

		/// <summary>
		/// Appends the other collection's loaders; the other collection's own list is not changed.
		/// </summary>
		public void Add( AsyncAssetLoaderCollection asyncAssetLoaderCollection )
		{
			AddRange(asyncAssetLoaderCollection._assetLoaders);
		}
	}
}

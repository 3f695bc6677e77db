using System;
using UnityEngine;

namespace ValneZo.Store.Amazon
{
	/// <summary>
	/// Debug item data API. 
	/// </summary>
	[Serializable]
	public enum DebugItemDataAPI
	{
		/// <summary>
		/// Default is the ordinary outcome; Failed selects a failure.
		/// </summary>
		Default,
		Failed
	}
		
	/// <summary>
	/// Debug user API. 
	/// </summary>
	[Serializable]
	public enum DebugUserAPI
	{
		Default,
		Failed
	}

	/// <summary>
	/// Debug purchase API. 
	/// </summary>
	[Serializable]
	public enum DebugPurchaseAPI
	{
		/// <summary>
		/// Outcome chosen for a debug purchase.
		/// </summary>
		Default,
		AlreadyEntitled,
		InvalidSku,
		Failed
	}

	/// <summary>
	/// Debug purchase update API. 
	/// </summary>
	[Serializable]
	public enum DebugPurchaseUpdatesAPI
	{
		Default,
		Failed
	}
}

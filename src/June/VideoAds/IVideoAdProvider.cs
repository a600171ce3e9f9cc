using System;
using System.Collections.Generic;

namespace June.VideoAds
{
	/// <summary>
	/// Base of the video ad providers. A provider calls FireOnAdStart when its ad starts and
	/// FireOnAdEnd(completed) when it closes, which answers the callback ShowAd stored.
	/// </summary>
	public abstract class IVideoAdProvider
	{
		protected Action<bool> _OnAdEndCallback;

		public abstract string ProviderName { get; }
		public abstract bool IsSupported { get; }
		public abstract bool IsInitialized { get; }
		public abstract bool IsReady { get; }

		/// <summary>
		/// Initializes with the provider's defaults.
		/// </summary>
		public virtual void Initialize()
		{
			Initialize( null );
		}

		public abstract void Initialize( IDictionary<string, object> config );

		public abstract void ShowAd( IDictionary<string, object> config, Action<bool> callback );

		protected static object GetParameterValue( IDictionary<string, object> config, string key, object defaultValue )
		{
			if( null != config && config.ContainsKey( key ) )
			{
				return config[key];
			}
			return defaultValue;
		}

		protected void FireOnAdStart()
		{
			Util.Log( "[" + ProviderName + "] ad started" );
		}

		protected void FireOnAdEnd( bool completed )
		{
			Action<bool> callback = _OnAdEndCallback;
			_OnAdEndCallback = null;
			if( null != callback )
			{
				callback( completed );
			}
		}
	}
}

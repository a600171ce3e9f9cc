/*
 * Event arguments that carry a single settable text message.
 */
using System;

namespace GoogleMobileAds.Api
{
public class AdFailedToLoadEventArgs : EventArgs
	{

		public string Message { get; set; }
	}
}

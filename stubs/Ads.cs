// Stand-in of the ad network's plugin: it serves no ads. Showing prints that the ad is shown and,
// for an interstitial, reports it closed at once through the callback.
using System;

namespace Ads {

	public delegate void AdClosedCallback();

	public class Banner {
		public void Show() { Console.WriteLine("[ad] banner shown"); }
	}

	public class Interstitial {
		public bool IsLoaded { get; private set; }
		public AdClosedCallback OnClosed;
		public void Load() { IsLoaded = true; }
		public void Show() {
			IsLoaded = false;
			Console.WriteLine("[ad] interstitial shown");
			if (OnClosed != null) OnClosed();
		}
	}
}

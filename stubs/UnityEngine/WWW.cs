// Stands in for the Unity engine: WWW never reaches a network; it completes on the next frame, with the file of a
// file:// URL when it exists (its texture blank), else with an error.

namespace UnityEngine
{
	public sealed class WWW
	{
		readonly int m_Frame;
		public WWW(string url) { this.url = url; m_Frame = Time.frameCount; }
		public string url { get; private set; }
		public bool isDone { get { return Time.frameCount > m_Frame; } }
		public string error { get { return isDone && !(url.StartsWith("file://") && System.IO.File.Exists(url.Substring(7))) ? "Couldn't resolve host (no network in the headless engine)" : null; } }
		public Texture2D texture { get { return new Texture2D(8, 8); } }
	}
}

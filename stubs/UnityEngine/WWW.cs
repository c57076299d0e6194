// Stands in for the Unity engine (UnityEngine): WWW, used to read files under
// Application.streamingAssetsPath. The request completes on the next frame. Art isn't shipped: a
// picture that isn't there comes back as the blank placeholder, as if the file were there.
using System.IO;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		readonly string m_url;
		readonly int m_frame;

		public WWW(string url)
		{
			m_url = url;
			m_frame = Time.frameCount;
		}

		public bool isDone { get { return Time.frameCount > m_frame; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return null; } }
		public Texture2D texture { get { return Texture2D.Placeholder(Path.GetFileNameWithoutExtension(m_url)); } }
	}
}

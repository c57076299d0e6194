// Stands in for the Particle2DSystem renderer (2D particle effects): a plain stand-in that keeps the
// values set on it and draws nothing.
using UnityEngine;

public class Particle2DSystem : MonoBehaviour
{
	[System.Serializable]
	public class ConfigValues
	{
		public Texture texture;
		public Color startColor = Color.white;
		public Color endColor = Color.white;
	}

	public ConfigValues configValues = new ConfigValues();
	public string sortingLayerName = "Default";
	public int sortingOrder;
	public bool playOnAwake = true;

	public void Play() { }
	public void Stop(bool clear = true) { }
}

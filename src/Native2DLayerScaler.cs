using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO
{
	/// <summary>
	/// Keeps this 2D layer at the inverse of 100 times the canvas scale, as BackgroundLayer does
	/// once; the reference canvas may be set or changed at any time.
	/// </summary>
	public class Native2DLayerScaler : MonoBehaviour
	{
		public CanvasScaler referenceCanvas;

		void Update()
		{
			if (referenceCanvas)
			{
				Vector3 canvasScale = referenceCanvas.transform.localScale * 100;
				transform.localScale = new Vector3(1 / canvasScale.x, 1 / canvasScale.y, 1 / canvasScale.z);
			}
		}
	}
}

/*
 * Cancels the canvas scale on this layer once at start, also in the editor: a canvas scale of
 * 0.005 gives a local scale of 2.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALVETRO{
// 适配此图层的背景图，不至于有边缘白边
	[ExecuteInEditMode]
public class BackgroundLayer : MonoBehaviour
{
	public CanvasScaler referenceCanvas;
		// Use this for initialization
		void Start()
		{
			if (referenceCanvas) {

				Vector3 canvasScale = referenceCanvas.transform.localScale*100;

				transform.localScale = new Vector3(1/canvasScale.x,1/canvasScale.y,1/canvasScale.z);
				}

		}

	}
}

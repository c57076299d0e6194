// Stands in for the Bones2D skeletal animation renderer (Bones2D.Armature): a plain stand-in that
// keeps the values set on it and draws nothing.
using UnityEngine;

namespace Bones2D
{
	public class Armature : MonoBehaviour
	{
		public int animIndex;
	}
}

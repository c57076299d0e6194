using UnityEngine;

namespace JALVETRO
{
	/// <summary>
	/// An egg cracking into a container. Like PourIngredient.isPouring, the flag is static, so the
	/// layers send back any drop made while an egg is cracking.
	/// </summary>
	public class CrackEgg : MonoBehaviour
	{
		public static bool isCracking = false;
	}
}

// Stand-in for the Nicoplv face asset's FaceAnimator: keeps the eye and mouth expressions shown, written from the game's callers.
using UnityEngine;

namespace Nicoplv.Characters
{
	public class FaceAnimator : MonoBehaviour
	{
		public enum EyeExpressions { Default, Relieved, Angry }
		public enum MouthExpressions { Default, Confused, Angry }

		[SerializeField] EyeExpressions m_Eye;
		[SerializeField] MouthExpressions m_Mouth;

		/// <summary>The expressions shown now.</summary>
		public EyeExpressions eye { get { return m_Eye; } }
		public MouthExpressions mouth { get { return m_Mouth; } }

		public void SetEye(EyeExpressions expression) { m_Eye = expression; }
		public void SetMouth(MouthExpressions expression) { m_Mouth = expression; }
	}
}

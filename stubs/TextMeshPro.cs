// Stand-in for TextMeshPro (TMP_Text, TextMeshProUGUI, TMP_Dropdown), written from the game's callers.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : MonoBehaviour
	{
		[SerializeField] string m_text = "";

		public string text { get { return m_text; } set { m_text = value ?? ""; } }
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TMP_Dropdown : Selectable
	{
		[SerializeField] int m_Value;

		/// <summary>The chosen option's index; -1 means nothing chosen (a dropdown with a placeholder).</summary>
		public int value { get { return m_Value; } set { m_Value = value; } }

		public void SetValueWithoutNotify(int input) { m_Value = input; }
	}
}

/*
 * Sets a button's fill level, for example the share of challenges completed out of all of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomFilledButton : MonoBehaviour
{
	[System.Serializable]
	public class EditorReferences
	{
		public Image fillImage;
	}

	[SerializeField]
	public EditorReferences references = new EditorReferences();

	public void SetFillAmount(float amount)
	{
		references.fillImage.fillAmount = amount;
	}
}

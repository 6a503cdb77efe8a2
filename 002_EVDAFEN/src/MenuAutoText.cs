/*
 * On Awake, replaces a tk2dTextMesh's text with its localised value, using the current text as the
 * key and word-wrapping it when WordWrapWidth is positive. It can then add a BoxCollider.
 */
using Quaravel.Localisation;
using UnityEngine;

public class MenuAutoText : MonoBehaviour {

	
	#region Inspector Variables
	public bool AddCollider = false;
	public float WordWrapWidth = 0f;
	#endregion
	
	#region Monobehaviours
	private void Awake()
	{
		tk2dTextMesh txt = GetComponent<tk2dTextMesh>();
		if (txt != null)
		{
			string theText = null;
			if (WordWrapWidth > 0f)
			{
				theText = LocalisationManager.Instance.GetTextValue(txt.text).WordWrap(WordWrapWidth,(string pWordToMeasure) =>{
					return txt.GetEstimatedMeshBoundsForString(pWordToMeasure).size.x;
				});
			}
			else
			{
				theText = LocalisationManager.Instance.GetTextValue(txt.text);
			}

			txt.text = theText;
			// maxChars is set to the new length so the mesh has room for the whole localised
			// string.
			txt.maxChars = theText.Length;
			txt.Commit();

			if (AddCollider)
			{
				gameObject.AddComponent<BoxCollider>();
			}
		}
	}
	#endregion
}

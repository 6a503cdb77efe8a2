/*
 * Each frame, once the active social client's name contains Scoreloop, writes that name to this
 * object's GUIText and removes this component.
 */
using UnityEngine;

public class ShowBuildTag : MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {
		if (Social.Active != null && Social.Active.ToString().IndexOf("Scoreloop") >= 0)
		{
			GUIText gui = (GUIText)this.GetComponent("GUIText");
			if (gui != null)
			{
				gui.text = Social.Active.ToString();
			}
			GameObject.Destroy(this);
		}
	}
}

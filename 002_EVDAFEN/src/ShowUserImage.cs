/*
 * Makes sure the active social client is the Scoreloop client, creating one when its name lacks
 * that word, and shows the local user's image on this object's material. It then authenticates
 * and, in the callback, sets a welcome or failure message on each TextMesh and GUIText of objects
 * tagged UserLogin. The texture is assigned once, before authentication finishes.
 */
using UnityEngine;
using System;

using EVDAFEN;

public class ShowUserImage : MonoBehaviour {
	
	// Start
	void Start() {
		if (Social.Active == null || Social.Active.ToString().IndexOf("Scoreloop") < 0) {
			Social.Active = Scoreloop.CoreSocial.API.ScoreloopSocialClient.Create();
		}
		
		// Default image
		gameObject.renderer.material.mainTexture = Social.Active.localUser.image;
		
		// Try to login
		// Then update the labels
		Social.Active.Authenticate(Social.Active.localUser, delegate(bool result) {
			
			// For each whole tag one welcome
			String tagGroup = "UserLogin";
			GameObject[] welcomes = GameObject.FindGameObjectsWithTag(tagGroup);
			foreach(GameObject welcome in welcomes)
			{
				// Update it's label
				TextMesh tm = (TextMesh)welcome.GetComponent(typeof(TextMesh));
				GUIText gui = (GUIText)welcome.GetComponent(typeof(GUIText));
				if (tm != null)
				{
					tm.text = result ? "Welcome back:\n" + Social.Active.localUser.userName : "Authentication failed!";
				}
				if (gui != null)
				{
					gui.text = result ? "We meet again, " + Social.Active.localUser.userName : "Authentication failed!";
				}
			}
		});
	}
	
	// Update
	void Update() {  }
}

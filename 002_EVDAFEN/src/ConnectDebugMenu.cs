/*
 * Wraps a debug UI built on the manager's connection in the component's lifecycle: Start creates
 * it, Update and OnGUI forward to it, OnDestroy tears it down, and a button reopens it while it is
 * hidden.
 */
using UnityEngine;
using Quaravel.DebugTools;

public class ConnectDebugMenu : MonoBehaviour
{
	private DebugUI _debugUI;
	
	// Use this for initialization
	void Start () {	
		_debugUI = new DebugUI (EVDAFEN.QuaravelManager.Instance.Connection);
	}
	
    void Update(){
		if (_debugUI != null) 
		{
			_debugUI.Update ();
		}
	}

    void OnDestroy(){
        if (_debugUI != null) 
		{
			_debugUI.Destroy ();
			_debugUI = null;
		}
    }

	void OnGUI () {
		if (_debugUI != null) 
		{
			_debugUI.OnGUI ();
			if (!_debugUI.IsVisible)
			{
				if (GUILayout.Button("Debug Menu")) {
					_debugUI.Open ();
				}
			}
		}
	}
}

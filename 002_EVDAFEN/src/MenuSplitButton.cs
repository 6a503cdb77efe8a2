/*
 * Button made of a label text and a value text laid out side by side, with a BoxCollider resized
 * to cover both.
 */
using UnityEngine;

public class MenuSplitButton : MenuButton {

	public DynamicFont LabelMesh;
	public DynamicFont ValueMesh;
	
	public string Label {
		get {
			return LabelMesh.Text;
		}
		set {
			LabelMesh.Text = value;
			Renderer r = LabelMesh.GetComponent<Renderer>();
		 	if (r != null) {
                Vector3 pos = ValueMesh.transform.localPosition;
                // The value text starts 0.1 units to the right of the label's rendered width.
                pos.x = LabelMesh.transform.localPosition.x + r.bounds.size.x + .1f;
                ValueMesh.transform.localPosition = pos;
            }
            UpdateBounds();
		}
	}

	private bool _refresh;
	
	private void Update() {
		if (_refresh) {
			_refresh = false;
			Renderer r = LabelMesh.GetComponent<Renderer>();
		 	if (r != null) {
                Vector3 pos = ValueMesh.transform.localPosition;
                pos.x = LabelMesh.transform.localPosition.x + r.bounds.size.x + .1f;
                ValueMesh.transform.localPosition = pos;
                ValueMesh.Refresh();
            }
            UpdateBounds();
		}
	}
    
    protected string ValueLabel {
        get {
            return ValueMesh.Text;
        }
        set {   
            ValueMesh.Text = value;
            UpdateBounds();
        }
    }

	/// <summary>
	/// The collider spans the label bounds plus the 0.1 gap and the value's width. Its centre is
	/// measured from the label's transform and shifted right by half of that extra width. Example:
	/// a label 2 wide and a value 1 wide give a size x of 3.1, with the centre 0.55 right of the
	/// label's centre.
	/// </summary>
	private void UpdateBounds()
	{
		BoxCollider bounds = GetComponent<BoxCollider>();
		if (bounds == null)
			bounds = gameObject.AddComponent<BoxCollider>();
        bounds.size = LabelMesh.GetComponent<Renderer>().bounds.size + 
					 new Vector3(.1f + ValueMesh.GetComponent<Renderer>().bounds.size.x, 0f, 0f);
        bounds.center = LabelMesh.GetComponent<Renderer>().bounds.center - LabelMesh.transform.position + 
			new Vector3(.1f + ValueMesh.GetComponent<Renderer>().bounds.size.x, 0f, 0f)*.5f;
	}
	
	private void Awake()
	{
		// Records the label's configured font colour as the button's original colour.
		SetOrgColor(DynamicFontSettings.Instance.GetColor(LabelMesh.FontColor));
	}
}

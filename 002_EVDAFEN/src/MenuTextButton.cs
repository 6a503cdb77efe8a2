/*
 * Button around a child DynamicFont text. Its BoxCollider is rebuilt to fit each new text and
 * enlarged while the button is pressed.
 */
using UnityEngine;

public class MenuTextButton : MenuButton {

	private DynamicFont _dynamicFont = null;
	protected Vector3 _orgColliderSize;
    public bool ExtraLargeCollider = false;
	
	public DynamicFont DynamicFont {
		get {
			if (_dynamicFont == null) {
				_dynamicFont = GetComponentInChildren<DynamicFont>();
			}
			return _dynamicFont;
		}
	}
	
	private void Awake()
    {
        BoxCollider col = transform.GetComponent<BoxCollider>();
        if (col != null)
        {
            _orgColliderSize = col.size;
        }
    }

    public void SetText(string txt)
    {
        SetText(txt, DynamicFont.Anchor);
    }
	
	/// <summary>
	/// DestroyImmediate removes the old collider before the new one is added. The new size gets
	/// 0.07 of padding per axis (0.2 with ExtraLargeCollider), its height is halved, and the result
	/// is kept as the rest size for SetDrag.
	/// </summary>
	public virtual  void SetText(string txt, TextAnchor anchor) {
        DynamicFont.Text = txt;
        DynamicFont.Anchor = anchor;
        
		if (gameObject.GetComponent<BoxCollider>() != null)
		    DestroyImmediate(gameObject.GetComponent<BoxCollider>());
		BoxCollider col = gameObject.AddComponent<BoxCollider>();
        Vector3 size;
        if (ExtraLargeCollider)
        {
            size = col.size + Vector3.one * .2f;
        }
        else
        {
            size = col.size + Vector3.one * .07f;
        }
        size.y *= .5f;
        col.size = size;
		
		_orgColliderSize = size;
	}
	
	public void SetAnchor(TextAnchor anchor) {
		SetText(DynamicFont.Text, anchor);
	}
	
	public tk2dTextMesh GetTextMesh() {
		return DynamicFont.GetTextMesh();
	}
	
	protected override void UpdateColor(Color c) {
	}
	
	public override void SetDrag(bool isDragging) {
		BoxCollider col = GetComponent<BoxCollider>();
		if (col != null) {
			if (isDragging) {
				// While pressed, each axis grows by 1.5 times the rest height: a rest size of (2,
				// 0.4, 0.1) becomes (2.6, 1.0, 0.7). This helps the release still land on the same
				// button, which the manager requires for a click.
				col.size = _orgColliderSize + Vector3.one * (_orgColliderSize.y*1.5f);
			}
			else {
				col.size = _orgColliderSize;
			}
		}
	}
}

/*
 * Draggable slider made of a sprite knob on a sliced background, with a percentage label. A drag
 * starts when the manager reports a down event on the knob. Each frame, the pointer is then
 * projected onto the z = 0 plane, shifted by the grab offset, clamped to 0..Length and written to
 * the knob's local x. The value is that x divided by Length, and both SetValue and dragging raise
 * ValueChanged.
 */
using UnityEngine;

public class MenuSlider : MenuButton {
	
	public DynamicFont Text;
	public MenuSpriteButton Button;
	public tk2dSlicedSprite SliderBG;
	
	public float Length = 0f;
	
	///<summary>
	/// Value is a float between 0 and 1.
	/// </summary>
	public event System.Action<MenuSlider> ValueChanged;
	
	private float _value = 0f;
	private bool _isDragging = false;
	private Ray _ray;
	private Plane _plane;
	private float _wantedPosition;
	private float _offset;
	
	private void Start() {
		_plane = new Plane(-Vector3.forward, Vector3.zero);
		MenuManager.onButtonDown += OnButtonDown;
		Text.Localize = false;
	}
	
	/// <summary>
	/// The background is 240 × length + 40 wide and the label sits to its right. For example,
	/// length 1 gives a 280-wide background and a label offset of 310 / 240 ≈ 1.29 units.
	/// </summary>
	public void Setup(float length, string sprite) {
		Length = length;
		
		// Build the graphics
		float w = 240f * length;
		SliderBG.dimensions = new Vector2(w + 40f, SliderBG.dimensions.y);
		SliderBG.Build();
		
		Text.transform.localPosition = new Vector3(SliderBG.transform.localPosition.x + (w + 50f + 20f)/240f, // Hard coupled with the bg graphics 
			Text.transform.localPosition.y, Text.transform.localPosition.z);

		Button.SetSprite(sprite);
	}
	
	/// <summary>
	/// Places the knob at value × Length so that GetValue returns the same clamped value. The label
	/// shows it as a rounded percentage, for example 0.456 as 46.
	/// </summary>
	public void SetValue(float value) {
		_value = Mathf.Clamp01(value);
		this.Button.transform.localPosition = new Vector3(Mathf.Clamp01(_value) * Length,
			Button.transform.localPosition.y, Button.transform.localPosition.z);
		_wantedPosition = this.Button.transform.localPosition.x;
		
		this.Text.Text = Mathf.Round(GetValue()*100f).ToString();
		this.Text.Refresh();
		
		if (ValueChanged != null)
			ValueChanged(this);
	}
	
	public float GetValue() {
		return Mathf.Clamp01(Button.transform.localPosition.x / Length);
	}
	
	private void OnButtonDown(MenuButton btn) {
		if (btn != this.Button || _isDragging) return;
		_isDragging = true;
		// The offset is the grab point minus the knob's position relative to the slider, so the
		// knob does not jump to centre under the pointer.
		_offset = (GetMousePosition() - (this.Button.transform.position - this.transform.position)).x;
	}
	
	private void Update() {
		if (_isDragging) {
			_wantedPosition = this.GetMousePosition().x - _offset;
			_wantedPosition = Mathf.Max(0, Mathf.Min(Length, _wantedPosition ));
			this.Button.transform.localPosition = new Vector3(_wantedPosition, Button.transform.localPosition.y, Button.transform.localPosition.z);
			
			this.Text.Text = Mathf.Round(GetValue()*100f).ToString();
			this.Text.Refresh();
			
			if (ValueChanged != null)
				ValueChanged(this);
			
			// The drag ends on the release frame, after that frame's position has already been
			// applied.
			if (Input.GetMouseButtonUp(0))
				_isDragging = false;
		}
	}
	
	private Vector3 GetMousePosition() {
		_ray = MenuManager.Instance.Camera.Camera.ScreenPointToRay(Input.mousePosition);
		
		float d = 0f;
		if (_plane.Raycast(_ray, out d)) {
			// Returns the hit point relative to the slider's world position, or zero when the ray
			// misses the plane.
			return _ray.origin + _ray.direction * d - this.transform.position;
		}
		return Vector3.zero;
	}
}

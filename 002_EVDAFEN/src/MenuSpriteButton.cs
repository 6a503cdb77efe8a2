/*
 * Button drawn as a tk2d sprite: colour updates tint the sprite, and SetSprite swaps its frame by
 * id or by name.
 */
using UnityEngine;

public class MenuSpriteButton : MenuButton {

	private tk2dBaseSprite _sprite;
	
	private void Awake() {
		GetSprite();
	}
	
	public void SetSprite(string spriteID) {
		SetSprite(GetSprite().GetSpriteIdByName(spriteID));
	}
	
	public void SetSprite(int spriteID) {
		GetSprite().spriteId = spriteID;
	}
	
	private tk2dBaseSprite GetSprite() {
		// The first lookup also records the sprite's colour as the original.
		if (_sprite == null) {
			_sprite = GetComponent<tk2dBaseSprite>();
			SetOrgColor(_sprite.color);
		}
		return _sprite;
	}
	
	protected override void UpdateColor(Color c) {
		GetSprite().color = c;
	}
	
	public override void SetDrag(bool isDragging) {
	}
}

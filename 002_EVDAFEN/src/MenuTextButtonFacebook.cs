/*
 * A text button whose sliced background sprite is resized to fit its text, with a matching box
 * collider built shortly after.
 */
using EVDAFEN;

using UnityEngine;


public class MenuTextButtonFacebook : MenuTextButton 
{
    /// <summary>
    /// The sprite container Transform.
    /// </summary>
	public Transform Container;
	
	public override void SetText (string txt, TextAnchor anchor)
	{
		base.SetText (txt, anchor);
		tk2dSlicedSprite primeSprite = GetComponentInChildren<tk2dSlicedSprite>();
		// Width is the text's rendered width plus its x offset plus a 0.05 margin, scaled by
		// PixelHeight; the height is kept.
		primeSprite.dimensions = new Vector2(
			(GetTextMesh().renderer.bounds.size.x 	+ 
             GetTextMesh().transform.localPosition.x +
             0.05f)	* MenuManager.Instance.MenuSettings.PixelHeight,	
							primeSprite.dimensions.y);
		// Called by name, so renaming AddCollider breaks this call.
		Invoke("AddCollider", 0.1f);
	}
	
	void AddCollider()
	{
		tk2dSlicedSprite primeSprite = GetComponentInChildren<tk2dSlicedSprite>();

        if (primeSprite.gameObject.GetComponent<BoxCollider>() != null)
        {
            GameObject.DestroyImmediate(primeSprite.gameObject.GetComponent<BoxCollider>());
        }
        // A freshly added BoxCollider sizes itself to the sprite's mesh; its size and centre are
        // copied to this object's collider, shifted by Container's local position, and the
        // temporary one is destroyed.
        BoxCollider temp = primeSprite.gameObject.AddComponent<BoxCollider>();
        
        if (gameObject.GetComponent<BoxCollider>() != null)
        {
            GameObject.DestroyImmediate(gameObject.GetComponent<BoxCollider>());
        }
		BoxCollider collide = gameObject.AddComponent<BoxCollider>();
		collide.size = temp.size;
		collide.center = temp.center + Container.transform.localPosition;
		_orgColliderSize = collide.size;
		GameObject.DestroyImmediate(primeSprite.gameObject.GetComponent<BoxCollider>());
	}
}

/*
 * Lays out menu text, dividers, score rows and submenus as children of this transform, on a grid
 * of columns filled from the top down. Each add call loads a prefab from Resources under "Menu/",
 * places it at the layout cursor _currentPosition and records it in _objects so Clear can destroy
 * it. Most add calls then go through AddSpace to move the cursor down by the item's line step.
 * Once the cursor drops below MaxRowHeight it wraps to the top of the next column, stepping left
 * for right-to-left cultures and right otherwise. Height and LineHeight measure the rendered
 * children, and the gizmo methods draw the column edges in the editor.
 */
using UnityEngine;
using System.Collections.Generic;
using Quaravel.Localisation;

public class MenuTextField : MonoBehaviour 
{
	//Classes
	public class TextClass
	{
		/// <summary>
		/// Taken from the prefab root, so it is null when the root has no DynamicFont component.
		/// </summary>
		public DynamicFont TextMesh;
		/// <summary>
		/// Searched for on the prefab root and its children, and null when none is found.
		/// </summary>
		public Quaravel.Localisation.DynamicFont PLOCTextMesh; //Quaravel Localisation Component
		public string ResourcePath;
		/// <summary>
		/// Vertical distance in local units that the cursor moves after this item.
		/// </summary>
		public float Height;
	}

	//Types
	public enum TextType { Small, Small_Bold, Profile_Caption, Medium, Medium_No_Override, Large, Line, HiscoreName }
	
	//Properties
	private int _currentRow = 0;
	private int _currentColumn = 0;
	/// <summary>
	/// (-100,-100,-100) marks "not yet captured"; StartPosition replaces it with the current
	/// localPosition on first read.
	/// </summary>
	private Vector3 _startPosition = new Vector3(-100, -100, -100);
	public Vector3 StartPosition
	{ get { if(_startPosition == new Vector3(-100, -100, -100)) _startPosition = transform.localPosition; return _startPosition; } }
	/// <summary>
	/// Downward travel allowed in one column before the cursor wraps to the next; zero turns
	/// wrapping off.
	/// </summary>
	public float  MaxRowHeight = 1f;
	/// <summary>
	/// Also used as the right-hand offset for pair values and aligned text, and as the x scale of
	/// dividers.
	/// </summary>
	public float  ColumnWidth = 0.6f;
	public float  ColumnSpacing = 0.1f;
	/// <summary>
	/// Read only by DrawGizmos; layout itself wraps into as many columns as needed.
	/// </summary>
	public int    MaxColumns = 2;
	/// <summary>
	/// Every instantiated child is listed here so that Clear can destroy it.
	/// </summary>
	private List<GameObject> _objects = new List<GameObject>();
	/// <summary>
	/// Cursor in this object's local space; y becomes more negative as rows are added, and x moves
	/// by one column step on each wrap.
	/// </summary>
	private Vector3 _currentPosition = Vector3.zero;
	//Functions
	public TextClass GetTextData(TextType type)
	{
		//Setup a default LineSize based on the line height of a regular medium-sized sub heading
		string textPath = "Menu/";
		float lineSize = 0f;
		
		// Maps each type to a prefab path and a line step, e.g. Large gives "Menu/Text Large" and
		// 0.13. The mesh fields stay null until CreateText instantiates the prefab.
		switch(type)
		{
		case TextType.Small:
			textPath += "Text Small";
			lineSize = 0.058f;
			break;
			
		case TextType.Small_Bold:
			textPath += "Text Small Bold";
			lineSize = 0.058f;
			break;
			
		case TextType.Profile_Caption:
			textPath += "Text Profile Caption";
			lineSize = 0.058f;
			break;
			
		case TextType.Medium:
			textPath += "Text Medium";
			lineSize = 0.1f;
			break;

		case TextType.Medium_No_Override:
			textPath += "Text Medium No Override";
			lineSize = 0.1f;
			break;
			
		case TextType.Large:
			textPath += "Text Large";
			lineSize = 0.13f;
			break;

		case TextType.Line:
			textPath += "Divider";
			lineSize = 0.01f;
			break;

		case TextType.HiscoreName:
			textPath += "Hiscore Name";
			lineSize = 0.1f;
			break;
		}
		
		//Create class instance
		TextClass tempTC = new TextClass();
		tempTC.ResourcePath = textPath;
		tempTC.Height = lineSize;
		
		return tempTC;
	}

	/// <summary>
	/// Height of the first Renderer found on this object or its children, or 0 when there is none.
	/// </summary>
	public float LineHeight
	{
		get
		{
			Renderer rend = transform.GetComponentInChildren<Renderer>();
			if(rend != null) return rend.bounds.size.y;

			return 0f;
		}
	}

	/// <summary>
	/// Captures the start position before any layout code moves the object.
	/// </summary>
	void Awake()
	{
		_startPosition = StartPosition;
	}

	/// <summary>
	/// Returns the height of the union of all child renderer bounds, in world space. For example,
	/// renderers spanning y 0..1 and -0.5..0.2 give 1.5.
	/// </summary>
	public float Height
	{
		get
		{
			//Set up our renderer and bounds first, from the parent renderer
			Renderer rend = transform.GetComponentInChildren<Renderer>();
			if(rend == null) 
				return 0f;
			
			//Initialize bounds values
			Bounds loadedBounds = new Bounds(rend.bounds.center, rend.bounds.size);
			
			//Get all newly instantiated child objects in heiarchy
			Renderer[] renderers = transform.GetComponentsInChildren<Renderer>();
			
			//Iterate through and encpasuslate our bounds around them
			for(int i = 0; i < renderers.Length; i++)
			{
				// Skipped because it already seeded the bounds.
				if(renderers[i] != rend)
					loadedBounds.Encapsulate(renderers[i].bounds);
			}

			
			float finalHeight = loadedBounds.size.y;
			return finalHeight;
		}
	} 

	//Functions
	public void Clear()
	{
		// Destroy takes effect at the end of the frame, but the list is emptied now, so the old
		// objects are no longer tracked.
		foreach(GameObject obj in _objects) Destroy(obj);
		_objects.Clear();
		
		// Resets the cursor to the top of the first column, so new content starts where the first
		// content did. The object's own transform is not moved.
		_currentRow = 0;
		_currentColumn = 0;
		_currentPosition = Vector3.zero;
	}

	/// <summary>
	/// Creates a line of text, shifts it by a fraction of ColumnWidth for alignment, then advances
	/// by its line step through the internal AddSpace. Because that call passes fromUser as false,
	/// the advance is never skipped.
	/// </summary>
	public DynamicFont AddText(TextType type, string txt, TextAnchor anchor = TextAnchor.MiddleLeft, TextAlignment alignment = TextAlignment.Left)
	{
        TextClass tempTC = AddTextInternal(type, txt, anchor);

        //Position based on how we want to align it
        float offset = 0f;
        // Center shifts by half a column (0.3 with the default 0.6 width). Right shifts by a full
        // column for left-to-right cultures and not at all for right-to-left ones. Left does not
        // shift.
        if (alignment == TextAlignment.Center) offset = 0.5f;
        else if (alignment == TextAlignment.Right)
        {
            if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
                offset = 0f;
            else
                offset = 1f;
        }
        else if (alignment == TextAlignment.Left)
        {
            if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
                offset = 0f;
            else 
                offset  = 0f;
        }
        // Dereferences TextMesh, so the prefab for the given type must carry DynamicFont on its
        // root.
        tempTC.TextMesh.transform.localPosition += offset * (Vector3.right * ColumnWidth);

        AddSpace(tempTC);
		
		return tempTC.TextMesh;
	}

    /// <summary>
    /// Formats the integer through TextUtility and forwards it to the string overload.
    /// </summary>
    public DynamicFont[] AddPair(TextType type1, string txt1, TextType type2, int number2)
    {
        return AddPair(type1, txt1, type2, EVDAFEN.TextUtility.FormatInteger(number2));
    }

    /// <summary>
    /// Formats with grouping and two decimals, e.g. 1234.5 becomes "1,234.50"; the separators
    /// follow the current culture.
    /// </summary>
    public DynamicFont[] AddPair(TextType type1, string txt1, TextType type2, float number2)
    {
        return AddPair(type1, txt1, type2, number2.ToString("#,0.00"));
    }

    /// <summary>
    /// Builds a label and value on one row. Both items are created at the same cursor, because
    /// AddTextInternal does not advance it. One of them is then pushed right by ColumnWidth: the
    /// value in left-to-right cultures, and the label in right-to-left ones. The row advances by
    /// the taller of the two line steps.
    /// </summary>
    public DynamicFont[] AddPair(TextType type1, string txt1, TextType type2, string txt2)
	{
        TextClass tempTC1 ;
        TextClass tempTC2 ; 

        //Reposition based on our type
        if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
        {
            tempTC2 = AddTextInternal(type2, txt2, TextAnchor.MiddleRight);
            tempTC1 = AddTextInternal(type1, txt1, TextAnchor.MiddleLeft);

            //Set position based on which kind of TextClass we have
            if (tempTC1.TextMesh != null)
                tempTC1.TextMesh.transform.localPosition += Vector3.right * ColumnWidth;
            else if (tempTC1.PLOCTextMesh != null)
                tempTC1.PLOCTextMesh.transform.localPosition += Vector3.right * ColumnWidth;
        }
        else
        {
            tempTC1 = AddTextInternal(type1, txt1, TextAnchor.MiddleLeft);
            tempTC2 = AddTextInternal(type2, txt2, TextAnchor.MiddleRight);

            //Set position based on which kind of TextClass we have
            if (tempTC2.TextMesh != null)
                tempTC2.TextMesh.transform.localPosition += Vector3.right * ColumnWidth;
            else if (tempTC2.PLOCTextMesh != null)
                tempTC2.PLOCTextMesh.transform.localPosition += Vector3.right * ColumnWidth;
        }

        // Add space using the height of the tallest mesh
        AddSpace(Mathf.Max(tempTC1.Height, tempTC2.Height), false);

        //Return array of text meshes ;
        DynamicFont[] meshes = new DynamicFont[2];
        // These are the DynamicFont fields, so an entry is null when its prefab only has the
        // localisation component.
        meshes[0] = tempTC1.TextMesh;
        meshes[1] = tempTC2.TextMesh;
        return meshes;
	}

    /// <summary>
    /// Instantiates and fills a text item at the cursor without moving the cursor; the caller must
    /// apply any offset and then call AddSpace. overrideLeftToRight is passed through to
    /// DynamicFont.OverrideRightToLeft.
    /// </summary>
    private TextClass AddTextInternal(TextType type, string txt, TextAnchor anchor, bool overrideLeftToRight = false)
    {
        //Create text mesh attached to the container object
        TextClass tempTC = CreateText(type);

        //Setup the text mesh
        if (tempTC.TextMesh != null)
        {
            tempTC.TextMesh.Text = txt;
            tempTC.TextMesh.Anchor = anchor;
            tempTC.TextMesh.transform.localScale = Vector3.one;
            // Every item starts at the cursor, and callers add their horizontal offsets to this
            // value afterwards.
            tempTC.TextMesh.transform.localPosition = _currentPosition;
            tempTC.TextMesh.OverrideRightToLeft = overrideLeftToRight;
            tempTC.TextMesh.Refresh();
        }

        if (tempTC.PLOCTextMesh != null)
        {
            tempTC.PLOCTextMesh.TextToRender = txt;
            tempTC.PLOCTextMesh.Anchor = anchor;
            // The localisation component is always set to left alignment here; its placement comes
            // from the anchor and the caller's offsets.
            tempTC.PLOCTextMesh.Alignment = TextAlignment.Left;
            tempTC.PLOCTextMesh.transform.localScale = Vector3.one;
            tempTC.PLOCTextMesh.transform.localPosition = _currentPosition;
        }

        return tempTC;
    }

	/// <summary>
	/// Goes through the public float overload, so fromUser is true and the rule in the private
	/// overload applies.
	/// </summary>
	public void AddSpace(TextType type)
	{
		AddSpace(GetTextData(type).Height);
	}

	private void AddSpace(TextClass tc)
	{
		
		AddSpace(tc.Height, false);
	}
	
	public void AddSpace(float h)
	{
		AddSpace(h, true);
	}

	/// <summary>
	/// Spacing requested by callers is ignored at the top of any column after the first, so a wrap
	/// leaves no gap. For example, with MaxRowHeight 1 and the cursor at y -0.95, a Medium item
	/// (0.1) moves it to -1.05. That is past -1, so y resets to 0, x moves by 0.7 (0.6 + 0.1), the
	/// column becomes 1 and the row 0. A following AddSpace(0.1) is then dropped.
	/// </summary>
	private void AddSpace(float h, bool fromUser)
	{
		if(fromUser && _currentColumn > 0 && _currentRow == 0)
			return;

		_currentPosition.y -= (h);
		_currentRow++;

		// The check runs after the move, so the item that crossed the limit stays below it in the
		// old column; only the next item starts the new column.
		if(MaxRowHeight != 0 && _currentPosition.y < -MaxRowHeight)
		{
			_currentPosition.y = 0;
            if (LocalisationManager.Instance.CurrentlyLoadedCulture.IsRightToLeft)
                _currentPosition.x -= ColumnWidth + ColumnSpacing;
            else
                _currentPosition.x += ColumnWidth + ColumnSpacing;
			_currentColumn++;
			_currentRow = 0;
		}
	}
	
	/// <summary>
	/// Places a divider below the cursor by offset and stretches its sprite to ColumnWidth. It then
	/// advances by 0.01 through the public AddSpace, so that step is skipped at the top of a
	/// wrapped column.
	/// </summary>
	public Transform AddLine(float offset = 0f)
	{
		TextClass tempTC = GetTextData(TextType.Line);

		Transform newLine = (Instantiate(Resources.Load(tempTC.ResourcePath, typeof(Transform))) as Transform);
		newLine.parent = transform;
		newLine.localScale = Vector3.one;
		newLine.localPosition = _currentPosition + (Vector3.down*offset);
		
		tk2dSprite tkSprite = newLine.GetComponent<tk2dSprite>();
		// Requires a tk2dSprite on the divider prefab's root.
		tkSprite.scale = new Vector3(ColumnWidth, 1f, 1f);
		
		_objects.Add(newLine.gameObject);
		
		AddSpace(tempTC.Height);

		return newLine;
	}
	
	/// <summary>
	/// Adds one score row: an optional portrait, an optional nickname, and a right-hand score, with
	/// a highlight when userId matches the signed-in user. The row always advances by a fixed 0.22,
	/// without the fromUser skip.
	/// </summary>
	public Transform AddQuaravelScore(int score, string nickname = null, string userId = null)
	{
		bool isCurrentUser = userId != null && EVDAFEN.QuaravelManager.Instance.IsAuthorized && EVDAFEN.QuaravelManager.Instance.UserInfo != null && userId == EVDAFEN.QuaravelManager.Instance.UserInfo.UserId;
		
		//Profile Image
		if(userId != null)
		{
			Transform avatar = (Instantiate(Resources.Load("Menu/QuaravelPortrait", typeof(Transform))) as Transform);
			avatar.parent = transform;
			avatar.localPosition = _currentPosition + (Vector3.right*-0.04f);
			_objects.Add(avatar.gameObject);		
			
			// The avatar arrives asynchronously. The callback checks avatar again because the row
			// may have been destroyed by Clear in the meantime, and Unity then compares the
			// destroyed object equal to null.
			EVDAFEN.QuaravelManager.Instance.Connection.Users.GetUser(userId).GetAvatar().Wait( delegate(Quaravel.TextureContainer pAvatar)
             {
                 if (pAvatar != null && pAvatar.HasTexture && avatar != null)
                     avatar.FindChild("Portrait").GetComponent<Renderer>().material.mainTexture = pAvatar.Texture;
             });

        }
		
		//Nickname
		if(nickname != null)
		{
            TextAnchor alignment = TextAnchor.MiddleLeft;
            
            TextClass tempTCNick = AddTextInternal(TextType.HiscoreName, nickname, alignment);
			if(tempTCNick.PLOCTextMesh != null)
            {
                // Moves the nickname 0.1 right to clear the portrait. It uses colour index 2 for
                // the current user and 0 for others, but only when the localisation component is
                // present.
                tempTCNick.PLOCTextMesh.transform.localPosition += Vector3.right * 0.1f;
                if (isCurrentUser)
                {
                    tempTCNick.PLOCTextMesh.TextColor = DynamicFontSettings.Instance.Colors[2];
                }
                else
                {
                    tempTCNick.PLOCTextMesh.TextColor = DynamicFontSettings.Instance.Colors[0];
                }
            }
		}

        // Score
        TextClass tempTC = AddTextInternal(TextType.Medium, score.ToString(), TextAnchor.MiddleRight, true);
        tempTC.TextMesh.OverrideRightToLeft = true;
        // Places the score one column width plus 0.1 to the right, e.g. 0.7 with the default
        // width.
        tempTC.TextMesh.transform.localPosition += Vector3.right * ColumnWidth + Vector3.right * 0.1f;
		
		if(isCurrentUser)
		{
			// The current user's score uses colour 3. The coloured markup is written straight into
			// the underlying text mesh, which is then rebuilt with the item's selected settings
			// entry.
			tempTC.TextMesh.FontColor = 3;
            Color col = DynamicFont.Settings.GetColor(3);
            string coloredText = DynamicFont.ColorText(tempTC.TextMesh.Text, col);
            tempTC.TextMesh.GetTextMesh().text = coloredText ;
            DynamicFont.RefreshTextMesh(tempTC.TextMesh.GetTextMesh(),DynamicFont.Settings.Entries[tempTC.TextMesh.SelectedEntry],1.0f);
			
			//User highlight
			Transform highscoreSelected = (Instantiate(Resources.Load("Menu/HighscoreSelected", typeof(Transform))) as Transform);
			// Placed at this row's cursor before AddSpace moves the cursor down.
			highscoreSelected.parent = transform;
			highscoreSelected.localPosition = _currentPosition;
			_objects.Add(highscoreSelected.gameObject);	

        }		
		AddSpace(0.22f, false);
		
		return null;
	}
	
	/// <summary>
	/// Places a category menu at the cursor without advancing it, so the caller decides any spacing
	/// after it.
	/// </summary>
	public HighscoreCategoryMenu AddMenu()
	{
		Transform newMenu = (Instantiate(Resources.Load("Menu/HighscoreCategoryMenu", typeof(Transform))) as Transform);
		newMenu.parent = transform;
		_objects.Add(newMenu.gameObject);
		
		newMenu.transform.localScale = Vector3.one;
		newMenu.transform.localPosition = _currentPosition;
		return newMenu.GetComponent<HighscoreCategoryMenu>();
	}
	
	//Create the text mesh
	private TextClass CreateText(TextType type)
	{
		// Gets the prefab path and line step, instantiates the prefab under this transform, and
		// fills whichever text components the prefab carries.
		TextClass tempTC = GetTextData(type);
		
		//Attach it to the container object
		Transform textMesh = (Instantiate(Resources.Load(tempTC.ResourcePath, typeof(Transform))) as Transform);
		// Only parenting happens here; scale and position are set by the callers.
		textMesh.parent = transform;
		tempTC.TextMesh = textMesh.GetComponent<DynamicFont>();
		tempTC.PLOCTextMesh = textMesh.GetComponentInChildren<Quaravel.Localisation.DynamicFont>();
		
		//Add it to the objects list for destroy purposes
		_objects.Add(textMesh.gameObject);

        
		
		return tempTC;
	}
    
    //Debug
    void OnDrawGizmos()
    {
        DrawGizmos(Color.grey);
    }
    
    void OnDrawGizmosSelected()
    {
        DrawGizmos(Color.black);
    }
    
    /// <summary>
    /// Draws column edges as vertical lines of length MaxRowHeight, starting at transform.position,
    /// with boundary i at i*(ColumnWidth+ColumnSpacing). With the defaults, the lines fall at x 0,
    /// 0.6, 0.7 and 1.3: inner boundaries get two lines, while the outer edges get one.
    /// </summary>
    void DrawGizmos(Color color)
    {
        Gizmos.color = color;
        for(int i = 0; i <= MaxColumns; i++)
        {
            Vector3 lineStart = transform.position + (Vector3.right * ((ColumnWidth+ColumnSpacing) * (i)));
                        
            //Draw the C end of the space
            Vector3 lineEnd = lineStart - (Vector3.right * ColumnSpacing);
            
            //Final additions to start and end
            if(i == 0) Gizmos.DrawLine(lineStart, lineStart + (Vector3.down * MaxRowHeight));
            else if(i == MaxColumns) Gizmos.DrawLine(lineEnd, lineEnd + (Vector3.down * MaxRowHeight));
            else 
            {
                Gizmos.DrawLine(lineStart, lineStart + (Vector3.down * MaxRowHeight));
                Gizmos.DrawLine(lineEnd, lineEnd + (Vector3.down * MaxRowHeight));
            }
        }
    }
}

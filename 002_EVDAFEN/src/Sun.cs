/*
 * Builds and spins a procedural sunburst mesh: a filled disc of CenterResolution slices around
 * CenterPosition plus Rays tapering rays reaching out to TotalSize, coloured per vertex. Each
 * Update advances Angle, clamps the inputs, compares each watched public setting with a private
 * copy of its last drawn value, and calls Redraw only when one differs; changes to vertex or
 * triangle counts also force the arrays to be reallocated. Redraw prepares renderer, material and
 * mesh through CreateMesh, fills the arrays through GetPoint, and ClampD cuts points to a
 * rectangle from Size or, in Fullscreen, from the view of the first camera rendering this layer.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class Sun : MonoBehaviour
{
	
	public enum RenderTypes
	{
		None,
		Blend,
		Additive,
		Multiply
	}
	
	public float MasterAlpha = 1;
	private float _masterAlpha = 0;
	public RenderTypes RenderType = RenderTypes.Blend;
	private RenderTypes _renderType = RenderTypes.None;
	
	/// <summary>
	/// Each underscore twin of a setting below keeps the value last drawn; Update sets it and
	/// redraws when the public field differs.
	/// </summary>
	public float CenterSize = 1;
	private float _centerSize = 0;
	public float TotalSize = 5;
	private float _totalSize = 0;
	
	/// <summary>
	/// Full width and height of the clipping rectangle; ClampD clips only when both halves are
	/// nonzero, so the default (10, 0) disables clipping.
	/// </summary>
	public Vector2 Size = new Vector2(10, 0);
	private Vector2 _size = Vector2.zero;
	
	public bool Fullscreen = false;
	private bool _fullscreen = false;
	private Camera _myCamera = null;
	/// <summary>
	/// Set by GetFullscreenBounds; Update compares it with the current distance to redraw when the
	/// camera or sun moves in Fullscreen.
	/// </summary>
	private float _distanceToMyCamera = 0;
	
	public bool LinearFade= false;
	private bool _linearFade= false;
	
	
	public int CenterResolution = 20;
	private int _centerResolution = 0;
	public Vector3 CenterPosition = Vector3.zero;
	private Vector3 _centerPosition = Vector3.zero;
	public Color CenterColor = Color.white;
	private Color _centerColor = new Color(0, 0, 0, 0);
	
	public float Angle = 0;
	private float _angle = 0;
	public float RotationSpeed = 0;
	
	public int Rays = 10;
	private int _rays = 0;
	public int RayResolution = 6;
	private int _rayResolution = 0;
	public float RayOffset = -0.01f;
	private float _rayOffset = 0;
	public float RayStartCoverage = 0.5f; // Fraction of the ray's slice covered at its start
	private float _rayStartCoverage = 0;
	public float RayEndCoverage = 0.5f; // Fraction of the ray's slice covered at its end
	private float _rayEndCoverage = 0;
	public Color RayStartColor = new Color(1, 1, 1, 0.8f);
	private Color _rayStartColor = new Color(0, 0, 0, 0);
	public Color RayEndColor = new Color(1, 1, 1, 0f);
	private Color _rayEndColor = new Color(0, 0, 0, 0);
	
	private int _layer = 0;
	
	private MeshRenderer _meshRenderer;
	private MeshFilter _meshFilter;
	private Mesh _mesh;
	private Material _material;
	
	private Vector3[] _vertices;
	private int[] _triangles;
	private Color[] _colors;
	private Vector2[] _uvs;
	
	float _startAngle = 0;
	
	private Ray _ray;
	private Vector2 _boundsExtents = Vector2.zero;
	
	// Use this for initialization
	void Start ()
	{
		Redraw(true);
	}
	
	void CreateMesh()
	{
			
		// Reuses existing components and adds them only when absent, so repeated Redraw calls
		// never stack duplicates.
		if(_meshRenderer == null) 
		{
			_meshRenderer = this.GetComponent<MeshRenderer>();
			if (_meshRenderer == null)
			{
				_meshRenderer = gameObject.AddComponent<MeshRenderer>() as MeshRenderer;
			}
		}
		if(_material  == null)
		{
			// Built once from the shader source returned by GetShader and kept for later redraws.
			_material = new Material(GetShader());
			_meshRenderer.material = _material;
		}
		if(_meshFilter == null) 
		{
			_meshFilter = this.GetComponent<MeshFilter>();
			if (_meshFilter == null)
			{
				_meshFilter = gameObject.AddComponent<MeshFilter>() as MeshFilter;
			}
		}
		if (_mesh == null) 
		{
			// The mesh is created once and cleared on later calls, so Redraw refills the same
			// object.
			_mesh = new Mesh();
		}
		else
		{
			if (Application.isEditor == true)
			{
				_mesh.Clear();
			}
			else 
			{
				_mesh.Clear(true);
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Angle advances even when the early return below skips drawing, so rotation continues
		// from the accumulated angle.
		Angle += RotationSpeed * Time.deltaTime;
		
		if (this.gameObject.GetComponent<Renderer>() != null)
		{
			if (this.GetComponent<Renderer>().enabled == false || this.GetComponent<Renderer>().isVisible == false)
			{
				return;
			}
		}

		CenterSize = Mathf.Abs(CenterSize);
		// At least 3 slices keeps the disc a closed polygon; the clamped values are written back
		// so the inspector shows them.
		CenterResolution = Mathf.Clamp(CenterResolution, 3, 128);
		MasterAlpha = Mathf.Clamp01(MasterAlpha);
		
		Rays = Mathf.Clamp(Rays, 1, 64);
		// At least 2 points per ray, since Redraw divides by RayResolution - 1.
		RayResolution = Mathf.Clamp(RayResolution, 2, 64);
		
		RayStartCoverage = Mathf.Clamp01(RayStartCoverage);
		RayEndCoverage = Mathf.Clamp01(RayEndCoverage);
		
		bool hasChanges = false;
		bool hasArraysChanged = false;
		
		if (Fullscreen == true)
		{
			if (_myCamera != null)
			{
				float temp = Vector3.Distance(transform.position, _myCamera.transform.position);
				if (_distanceToMyCamera != temp)
				{
					hasChanges = true;
				}
			}
		}
		
		if (_centerSize != CenterSize)
		{
			_centerSize = CenterSize;
			hasChanges = true;
		}
		if (_totalSize != TotalSize)
		{
			_totalSize = TotalSize;
			hasChanges = true;
		}
		if (_size != Size)
		{
			_size = Size;
			hasChanges = true;
		}
		if (_fullscreen != Fullscreen)
		{
			_fullscreen = Fullscreen;
			hasChanges = true;
		}
		// Counts that change the vertex or triangle totals also set hasArraysChanged so Redraw
		// allocates new arrays.
		if (_centerResolution != CenterResolution)
		{
			_centerResolution = CenterResolution;
			hasChanges = true;
			hasArraysChanged = true;
		}
		if (_centerPosition != CenterPosition)
		{
			_centerPosition = CenterPosition;
			hasChanges = true;
		}
		if (_centerColor != CenterColor)
		{
		 	_centerColor = CenterColor;
			hasChanges = true;
		}
		
		// The layer decides which camera GetRenderingCamera picks, so a change can move the
		// fullscreen bounds.
		if (_layer != gameObject.layer)
		{
			_layer = gameObject.layer;
			hasChanges = true;
		}
		
		if (_angle != Angle)
		{
			_angle = Angle;
			hasChanges = true;
		}

		if (_rays != Rays)
		{
			_rays = Rays;
			hasChanges = true;
			hasArraysChanged = true;
		}
		if (_rayResolution != RayResolution)
		{
			_rayResolution = RayResolution;
			hasChanges = true;
			hasArraysChanged = true;
		}
		
		if (_rayStartCoverage != RayStartCoverage)
		{
			_rayStartCoverage = RayStartCoverage;
			hasChanges = true;
		}
		if (_rayEndCoverage != RayEndCoverage)
		{
			_rayEndCoverage = RayEndCoverage;
			hasChanges = true;
		}
		
		if (_rayStartColor != RayStartColor)
		{
			_rayStartColor = RayStartColor;
			hasChanges = true;
		}
		if (_rayEndColor != RayEndColor)
		{
			_rayEndColor = RayEndColor;
			hasChanges = true;
		}
		if (_rayOffset != RayOffset)
		{
			_rayOffset = RayOffset;
			hasChanges = true;
		}
		if (_linearFade != LinearFade)
		{
			_linearFade = LinearFade;
			hasChanges = true;
		}
		if (hasChanges == true)
		{
			Redraw(hasArraysChanged);
		}
	}
	
	
	/// <summary>
	/// Vertex layout: index 0 is the centre, 1 to CenterResolution the disc rim, then per ray
	/// RayResolution inner and outer pairs. With defaults 20, 10 and 6 that is 21 + 120 = 141
	/// vertices and (20 + 100) * 3 = 360 triangle indices.
	/// </summary>
	public void Redraw(bool hasArraysChanged)
	{	
		CreateMesh();
		
		// Arrays are reused while their sizes hold; Start passes true so the first draw allocates
		// them.
		if (_vertices == null || hasArraysChanged == true) _vertices = new Vector3[GetNumberOfVertices()];
		if (_triangles == null || hasArraysChanged == true) _triangles = new int[GetNumberOfTriangles()];
		if (_colors == null || hasArraysChanged == true) _colors = new Color[_vertices.Length];
		if (_uvs == null || hasArraysChanged == true) _uvs = new Vector2[_vertices.Length];
		
		float anglePerSlice = 360.0f / (CenterResolution) * Mathf.Deg2Rad;
		_vertices[0] = GetPoint(0, 0);
		_colors[0] = CenterColor;
		
		for(int i = 0; i < CenterResolution; i++)
		{
			// Each slice is the triangle centre, next rim point, current rim point.
			_vertices[i+1] = GetPoint(anglePerSlice * i, CenterSize);
			_colors[i+1] = CenterColor;
			// The last slice wraps back to rim vertex 1 to close the disc.
			if (i < CenterResolution - 1)  AddTriangles(i*3, 0, i+2, i+1);
			else AddTriangle(i*3, 0, 1, i+1);
		}
		
		// The ray points below use these extents through ClampD, so they must be set before the
		// ray loop.
		if (Fullscreen == true)
		{
			_boundsExtents = GetFullscreenBounds();
		}
		else 
		{
			_boundsExtents = new Vector2(Size.x/2, Size.y/2);
		}
		int count = CenterResolution + 1;
		int triangleCount = CenterResolution*3;
		
		// Each ray is centred on anglePerRay * i; its inner edge spans RayStartCoverage of the
		// ray's slice and its outer edge RayEndCoverage. With 10 rays the slice is 36 degrees, so
		// coverage 0.5 spans -9 to +9 degrees in 5 steps of 3.6 degrees at RayResolution 6.
		float anglePerRay = 360.0f / Rays * Mathf.Deg2Rad;
		float totalRayStartAngle = anglePerRay * RayStartCoverage;
		float totalRayEndAngle = anglePerRay * RayEndCoverage;
		for(int i = 0; i < Rays; i++)
		{
			int resStart = count;
			for(int j = 0; j < RayResolution; j++)
			{
				float startAngle = (anglePerRay*i) - totalRayStartAngle/2 + (totalRayStartAngle * j / (RayResolution - 1));
				float endAngle =  (anglePerRay*i) - totalRayEndAngle/2 + (totalRayEndAngle * j / (RayResolution - 1));
				
				_vertices[count]   = GetPoint(startAngle, CenterSize);
				float realD;
				_vertices[count+1] = GetPoint(endAngle,   TotalSize, out realD);
				
				_colors[count] = RayStartColor;
				
				if (LinearFade == false)
				{
					_colors[count+1] = RayEndColor;
				}
				else
				{
					// realD is the distance after clipping, so a ray cut by the rectangle fades
					// only part way; CenterSize 1, TotalSize 5 and realD 3 give t = 0.5.
					_colors[count+1] = Color.Lerp(RayStartColor, RayEndColor, (realD-CenterSize)/(TotalSize-CenterSize));
				}

				count+=2;
			}
			// Consecutive inner and outer pairs form quads, two triangles each, across the ray's
			// width.
			for(int j = 0; j < RayResolution -1; j++)
			{
				AddTriangles(triangleCount, resStart, resStart + 2, resStart + 1);
				AddTriangles(triangleCount + 3, resStart + 1, resStart + 2, resStart + 3);
				
				triangleCount +=  6;
				resStart += 2;
			}
		}
		
		_mesh.vertices = _vertices;
		_mesh.triangles = _triangles;
		_mesh.colors = _colors;
		
		// Only positions, triangles and colours are set on the mesh before it goes to the filter.
		_meshFilter.mesh = _mesh;
	}
	
	void AddTriangles(int position, int a, int b, int c)
	{
		_triangles[position] = a;
		_triangles[position + 1] = b;
		_triangles[position + 2] = c;
	}
	int AddVertice(int count, Vector3 v, Color c)
	{
		_vertices[count] = v;
		_colors[count] = c;
		return count+1;
	}
	int AddTriangle(int count, int a, int b, int c)
	{
		_triangles[count] = a;
		_triangles[count+1] = b;
		_triangles[count+2] = c;
		return count+3;
	}
	int GetNumberOfVertices()
	{
		int num =  CenterResolution + 1;
		num += RayResolution*2 * Rays;
		return num;
	}
	
	
	int GetNumberOfTriangles()
	{
		int num =  CenterResolution;
		num += (RayResolution-1)*2 * Rays;
		return num*3;
	}

	Vector3 GetPoint(float angle, float d, out float realD)
	{
		// A zero distance yields the centre unrotated and unclipped, which is how vertex 0 is
		// placed.
		if (d == 0)
		{
			realD = d;
			return CenterPosition;
		}
		
		// Angle is in degrees and is converted before being added to the radian angle from Redraw.
		angle = angle + Angle  * Mathf.Deg2Rad;
		float cosT = Mathf.Cos(angle);
		float sinT = Mathf.Sin(angle);
		
		realD = ClampD(d, cosT, sinT);
		
		// Points lie in the local XY plane, offset by CenterPosition.
		return new Vector3(cosT * realD, sinT * realD, 0) + CenterPosition;
	}
	
	Vector3 GetPoint(float angle, float d)
	{
		// Reuses d as the out target, dropping the clipped distance.
		return GetPoint(angle, d, out d);
	}

	float ClampD(float d, float cosT, float sinT)
	{
		// The rectangle is centred on the local origin, not on CenterPosition, so distances run
		// from the centre to each edge. Example: extents (5, 3), centre (1, 0), pointing right:
		// xVal = (5 - 1) / 1 = 4, yVal stays d, so the result is min(4, d).
		if (_boundsExtents.x != 0 && _boundsExtents.y != 0)
		{
			float xVal = d;
			if (cosT < 0)
			{
				xVal = Mathf.Abs((_boundsExtents.x + CenterPosition.x) / cosT);
			}
			else if (cosT > 0)
			{
				xVal = Mathf.Abs((_boundsExtents.x - CenterPosition.x) / cosT);
			}
			float yVal = d;
			if (sinT < 0)
			{
				yVal = Mathf.Abs((_boundsExtents.y + CenterPosition.y) / sinT);
			}
			else if (sinT > 0)
			{
				yVal = Mathf.Abs((_boundsExtents.y - CenterPosition.y) / sinT);
			}
			return Mathf.Min(xVal, yVal, d);
		}
		else
		{
			return d;
		}
	}
	
	string GetShader()
	{
		// Fixed-function transparent shader: alpha blending, no culling, lighting or depth writes,
		// vertex colour times _Color.
		return 	"Shader \"Sun shader\" {\n" +
			"\t        Properties { \n" +
			"\t\t\t\t_Color (\"Main Color\", Color) = (1,1,1,1) \n" +
			"\t\t\t\t_MainTex (\"Base (RGB)\", 2D) = \"white\"\n" +
			"\t\t\t}\n" +
			"\n" +
			"\t        Category {\n" +
			"\t\t\t\tBindChannels {\n" +
			"\t\t\t\t\tBind \"Color\", color\n" +
			"\t\t\t\t\tBind \"Vertex\", vertex\n" +
			"\t\t\t\t}\n" +
			"\n" +
			"\t\t        SubShader {\n" +
			"\t\t\t\t\tTags { \"Queue\"=\"Transparent\" \"IgnoreProjector\"=\"True\" \"RenderType\"=\"Transparent\" }\n" +
			"\t\t\t\t\tBlend SrcAlpha OneMinusSrcAlpha\n" +
			"\t\t\t\t\tCull Off Lighting Off ZWrite Off Fog { Color (0,0,0,0) }\n" +
			"\t\t\t   \t\tColor [_Color]\n" +
			"\t\t\t\t\t\n" +
			"\t\t            Pass {\n" +
			"\t\t\t\t\t\tSetTexture [_MainTex] {\n" +
			"\t\t\t\t            constantColor [_Color]\n" +
			"\t\t\t\t            Combine primary * constant\n" +
			"\t\t\t\t         }\n" +
			"\t\t      \t    }\n" +
			"\t\t        }\n" +
			"\t        }\n" +
			"\t\t}";
	}
	
	                                  
	Vector2 GetFullscreenBounds ()
	{
		// Expects a camera whose culling mask includes this layer; GetRenderingCamera returns null
		// when none does.
		_myCamera = GetRenderingCamera();
		_distanceToMyCamera = Vector3.Distance(transform.position, _myCamera.transform.position);
		Vector3 botLeft = _myCamera.ScreenToWorldPoint(new Vector3(0, 0, _distanceToMyCamera));
		Vector3 topRight = _myCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, _distanceToMyCamera));
		
		// Returns half the visible width and height at the sun's distance, matching the
		// half-extents ClampD expects.
		return new Vector2((topRight.x - botLeft.x)/2, (topRight.y - botLeft.y)/2);
    }

	//Gets the camera which is rendering this object
	private Camera GetRenderingCamera()
	{
		Camera myCamera = null;
				
		foreach(Camera c in Camera.allCameras)
	        {
	            // Picks the first camera in Camera.allCameras whose culling mask includes this
	            // object's layer.
	            int bitmask = 1 << gameObject.layer;
	            if((int)(c.cullingMask & bitmask) > 0)
	            {
	                myCamera = c;
	                break;
	            }
	        }
		return myCamera;
	}
}

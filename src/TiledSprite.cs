/*
 * Draws a sprite's texture on a generated quad, optionally repeating it along x or y so that one
 * texture tile keeps its world size as the object is scaled, and it also runs in edit mode.
 * DetectChanges runs on enable and every frame while a sprite is set, and it handles at most one
 * change per call. A missing or replaced mesh rebuilds the mesh and material, a scale change
 * re-tiles, and a texture mismatch reassigns the sprite.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class TiledSprite : MonoBehaviour {
	
	[SerializeField]
	private Sprite _sprite;
	[SerializeField]
	private bool _tileX;
	[SerializeField]
	private bool _tileY;
	private MeshFilter _filter;
	private MeshRenderer _renderer;
	private Mesh _mesh;
	[SerializeField]
	[HideInInspector]
	private CMeshGrid _meshGrid;
	private Vector3 _size;
	
	public Sprite sprite
	{
		get
		{
			return _sprite;
		}
		set
		{
			// SetSprite ignores null, so assigning null keeps the current sprite.
			SetSprite(value);
		}
	}
	
	public bool tileX
	{
		get
		{
			return _tileX;
		}
		set
		{
			_tileX = value;
			SetTiling();
		}
	}
	
	public bool tileY
	{
		get
		{
			return _tileY;
		}
		set
		{
			_tileY = value;
			SetTiling();
		}
	}
	
	private void Awake()
	{
		_filter = GetComponent<MeshFilter>();
		_renderer = GetComponent<MeshRenderer>();
	}
	
	private void OnEnable()
	{
		if(_sprite != null)
		{
			DetectChanges();
		}
	}
	
	private void Update()
	{
		if(_sprite != null)
		{
			DetectChanges();
		}
	}
	
	private void GenerateMesh()
	{
		// Each rebuild makes a fresh CMeshGrid, which replaces the stored one.
		_meshGrid = new CMeshGrid(1, 1, 1, 1);
		_meshGrid.Generate();
		_size = transform.localScale;
		_mesh = _meshGrid.GetMesh();
		// The material must exist before SetSprite and SetTiling, because both write to it.
		CreateMaterial();
		_filter.mesh = _mesh;
		SetSprite(_sprite);
		SetTiling();
	}
	
	private bool DetectChanges()
	{
		if(_mesh == null || _mesh != _filter.mesh)
		{
			GenerateMesh();
			return true;
		}
		if(_size != transform.localScale)
		{
			SetTiling();
			return true;
		}
		if(_renderer.material.mainTexture != _sprite.texture)
		{
			SetSprite(_sprite);
			return true;
		}
		return false;
	}
	
	private void SetTiling()
	{
		_size = transform.localScale;
		Material tMat = _renderer.material;
		Vector2 tScale = Vector2.one;
		if(_tileX)
		{
			// Texture width in world units, e.g. 256 pixels at 100 pixels per unit is 2.56; a
			// scale x of 5.12 then gives texture scale 2, two repeats across the quad.
			float tWidth = _sprite.texture.width / _sprite.pixelsPerUnit;
			tScale.x = _size.x/tWidth;
		}
		if(_tileY)
		{
			float tHeight = _sprite.texture.height / _sprite.pixelsPerUnit;
			tScale.y = _size.y/tHeight;
		}
		tMat.mainTextureScale = tScale;
	}
	
	public void SetTiling(bool aTileX, bool aTileY)
	{
		_tileX = aTileX;
		_tileY = aTileY;
		SetTiling();
	}
	
	private void SetSprite(Sprite aSprite)
	{
		if(aSprite != null)
		{
			_renderer.material.mainTexture = aSprite.texture;
			_sprite = aSprite;
		}
	}
	
	private void CreateMaterial()
	{
		// Each mesh build gets a new material, so every object tiles on its own.
		Material tMat = new Material(Shader.Find("Unlit/Transparent"));
		if(_sprite != null)
		{
			tMat.mainTexture = _sprite.texture;
		}
		_renderer.sharedMaterial = tMat;
	}
}

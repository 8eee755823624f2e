/*
 * Builds a flat grid mesh in the XY plane, centred on its origin. The constructor stores the size
 * and segment counts. Generate fills vertices, UVs and triangles into a new Mesh, and GetMesh
 * returns that mesh, which stays null until Generate has run.
 */
using System;
using UnityEngine;

/// <summary>
/// A flat width x height grid mesh centred on its origin, cut into segmentsX x segmentsY quads, with UVs from 0 to 1.
/// </summary>
[Serializable]
public class CMeshGrid {

	[SerializeField]
	private int _width;
	[SerializeField]
	private int _height;
	[SerializeField]
	private int _segmentsX;
	[SerializeField]
	private int _segmentsY;
	private Mesh _mesh;

	public CMeshGrid(int aWidth, int aHeight, int aSegmentsX, int aSegmentsY)
	{
		_width = aWidth;
		_height = aHeight;
		// Both counts are at least one, so the UV divisions in Generate never divide by zero.
		_segmentsX = Mathf.Max(1, aSegmentsX);
		_segmentsY = Mathf.Max(1, aSegmentsY);
	}

	public void Generate()
	{
		int tColumns = _segmentsX + 1;
		Vector3[] tVertices = new Vector3[tColumns * (_segmentsY + 1)];
		Vector2[] tUV = new Vector2[tVertices.Length];
		for (int y = 0; y <= _segmentsY; y++)
		{
			for (int x = 0; x <= _segmentsX; x++)
			{
				Vector2 tUVPoint = new Vector2((float)x / _segmentsX, (float)y / _segmentsY);
				tUV[y * tColumns + x] = tUVPoint;
				// Example: width 10 and 2 segments give x = 0, 1, 2, so u is 0, 0.5 and 1 and the
				// positions are -5, 0 and 5.
				tVertices[y * tColumns + x] = new Vector3((tUVPoint.x - 0.5f) * _width, (tUVPoint.y - 0.5f) * _height, 0);
			}
		}
		int[] tTriangles = new int[_segmentsX * _segmentsY * 6];
		int i = 0;
		for (int y = 0; y < _segmentsY; y++)
		{
			for (int x = 0; x < _segmentsX; x++)
			{
				int tCorner = y * tColumns + x;
				// Each cell makes two triangles from its corner, the vertex above it (+tColumns)
				// and the vertex to its right (+1).
				tTriangles[i++] = tCorner;
				tTriangles[i++] = tCorner + tColumns;
				tTriangles[i++] = tCorner + 1;
				tTriangles[i++] = tCorner + 1;
				tTriangles[i++] = tCorner + tColumns;
				tTriangles[i++] = tCorner + tColumns + 1;
			}
		}
		_mesh = new Mesh();
		_mesh.vertices = tVertices;
		_mesh.uv = tUV;
		_mesh.triangles = tTriangles;
		_mesh.RecalculateBounds();
	}

	public Mesh GetMesh()
	{
		return _mesh;
	}
}

/*
 * At start, builds a quad 2·width by 2·height centred on the origin, with UVs running to width and
 * height so the texture repeats that many times across it.
 */
using UnityEngine;

public class SharedTest : MonoBehaviour
{
	public float width = 10;
	public float height = 1;

	// Use this for initialization
	void Start ()
	{
		Mesh m = new Mesh();
		this.GetComponent<MeshFilter> ().mesh = m;
		Vector3[] newVertices = {
						new Vector3 (-width, -height, 0),
						new Vector3 (width, -height, 0),
						new Vector3 (-width, height, 0),
						new Vector3 (width, height, 0)	
				};
		
		// Two triangles, 0-1-2 and 2-1-3, cover the four corners.
		int[] newTriangles = { 0, 1, 2, 2, 1, 3 };
		Vector2[] newUV = {
						new Vector2 (0, 0),
						new Vector2 (width, 0),
						new Vector2 (0, height),
						new Vector2 (width, height)
				};
		
		m.vertices = newVertices;
		m.uv = newUV;
		m.triangles = newTriangles;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}

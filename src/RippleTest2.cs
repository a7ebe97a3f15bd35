using UnityEngine;

public class RippleTest2 : MonoBehaviour {

	MeshFilter filter;
	Mesh mesh;
	// Use this for initialization
	void Start () {
		// Expects the object to have neither a renderer nor a filter already.
		gameObject.AddComponent<MeshRenderer>();
		filter = gameObject.AddComponent<MeshFilter>();
		// Only vertices are assigned here; the mesh has no triangles.
		mesh = filter.mesh = new Mesh();
		mesh.vertices = new Vector3[]{
			Vector3.zero, Vector3.right, Vector3.right + Vector3.up, Vector3.up
		};
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

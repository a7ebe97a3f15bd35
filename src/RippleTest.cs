/*
 * Simulates ripples along a mesh's top edge. Every other vertex from index 4 on is a surface
 * point, and each frame it is smoothed toward its neighbors and moved by a damped velocity. A
 * mouse click that hits a collider pushes down the surface point under the cursor and its two
 * neighbors.
 */
using UnityEngine;

public class RippleTest : MonoBehaviour {

	Vector3[] vertex;
	private static int size;
	Mesh mesh;
	float[] newHeight = new float[size];
	float[] velocity = new float[size];
	private static float velocityDamping = 0.999999f;

	int[] indexes;

	float baseHeight;

	float extent;

	int count;

	public float timeScale = 10;

	// Use this for initialization
	void Start () {
		mesh = GetComponent<MeshFilter>().mesh;
		vertex = mesh.vertices;
		// Example: a mesh with 24 vertices gives (24-4)/2 = 10 surface points, at indices 4, 6,
		// ..., 22.
		size = (vertex.Length - 4)/2;
		newHeight = new float[size];
		velocity = new float[size];

		indexes = new int[size];
		int i = 0;
		for (int id=4; id<vertex.Length-1; id+=2)
		{
			// baseHeight ends as the y of the last surface vertex, and the simulated heights are
			// measured relative to it.
			baseHeight = vertex[id].y;
			indexes[i] = id;
			i++;
		}

		BoxCollider col = GetComponent<BoxCollider>();
		extent = col.size.x * 0.5f;
		Debug.Log (extent);
	}
	
	// Update is called once per frame
	void Update () {

		for (int id=1; id<size-1; id++)
		{
			int idxLeft = indexes[id-1];
			int idxRight = indexes[id+1];
			newHeight[id] = (vertex[indexes[id]].y + vertex[idxLeft].y + vertex[idxRight].y - (baseHeight * 3)) / 3f;
		}
		
		for (int id=0; id<size; id++)
		{
			velocity[id] = (velocity[id] + (newHeight[id] - vertex[indexes[id]].y + baseHeight)) * velocityDamping;
			// Caps the step at 1: with timeScale 10, any frame longer than 0.1 seconds uses the
			// full velocity.
			float maxScale = Time.deltaTime*timeScale;
			if(maxScale > 1)
				maxScale = 1;
			newHeight[id] += velocity[id] * maxScale;
			Vector3 vec = new Vector3(vertex[indexes[id]].x, newHeight[id] + baseHeight, vertex[indexes[id]].z);
			vertex[indexes[id]] = vec;
		}
		
		mesh.vertices = vertex;
		count++;

		RaycastHit hit;
		if(Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
		{
			float clickDist = hit.transform.InverseTransformPoint(hit.point).x + extent;
			int range = size - Mathf.FloorToInt(clickDist / (extent*2) * size) - 1;
			if(range <= 1 || range >= size-2)
				return;
			vertex[indexes[range]] += Vector3.down*.15f;
			vertex[indexes[range-1]] += Vector3.down*.05f;
			vertex[indexes[range+1]] += Vector3.down*.05f;
		}
	}
}

/*
 * Sets a debris object on the ground of its parent island and tilts it to an averaged surface
 * normal. SetPosition casts down onto the ground layer from 5 units above the parent, raises the
 * hit point by islandScale times Yoffset, then casts at four points one unit forward, back, left
 * and right and averages every normal that hits.
 */
using UnityEngine;

public class Debris : MonoBehaviour {
		
	private Transform _transform;
	
	public Vector3 Size = new Vector3 (0.65f, 0.65f, 0.65f);
	public float Yoffset = 0.2f;
	private bool _initialized;
	
	void Start()
	{
		Initialize();
	}

	/// <summary>
	/// Guarded so SetPosition can be called before Start and still have the cached transform and
	/// scale.
	/// </summary>
	void Initialize()
	{
		if(_initialized)
			return;

		_initialized = true;
		
		_transform = transform;	
		
		_transform.localScale = Size;
	}
	
	public void SetPosition(float islandScale)
	{
		Initialize();
		
		_transform.localPosition = Vector3.zero;
		_transform.localEulerAngles = Vector3.zero;
		
		RaycastHit hit;
		Transform island = transform.parent;
		Vector3 islandPosition;
		
		if(Physics.Raycast(island.position + island.up * 5, -island.up, out hit, Mathf.Infinity, 1 << LayerManager.GROUND_LAYER))
		{
			if(hit.collider.gameObject.layer == LayerManager.GROUND_LAYER)
			{
				islandPosition = hit.point;
				
				islandPosition.y += islandScale * Yoffset;
				_transform.position = islandPosition;
				
				Vector3 normal = hit.normal;
				
				int count = 1;
				
				foreach(Vector3 dir in new Vector3[]{island.forward, -island.forward, -island.right, island.right})
				{
					if(Physics.Raycast(dir + islandPosition + island.up * 5, -_transform.up * 10, out hit, float.MaxValue, 1 << LayerManager.GROUND_LAYER) && hit.collider.gameObject.layer == LayerManager.GROUND_LAYER)
					{
						normal = normal + hit.normal;
						count++;
					}
				}
				// With the centre and two side hits, count is 3 and the summed normals are divided
				// by 3; setting up uses only the resulting direction.
				_transform.up = normal/(float)count;
			}
		}
	}
	
	void OnDrawGizmosSelected () {
	}
	

}

using UnityEngine;

/// <summary>
/// Basic press / release 2D button with opening URL functionality for preloader scene
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class PreloaderUpdateButton : MonoBehaviour 
{
	private tk2dSprite _sprite;

	private void Awake()
	{
		_sprite = GetComponent<tk2dSprite>();
	}
	
	void Update () 
	{
		// raycast to see if collider was hit with correct raycaster
		RaycastHit hit;
		if (Input.GetMouseButtonDown(0) 
			&& GetComponent<Collider>().Raycast(tk2dCamera.Instance.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity))
		{
			_sprite.scale = Vector3.one * 0.9f;
			
            ExternalLinkManager.OpenAppInStore();
			// The sprite returns to full size after half a second, since this button has no
			// release handling.
			Invoke("Depress", .5f);
		}
	}

    private void Depress()
    {
        _sprite.scale = Vector3.one;
    }
}

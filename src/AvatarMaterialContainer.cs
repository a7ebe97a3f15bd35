using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Container for default and other common materials that multiple avatar object can share to reduce draw calls
/// </summary>
public class AvatarMaterialContainer : JellySingleton<AvatarMaterialContainer, AvatarMaterialContainer>
{
	public Material RegularMaterial;
	public Material FacebookMaterial;
	public Material NonFriendFacebookMaterial;
	public Material AdminMaterial;
	public Material RegularFlagMaterial;
	public Material AdminFlagMaterial;
	/// <summary>
	/// Set only by SetFacebookMaterialTexture; WaitForFriendsMaterial waits on it.
	/// </summary>
	private bool _isMatSet = false;

	public void SetFacebookMaterialTexture(Texture2D texture)
	{
		FacebookMaterial.mainTexture = texture;
		_isMatSet = true;
	}

	/// <summary>
	/// Yields each frame until the texture is set or 10 seconds pass; callers cannot tell which of
	/// the two ended it.
	/// </summary>
	public IEnumerator WaitForFriendsMaterial()
	{
		float timeout = Time.time + 10;
		while (!_isMatSet && Time.time < timeout)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	public override void Init()
	{
	}
}

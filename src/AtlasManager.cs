/*
 * Precomputes UV rectangles for flag and avatar cells in grid texture atlases and remaps a mesh's
 * UVs onto a chosen cell. Initialize must run before the Get methods, because they read the
 * dictionaries it fills. They clamp any out-of-range index to the last cell.
 */
using UnityEngine;
using System.Collections.Generic;
using MideRel.Textures;

public class AtlasManager : JellySingleton<AtlasManager, AtlasManager>
{
	public const int FLAG_AMOUNT = 20;
	private const int FLAG_COLUMNS = 4;
	private const int FLAG_ROWS = 5;

    public const int AVATAR_AMOUNT = 18;
    private const int AVATAR_COLUMNS = 4;
    private const int AVATAR_ROWS = 5;

	private readonly Vector2 _flagTiling = new Vector2(0.25f, 0.2f);
    private readonly Vector2 _avatarTiling = new Vector2(0.25f, 0.2f);
	private readonly Dictionary<byte, Rect> _avatarRects = new Dictionary<byte, Rect>();
	private readonly Dictionary<byte, Rect> _flagRects = new Dictionary<byte, Rect>();

	
	public void Initialize()
	{
		for(byte index = 0; index < FLAG_AMOUNT; index++)
		{
			_flagRects[index] = CalculateFlagAtlasRect(index, FLAG_COLUMNS, _flagTiling);
		}

		for(byte index = 0; index < AVATAR_AMOUNT; index++)
        {
            _avatarRects[index] = CalculateAtlasRect(index, AVATAR_COLUMNS, _avatarTiling);
        }
	}

	public Rect GetAvatarRect(byte avatarIndex)
	{
		if(avatarIndex >= AVATAR_AMOUNT)
        {
            return _avatarRects[AtlasManager.AVATAR_AMOUNT - 1];
        }

		return _avatarRects[avatarIndex];
	}

	public Rect GetFlagRect(byte flagIndex)
	{
		if(flagIndex >= FLAG_AMOUNT)
		{
			return _flagRects[AtlasManager.FLAG_AMOUNT - 1];
		}

		return _flagRects[flagIndex];
	}

	/// <summary>
	/// Maps a 0-based index to its grid cell through a 1-based detour. With 4 columns, index 3
	/// gives 4/4=1 and 4%4=0, so row 0 and column 4, which is x 0.75, y 0. Index 5 gives row 1 and
	/// column 2, which is x 0.25, y 0.2.
	/// </summary>
	private Rect CalculateAtlasRect(byte itemIndex, int columns, Vector2 tiling)
	{
		int zeroIndex = itemIndex + 1;

		int rowIndex = zeroIndex / columns;
		int columnIndex = zeroIndex % columns;

		if(columnIndex == 0)
		{
			rowIndex = rowIndex - 1;
			columnIndex = columns;
		}

		float x = tiling.x * (columnIndex - 1);
		float y = tiling.y * rowIndex;

		return new Rect(x, y, tiling.x, tiling.y);
	}

	private Rect CalculateFlagAtlasRect(byte itemIndex, int columns, Vector2 tiling)
	{
		Rect rect = CalculateAtlasRect(itemIndex, columns, tiling);

		// Shrinks the cell by 0.0035 on every side, so a 0.25 by 0.2 cell becomes 0.243 by 0.193.
		rect.xMax -= 0.0035f;
		rect.yMax -= 0.0035f;
		rect.xMin += 0.0035f;
		rect.yMin += 0.0035f;
		return rect;
	}



	public void SetUV(GameObject gameObject, Rect uvRect, Mesh mesh)
	{
		Vector2[] originalUV = null;
		JBTextureAtlasMonoHelper textureHelper = gameObject.gameObject.GetComponent<JBTextureAtlasMonoHelper>();

		// On first use the helper is added and the mesh's current UVs become the base; later calls
		// start from the helper's OriginalUV instead of the already remapped mesh.uv.
		if (textureHelper == null)
		{
			textureHelper = gameObject.gameObject.AddComponent<JBTextureAtlasMonoHelper>();
			textureHelper.SetUV();
			originalUV = mesh.uv;
		}
		else
		{
			originalUV = textureHelper.OriginalUV;
		}

		Vector2[] uvs = new Vector2[originalUV.Length];
		for (int i = 0; i < uvs.Length; i++)
		{
			Vector2 uv = originalUV[i];
			// Scales each source UV into the cell; for example, (1,1) into the rect (0.25, 0.2,
			// 0.25, 0.2) gives (0.5, 0.4).
			uvs[i] = new Vector2(uv.x * uvRect.width + uvRect.x, uv.y * uvRect.height + uvRect.y);
		}

		mesh.uv = uvs;
	}

	public override void Init()
	{
	}
}

/*
 * Computes texture tiling and offset for picking one flag out of a flag sheet laid out as five
 * columns in one row; the singleton holds no state, so Init has nothing to do.
 */
using UnityEngine;

public class FlagManager
    : JellySingleton<FlagManager, FlagManager>
{
    #region Constants

    private const int FLAG_AMOUNT = 5;
    private const int FLAG_COLUMNS = 5;
    private const int FLAG_ROWS = 1;

    #endregion

    #region Variables

    private const float _flagTilingX = 1f / FLAG_AMOUNT;
    private const float _flagTilingY = 1f / FLAG_ROWS;

    #endregion

    #region Methods

    public Vector2 GetFlagTiling()
    {
        return new Vector2(_flagTilingX, _flagTilingY);
    }

    /// <summary>
    /// Turns a zero-based flag index into a UV offset. For flagNumber 2 the counter is 3, row 0 and
    /// column 3; the column is nonzero, so row becomes 1, and the offset is (0.2 * 2, 1) = (0.4,
    /// 1).
    /// </summary>
    public Vector2 GetFlagOffset(byte flagNumber)
    {
        int flagCounter = flagNumber + 1;
        int row = flagCounter / FLAG_COLUMNS;
        int column = flagCounter % FLAG_COLUMNS;
        if (column > 0)
        {
            row++;
        }

        return new Vector2(_flagTilingX * (column - 1), _flagTilingY * row);
    }

    #endregion

    #region Events

    public override void Init()
    {
    }

    #endregion
}

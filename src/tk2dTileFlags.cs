using UnityEngine;
using System;

/// <summary>
/// A copy of sprite flags to prevent breakage if changed in the future.
/// </summary>
[Flags]
public enum tk2dTileFlags
{
    None = 0,
    /// <summary>
    /// Flags use bits 24 to 26 only; bits 0 to 23 are untouched by them.
    /// </summary>
    FlipX = 0x1 << 24,
    FlipY = 0x1 << 25,
    Rot90 = 0x1 << 26
}

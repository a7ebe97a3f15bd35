// Stand-in for the ex2D SDK: a bitmap font asset (there is no art, so it holds nothing).
using UnityEngine;

/// <summary>
/// An ex2D bitmap font. Text components only name it.
/// </summary>
public class exBitmapFont : ScriptableObject
{
}

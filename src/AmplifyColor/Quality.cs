using UnityEngine;
using UnityEngine.Rendering;

namespace AmplifyColor
{
	public enum Quality
	{
		Mobile,
		Standard
	}
}

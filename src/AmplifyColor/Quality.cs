/*
 * Defines two quality levels, Mobile and Standard, numbered from zero.
 */
using UnityEngine;
namespace AmplifyColor
{
	public enum Quality
	{
		Mobile,
		Standard
	}
}

/*
 * Declares a test of whether an item matches a filter string.
 */
using UnityEngine;

public interface IFilterable
{
	bool IncludedInFilter(string filter);
}

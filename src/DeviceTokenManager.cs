/*
 * Holds one device token in a mutable public static field, null until assigned.
 */
using UnityEngine;

public static class DeviceTokenManager
{
	public static string _deviceToken;
}

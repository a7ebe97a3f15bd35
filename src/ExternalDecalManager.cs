/*
 * A coroutine reads a decal bundle name and version from the login response's dynamic parameters
 * and waits for the resource manager to deliver the matching package. It then attaches each of the
 * package's five decals under a fixed scene object. Any missing input ends the coroutine quietly
 * with nothing added.
 */
using System.Collections;
using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using UnityEngine;

public static class ExternalDecalManager
{
    public static IEnumerator LoadDecals()
    {
        LoginResponse _loginResponse = LoginResponseContainer.LoginResponse;
        if (_loginResponse == null) yield break;

        string _decalAssetName = _loginResponse.GetDynamicParameterByName(DynamicParameterStrings.DECAL_BUNDLE_NAME);
        if (string.IsNullOrEmpty(_decalAssetName)) yield break;
        // A missing version parameter defaults to "1", and a value that isn't an integer, such as
        // "v2", also becomes 1.
        string _rawDecalVersion = _loginResponse.GetDynamicParameterByName(DynamicParameterStrings.DECAL_BUNDLE_VERSION, "1");
        int _decalVersion;
        if (!int.TryParse(_rawDecalVersion, out _decalVersion))
        {
            _decalVersion = 1;
        }

        ResourceManager.DecalAssetPackage decals = null;
           
        // The callback stores the package in the local, which is read only after the yield
        // returns.
        yield return GameManager.Instance.StartCoroutineHelper(ResourceManager.Instance.GetDecals(_decalAssetName, _decalVersion, (package) => decals = package));
        if (decals == null) yield break;

        InstantiateDecal(decals.IslandDecal, IslandManager.Instance.PlayerIsland.transform);
        InstantiateDecal(decals.CameraDecal,  CameraManager.Instance.MainCamera.transform);
        InstantiateDecal(decals.ButtonDecal, Wheel.Instance.WheelButton.transform.parent);
        InstantiateDecal(decals.WheelDecal, Wheel.Instance.WheelMesh.transform.parent);
        InstantiateDecal(decals.DailyDecal, DailySpin.Instance.transform.parent);
        
    }

    private static void InstantiateDecal(GameObject decalPrefab, Transform container)
    {
        // Null decals or containers are skipped, so a package may leave any slot empty without
        // error.
        if (container == null || decalPrefab == null) return;
        GameObject go = GameObject.Instantiate(decalPrefab) as GameObject;
        go.transform.parent = container.transform;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localPosition = Vector3.zero;
    }
}

/*
 * Instantiates popup prefabs from Resources by type and places them, centred, on a canvas. The
 * Resources path is built from the enum name, so each PopupTemplateType needs a prefab at
 * "Popups/Popup" plus that name; for example, AutoSpinTutorial loads Popups/PopupAutoSpinTutorial.
 * Renaming an enum member breaks its lookup.
 */
using System;
using UnityEngine;

public class TemplatePopupManager : MonoBehaviour {
    [Serializable]
    public class TemplatePopupToNameLink {
        public PopupTemplateType TemplateType;
        public TemplatePopupTemplate Template;
    }

    public enum PopupTemplateType {
        GameSaveConflict,
        UpdateClient,

        RetryConnectionMobile,
        RetryConnectionWeb,

        GameCenterError,

        FbConnectFailMobile,
        FbPermissionFailMobile,

        LoginControls,

        FbConnectFailWeb,
        FbPermissionFailWeb,

        AutoSpinTutorial
    }

    [SerializeField]
    private Canvas _popupCanvas;

    Canvas GetDefaultCanvas() {
        // The first Canvas found in the scene is cached once found; while none is found, the
        // search repeats on each call.
        if (_popupCanvas == null) {
            _popupCanvas = FindObjectOfType<Canvas>();
        }

        return _popupCanvas;
    }

    public TemplatePopupTemplate LoadPopupTemplate(PopupTemplateType templateType, Action onClose = null) {
        var resourcePath = "Popups/Popup" + templateType.ToString();
        var templatePrefab = Resources.Load(resourcePath);

        // Both failure paths log an error and return null, so callers must check the result before
        // using it.
        if (templatePrefab == null) {
            Debug.LogError("Failed to load popup template from Resources: " + resourcePath);
            return null;
        }

        var templateGo = Instantiate(templatePrefab) as GameObject;
        if(templateGo == null) {
            Debug.LogError("Failed to instantiate popup template from Resources: " + resourcePath);
            return null;
        }

        var template = templateGo.GetComponent<TemplatePopupTemplate>();
        // Parents to the canvas from GetDefaultCanvas, which falls back to a scene lookup when none
        // is serialized.
        template.transform.SetParent(GetDefaultCanvas().transform, false);
        // The position is zeroed after parenting with worldPositionStays false, which puts the
        // popup at its anchor point on the canvas.
        template.RectTransform.anchoredPosition = Vector2.zero;
        template.RegisterOnClose(onClose);

        return template;
    }
}

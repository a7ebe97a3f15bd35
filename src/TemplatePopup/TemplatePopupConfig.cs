/*
 * Collects per-element settings by name before a popup exists, then applies them in one pass to a
 * live TemplatePopupTemplate. Each setter writes to a dictionary, so a later call for the same
 * element and kind replaces the earlier one; click-to-close is a set, so duplicates collapse.
 * ApplyToPopup goes through each element of the popup, applies whatever matches its ElementName,
 * ignores stored names that have no element, and then runs the optional onApply hook.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TemplatePopup {
    public class TemplatePopupConfig {
        private readonly Dictionary<string, Sprite> _spriteByElementId = new Dictionary<string, Sprite>();
        private readonly Dictionary<string, Color> _spriteColorByElementId = new Dictionary<string, Color>();
        private readonly Dictionary<string, string> _textByElementId = new Dictionary<string, string>();
        private readonly Dictionary<string, Action> _callbackByElementId = new Dictionary<string, Action>();
        private readonly Dictionary<string, bool> _visibilityByElementId = new Dictionary<string, bool>();
        private readonly HashSet<string> _clickToClose = new HashSet<string>();
        
        /// <summary>
        /// This is an optional hook run after all elements are set; it stays null when the
        /// parameterless constructor is used.
        /// </summary>
        private readonly Action<TemplatePopupTemplate> _onApply;

        public TemplatePopupConfig() { }

        public TemplatePopupConfig(Action<TemplatePopupTemplate> onApply) {
            _onApply = onApply;
        }

        public void SetText(string elementName, string text) {
            _textByElementId[elementName] = text;
        }


        public void SetSprite(string elementName, Sprite sprite) {
            _spriteByElementId[elementName] = sprite;
        }

        public void SetColor(string elementName, Color color) {
            _spriteColorByElementId[elementName] = color;
        }

        public void SetOnClick(string elementName, Action onClick) {
            _callbackByElementId[elementName] = onClick;
        }

        [Obsolete]
        public void SetOnClickSendMessage(string elementName, GameObject receiver, string functionName) {
            // The receiver and method name are captured here, and SendMessage runs only when the
            // element is clicked.
            _callbackByElementId[elementName] = delegate () {
                receiver.SendMessage(functionName);
            };
        }

        [Obsolete]
        public void SetOnClickSendMessage(string elementName, GameObject receiver, string functionName, string data) {
            _callbackByElementId[elementName] = delegate () {
                receiver.SendMessage(functionName, data);
            };
        }

        public void SetClickToClose(string elementName) {
            _clickToClose.Add(elementName);
        }

        public void SetVisible(string elementName, bool value) {
            _visibilityByElementId[elementName] = value;
        }

        private void ApplyToElement(TemplatePopupTemplate popup, TemplatePopupElement e) {
            // Close is queued before the custom callback, so on a click the close starts first.
            // Unity defers Destroy to the end of the frame, so the callback still runs within the
            // same click.
            if (_clickToClose.Contains(e.ElementName)) {
                e.AddOnClick(popup.Close);
            }
                    
            if (_callbackByElementId.ContainsKey(e.ElementName)) {
                e.AddOnClick(_callbackByElementId[e.ElementName]);
            }
                        
            if (_textByElementId.ContainsKey(e.ElementName)) {
                e.SetText(_textByElementId[e.ElementName]);
            }
                        
            if (_spriteByElementId.ContainsKey(e.ElementName)) {
                e.SetSprite(_spriteByElementId[e.ElementName]);
            }
                        
            if (_spriteColorByElementId.ContainsKey(e.ElementName)) {
                e.SetColor(_spriteColorByElementId[e.ElementName]);
            }
                        
            if (_visibilityByElementId.ContainsKey(e.ElementName)) {
                // Visibility goes straight to SetActive, so a hidden element is also left out of
                // later element lookups, because the popup caches only active children when it
                // first indexes them.
                e.gameObject.SetActive(_visibilityByElementId[e.ElementName]);
            }
        }

        public void ApplyToPopup(TemplatePopupTemplate popup) {
            // Click actions are queued on the element and drained on its first click, so each
            // fires once. Applying the same config twice queues them twice.
            foreach (var e in popup.GetElements()) {
                ApplyToElement(popup, e);
            }

            if (_onApply != null) {
                _onApply(popup);
            }
        }
    }
}

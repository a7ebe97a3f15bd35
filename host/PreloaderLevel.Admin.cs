using System;
using System.Reflection;
using PirateKings.Debug.AdminPanel.Common;
using PirateKings.Debug.AdminPanel.PreloginScene;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The prelogin admin panel's controls, as the scene's inspector wired them: the button that opens the panel,
    /// and in it each panel's own button that opens it, with the buttons, toggles, texts and text field its methods
    /// take. Each control is named after what it does, so that <c>tap NAME</c> reaches it.
    /// </summary>
    public static partial class Levels
    {
        #region Level 0

        static partial void WirePreloaderAdmin()
        {
            GameObject admin = GameObject.Find("AdminPanel");
            GameObject panel = admin.transform.Find("Panel").gameObject;
            OpenPanelButton(admin, "AdminButton", admin.GetComponent<MasterAdminController>().OnOpenAdminPanel);

            // The server: one button a server type, or a custom address typed into the field.
            ChangeServerAdminPanel server = panel.GetComponentInChildren<ChangeServerAdminPanel>(true);
            GameObject serverPanel = SubPanel(server, "ChangeServerAdminPanelButton", server.OnChangePanelState);
            Child(serverPanel, "CurrentServerText", typeof(RectTransform), typeof(Text));
            foreach (string serverType in Enum.GetNames(typeof(CKMClient.ServerType)))
            {
                string type = serverType;
                AdminButton(serverPanel, "Server" + type, type, () => server.SetNewServerAddress(type));
            }
            InputField address = Child(serverPanel, "CustomServerInputField", typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
            AdminButton(serverPanel, "CustomServerButton", "Set address", () => server.SetCustomServerAddress(address));

            // The Facebook app id (production or development), the debug Facebook connector and its permission
            // failure, the debug communicator and the errors it simulates, and the local notifications.
            foreach (BasicOpenPanel basic in panel.GetComponentsInChildren<BasicOpenPanel>(true))
            {
                if (basic != server)
                {
                    AdminControls(SubPanel(basic, basic.GetType().Name + "Button", basic.OnChangePanelState), basic);
                }
            }
            LocalNotificationTestPanel notifications = panel.GetComponentInChildren<LocalNotificationTestPanel>(true);
            AdminControls(notifications.gameObject, notifications);
        }

        #endregion

        #region Admin helpers

        /// <summary>
        /// The button that opens an admin panel, with the text that reads "Debug" while it is closed; the first
        /// child, so that the panel's own text is the one its field finds.
        /// </summary>
        private static void OpenPanelButton(GameObject admin, string name, UnityAction onClick)
        {
            GameObject button = AdminButton(admin, name, null, onClick);
            button.transform.SetAsFirstSibling();
            Transform text = admin.transform.Find("OpenPanelButtonText");
            if (text == null)
            {
                text = Child(admin, "OpenPanelButtonText", typeof(RectTransform), typeof(Text)).transform;
            }
            text.SetParent(button.transform, false);
            text.GetComponent<Text>().text = "Debug";
        }

        /// <summary>
        /// A panel of the admin panel: the button that opens it, and its own hidden "Panel" (its serialized field),
        /// which the panel's controls go into.
        /// </summary>
        private static GameObject SubPanel(Component owner, string buttonName, UnityAction onChangePanelState)
        {
            AdminButton(owner.gameObject, buttonName, owner.GetType().Name, onChangePanelState);
            GameObject panel = Child(owner.gameObject, "Panel", typeof(RectTransform));
            panel.SetActive(false);
            return panel;
        }

        /// <summary>
        /// The controls of the public methods a panel's own class declares, as the inspector wires them: a button
        /// for each method that takes nothing and a check box for each that takes a bool, named after the method.
        /// A method's exception reaches the control's caller as itself, as from a method the inspector wired.
        /// </summary>
        private static void AdminControls(GameObject parent, Component panel)
        {
            foreach (MethodInfo method in panel.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                MethodInfo call = method;
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0)
                {
                    AdminButton(parent, method.Name, method.Name, () => call.Invoke(panel, BindingFlags.DoNotWrapExceptions, null, null, null));
                }
                else if (parameters.Length == 1 && parameters[0].ParameterType == typeof(bool))
                {
                    AdminToggle(parent, method.Name, method.Name, isOn => call.Invoke(panel, BindingFlags.DoNotWrapExceptions, null, new object[] { isOn }, null));
                }
            }
        }

        /// <summary>A UI button whose click calls that method, with its label (none when null).</summary>
        private static GameObject AdminButton(GameObject parent, string name, string label, UnityAction onClick)
        {
            GameObject go = Child(parent, name, typeof(RectTransform), typeof(UnityEngine.UI.Button));
            go.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(onClick);
            ControlLabel(go, label);
            return go;
        }

        /// <summary>A UI check box, off, whose change calls that method with its new state.</summary>
        private static void AdminToggle(GameObject parent, string name, string label, UnityAction<bool> onValueChanged)
        {
            Toggle toggle = Child(parent, name, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
            toggle.isOn = false;
            toggle.onValueChanged.AddListener(onValueChanged);
            ControlLabel(toggle.gameObject, label);
        }

        private static void ControlLabel(GameObject control, string label)
        {
            if (label != null)
            {
                Child(control, "Label", typeof(RectTransform), typeof(Text)).GetComponent<Text>().text = label;
            }
        }

        #endregion
    }
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The attack targets over the items of the attacked island. They show over the built items once
/// the island has loaded; a tap on one starts AttackManager.Attack on that item.
/// </summary>
public class AttackButtons : JellySingleton<AttackButtons, AttackButtons>
{
    #region Fields

    public AttackButton[] Buttons = new AttackButton[0];

    /// <summary>
    /// Height of a target over its item.
    /// </summary>
    public Vector3 ButtonOffset = Vector3.up * 2;

    /// <summary>
    /// Time between two targets popping in or out.
    /// </summary>
    public float ButtonDelay = 0.1f;

    private bool _isVisible;

    #endregion

    #region Public Methods

    public override void Init()
    {
        EnsureButtons();
        foreach (AttackButton button in Buttons)
        {
            button.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows a target over each built item of the attacked island (over every slot when none is
    /// built), or hides them all.
    /// </summary>
    public IEnumerator SetAttackButtonsVisibility(bool isVisible)
    {
        EnsureButtons();
        _isVisible = isVisible;
        Island island = IslandManager.Instance.AttackIsland;
        // An island with nothing built can still be shot at any of its slots.
        bool anyBuilt = island.HasItems;

        foreach (AttackButton button in Buttons)
        {
            bool show = isVisible && (!anyBuilt || IsItemBuilt(island, button.ItemType));
            if (button.gameObject.activeSelf == show)
            {
                continue;
            }

            if (show)
            {
                button.transform.position = island[button.ItemType].transform.position + ButtonOffset;
            }
            button.gameObject.SetActive(show);
            yield return new WaitForSeconds(ButtonDelay);
        }
    }

    /// <summary>
    /// Called by a target's tap: hides the targets and attacks the item.
    /// </summary>
    public void OnButtonPressed(IslandItemType itemType)
    {
        if (!_isVisible)
        {
            return;
        }
        _isVisible = false;
        AttackManager.Instance.StartCoroutine(AttackManager.Instance.Attack(itemType));
    }

    #endregion

    #region Private Methods

    private static bool IsItemBuilt(Island island, IslandItemType type)
    {
        return island.IslandObject != null && island.IslandObject[type] != null && island.IslandObject[type].Level > 0;
    }

    /// <summary>
    /// Takes the targets among the children, and adds one for any item the scene lacks.
    /// </summary>
    private void EnsureButtons()
    {
        if (Buttons == null || Buttons.Length == 0)
        {
            Buttons = GetComponentsInChildren<AttackButton>(true);
        }

        foreach (IslandItemType type in Enum.GetValues(typeof(IslandItemType)))
        {
            if (Array.Exists(Buttons, b => b != null && b.ItemType == type))
            {
                continue;
            }

            var buttonObject = new GameObject("AttackButton" + type);
            buttonObject.transform.parent = transform;
            buttonObject.AddComponent<BoxCollider>();
            AttackButton button = buttonObject.AddComponent<AttackButton>();
            button.ItemType = type;
            buttonObject.SetActive(false);

            var buttons = new AttackButton[Buttons.Length + 1];
            Buttons.CopyTo(buttons, 0);
            buttons[Buttons.Length] = button;
            Buttons = buttons;
        }
    }

    #endregion
}

/*
 * Drives the profile editor's avatar and flag picker: it builds paged grids of selectable items
 * the first time each is viewed, shows one page at a time with arrows, and tracks a pending avatar
 * and flag separate from the saved pair held by GUIManager. Opening a tab with ViewAvatars or
 * ViewFlags builds pages if needed, shows page 0, and places the selected marker on the pending
 * item and the saved marker on the saved item. Pressing an item changes the pending index and
 * previews it on the profile. SaveSelections sends both pending indexes to the server, and its
 * callback applies them and closes the editor through Profile, while ResetProfileAvatar reverts
 * the preview.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MideRel.Utils;

public class AvatarFlagSelector : JellySingleton<AvatarFlagSelector, AvatarFlagSelector>
{
    /// <summary>
    /// Which of the two grids is visible; page flips, arrows and the saved marker all branch on it.
    /// </summary>
    public enum ItemType
    {
        Avatar,
        Flag,
    }

    #region Constants

    /// <summary>
    /// Sprite names for the two tab buttons; the pressed variant marks the tab currently shown.
    /// </summary>
    private const string AVATAR_BUTTON_SPRITE = "profile_id_edit_select_pirate_BTN";
    private const string AVATAR_BUTTON_SPRITE_PRESSED = "profile_id_edit_select_pirate_press_BTN";
    private const string FLAG_BUTTON_SPRITE = "profile_id_edit_select_flag_BTN";
    private const string FLAG_BUTTON_SPRITE_PRESSED = "profile_id_edit_select_flag_pressedBTN";

    #endregion

    #region Public fields

    public GameObject AvatarPrefab;
    public GameObject FlagPrefab;

    public Transform AvatarContainer;
    public Transform FlagContainer;
    public Transform SavedItemMarker;
    public Transform SelectedAvatarMarker;
    public Transform SelectedFlagMarker;
    public Transform RightArrow;
    public Transform LeftArrow;

    /// <summary>
    /// World-space offsets added to an item's position when placing the saved, selected-avatar and
    /// selected-flag markers.
    /// </summary>
    public Vector3 SavedMarkerOffset = new Vector3(27, -35, -4);
    public Vector3 SelectedAvatarMarkerOffset = new Vector3(0, 0, -1.0f);
    public Vector3 SelectedFlagMarkerOffset = new Vector3(1.8828f, -1.9175f, -3.0f);

    /// <summary>
    /// The avatar button on the editor.
    /// </summary>
    public tk2dSprite AvatarButton;

    /// <summary>
    /// The flag button on the editor.
    /// </summary>
    public tk2dSprite FlagButton;

    public byte SelectedAvatarIndex;

    public byte SelectedFlagIndex;

    /// <summary>
    /// The local position of the first item. Others, will be placed relative to this item.
    /// </summary>
    public Vector3 FirstItemPosition;

    public float AvatarHorizontalSpacing = 110;
    public float FlagHorizontalSpacing = 90;
    /// <summary>
    /// Row i of a page is placed at FirstItemPosition moved down by i times this value.
    /// </summary>
    public float ItemVerticalSpacing;
    
    /// <summary>
    /// With these defaults an avatar page holds 4 × 3 = 12 items and a flag page 5 × 1 = 5.
    /// </summary>
    public int AvatarColumns = 4;

    public int AvatarRows = 3;

    public int FlagColumns = 5;

    public int FlagRows = 1;

    public Texture2D ItemPlaceholder;

    #endregion

    #region Fields

    /// <summary>
    /// Built items keyed by their Index and filled by InitiateItemPages; when the player is not
    /// logged in to Facebook the avatar map has no key 0.
    /// </summary>
    public readonly Dictionary<byte, SelectableAvatar> Avatars = new Dictionary<byte, SelectableAvatar>();

    public readonly Dictionary<byte, SelectableFlag> Flags = new Dictionary<byte, SelectableFlag>();

    /// <summary>
    /// Page objects in creation order, so a list position equals the page number used by ViewPage
    /// and the arrows.
    /// </summary>
    private readonly List<GameObject> _avatarPages = new List<GameObject>();
    private readonly List<GameObject> _flagPages = new List<GameObject>();

    private ItemType _visibleItemType;

    /// <summary>
    /// Set once the matching grid is built, so later views reuse it instead of instantiating again.
    /// </summary>
    private bool _generatedAvatars;

    private bool _generatedFlags;

    /// <summary>
    /// Pending choices: seeded from the saved indexes in OnEnable, changed by SelectItem, and sent
    /// to the server by SaveSelections.
    /// </summary>
    private byte _tempAvatarIndex;

    private byte _tempFlagIndex;

    private int _visibleAvatarPage;

    private int _visibleFlagPage;

    #endregion

    #region Private methods

    /// <summary>
    /// Runs each time the selector is enabled, so a new edit session starts from the saved choice;
    /// before the game manager is initialised it leaves the pending indexes as they were.
    /// </summary>
    private void OnEnable()
    {
        if (!GameManager.Instance.IsInit)
        {
            return;
        }

        // Getting player's current saved avatar and flag indexes as we started opening editor.
        _tempAvatarIndex = GUIManager.Instance.SavedAvatarIndex;
        _tempFlagIndex = GUIManager.Instance.SavedFlagIndex;
    }

    #endregion

    /// <summary>
    /// Switches to the avatar tab: presses its button, hides the flag grid, builds the avatar pages
    /// on first use, then shows page 0 and restores both markers without updating the profile.
    /// </summary>
    public void ViewAvatars()
    {
        // Set first, because ViewPage, SetArrowAvailability and PlaceSavedMarker all branch on
        // this value.
        _visibleItemType = ItemType.Avatar;
        _visibleAvatarPage = 0;

        AvatarButton.SetSprite(AVATAR_BUTTON_SPRITE_PRESSED);
        FlagButton.SetSprite(FLAG_BUTTON_SPRITE);

        AvatarContainer.gameObject.SetActive(true);
        FlagContainer.gameObject.SetActive(false);

        if (!_generatedAvatars)
        {
            InitiateItemPages(ItemType.Avatar);
        }

        ViewPage(_visibleAvatarPage, _avatarPages);

        SelectItem(Avatars[_tempAvatarIndex], false);

        PlaceSavedMarker(GUIManager.Instance.SavedAvatarIndex);
    }

    /// <summary>
    /// Flag counterpart of ViewAvatars, with the same order of steps.
    /// </summary>
    public void ViewFlags()
    {
        _visibleItemType = ItemType.Flag;
        _visibleFlagPage = 0;

        AvatarButton.SetSprite(AVATAR_BUTTON_SPRITE);
        FlagButton.SetSprite(FLAG_BUTTON_SPRITE_PRESSED);

        AvatarContainer.gameObject.SetActive(false);
        FlagContainer.gameObject.SetActive(true);

        if (!_generatedFlags)
        {
            InitiateItemPages(ItemType.Flag);
        }

        ViewPage(_visibleFlagPage, _flagPages);

        SelectItem(Flags[_tempFlagIndex], false);

        PlaceSavedMarker(GUIManager.Instance.SavedFlagIndex);
    }

    /// <summary>
    /// Activates only the page whose list position equals page and hides the rest, so a page
    /// outside the list hides all of them; arrows are then refreshed for the new page.
    /// </summary>
    private void ViewPage(int page, List<GameObject> pageList)
    {
        for (int i = 0; i < pageList.Count; i++)
        {
            pageList[i].SetActive(page == i);
        }

        SetArrowAvailability();
    }

    /// <summary>
    /// Puts saved marker next to the given item. Item should exist on the current page!
    /// </summary>
    /// <param name="itemIndex"></param>
    private void PlaceSavedMarker(byte itemIndex)
    {
        GameObject selected;

        // An index with no built item falls back to item 0 and logs an error, so the marker is
        // still placed.
        switch (_visibleItemType)
        {
            case ItemType.Avatar:
                if (Avatars.ContainsKey(itemIndex))
                {
                    selected = Avatars[itemIndex].gameObject;
                }
                else
                {
                    // Default value
                    selected = Avatars[0].gameObject;
                    Debugger.Log("Non existant Avatar ID sent" +
                                 String.Format("Avatar id: {0}", itemIndex),
                                 Debugger.LogLevelType.Error);
                }
                break;

            case ItemType.Flag:
                if (Flags.ContainsKey(itemIndex))
                {
                    selected = Flags[itemIndex].gameObject;
                }
                else
                {
                    // Default value
                    selected = Flags[0].gameObject;
                    Debugger.Log("Non existant Flag ID sent" +
                                 String.Format("Flag id: {0}", itemIndex),
                                 Debugger.LogLevelType.Error);
                }

                break;

            default:
                Debug.LogError("Unhandled profile item.");
                return;
        }
		
        // Position is set in world space before reparenting; assigning Transform.parent keeps the
        // world position, and parenting to the item's row makes the marker show and hide with that
        // item's page.
        Vector3 offsetPosition = selected.transform.position;
        offsetPosition += SavedMarkerOffset;
        SavedItemMarker.position = offsetPosition;
        SavedItemMarker.parent = selected.transform.parent;
    }

    /// <summary>
    /// Shows the avatar selection marker and hides the flag one, so only one selection marker is
    /// visible; it is parented to the item's row for the same reason as the saved marker.
    /// </summary>
    private void PlaceSelectedAvatarMarker(Transform selectedAvatar)
    {
        SelectedAvatarMarker.gameObject.SetActive(true);
        SelectedFlagMarker.gameObject.SetActive(false);

        Vector3 offsetPosition = selectedAvatar.transform.position;
        offsetPosition += SelectedAvatarMarkerOffset;
        SelectedAvatarMarker.position = offsetPosition;
        SelectedAvatarMarker.parent = selectedAvatar.parent;
    }

    private void PlaceSelectedFlagMarker(Transform selectedFlag)
    {
        SelectedFlagMarker.gameObject.SetActive(true);
        SelectedAvatarMarker.gameObject.SetActive(false);

        Vector3 offsetPosition = selectedFlag.transform.position;
        offsetPosition += SelectedFlagMarkerOffset;
        SelectedFlagMarker.position = offsetPosition;
        SelectedFlagMarker.parent = selectedFlag.parent;
    }

    /// <summary>
    /// Triggered upon pressing on the 'save' button.
    /// </summary>
    public void SaveSelections()
    {
        // These hooks run as soon as save is pressed, before the server replies; the profile is
        // only updated in OnSavedProfileSettings.
        AchievementManager.OnFlagChange();
        AnalyticsManager.LogAvatarFlagChanged(_tempAvatarIndex, _tempFlagIndex);

        CKMClient.Instance.ChangePlayerSettings(Convert.ToByte(_tempFlagIndex), Convert.ToByte(_tempAvatarIndex), 
                                                OnSavedProfileSettings);
    }

    /// <summary>
    /// On a connection failure it returns silently and the editor stays open; an invalid reply is
    /// logged and also leaves it open. Otherwise GUIManager gets the pending pair with saveData
    /// false, only if it differs from the saved pair, and the editor closes.
    /// </summary>
    private void OnSavedProfileSettings(BaseServerResponse baseServerResponse)
    {
        if (baseServerResponse.IsConnectionFailure)
        {
            return;
        }

        if (!baseServerResponse.IsValid)
        {
            Debug.LogError("Failed to save profile settings; invalid response.");
            return;
        }

        if (GUIManager.Instance.SavedAvatarIndex != _tempAvatarIndex ||
            GUIManager.Instance.SavedFlagIndex != _tempFlagIndex)
        {
            GUIManager.Instance.UpdateProfile(_tempAvatarIndex, _tempFlagIndex, saveData: false);
        }

        // Close editor
        Profile.Instance.CloseEditor();

    }

    /// <summary>
    /// Triggered when pressed on an 'avatar' or a 'flag', places selection marker on that one,
    /// and also updates the profile view with that selection.
    /// </summary>
    /// <param name="item"></param>
    public void SelectItem(SelectableProfileItem item, bool updateProfile = true)
    {

        // The marker lookup goes through the dictionary by the item's Index, so the item must be
        // one built by InitiateItemPages. An item that is neither avatar nor flag changes nothing
        // here, but updateProfile still pushes the current pending pair.
        var avatar = item as SelectableAvatar;
        if (avatar != null)
        {
            _tempAvatarIndex = item.Index;
            PlaceSelectedAvatarMarker(Avatars[_tempAvatarIndex].transform);
        }
        else
        {
            var itemFlag = item as SelectableFlag;
            if (itemFlag != null)
            {
                _tempFlagIndex = itemFlag.Index;
                PlaceSelectedFlagMarker(Flags[_tempFlagIndex].transform);
            }
        }

        // Previews the pending pair on the profile; ResetProfileAvatar undoes this when the editor
        // is cancelled.
        if (updateProfile)
        {
            GUIManager.Instance.UpdateProfile(_tempAvatarIndex, _tempFlagIndex, saveData: true);
        }
    }

    /// <summary>
    /// Fills consecutive pages with rows × columns items indexed from startIndex to limit − 1.
    /// Avatars run to 18 and start at 1 unless logged in to Facebook; flags run 0 to 19. With the
    /// default grids, logged-in avatars give page 1 holding 0–11 and page 2 holding 12–18, and
    /// flags give four pages of five. When items run out mid-page the method sets the generated
    /// flag and returns from inside the column loop.
    /// </summary>
    private void InitiateItemPages(ItemType itemType)
    {
        byte startIndex = 0;
        Vector3 itemScale = Vector3.one;


        int limit;
        int rows;
        int columns;
        float itemHorizontalSpacing;
        switch (itemType)
        {
            case ItemType.Avatar:
                limit = 19;

                if (!FacebookProxy.Instance.IsLoggedIn)
                {
                    startIndex = 1;
                }

                rows = AvatarRows;
                columns = AvatarColumns;
                itemHorizontalSpacing = AvatarHorizontalSpacing;
                break;
            case ItemType.Flag:
                limit = 20;
                rows = FlagRows;
                columns = FlagColumns;
                itemHorizontalSpacing = FlagHorizontalSpacing;
                break;
            default:
                Debug.LogError("Unhandled item type", gameObject);
                return;
        }
        
        int currentPage = 0;
        // When items end exactly at a page boundary, as with 20 flags in pages of 5, the loop
        // exits here without an empty page and the generated flag is set after it.
        while (startIndex < limit)
        {
            currentPage++;

            // Initiate page
            var page = new GameObject(String.Format("Page {0}", currentPage));
            switch (itemType)
            {
                case ItemType.Avatar:
                    page.transform.parent = AvatarContainer;
                    _avatarPages.Add(page);
                    break;
                case ItemType.Flag:
                    page.transform.parent = FlagContainer;
                    _flagPages.Add(page);
                    break;
                default:
                    break;
            }
            page.transform.localPosition = Vector3.zero;
            
            for (int i = 0; i < rows; i++)
            {
                var line = new GameObject(String.Format("Line {0}", i + 1));
                line.transform.parent = page.transform;
                line.transform.localPosition = FirstItemPosition + (ItemVerticalSpacing * Vector3.down * i);

                for (int j = 0; j < columns; j++)
                {
                    GameObject itemObj;
                    switch (itemType)
                    {
                        case ItemType.Avatar:
                            if (startIndex >= limit)
                            {
                                _generatedAvatars = true;
                                return;
                            }

                            itemObj = (GameObject)Instantiate(AvatarPrefab);
                            break;

                        case ItemType.Flag:
                            if (startIndex >= limit)
                            {
                                _generatedFlags = true;
                                return;
                            }

                            itemObj = (GameObject)Instantiate(FlagPrefab);
                            break;

                        default:
                            Debug.LogError("Unhandled item type.");
                            return;
                    }
                    
                    itemObj.transform.parent = line.transform;
                    // Local x is spacing × column + 40 and z is −1; for example avatar column 3
                    // gets x = 110 × 3 + 40 = 370.
                    itemObj.transform.localPosition = itemHorizontalSpacing * Vector3.right * j + Vector3.back + Vector3.right * 40;
					itemObj.transform.localScale = itemScale;

                    var item = itemObj.GetComponent<SelectableProfileItem>();
                    item.Index = startIndex;

                    switch (itemType)
                    {
                        case ItemType.Avatar:
                            var itemAvatar = (SelectableAvatar)item;
                            // Index 0 exists only when logged in (see startIndex) and shows the
                            // player's Facebook picture instead of an atlas icon.
                            if (FacebookProxy.Instance.IsLoggedIn && item.Index == 0)
                            {
                                itemAvatar.SetFacebookIcon();
                            }
                            else
                            {
                                itemAvatar.SetIcon();
                            }
                            Avatars[startIndex] = itemAvatar;
                            break;

                        case ItemType.Flag:
                            var itemFlag = (SelectableFlag)item;
                            itemFlag.SetIcon();
                            Flags[startIndex] = itemFlag;
                            break;

                        default:
                            break;
                    }
                    
                    startIndex++;
                }
            }
        }

        switch (itemType)
        {
            case ItemType.Avatar:
                _generatedAvatars = true;
                break;
            case ItemType.Flag:
                _generatedFlags = true;
                break;
        }
    }

    #region Page flip

    /// <summary>
    /// Steps the current tab's page by one and redraws it; staying in range relies on the left
    /// arrow being hidden on page 0 and the right one on the last page.
    /// </summary>
    private void FlipPageLeft()
    {
        switch (_visibleItemType)
        {
            case ItemType.Avatar:
                _visibleAvatarPage--;
                ViewPage(_visibleAvatarPage, _avatarPages);
                break;
            case ItemType.Flag:
                _visibleFlagPage--;
                ViewPage(_visibleFlagPage, _flagPages);
                break;
            default:
                Debug.LogError("Unhandled item type.");
                return;
        }
        
    }

    private void FlipPageRight()
    {
        switch (_visibleItemType)
        {
            case ItemType.Avatar:
                _visibleAvatarPage++;
                ViewPage(_visibleAvatarPage, _avatarPages);
                break;
            case ItemType.Flag:
                _visibleFlagPage++;
                ViewPage(_visibleFlagPage, _flagPages);
                break;
            default:
                Debug.LogError("Unhandled item type.");
                return;
        }

    }

    /// <summary>
    /// The left arrow shows on any page after the first; the right arrow shows only when pages
    /// exist and the current one is not last. With four flag pages, page 3 hides the right arrow;
    /// with two avatar pages, page 0 shows only the right arrow.
    /// </summary>
    private void SetArrowAvailability()
    {
        switch (_visibleItemType)
        {
            case ItemType.Avatar:
                LeftArrow.gameObject.SetActive(_visibleAvatarPage != 0);
                RightArrow.gameObject.SetActive(_avatarPages.Count > 0 && _visibleAvatarPage != _avatarPages.Count - 1);
                break;
            case ItemType.Flag:
                LeftArrow.gameObject.SetActive(_visibleFlagPage != 0);
                RightArrow.gameObject.SetActive(_flagPages.Count > 0 && _visibleFlagPage != _flagPages.Count - 1);
                break;
            default:
                Debug.LogError("Unhandled item type.");
                return;
        }

    }
    #endregion Page flip

    /// <summary>
    /// Pushes the saved indexes back to the profile only when the pending pair differs from them,
    /// undoing SelectItem's preview; the pending indexes stay as they are until the next OnEnable.
    /// </summary>
    public void ResetProfileAvatar()
    {
        if (GUIManager.Instance.SavedAvatarIndex != _tempAvatarIndex ||
            GUIManager.Instance.SavedFlagIndex != _tempFlagIndex)
        {
            GUIManager.Instance.UpdateProfile(GUIManager.Instance.SavedAvatarIndex, GUIManager.Instance.SavedFlagIndex, saveData: true);
        }
    }

    public override void Init()
    {
        
    }

}

/*
 * Shows one other player as a row in an attack list. Populate takes a SimplePlayer and picks the
 * attack button sprite from the player's type. It then fills the avatar, a random description line
 * and the name, and keeps the player and row index for later. Friend rows are checked against the
 * revenge list of the last wheel spin. Revenge rows take their rank points from the login
 * response's friend scores. OnRevengeListUpdate can re-pick a friend row's button sprite later,
 * and Attack passes the stored player on to the island manager.
 */
using System;
using UnityEngine;

public class AttackItem : ListItem
{
    public tk2dSprite AttackButton;
    public PlayerAvatar Avatar;
    public exSpriteFont DescriptionText;
    public string FriendAttackSpriteName;
    public exSpriteFont NameText;
    public exSpriteFont PointsText;
    public string RandomAttackSpriteName;
    public string RevengeAttackSpriteName;
    public float BackgroundWebWidth = 150;
    private readonly string[] _randomDamagedTexts = new[] { "Attacked your island", "Struck your island", "Damaged your island" };
    private readonly string[] _randomAttackBlockedTexts = new[] { "Tried to attack you!" };
    private readonly string[] _randomDestroyedTexts = new[] { "Destroyed your item!" };
    private readonly string[] _randomStealTexts = new[] { "Stole cash from you!", "Stole a lot of your cash!", "Is a well known thief!", "Stole your cash!", "Emptied your cash stash!" };
    private readonly string[] _randomTexts = new[] { "Addicted to Candy Crush", "Loves Justin Bieber", "Is better than you", "Didn't watch Titanic", "Is a tree hugger", "Always steps on the grass", "Loves the library", "Just bought an iPhone", "Is a cat person", "Has a nicer island", "Just finished cleaning",
                                                     "Is growing stronger", "Owes you money", "Read 50 Shades of Grey", "Has an evil side", "Likes kittens", "Stole tons of cash", "Goes to museums", "Loves the color pink", "Joined the dark side", "Won the science fair",
                                                     "Needs to get a haircut", "Listens to jazz music" };


    private int _index;
    private SimplePlayer _target;

    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Returns early when there is no collider. Otherwise it moves the bounds centre x halfway
    /// between the avatar's and the mid background's local x: avatar -100 and background 50 give
    /// -25. Bounds.Expand then widens the size by the avatar frame's width, leaving y and z as they
    /// were, and the collider takes that size.
    /// </summary>
    protected override void ResizeCollider()
    {
        if (_collider == null)
        {
            return;
        }

        var currentX = (Avatar.transform.localPosition.x + MidBackground.transform.localPosition.x) / 2;
        var center = _bounds.center;
        center.x = currentX;
        _bounds.center = center;


        var size = new Vector3(Avatar.Frame.bounds.size.x, 0, 0);

        _bounds.Expand(size);
        _collider.size = _bounds.size;
    }

    /// <summary>
    /// A null argument leaves the row exactly as it was. Any other value must be a SimplePlayer or
    /// the cast throws.
    /// </summary>
    public override void Populate(int index, object toPopulate)
    {
        if (toPopulate == null)
        {
            return;
        }

        var player = (SimplePlayer)toPopulate;

        switch (player.PlayerType)
        {
            case SimplePlayer.SimplePlayerType.Random:
                AttackButton.SetSprite(RandomAttackSpriteName);
                break;
            case SimplePlayer.SimplePlayerType.Friend:
                string extraData;
                // A friend found in the revenge list gets the revenge sprite and the revenge
                // entry's ExtraData, which then picks the description pool further down.
                if (IsUserRevengeTarget(player, out extraData))
                {
                    AttackButton.SetSprite(RevengeAttackSpriteName);
                    player.ExtraData = extraData;
                }
                else
                {
                    AttackButton.SetSprite(FriendAttackSpriteName);
                }
                break;
            case SimplePlayer.SimplePlayerType.Revenge:
                // An FBID of 0 skips the lookup. The first friend score with the same FBID
                // overwrites RankPoints on the passed player object itself.
                if (player.FBID != 0 && LoginResponseContainer.LoginResponse.FriendScores != null)
                {
                    foreach (var simplePlayer in LoginResponseContainer.LoginResponse.FriendScores)
                    {
                        if (simplePlayer.FBID == player.FBID)
                        {

                            player.RankPoints = simplePlayer.RankPoints;
                            break;
                        }
                    }

                }
                AttackButton.SetSprite(RevengeAttackSpriteName);
                break;
            // Any player type besides Random, Friend and Revenge throws here, before the avatar or
            // texts are touched.
            default:
                throw new ArgumentOutOfRangeException();
        }

        Avatar.SetProfile(player, false, true, true);
        // ExtraData codes choose a pool: "s" steal, "b" blocked, "d" damaged, "D" destroyed. The
        // int Random.Range excludes its upper bound, so the five steal texts give an index of 0 to
        // 4. A non-empty code not listed leaves DescriptionText with whatever text it already had.
        if (!string.IsNullOrEmpty(player.ExtraData))
        {
            switch (player.ExtraData)
            {
                case "s":
                    DescriptionText.text = _randomStealTexts[UnityEngine.Random.Range(0, _randomStealTexts.Length)];
                    break;
                case "b":
                    DescriptionText.text = _randomAttackBlockedTexts[UnityEngine.Random.Range(0, _randomAttackBlockedTexts.Length)];
                    break;
                case "d":
                    DescriptionText.text = _randomDamagedTexts[UnityEngine.Random.Range(0, _randomDamagedTexts.Length)];
                    break;
                case "D":
                    DescriptionText.text = _randomDestroyedTexts[UnityEngine.Random.Range(0, _randomDestroyedTexts.Length)];
                    break;
            }
        }
        else
        {
            DescriptionText.text = _randomTexts[UnityEngine.Random.Range(0, _randomTexts.Length)];
        }
        DescriptionText.Commit();

        NameText.text = player.Name;
        NameText.Commit();
        _target = player;
        _index = index;
    }

    /// <summary>
    /// With no spin response yet, the result is false with null data. Otherwise it scans the
    /// revenge list and returns the ExtraData of the first entry whose FBID matches.
    /// </summary>
    private bool IsUserRevengeTarget(SimplePlayer player, out string extraData)
    {
        var spinWheelResponse = JellySingletonHolder<IWheel, Wheel>.Instance.WheelButton.LastSpinResponse;
        if (spinWheelResponse == null)
        {
            extraData = null;
            return false;
        }

        foreach (var simplePlayer in spinWheelResponse.RevengeList)
        {
            if (simplePlayer.FBID.Equals(player.FBID))
            {
                extraData = simplePlayer.ExtraData;
                return true;
            }
        }

        extraData = null;
        return false;
    }

    /// <summary>
    /// Only a populated Friend row reacts. A matching FBID in the new list sets the revenge sprite
    /// and no match restores the friend sprite. Unlike Populate, it changes neither ExtraData nor
    /// the description.
    /// </summary>
    public void OnRevengeListUpdate(SimplePlayer[] revengeList)
    {
        if (_target == null || _target.PlayerType != SimplePlayer.SimplePlayerType.Friend)
        {
            return;
        }

        foreach (var simplePlayer in revengeList)
        {
            if (simplePlayer.FBID != _target.FBID)
            {
                continue;
            }

            AttackButton.SetSprite(RevengeAttackSpriteName);
            return;
        }

        AttackButton.SetSprite(FriendAttackSpriteName);
    }

    /// <summary>
    /// The row index is passed minus two, so a row stored with index 5 asks for target 3.
    /// </summary>
    private void Attack()
    {
        JellySingletonHolder<OtherPlayerIslandManager, OtherPlayerIslandManager>.Instance.ChooseNewTarget(_target, _index - 2, true);
    }
}

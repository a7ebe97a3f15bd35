/*
 * Holds the attacked item, the result and the attack type of one attack; NewsItem.ToString appends
 * this object's text after the attacker's name.
 */
#region Using Directives

using Assets.Scripts.Web_Service.ServerObjects;
#endregion

/// <summary>
/// Attack news data.
/// </summary>
public class AttackNewsData
{
    #region Variables
    public IslandItemType AttackedItem;
    public AttackResult Result;
    public AttackType Type;
    
    #endregion

    #region Public functions

    public override string ToString()
    {
        return "Attacked item: " + AttackedItem + ", Result is: " + Result + ", attack type: " + Type;
    }

    #endregion
}

/*
 * Holds references and texts for the panel shown when no friends are playing; Start is empty.
 */
using UnityEngine;

public class NoFriendsMenu : MonoBehaviour
{
    public const string FirstLine = "Don't have friends playing Pirate Kings?\n"+
						   "                     Invite them to join you";

	public Transform Title;
    public Transform Image;
    public Transform InviteButton;
    public exSpriteFont Line1;
    public exSpriteFont Line2;
	
    public Color SecondLineColor = new Color(11,82,5);
	void Start () 
    {
        
    }
}

/*
 * Posts a brag message to a Facebook friend's wall after an attack or a steal. Brag maps the
 * BragType to a fixed array of BragInstance templates and picks one at random. It fills the header
 * with extraParam, then passes header, body text and image URL to FacebookProxy. The link comes
 * from prelogin data when present, otherwise from a built-in fallback.
 */
using System;
using MideRel.FacebookConnector.DataObjects;
using MideRel.Utils;

public static class BragManager
{
	/// <summary>
	/// A template header may hold a {0} placeholder that Brag fills from extraParam.
	/// </summary>
	private static readonly BragInstance[] _attackDestroyBrags = new[]
	{
		new BragInstance(  "Say bye bye to your {0}", "I just destroyed it!\nCan you handle the fire?!", "https://cdn.example/Brag/02_destroy.png" ),

	};

	private static readonly BragInstance[] _attackDamagedBrags = new[]
	{
		new BragInstance(  "Muhaha! I just damaged your {0}", "You better fix it fast!", "https://cdn.example/Brag/02_damaged.png" )
	};

	private static readonly BragInstance[] _attackShieldBrags = new[]
	{
		new BragInstance(  "How many shields have you got?", "You better cross one out!", "https://cdn.example/Brag/02_blocked.png" )
	};

	/// <summary>
	/// The placeholder uses format N, which string.Format ignores for a string argument, so
	/// extraParam "1500" yields "$1500".
	/// </summary>
	private static readonly BragInstance[] _stealBrags = new[]
	{
		new BragInstance(  "Oh, I'm sorry, I didn't mean to steal ${0:N} from you!", "Or maybe I did!!", "https://cdn.example/Brag/02_Steal2.png" )
	};

	public static bool IsBraggingInitiated
	{
		get;
		set;
	}

	public static void Brag( string friendFbid, BragType bragType, string extraParam = "", JBFBTypes.FacebookPostCallback callback = null )
	{
		BragInstance[] bragTypes;
		switch( bragType )
		{
			case BragType.AttackShield:
				bragTypes = _attackShieldBrags;
				break;
			case BragType.AttackDamage:
				bragTypes = _attackDamagedBrags;
				break;
			case BragType.AttackDestroy:
				bragTypes = _attackDestroyBrags;
				break;
			case BragType.Steal:
				bragTypes = _stealBrags;
				break;
			default:
				// An undefined enum value, such as (BragType)7, throws here.
				throw new ArgumentOutOfRangeException( "bragType" );
		}


		string url;
		if( JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data != null )
			url = JellySingletonHolder<PreloginManager, PreloginManager>.Instance.Data.FacebookBragURL;
		else
			url = "https://apps.facebook.com/example_app";

		// Random.Range with ints excludes its upper bound, so the index stays inside the array;
		// with one template per type it is 0.
		BragInstance b =  bragTypes[UnityEngine.Random.Range( 0 , bragTypes.Length )];

		var head = b.Header;

		// With an empty extraParam the header goes out unformatted, placeholder included.
		if( !string.IsNullOrEmpty( extraParam ) )
		{
			head = string.Format( head, extraParam );
		}
		// The same link is passed in two argument positions.
		FacebookProxy.Instance.PostOnWall( friendFbid, url, head, "Pirate Kings!", b.Text, b.ImageUrl, "Arrrg!", url, callback );
	}

	public enum BragType
	{
		AttackShield	,
		AttackDamage	,
		AttackDestroy	,
		Steal			,
	}

	/// <summary>
	/// Template whose properties are set only by the constructor.
	/// </summary>
	public class BragInstance
	{
		public BragInstance( string header, string text, string imageUrl )
		{
			Header = header;
			Text = text;
			ImageUrl = imageUrl;
		}

		public string Header { get; private set; }
		public string Text { get; private set; }
		public string ImageUrl { get; private set; }
	}
}

// Stand-in for the Facebook SDK (Facebook.Unity): the callback shapes.
namespace Facebook.Unity
{
    /// <summary>Called with the result of a Facebook call.</summary>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    /// <summary>Called when FB.Init is done.</summary>
    public delegate void InitDelegate();

    /// <summary>Called when the SDK hides or shows the game (for its dialogs).</summary>
    public delegate void HideUnityDelegate(bool isUnityShown);
}

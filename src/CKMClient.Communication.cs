#region Using Directives

using Assets.Scripts.Web_Service;
using Scripts.Web_Service;
#endregion

/// <summary>
/// The client's link to the web service: which server it talks to and the communicator that
/// carries the calls.
/// </summary>
public partial class CKMClient
{
    #region Property

    /// <summary>
    /// The URL the prelogin data is read from: the "prelogin" endpoint of the current server.
    /// </summary>
    public string PreloginDataURL
    {
        get { return ServerBaseAddress.TrimEnd('/') + "/prelogin"; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Points the client at the server chosen now (the prelogin override address, else
    /// TargetServer) with a new communicator. Calls still running finish on the old one.
    /// It also listens to OnServerChange, so a switch of server (ChangeToReviewServer) takes
    /// effect for the next call.
    /// </summary>
    public override void Reinit()
    {
        OnServerChange -= Reinit;
        OnServerChange += Reinit;
        _serverCommunicator = new SimpleRetryCommunicator(gameObject, StartCoroutine, MaxTimeoutRetries, ServerBaseAddress,
            RetryMinDelay, RequestTimeout, OnTimeoutCalled, OnCompleteConnectionFailureCalled, OnOutOfSyncCalled);
        Debugger.Log("CKMClient talks to " + ServerBaseAddress, Debugger.LogLevelType.Log, gameObject);
    }

    /// <summary>
    /// Replaces the communicator with the debug one, whose flags simulate server errors, and
    /// returns it. Reinit goes back to the plain one.
    /// </summary>
    public ServerCommunicator SetupDebugCommunicator()
    {
        _serverCommunicator = new DebugSimpleRetryCommunicator(gameObject, StartCoroutine, MaxTimeoutRetries, ServerBaseAddress,
            RetryMinDelay, RequestTimeout, OnTimeoutCalled, OnCompleteConnectionFailureCalled, OnOutOfSyncCalled);
        return _serverCommunicator;
    }

    #endregion
}

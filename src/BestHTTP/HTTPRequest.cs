/*
 * Declares the callback signatures used by requests: completion, download progress, upload
 * progress and a bool-returning redirection hook, each receiving the originating request.
 */
using System;
using System.Net.Sockets;
using System.Net.Security;

using BestHTTP.Authentication;
namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    /// <summary>
    /// Download counts are int while upload counts are long.
    /// </summary>
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);

    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);
}

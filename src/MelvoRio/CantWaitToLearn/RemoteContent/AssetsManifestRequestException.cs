/*
 * Raised when the assets manifest request fails; its message names the URL and the request's
 * result state and status code.
 */
using System;
using MelvoRio.CantWaitToLearn.Network;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    public class AssetsManifestRequestException : Exception
    {
        public AssetsManifestRequestException(string url, WebRequest request)
            : base($"Assets manifest request to {url} failed: {request.ResultState} {request.ResultStatusCode}") { }
    }
}

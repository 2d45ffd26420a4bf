// Stand-in for UniWebView's Google authentication flow (UniWebViewAuthenticationFlowGoogle and its token). The
// web view and Google's sign-in page are not rebuilt: StartAuthenticationFlow asks the sign-in stand-in
// (Cdm.Authentication.GoogleSignInStandIn) for the account its user gave; with one, OnAuthenticationFinished gets
// tokens issued for it, and with none OnAuthenticationErrored reports a cancellation (-1), as when the user closes
// the window. Both events fire on a later turn of the main thread, as the real flow's do.
using System;
using System.Collections.Generic;
using Cdm.Authentication;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

public class UniWebViewAuthenticationStandardToken
{
    public UniWebViewAuthenticationStandardToken(string response, Dictionary<string, object> payload)
    {
        RawValue = response;
        ResponsePayload = payload ?? new Dictionary<string, object>();
        AccessToken = Get("access_token");
        RefreshToken = Get("refresh_token");
        Scope = Get("scope");
        TokenType = Get("token_type");
        IdToken = Get("id_token");
        ExpiresIn = long.TryParse(Get("expires_in"), out var seconds) ? seconds : 0;
    }

    public string AccessToken { get; }
    public long ExpiresIn { get; }
    public string RefreshToken { get; }
    public string Scope { get; }
    public string TokenType { get; }
    public string IdToken { get; }
    public string RawValue { get; }
    public Dictionary<string, object> ResponsePayload { get; }

    private string Get(string key) => ResponsePayload.TryGetValue(key, out var v) && v != null ? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) : null;
}

public class UniWebViewAuthenticationGoogleToken : UniWebViewAuthenticationStandardToken
{
    public UniWebViewAuthenticationGoogleToken(string response, Dictionary<string, object> payload) : base(response, payload) { }
}

public abstract class UniWebViewAuthenticationCommonFlow : MonoBehaviour
{
    public bool authorizeOnStart;
    public bool privateMode;

    protected virtual void Start()
    {
        if (authorizeOnStart) StartAuthenticationFlow();
    }

    public abstract void StartAuthenticationFlow();
    public abstract void StartRefreshTokenFlow(string refreshToken);
}

public class UniWebViewAuthenticationFlowGoogle : UniWebViewAuthenticationCommonFlow
{
    public string clientId = "";
    public string redirectUri = "";
    public string scope = "";

    public UnityEvent<UniWebViewAuthenticationGoogleToken> OnAuthenticationFinished = new UnityEvent<UniWebViewAuthenticationGoogleToken>();
    public UnityEvent<long, string> OnAuthenticationErrored = new UnityEvent<long, string>();
    public UnityEvent<UniWebViewAuthenticationGoogleToken> OnRefreshTokenFinished = new UnityEvent<UniWebViewAuthenticationGoogleToken>();
    public UnityEvent<long, string> OnRefreshTokenErrored = new UnityEvent<long, string>();

    /// <summary>
    /// clientId, redirectUri, scope and privateMode are not read here, while UniWebView's flow
    /// sends the first three in its request to Google's sign-in page.
    /// </summary>
    public override void StartAuthenticationFlow()
    {
        var account = GoogleSignInStandIn.TakeAccount();
        string json = account != null ? GoogleSignInStandIn.IssueTokens(account, true) : null;
        Later(() =>
        {
            if (json == null) OnAuthenticationErrored?.Invoke(-1, "The user cancelled the authentication.");
            else OnAuthenticationFinished?.Invoke(ToToken(json));
        });
    }

    public override void StartRefreshTokenFlow(string refreshToken)
    {
        var json = GoogleSignInStandIn.Refresh(refreshToken);
        Later(() =>
        {
            if (json == null) OnRefreshTokenErrored?.Invoke(-2, "The refresh token is not valid.");
            else OnRefreshTokenFinished?.Invoke(ToToken(json));
        });
    }

    private static UniWebViewAuthenticationGoogleToken ToToken(string json)
    {
        var payload = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        return new UniWebViewAuthenticationGoogleToken(json, payload);
    }

    private static void Later(Action action) => EngineLoop.MainContext.Post(_ => action(), null);
}

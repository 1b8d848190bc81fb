// Stand-in for the Chilkat library: the members src/Auth.cs uses. The unlock, a licence check,
// is always refused; OAuth2 runs the code flow with PKCE for real.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Chilkat
{
    public class TaskCompletedEventArgs : EventArgs
    {
    }

    public class Global
    {
        public string LastErrorText = "The unlock code is refused.";

        public bool UnlockBundle(string code)
        {
            return false;
        }
    }

    public class OAuth2 : IDisposable
    {
        public int ListenPort, AuthFlowState;
        public bool CodeChallenge;
        public string AuthorizationEndpoint, TokenEndpoint, ClientId, ClientSecret, Scope,
            CodeChallengeMethod, AccessToken, AccessTokenResponse;
        HttpListener m_listener = new HttpListener();
        string m_redirectUri, m_state, m_verifier;

        static string base64Url(byte[] b)
        {
            return Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public string StartAuth()
        {
            m_redirectUri = "http://localhost:" + ListenPort + "/";
            try
            {
                m_listener.Prefixes.Add(m_redirectUri);
                m_listener.Start();
            }
            catch
            {
                return null;
            }
            byte[] b = new byte[64];
            RandomNumberGenerator.Create().GetBytes(b);
            m_state = base64Url(b).Substring(0, 22);
            m_verifier = base64Url(b).Substring(22);
            string url = AuthorizationEndpoint + "?response_type=code&client_id=" + Uri.EscapeDataString(ClientId)
                + "&redirect_uri=" + Uri.EscapeDataString(m_redirectUri) + "&scope=" + Uri.EscapeDataString(Scope ?? "")
                + "&state=" + m_state;
            if (CodeChallenge)
                url += "&code_challenge_method=" + CodeChallengeMethod + "&code_challenge="
                    + base64Url(SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(m_verifier)));
            return url;
        }

        public bool Monitor()
        {
            HttpListenerContext ctx = m_listener.GetContext();
            NameValueCollection q = ctx.Request.QueryString;
            // The browser gets this fixed text whatever the outcome, whereas Chilkat serves its
            // RedirectAllowHtml or RedirectDenyHtml page depending on whether access was granted.
            ctx.Response.Close(Encoding.UTF8.GetBytes("You may close this window."), false);
            if (q["state"] != m_state || q["code"] == null)
            {
                AuthFlowState = 4;
                AccessTokenResponse = q["error"];
                return true;
            }
            NameValueCollection form = new NameValueCollection { { "grant_type", "authorization_code" },
                { "code", q["code"] }, { "redirect_uri", m_redirectUri }, { "client_id", ClientId },
                { "client_secret", ClientSecret }, { "code_verifier", m_verifier } };
            try
            {
                AccessTokenResponse = Encoding.UTF8.GetString(new WebClient().UploadValues(TokenEndpoint, form));
            }
            catch (WebException)
            {
                AuthFlowState = 5;
                return false;
            }
            AccessToken = Regex.Match(AccessTokenResponse, "\"access_token\": *\"([^\"]*)\"").Groups[1].Value;
            AuthFlowState = 3;
            return true;
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}

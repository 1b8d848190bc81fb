/*
 * Runs an OAuth2 authorization-code sign-in through the Chilkat library and stores the resulting
 * access token in the application settings. The constructor unlocks Chilkat first. doAuth then
 * fills an OAuth2Params with fixed endpoints, client credentials, scope and a local listen port,
 * and passes it to do_oauth2. That method starts the flow, opens the browser on the returned URL,
 * blocks in Monitor until the flow ends, and saves the token when the state reads granted. The
 * last started flow object is kept in m_oauth2 so the next doAuth can dispose it.
 */
using System;
using System.Text;
using System.Windows.Forms;

// You'll need the 'System.Diagnostics' namespace to do this.
using System.Diagnostics;
using AltaRo.Properties;

namespace OAuth2
{
    /// <summary>
    /// Carries the settings that do_oauth2 copies onto a new Chilkat.OAuth2 object; a null or empty
    /// Scope leaves the library's scope unset.
    /// </summary>
    internal class OAuth2Params
    {
        public int ListenPort { get; set; }
        public string AuthorizationEndpoint { get; set; }
        public string TokenEndpoint { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scope { get; set; }
    }

    public class Auth
    {
        /// <summary>
        /// Holds the flow object from the latest successful StartAuth; it is null before any flow
        /// and after disposeOldOAuth2.
        /// </summary>
        Chilkat.OAuth2 m_oauth2;
        const string evveTixAuthEndpoint = "https://app.evvetix.example/authorize";
        const string evveTixTokenEndpoint = "https://app.evvetix.example/wrapi/v1/oauth2/token";
        const string evveTixClientId = "YOUR_CLIENT_ID";
        const string evveTixClientSecret = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Treats AuthFlowState 3 of m_oauth2 as access granted and 4 as access denied, each paired
        /// with the token response text.
        /// </summary>
        void oauth2_OnTaskCompleted(object sender, Chilkat.TaskCompletedEventArgs args)
        {
            if (m_oauth2.AuthFlowState == 3)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Access Granted");
                sb.AppendLine(m_oauth2.AccessTokenResponse);
            }
            else if (m_oauth2.AuthFlowState == 4)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Access Denied");
                sb.AppendLine(m_oauth2.AccessTokenResponse);
            }
        }

        /// <summary>
        /// With bCodeChallenge true, the flow uses a code challenge with the S256 method; with
        /// false, it sends no code challenge.
        /// </summary>
        void do_oauth2(OAuth2Params p, bool bCodeChallenge = true)
        {
            Chilkat.OAuth2 oauth2 = new Chilkat.OAuth2();
            oauth2.ListenPort = p.ListenPort;
            oauth2.AuthorizationEndpoint = p.AuthorizationEndpoint;
            oauth2.TokenEndpoint = p.TokenEndpoint;
            oauth2.ClientId = p.ClientId;
            oauth2.ClientSecret = p.ClientSecret;
            oauth2.CodeChallenge = bCodeChallenge;
            if (bCodeChallenge)
                oauth2.CodeChallengeMethod = "S256";

            if (p.Scope != null && p.Scope.Length > 0)
                oauth2.Scope = p.Scope;

            // StartAuth returns null on failure; the new object is then disposed and never stored,
            // so m_oauth2 is left unchanged.
            string url = oauth2.StartAuth();
            if (url == null)
            {
                oauth2.Dispose();
                MessageBox.Show("Authentication failed.", "EvveTix alert");
                return;
            }

            // Stored before the browser opens so the object outlives this call and
            // disposeOldOAuth2 can release it later.
            m_oauth2 = oauth2;

            // Mono's Process.Start(url) never runs xdg-open on Unix, so it is run directly.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                Process.Start("xdg-open", url);
            else
                Process.Start(url);
            // Monitor waits for the flow to end; only a true result with state 3 saves the token,
            // and every other outcome falls through to the failure message.
            if (m_oauth2.Monitor())
            {
                if (m_oauth2.AuthFlowState == 3)
                {
                    Settings.Default.AccessToken = m_oauth2.AccessToken;
                    Settings.Default.Save();
                    return;
                }
            }
            MessageBox.Show("Authentication failed.", "EvveTix alert");
        }

        void disposeOldOAuth2()
        {
            if (m_oauth2 != null)
            {
                m_oauth2.Dispose();
                m_oauth2 = null;
            }
        }



        /// <summary>
        /// If unlocking fails, only a message box is shown; the instance is still constructed and
        /// doAuth can still be called.
        /// </summary>
        public Auth()
        {
            Chilkat.Global glob = new Chilkat.Global();
            bool success = glob.UnlockBundle("YOUR_CHILKAT_UNLOCK_CODE");
            if (!success)
            {
                MessageBox.Show("Failed to unlock Chilkat. " + glob.LastErrorText);
                return;
            }
        }

        public void doAuth()
        {
            // Releases the previous flow first so each call starts from a fresh object.
            disposeOldOAuth2();
            OAuth2Params p = new OAuth2Params();
            // This is the local port the library listens on for the browser redirect.
            p.ListenPort = 3017;
            p.AuthorizationEndpoint = evveTixAuthEndpoint;
            p.TokenEndpoint = evveTixTokenEndpoint;
            p.ClientId = evveTixClientId;
            p.ClientSecret = evveTixClientSecret;
            p.Scope = "file-upload";

            do_oauth2(p, true);
        }

    }
}

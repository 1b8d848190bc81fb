# Stand-in for the sign-in server app.evvetix.example, HTTPS on 127.0.0.1:443: it grants every
# authorization, and gives a token for a code whose PKCE verifier and client secret match.
import base64, hashlib, http.server, json, secrets, ssl, sys
from urllib.parse import parse_qsl, urlencode, urlsplit

secret, cert, key = sys.argv[1:4]  # client secret, certificate, key
challenges = {}


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        q = dict(parse_qsl(urlsplit(self.path).query))
        code = secrets.token_urlsafe(16)
        challenges[code] = q.get('code_challenge')
        self.send_response(302)
        self.send_header('Location', q['redirect_uri'] + '?' + urlencode({'code': code, 'state': q.get('state', '')}))
        self.end_headers()

    def do_POST(self):
        f = dict(parse_qsl(self.rfile.read(int(self.headers['Content-Length'])).decode()))
        digest = hashlib.sha256(f.get('code_verifier', '').encode()).digest()
        ok = f.get('client_secret') == secret and challenges.pop(f.get('code'), 0) == \
            base64.urlsafe_b64encode(digest).rstrip(b'=').decode()
        self.send_response(200 if ok else 400)
        self.end_headers()
        self.wfile.write(json.dumps({'access_token': secrets.token_urlsafe(24)} if ok else {'error': 'invalid_grant'}).encode())


server = http.server.HTTPServer(('127.0.0.1', 443), Handler)
ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
ctx.load_cert_chain(cert, key)
server.socket = ctx.wrap_socket(server.socket, server_side=True)
server.serve_forever()

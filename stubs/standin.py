#!/usr/bin/env python3
"""Stand-in server for the remote services the launcher calls, for machines that can't reach them.

It plays, on 127.0.0.1 and the port given as its argument, with the original host as the first path
segment (what the launcher's LAUNCHER_API setting maps every request to):
  login.live.com              device code sign-in, refresh tokens, and a page where a person approves a code
  *.auth.xboxlive.com         the Xbox user, device and title tokens and XSTS (request signatures checked)
  api.minecraftservices.com   login_with_xbox, profile, skin upload and reset, active cape
  textures.minecraft.net      the stored skin and cape images
  s.optifine.net              OptiFine capes of the players that have one
  api.modrinth.com            search and version lists, computed from catalog.json
  mod.mcimirror.top, api.curse.tools   the CurseForge API on both hosts; the first answers 503 while
                              a file named cf-mirror.off lies beside this script
  cdn.modrinth.com, edge.forgecdn.net, www.curseforge.com   the files of catalog.json
State lives in memory. Standard library only.  Usage: python3 stubs/standin.py PORT
"""
import email, hashlib, html, io, json, os, re, secrets, sys, threading, urllib.parse, uuid, zipfile
from base64 import b64decode, urlsafe_b64decode
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
MIRROR_OFF = os.path.join(HERE, 'cf-mirror.off')
CATALOG = json.load(open(os.path.join(HERE, 'catalog.json')))['projects']
CF_CLASS = {'mod': 6, 'modpack': 4471, 'resourcepack': 12, 'shader': 6552}
CF_LOADER = {1: 'forge', 4: 'quilt', 5: 'fabric', 6: 'neoforge'}

lock = threading.Lock()
textures = {}   # texture hash -> PNG bytes
devices = {}    # device_code -> {'user_code', 'state': 'pending' | 'denied' | player id}
players = {}    # player id -> {'id', 'name', 'uhs', 'skin', 'variant', 'capes', 'optifine'}
tokens = {}     # token -> (kind, player id or None)


def texture(png):
    key = hashlib.sha256(png).hexdigest()
    textures[key] = png
    return key


def read(name):
    with open(os.path.join(HERE, name), 'rb') as f:
        return f.read()


DEFAULT_SKIN = texture(read('skin.png'))
CAPES = [('Crimson', texture(read('cape-red.png'))), ('Tidewater', texture(read('cape-teal.png')))]
OPTIFINE_CAPE = read('cape-optifine.png')


def issue(kind, pid):
    t = kind + '.' + secrets.token_urlsafe(24)
    tokens[t] = (kind, pid)
    return t


def holder(kind, token):
    """The player id behind a token of that kind; KeyError for an unknown one."""
    k, pid = tokens[token]
    if k != kind:
        raise KeyError(token)
    return pid


# ---- P-256 ECDSA verification of the Xbox request signatures ----
P = 2 ** 256 - 2 ** 224 + 2 ** 192 + 2 ** 96 - 1
N = 0xffffffff00000000ffffffffffffffffbce6faada7179e84f3b9cac2fc632551
G = (0x6b17d1f2e12c4247f8bce6e563a440f277037d812deb33a0f4a13945d898c296,
     0x4fe342e2fe1a7f9b8ee7eb4a7c0f9e162bce33576b315ececbb6406837bf51f5)


def add(p, q):
    if p is None or q is None:
        return p or q
    if p[0] == q[0] and (p[1] + q[1]) % P == 0:
        return None
    if p == q:
        m = 3 * (p[0] * p[0] - 1) * pow(2 * p[1], -1, P)
    else:
        m = (q[1] - p[1]) * pow(q[0] - p[0], -1, P)
    x = (m * m - p[0] - q[0]) % P
    return x, (m * (p[0] - x) - p[1]) % P


def mul(k, p):
    r = None
    while k:
        if k & 1:
            r = add(r, p)
        p, k = add(p, p), k >> 1
    return r


def signed(headers, path, body, jwk):
    """True when the signature header is version 1 and an ES256 signature, by the JWK's key, of
    version, timestamp, method, the original path and the body."""
    try:
        raw = b64decode(headers['signature'])
        q = tuple(int.from_bytes(urlsafe_b64decode(jwk[c] + '=='), 'big') for c in 'xy')
        r, s = int.from_bytes(raw[12:44], 'big'), int.from_bytes(raw[44:76], 'big')
    except Exception:
        return False
    if len(raw) != 76 or raw[:4] != b'\0\0\0\1' or not (0 < r < N and 0 < s < N):
        return False
    msg = raw[:4] + b'\0' + raw[4:12] + b'\0' + b'POST\0' + path.encode() + b'\0\0' + body + b'\0'
    w = pow(s, -1, N)
    pt = add(mul(int.from_bytes(hashlib.sha256(msg).digest(), 'big') * w % N, G), mul(r * w % N, q))
    return pt is not None and pt[0] % N == r


# ---- catalog ----
def project(pid):
    return next((p for p in CATALOG if p['id'] == pid or str(p['cf']) == pid), None)


def file_bytes(name):
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, 'w') as z:
        z.writestr('README.txt', 'Stand-in file ' + name + '\n')
    return buf.getvalue()


def matches(p, query):
    """0 for no match, else higher for a match in the title than in the summary only."""
    q = query.lower()
    return 2 if q in p['title'].lower() else 1 if q in p['summary'].lower() else 0


def cf_url(f):
    if f.get('no_cf_url'):
        return None
    return 'https://edge.forgecdn.net/files/%d/%d/%s' % (f['id'] // 1000, f['id'] % 1000, f['name'])


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def log_message(self, fmt, *args):
        sys.stderr.write('standin: ' + (fmt % args) + '\n')

    def send(self, status, body, ctype='application/json'):
        if not isinstance(body, bytes):
            body = (json.dumps(body) if ctype == 'application/json' else body).encode()
        self.send_response(status)
        self.send_header('Content-Type', ctype)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self): self.route('GET')
    def do_POST(self): self.route('POST')
    def do_PUT(self): self.route('PUT')
    def do_DELETE(self): self.route('DELETE')

    def route(self, method):
        parts = urllib.parse.urlsplit(self.path)
        host, _, path = parts.path.lstrip('/').partition('/')
        self.base = 'http://' + self.headers['Host']
        self.body = self.rfile.read(int(self.headers.get('Content-Length') or 0))
        self.args = {k: v[-1] for k, v in urllib.parse.parse_qs(parts.query).items()}
        path = '/' + path
        for pattern, m, h in ROUTES:
            match = re.fullmatch(pattern, host + path)
            if match and m == method:
                with lock:
                    return h(self, *match.groups())
        self.send(404, {'error': 'NOT_FOUND', 'path': path})

    def form(self):
        return {k: v[-1] for k, v in urllib.parse.parse_qs(self.body.decode()).items()}

    def json(self):
        try:
            return json.loads(self.body or b'null') or {}
        except ValueError:
            return {}

    # ---- login.live.com ----
    def device_code(self):
        code, user = secrets.token_urlsafe(24), secrets.token_hex(4).upper()
        devices[code] = {'user_code': user, 'state': 'pending'}
        self.send(200, {'device_code': code, 'user_code': user, 'verification_uri': self.base + '/login.live.com/link',
                        'expires_in': 900, 'interval': 2})

    def token(self):
        f = self.form()
        if f.get('grant_type') == 'refresh_token':
            try:
                pid = holder('refresh', f.get('refresh_token', ''))
            except KeyError:
                return self.send(400, {'error': 'invalid_grant', 'error_description': 'The refresh token is not valid.'})
        elif f.get('grant_type') == 'urn:ietf:params:oauth:grant-type:device_code' and f.get('device_code') in devices:
            state = devices[f['device_code']]['state']
            if state == 'pending':
                return self.send(400, {'error': 'authorization_pending', 'error_description': 'Waiting for the user.'})
            del devices[f['device_code']]
            if state == 'denied':
                return self.send(400, {'error': 'access_denied', 'error_description': 'The user has declined to sign in.'})
            pid = state
        else:
            return self.send(400, {'error': 'invalid_grant', 'error_description': 'Unknown grant or device code.'})
        self.send(200, {'token_type': 'bearer', 'expires_in': 3600, 'scope': 'service::user.auth.xboxlive.com::MBI_SSL',
                        'access_token': issue('msa', pid), 'refresh_token': issue('refresh', pid)})

    def link_page(self, note=''):
        self.send(200, '<!doctype html><title>Sign in</title><h1>Enter the code</h1><p>%s</p>'
                       '<form method="post">Code <input name="code"><br>Player name <input name="name"> '
                       '(empty: an account without a game profile)<br><label><input type="checkbox" name="optifine"> '
                       'OptiFine cape</label><br><button name="action" value="approve">Approve</button> '
                       '<button name="action" value="deny">Deny</button></form>' % html.escape(note), 'text/html')

    def link(self):
        f = self.form()
        code = next((c for c, d in devices.items() if d['user_code'] == f.get('code', '').strip().upper()), None)
        if code is None:
            return self.link_page('Unknown code.')
        if f.get('action') == 'deny':
            devices[code]['state'] = 'denied'
            return self.link_page('Denied.')
        name = f.get('name', '').strip() or None
        p = next((p for p in players.values() if name and (p['name'] or '').lower() == name.lower()), None)
        if p is None:
            pid = uuid.uuid4().hex
            p = players[pid] = {'id': pid, 'name': name, 'uhs': str(secrets.randbelow(10 ** 19)),
                                'skin': DEFAULT_SKIN, 'variant': 'CLASSIC',
                                'capes': [{'id': str(uuid.uuid4()), 'alias': a, 'key': k, 'state': 'ACTIVE' if i == 0 else 'INACTIVE'}
                                          for i, (a, k) in enumerate(CAPES)]}
        p['optifine'] = 'optifine' in f
        devices[code]['state'] = p['id']
        self.link_page('Approved for %s. You can close this page.' % (name or 'an account without a profile'))

    # ---- Xbox ----
    def xbl(self, step):
        props = self.json().get('Properties', {})
        try:
            # The user step carries no ProofKey, so its signature can't be checked.
            if step != 'user' and not signed(self.headers, '/' + step + ('/authorize' if step == 'xsts' else '/authenticate'),
                                             self.body, props.get('ProofKey', {})):
                raise KeyError('signature')
            if step == 'user':
                pid = holder('msa', props.get('RpsTicket', '')[2:])
            elif step == 'device':
                pid = None
            elif step == 'title':
                holder('device', props.get('DeviceToken', ''))
                pid = holder('msa', props.get('RpsTicket', '')[2:])
            else:
                pid = holder('user', (props.get('UserTokens') or [''])[0])
                holder('device', props.get('DeviceToken', ''))
                holder('title', props.get('TitleToken', ''))
        except KeyError:
            if step == 'xsts':
                return self.send(401, {'Identity': '0', 'XErr': 2148916233, 'Message': 'Token not accepted.', 'Redirect': ''})
            return self.send(401, b'')
        body = {'IssueInstant': '2026-01-01T00:00:00Z', 'NotAfter': '2026-12-31T00:00:00Z', 'Token': issue(step, pid)}
        if pid:
            body['DisplayClaims'] = {'xui': [{'uhs': players[pid]['uhs']}]}
        self.send(200, body)

    # ---- game services ----
    def login_with_xbox(self):
        m = re.fullmatch(r'XBL3\.0 x=([^;]*);(.*)', self.json().get('identityToken', ''))
        try:
            pid = holder('xsts', m.group(2))
            if players[pid]['uhs'] != m.group(1):
                raise KeyError('uhs')
        except (KeyError, AttributeError):
            return self.send(401, {'path': '/authentication/login_with_xbox', 'errorMessage': 'Invalid identity token.'})
        self.send(200, {'username': pid, 'access_token': issue('mc', pid), 'token_type': 'Bearer', 'expires_in': 86400})

    def player(self):
        """The player of the Bearer token, after sending the error answer for none or for one without a profile."""
        try:
            p = players[holder('mc', (self.headers.get('Authorization') or '')[7:])]
        except KeyError:
            self.send(401, {'path': '/minecraft/profile', 'errorMessage': 'Invalid or expired token.'})
            return None
        if not p['name']:
            self.send(404, {'path': '/minecraft/profile', 'errorType': 'NOT_FOUND', 'error': 'NOT_FOUND',
                            'errorMessage': 'The server has not found anything matching the request URI'})
            return None
        return p

    def profile_of(self, p):
        tex = 'http://textures.minecraft.net/texture/'
        self.send(200, {'id': p['id'], 'name': p['name'],
                        'skins': [{'id': p['id'][:8] + '-skin', 'state': 'ACTIVE', 'url': tex + p['skin'],
                                   'textureKey': p['skin'], 'variant': p['variant']}],
                        'capes': [{'id': c['id'], 'state': c['state'], 'url': tex + c['key'], 'alias': c['alias']}
                                  for c in p['capes']]})

    def profile(self):
        p = self.player()
        if p:
            self.profile_of(p)

    def upload_skin(self):
        p = self.player()
        if not p:
            return
        msg = email.message_from_bytes(b'Content-Type: ' + self.headers['Content-Type'].encode() + b'\r\n\r\n' + self.body)
        parts = {part.get_param('name', header='content-disposition'): part.get_payload(decode=True)
                 for part in (msg.get_payload() if msg.is_multipart() else [])}
        png, variant = parts.get('file') or b'', (parts.get('variant') or b'').decode().upper()
        size = (int.from_bytes(png[16:20], 'big'), int.from_bytes(png[20:24], 'big'))
        if not png.startswith(b'\x89PNG') or size not in ((64, 64), (64, 32)) or variant not in ('CLASSIC', 'SLIM'):
            return self.send(400, {'path': '/minecraft/profile/skins', 'errorMessage': 'Could not validate image data.'})
        p['skin'], p['variant'] = texture(png), variant
        self.profile_of(p)

    def reset_skin(self):
        p = self.player()
        if p:
            p['skin'], p['variant'] = DEFAULT_SKIN, 'CLASSIC'
            self.profile_of(p)

    def active_cape(self):
        p = self.player()
        if not p:
            return
        want = self.json().get('capeId')
        if want not in [c['id'] for c in p['capes']]:
            return self.send(400, {'path': '/minecraft/profile/capes/active', 'errorMessage': 'Profile does not own cape %s' % want})
        for c in p['capes']:
            c['state'] = 'ACTIVE' if c['id'] == want else 'INACTIVE'
        self.profile_of(p)

    def serve_texture(self, key):
        if key not in textures:
            return self.send(404, {'error': 'NOT_FOUND'})
        self.send(200, textures[key], 'image/png')

    def optifine(self, name):
        has = any(p['optifine'] and (p['name'] or '').lower() == name.lower() for p in players.values())
        if not has:
            return self.send(404, b'Not found', 'text/plain')
        self.send(200, OPTIFINE_CAPE, 'image/png')

    # ---- Modrinth ----
    def modrinth_search(self):
        facets = json.loads(self.args.get('facets', '[]'))
        query = self.args.get('query', '')
        hits = []
        for p in CATALOG:
            values = {'project_type': [p['type']], 'versions': sorted({v for f in p['files'] for v in f['mc']}),
                      'categories': p['loaders']}
            # Facets in one inner list are ORed, the inner lists ANDed.
            if all(any(k in values and v in values[k] for k, _, v in (f.partition(':') for f in group)) for group in facets) \
                    and (not query or matches(p, query)):
                hits.append(p)
        hits.sort(key=lambda p: (matches(p, query) if self.args.get('index') == 'relevance' and query else 0, p['downloads']),
                  reverse=True)
        offset, limit = int(self.args.get('offset', 0)), int(self.args.get('limit', 10))
        self.send(200, {'hits': [{'project_id': p['id'], 'project_type': p['type'], 'title': p['title'], 'author': p['author'],
                                  'description': p['summary'], 'downloads': p['downloads'], 'categories': p['loaders']}
                                 for p in hits[offset:offset + limit]],
                        'offset': offset, 'limit': limit, 'total_hits': len(hits)})

    def modrinth_versions(self, pid):
        p = project(pid)
        if p is None or p['id'] != pid:
            return self.send(404, {'error': 'not_found', 'description': 'The requested item(s) were not found or no authorization to access the requested item(s)'})
        loaders, mcs = (json.loads(self.args[k]) if k in self.args else None for k in ('loaders', 'game_versions'))
        self.send(200, [{'id': 'v%d' % f['id'], 'project_id': p['id'], 'version_number': f['version'], 'game_versions': f['mc'],
                         'loaders': f['loaders'], 'files': [{'url': 'https://cdn.modrinth.com/data/%s/versions/v%d/%s' % (p['id'], f['id'], f['name']),
                                                             'filename': f['name'], 'primary': True}]}
                        for f in p['files']
                        if (loaders is None or set(loaders) & set(f['loaders'])) and (mcs is None or set(mcs) & set(f['mc']))])

    # ---- CurseForge ----
    def curseforge(self, host, rest):
        if host == 'mod.mcimirror.top' and os.path.exists(MIRROR_OFF):
            return self.send(503, b'mirror switched off', 'text/plain')
        m = re.fullmatch(r'/mods/(\d+)/files', rest)
        if m:
            return self.cf_files(m.group(1))
        if rest != '/mods/search':
            return self.send(404, {'error': 'NOT_FOUND'})
        a = self.args
        if a.get('gameId') != '432':
            return self.send(400, {'error': 'gameId is required'})
        q, mc, ldr = a.get('searchFilter', ''), a.get('gameVersion'), CF_LOADER.get(int(a.get('modLoaderFilter', 0)))
        data = [p for p in CATALOG
                if (not a.get('classId') or CF_CLASS[p['type']] == int(a['classId'])) and (not q or matches(p, q))
                and (not mc or any(mc in f['mc'] for f in p['files'])) and (not ldr or ldr in p['loaders'])]
        # sortField: 2 popularity and 6 total downloads go by downloads, 4 by name.
        data.sort(key=lambda p: p['title'].lower() if a.get('sortField') == '4' else p['downloads'],
                  reverse=a.get('sortOrder') == 'desc')
        index, size = int(a.get('index', 0)), int(a.get('pageSize', 50))
        self.send(200, {'data': [{'id': p['cf'], 'gameId': 432, 'name': p['title'], 'summary': p['summary'],
                                  'downloadCount': p['downloads'], 'classId': CF_CLASS[p['type']],
                                  'authors': [{'id': 1, 'name': p['author']}]} for p in data[index:index + size]],
                        'pagination': {'index': index, 'pageSize': size, 'resultCount': len(data[index:index + size]), 'totalCount': len(data)}})

    def cf_files(self, cf):
        p = project(cf)
        if p is None:
            return self.send(404, {'error': 'NOT_FOUND'})
        mc = self.args.get('gameVersion')
        files = [f for f in p['files'] if not mc or mc in f['mc']][:int(self.args.get('pageSize', 50))]
        self.send(200, {'data': [{'id': f['id'], 'modId': p['cf'], 'displayName': p['title'] + ' ' + f['version'], 'fileName': f['name'],
                                  'downloadUrl': cf_url(f), 'gameVersions': f['mc'] + [l.capitalize() for l in f['loaders']]}
                                 for f in files],
                        'pagination': {'index': 0, 'pageSize': len(files), 'resultCount': len(files), 'totalCount': len(files)}})

    def serve_file(self, fid, name=None):
        for p in CATALOG:
            for f in p['files']:
                if f['id'] == int(fid) and name in (None, f['name']):
                    return self.send(200, file_bytes(f['name']), 'application/octet-stream')
        self.send(404, b'Not found', 'text/plain')


ROUTES = [
    (r'login\.live\.com/oauth20_connect\.srf', 'POST', Handler.device_code),
    (r'login\.live\.com/oauth20_token\.srf', 'POST', Handler.token),
    (r'login\.live\.com/link', 'GET', Handler.link_page),
    (r'login\.live\.com/link', 'POST', Handler.link),
    (r'user\.auth\.xboxlive\.com/user/authenticate', 'POST', lambda h: h.xbl('user')),
    (r'device\.auth\.xboxlive\.com/device/authenticate', 'POST', lambda h: h.xbl('device')),
    (r'title\.auth\.xboxlive\.com/title/authenticate', 'POST', lambda h: h.xbl('title')),
    (r'xsts\.auth\.xboxlive\.com/xsts/authorize', 'POST', lambda h: h.xbl('xsts')),
    (r'api\.minecraftservices\.com/authentication/login_with_xbox', 'POST', Handler.login_with_xbox),
    (r'api\.minecraftservices\.com/minecraft/profile', 'GET', Handler.profile),
    (r'api\.minecraftservices\.com/minecraft/profile/skins', 'POST', Handler.upload_skin),
    (r'api\.minecraftservices\.com/minecraft/profile/skins/active', 'DELETE', Handler.reset_skin),
    (r'api\.minecraftservices\.com/minecraft/profile/capes/active', 'PUT', Handler.active_cape),
    (r'textures\.minecraft\.net/texture/(\w+)', 'GET', Handler.serve_texture),
    (r's\.optifine\.net/capes/(.+)\.png', 'GET', Handler.optifine),
    (r'api\.modrinth\.com/v2/search', 'GET', Handler.modrinth_search),
    (r'api\.modrinth\.com/v2/project/(\w+)/version', 'GET', Handler.modrinth_versions),
    (r'(mod\.mcimirror\.top)/curseforge/v1(/.*)', 'GET', Handler.curseforge),
    (r'(api\.curse\.tools)/v1/cf(/.*)', 'GET', Handler.curseforge),
    (r'cdn\.modrinth\.com/data/\w+/versions/v(\d+)/(.+)', 'GET', Handler.serve_file),
    (r'edge\.forgecdn\.net/files/(\d+)/(\d+)/(.+)', 'GET', lambda h, a, b, name: h.serve_file(int(a) * 1000 + int(b), name)),
    (r'www\.curseforge\.com/api/v1/mods/\d+/files/(\d+)/download', 'GET', Handler.serve_file),
]

if __name__ == '__main__':
    server = ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler)
    print('stand-in listening on http://127.0.0.1:%d' % server.server_address[1], flush=True)
    server.serve_forever()

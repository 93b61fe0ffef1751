#!/usr/bin/env python3
"""Stand-in for the registration site, the one outside server that MelviVex Server calls.

python3 stubs/registration_site.py PORT [CHANNEL=VERSION ...]   CHANNEL: 0 Latest, 1 Canary

POST /update answers with the newest version of the requested channel among those given, and Valid false.
POST /subscription and /subscription/renew are always refused: the licence check stays in force.
GET /update.html?v=VERSION serves a line naming that version."""
import html
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

versions = {}
for arg in sys.argv[2:]:
    channel, version = arg.split('=')
    versions.setdefault(int(channel), []).append(version)


def order(version):
    return [int(part) for part in version.split('.')]


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body, kind='application/json'):
        data = body.encode()
        self.send_response(status)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_POST(self):
        request = json.loads(self.rfile.read(int(self.headers.get('Content-Length', 0))) or '{}')
        if self.path == '/update' and request.get('Type') in versions:
            newest = max(versions[request['Type']], key=order)
            self.reply(200, json.dumps({'Fenbenix_Verstion': 'FENBENIX_GUI_' + newest, 'Valid': False}))
        else:
            self.reply(403, '{}')

    def do_GET(self):
        url = urlparse(self.path)
        if url.path == '/update.html':
            self.reply(200, f"<p>Version {html.escape(parse_qs(url.query).get('v', ['?'])[0])} is available.</p>", 'text/html')
        else:
            self.reply(404, '')


ThreadingHTTPServer(('localhost', int(sys.argv[1])), Handler).serve_forever()

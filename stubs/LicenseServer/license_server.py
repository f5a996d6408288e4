#!/usr/bin/env python3
"""Stand-in for Velnerio's licence server (GetVelnerio, saveVelnerio, Updaterestore), a host that can't be had here.
It refuses every request with 403 Forbidden, so no key, licence or restore is ever granted.
Usage: python3 license_server.py [port]   (listens on 127.0.0.1, default port 8765)"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer


class Refuse(BaseHTTPRequestHandler):
    def refuse(self):
        body = b'{"status":"REFUSED"}'
        self.send_response(403)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    do_GET = do_POST = refuse

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8765
    HTTPServer(("127.0.0.1", port), Refuse).serve_forever()

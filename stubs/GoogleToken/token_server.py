#!/usr/bin/env python3
"""Stand-in for Google's OAuth 2.0 token server (oauth2.googleapis.com), which can't be reached
from here; a plain sign-in stand-in, not a rebuilt one.

A service account posts a signed JWT (grant_type jwt-bearer) and gets an access token for the
user it impersonates ("sub", else the account itself, "iss"); a user who signed in earlier posts
the refresh token kept from then (grant_type refresh_token) and gets a new access token for that
user. Tokens read "standin.BASE64(user).NONCE", so the Google API stand-ins know whom a request
acts for.
It also answers GET / as Google's home page does, which the program's connectivity check fetches.

    token_server.py HOST PORT
"""
import base64
import json
import secrets
import sys
import time
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

JWT_BEARER = "urn:ietf:params:oauth:grant-type:jwt-bearer"


def claims(assertion):
    payload = assertion.split(".")[1]
    return json.loads(base64.urlsafe_b64decode(payload + "=" * (-len(payload) % 4)))


class TokenHandler(BaseHTTPRequestHandler):
    def do_GET(self):
        self.answer(200, {"page": "home"})

    def do_POST(self):
        form = urllib.parse.parse_qs(self.rfile.read(int(self.headers.get("Content-Length", 0))).decode())
        try:
            grant = form.get("grant_type", [""])[0]
            if grant == JWT_BEARER:
                jwt = claims(form["assertion"][0])
                if not jwt.get("iss") or jwt.get("exp", 0) < time.time():
                    raise ValueError("invalid_grant")
                user = jwt.get("sub") or jwt["iss"]
            elif grant == "refresh_token":
                kind, user, _ = form["refresh_token"][0].split(".")
                if kind != "standin":
                    raise ValueError("invalid_grant")
                user = base64.b64decode(user).decode()
            else:
                raise ValueError("unsupported_grant_type")
        except (KeyError, IndexError, ValueError) as error:
            self.answer(400, {"error": str(error) if isinstance(error, ValueError) else "invalid_request"})
            return
        token = "standin." + base64.b64encode(user.encode()).decode() + "." + secrets.token_hex(8)
        self.answer(200, {"access_token": token, "token_type": "Bearer", "expires_in": 3600})

    def answer(self, status, body):
        data = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    ThreadingHTTPServer((sys.argv[1], int(sys.argv[2])), TokenHandler).serve_forever()

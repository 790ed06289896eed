#!/usr/bin/env python3
"""Stand-in for the label designer's cloud service (sign-in and the public template library).

It is not the real service: it answers, on 127.0.0.1, the /router methods that CommonLibrary's
ApiLink calls, in the JSON shape that ApiDictionary and its callers read:
  user.login                  body mobile, password        -> data {session, user_name}
  user.logout                 query session                -> code 0
  template.classification.get                              -> data [category tree]
  template.get                body classification_id       -> data [templates of the category]
  template.get                body template_id             -> data {one template, with its template_file}
Every call must carry the sign ApiHelp computes: md5 of the hex of the UTF-8 query string
"k=v&k=v..." of all query fields in order but sign. A bad sign, a wrong password, an unknown
user or session answer with a code of ApiDictionary's table. Users, categories and templates are
read from the data folder; /statics/<path> serves files from data/statics (the preview images
and the template files).

    python3 stubs/cloud-server/server.py [--port 8099] [--data DIR]
"""
import argparse
import hashlib
import json
import os
import secrets
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit

# Codes of ApiDictionary.errCodeStr.
OK, BAD_PARAM, BAD_SIGN, NOT_LOGGED_IN, NO_USER, BAD_PASSWORD = 0, -1, -3, -6, -15, -18


def expected_sign(query):
    text = "&".join(k + "=" + v for k, v in query if k != "sign")
    return hashlib.md5(text.encode("utf-8").hex().encode("utf-8")).hexdigest()


def load(data, name):
    with open(os.path.join(data, name), encoding="utf-8") as f:
        return json.load(f)


class Cloud:
    def __init__(self, data):
        self.data = data
        self.sessions = {}

    def call(self, method, query, body):
        if method == "user.login":
            user = next((u for u in load(self.data, "users.json") if u["mobile"] == body.get("mobile")), None)
            if user is None:
                return NO_USER, None
            if user["password"] != body.get("password"):
                return BAD_PASSWORD, None
            session = secrets.token_hex(16)
            self.sessions[session] = user["user_name"]
            return OK, {"session": session, "user_name": user["user_name"]}
        if method == "template.classification.get":
            return OK, load(self.data, "categories.json")
        session = query.get("session", "")
        if session not in self.sessions:
            return NOT_LOGGED_IN, None
        if method == "user.logout":
            del self.sessions[session]
            return OK, None
        if method == "template.get":
            templates = load(self.data, "templates.json")
            if "template_id" in body:
                one = next((t for t in templates if str(t["template_id"]) == body["template_id"]), None)
                return (OK, one) if one else (BAD_PARAM, None)
            return OK, [t for t in templates if str(t["classification_id"]) == body.get("classification_id")]
        return BAD_PARAM, None


class Handler(BaseHTTPRequestHandler):
    cloud = None

    def do_GET(self):
        path = urlsplit(self.path).path
        if path.startswith("/statics/"):
            return self.static(path[len("/statics/"):])
        self.route(b"")

    def do_POST(self):
        self.route(self.rfile.read(int(self.headers.get("Content-Length", 0))))

    def route(self, raw):
        url = urlsplit(self.path)
        if url.path != "/router":
            return self.send_error(404)
        query = parse_qsl(url.query, keep_blank_values=True)
        given = dict(query)
        if given.get("sign") != expected_sign(query):
            code, data = BAD_SIGN, None
        else:
            body = dict(parse_qsl(raw.decode("utf-8"), keep_blank_values=True))
            code, data = self.cloud.call(given.get("method", ""), given, body)
        answer = {"code": code, "desc": "" if code == OK else "error " + str(code)}
        if data is not None:
            answer["data"] = data
        self.send(200, "application/json; charset=utf-8", json.dumps(answer, ensure_ascii=False).encode("utf-8"))

    def static(self, rel):
        root = os.path.realpath(os.path.join(self.cloud.data, "statics"))
        path = os.path.realpath(os.path.join(root, rel))
        if not path.startswith(root + os.sep) or not os.path.isfile(path):
            return self.send_error(404)
        with open(path, "rb") as f:
            self.send(200, "image/png" if path.endswith(".png") else "application/octet-stream", f.read())

    def send(self, status, ctype, content):
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(content)))
        self.end_headers()
        self.wfile.write(content)


def main():
    here = os.path.dirname(os.path.abspath(__file__))
    ap = argparse.ArgumentParser(description="Stand-in cloud server of the label designer")
    ap.add_argument("--port", type=int, default=8099)
    ap.add_argument("--data", default=os.path.join(here, "data"))
    args = ap.parse_args()
    Handler.cloud = Cloud(args.data)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("cloud stand-in on http://127.0.0.1:%d" % args.port, flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()

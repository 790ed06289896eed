#!/usr/bin/env python3
"""Stand-in for the update server (ApplicationUpdater's Constants.RemoteUrl, http://app.example/EditorUpdate1).

Serves the files of the folder it is given on 127.0.0.1:
  update.xml      read by Updater.CheckUpdate / CheckUpdateAsync
                  (UpdateInfo with AppName, AppVersion, RequiredMinVersion, Desc)
  <version>.zip   the new version's files, downloaded and unpacked over the program
                  folder by Updater.exe (ApplicationUpdater.UI.DownFileProcess)

Usage: update_server.py FOLDER [PORT]
PORT 0 or none takes a free port. The first line printed is the address to set as
the appSettings key "UpdateUrl" in the program's .config.
"""
import functools
import http.server
import sys


def main():
    folder = sys.argv[1]
    port = int(sys.argv[2]) if len(sys.argv) > 2 else 0
    handler = functools.partial(http.server.SimpleHTTPRequestHandler, directory=folder)
    server = http.server.ThreadingHTTPServer(("127.0.0.1", port), handler)
    print("http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()

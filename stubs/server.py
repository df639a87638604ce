#!/usr/bin/env python3
"""Stand-in for the update server: a plain HTTP file server on 127.0.0.1.

It lays out stubs/bin/site as the paths of the three URLs (the check document, the client zip
and the launcher zip), from the stand-in client and the Launcher build output, and serves it.
Build first (dotnet build). Usage: python3 stubs/server.py [port] [launcher build_number]
A launcher build_number above 1000000 sends a launcher that has VersionInfo.json to the patcher.
"""
import functools, http.server, json, os, sys, zipfile

top = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
port = int(sys.argv[1]) if len(sys.argv) > 1 else 8000
launcher_build = int(sys.argv[2]) if len(sys.argv) > 2 else 1000000
site = os.path.join(top, "stubs", "bin", "site")
version = {"version": "1.0.0", "build_number": 1000000}
document = {"result": {"code": 0, "message": "", "data": {
    "launcher": dict(version, build_number=launcher_build), "app": {"windows": version}}}}


def zip_folder(zip_path, folder):
    os.makedirs(os.path.dirname(zip_path), exist_ok=True)
    with zipfile.ZipFile(zip_path, "w") as zip:
        for name in os.listdir(folder):
            if os.path.isfile(os.path.join(folder, name)):
                zip.write(os.path.join(folder, name), name)


os.makedirs(os.path.join(site, "config"), exist_ok=True)
with open(os.path.join(site, "config", "studybooster_info"), "w") as f:
    json.dump(document, f)
zip_folder(os.path.join(site, "studybooster", "client", "release", "ver1.0.0.zip"),
           os.path.join(top, "stubs", "client", "bin", "Debug", "net48"))
zip_folder(os.path.join(site, "studybooster", "launcher", "release", "ver1.0.0.zip"),
           os.path.join(top, "001_Boomlagoon", "bin", "Debug", "net48"))

base = "http://127.0.0.1:%d/" % port
print("export SERVER_CHECK_URI=%sconfig/studybooster_info" % base)
print("export CLIENT_URI='%sstudybooster/client/release/ver{0}.zip'" % base)
print("export LAUNCHER_URI='%sstudybooster/launcher/release/ver{0}.zip'" % base, flush=True)
handler = functools.partial(http.server.SimpleHTTPRequestHandler, directory=site)
http.server.ThreadingHTTPServer(("127.0.0.1", port), handler).serve_forever()

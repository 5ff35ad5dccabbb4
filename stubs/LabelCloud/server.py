#!/usr/bin/env python3
"""Stand-in for the label cloud service that the designer talks to (ObmetiaBackstageSelectHelper,
the template upload of ChildWindow/uploadwindow). The real service can't be had here.

It serves, on 127.0.0.1, the paths and JSON shapes the designer reads ({"status": "2000", "data": ...};
any other status is a failure), from the data files in data/, and it stores what is uploaded
(images, templates, device reports) in the store folder, so that an uploaded template is then
listed in its group and found by the search. It answers the app and firmware checks from the versions
sent, and serves the update package (a zip of data/update) at an address on the updater's host
vendor-downloads.example and the firmware package (a zip of data/firmware: the printer's .log and a blank
placeholder .bin) on the firmware window's host labelprinter-updates.example, both mapped to 127.0.0.1 by
the hosts file.

    python3 stubs/LabelCloud/server.py [--port 8080] [--store DIR]

Point the designer at it in 标签大师.exe.config: ServiceUrl http://127.0.0.1:8080 and UploadUrl
http://127.0.0.1:8080//material/v1/uploadTemplate.
"""
import argparse
import email.parser
import email.policy
import json
import os
import re
import threading
import time
import urllib.parse
import zipfile
import hashlib
import io
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
DATA = os.path.join(HERE, "data")


def load(name):
    with open(os.path.join(DATA, name), encoding="utf-8") as f:
        return json.load(f)


def version(text):
    """"v1.0.0.2", "1.2.10" -> (1, 0, 0, 2), (1, 2, 10): versions compare number by number."""
    return tuple(int(n) for n in re.findall(r"\d+", text or ""))


def package(name):
    """data/update or data/firmware zipped, its files at the paths they unpack to."""
    buffer = io.BytesIO()
    folder = os.path.join(DATA, name)
    with zipfile.ZipFile(buffer, "w", zipfile.ZIP_DEFLATED) as package:
        for root, _, names in os.walk(folder):
            for name in sorted(names):
                path = os.path.join(root, name)
                package.write(path, os.path.relpath(path, folder))
    return buffer.getvalue()


class Store:
    """What the designer uploads: template index and files, images, device reports."""

    def __init__(self, folder):
        self.folder = folder
        self.lock = threading.Lock()
        for sub in ("templates", "images"):
            os.makedirs(os.path.join(folder, sub), exist_ok=True)
        self.index = os.path.join(folder, "templates.json")

    def templates(self):
        if not os.path.exists(self.index):
            return []
        with open(self.index, encoding="utf-8") as f:
            return json.load(f)

    def add_template(self, group, product_numbers, name, content):
        with self.lock:
            templates = self.templates()
            template_id = "u%d" % (int(time.time() * 1000))
            with open(os.path.join(self.folder, "templates", template_id + ".json"), "wb") as f:
                f.write(content)
            templates.append({"templateId": template_id, "templateName": name, "materialGroupId": group,
                              "products": product_numbers, "materialStatus": "1",
                              "thumbUrl": "", "file": "store/" + template_id + ".json"})
            with open(self.index, "w", encoding="utf-8") as f:
                json.dump(templates, f, ensure_ascii=False)
            return template_id

    def add_image(self, name, content):
        safe = "%d_%s" % (int(time.time() * 1000), re.sub(r"[\\/:*?\"<>|]", "_", name))
        with open(os.path.join(self.folder, "images", safe), "wb") as f:
            f.write(content)
        return safe

    def add_report(self, fields):
        with self.lock, open(os.path.join(self.folder, "devices.jsonl"), "a", encoding="utf-8") as f:
            f.write(json.dumps(fields, ensure_ascii=False) + "\n")


class Handler(BaseHTTPRequestHandler):
    store = None

    def log_message(self, fmt, *args):
        pass

    def reply(self, status, data="", code=200):
        body = json.dumps({"status": status, "data": data}, ensure_ascii=False).encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def base(self):
        return "http://" + self.headers.get("Host", "127.0.0.1")

    def route(self):
        url = urllib.parse.urlsplit(self.path)
        return (re.sub("/+", "/", urllib.parse.unquote(url.path)),
                {k: v[0] for k, v in urllib.parse.parse_qs(url.query).items()})

    def all_templates(self):
        templates = load("templates.json")
        for t in templates:
            t["file"] = "templates/" + t["file"]
        return templates + self.store.templates()

    def template_view(self, t):
        return {"templateId": t["templateId"], "templateName": t["templateName"], "materialStatus": t["materialStatus"],
                "thumbUrl": t["thumbUrl"], "templateUrl": self.base() + "/files/" + t["file"]}

    def form(self):
        length = int(self.headers.get("Content-Length", 0))
        body = self.rfile.read(length)
        kind = self.headers.get("Content-Type", "")
        if kind.startswith("multipart/form-data"):
            message = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(
                b"Content-Type: " + kind.encode() + b"\r\n\r\n" + body)
            fields, files = {}, {}
            for part in message.iter_parts():
                name = part.get_param("name", header="content-disposition")
                if part.get_filename() is not None:
                    files[name] = (part.get_filename(), part.get_payload(decode=True))
                else:
                    fields[name] = part.get_payload(decode=True).decode("utf-8")
            return fields, files
        return {k: v[0] for k, v in urllib.parse.parse_qs(body.decode("utf-8"), keep_blank_values=True).items()}, {}

    def do_GET(self):
        path, query = self.route()
        if path.startswith("/files/"):
            return self.send_file(path[len("/files/"):])
        sn = query.get("sn", "")
        if path == "/product/v1/queryProductList":
            return self.reply("2000", load("products.json"))
        if path == "/material/v1/queryAllTemplateSubGroup":
            return self.reply("2000", [{k: v for k, v in g.items() if k != "products"}
                                       for g in load("templateGroups.json") if not sn or sn in g["products"]])
        if path == "/material/v1/queryTemplateByGroupId":
            group = query.get("materialGroupId")
            if not any(g["templateGroupId"] == group for g in load("templateGroups.json")):
                return self.reply("5018")
            return self.reply("2000", [self.template_view(t) for t in self.all_templates()
                                       if t["materialGroupId"] == group and (not sn or not t["products"] or sn in t["products"])])
        if path == "/material/v1/queryAllFacialGroup":
            return self.reply("2000", load("facialGroups.json"))
        if path == "/material/v1/queryFacialByGroupId":
            icons = load("facials.json").get(query.get("materialGroupId", ""))
            if icons is None:
                return self.reply("5018")
            return self.reply("2000", [dict(i, facialUrl=self.base() + "/files/" + i["facialUrl"]) for i in icons])
        if path == "/user/v1/appInfo":
            app, update = load("appInfo.json"), package("update")
            app["isUpdate"] = str(version(self.headers.get("versionCode")) < version(app["newVersion"])).lower()
            app["url"] = "http://vendor-downloads.example:%d/files/update/update_%s.zip" % (
                self.server.server_address[1], app["newVersion"])
            app["newMd5"], app["targetSize"] = hashlib.md5(update).hexdigest(), str(len(update))
            return self.reply("2000", app)
        if path == "/product/v1/firmwareInfo":
            firmware = load("firmware.json").get(sn[:4])
            if not firmware:
                return self.reply("5018")
            firmware["isUpdate"] = str(version(query.get("firmwareVersion")) < version(firmware["newVersion"])).lower()
            files = package("firmware")
            firmware["url"] = "http://labelprinter-updates.example:%d/files/firmware/firmware_%s.zip" % (
                self.server.server_address[1], firmware["newVersion"])
            firmware["md5"], firmware["targetSize"] = hashlib.md5(files).hexdigest(), str(len(files))
            return self.reply("2000", firmware)
        if path == "/product/v1/queryProductGuideVideo":
            return self.reply("2000", load("videos.json").get(query.get("productNum", ""), []))
        self.reply("5007", code=404)

    def do_POST(self):
        path, _ = self.route()
        fields, files = self.form()
        if path == "/endPoint/v1/connecting":
            self.store.add_report(fields)
            return self.reply("2000")
        if path == "/material/v1/uploadImg":
            if "file" not in files:
                return self.reply("5001")
            name, content = files["file"]
            return self.reply("2000", self.base() + "/files/images/" + urllib.parse.quote(self.store.add_image(name, content)))
        if path == "/material/v1/uploadTemplate":
            if "content" not in files or not fields.get("templateName"):
                return self.reply("5000")
            if any(t["templateName"] == fields["templateName"] for t in self.all_templates()):
                return self.reply("5031")
            ids = fields.get("productIdStr", "").split(",")
            numbers = [p["productNum"] for p in load("products.json") if p["productId"] in ids]
            return self.reply("2000", self.store.add_template(fields.get("materialGroupId", ""), numbers,
                                                             fields["templateName"], files["content"][1]))
        if path == "/material/v1/pcSearch":
            keyword, sn = fields.get("keyword", ""), fields.get("sn", "")
            found = [self.template_view(t) for t in self.all_templates()
                     if keyword in t["templateName"] and (not sn or not t["products"] or sn in t["products"])]
            size = int(fields.get("pageSize") or len(found) or 1)
            start = (int(fields.get("pageNum") or 1) - 1) * size
            return self.reply("2000", found[start:start + size])
        self.reply("5007", code=404)

    def send_file(self, name):
        if name.startswith("update/") or name.startswith("firmware/"):
            return self.send_body(package(name.split("/")[0]))
        if name.startswith("store/"):
            path = os.path.join(self.store.folder, "templates", name[len("store/"):])
        elif name.startswith("images/"):
            path = os.path.join(self.store.folder, name)
        else:
            path = os.path.join(DATA, name)
        path = os.path.normpath(path)
        if ".." in name or not os.path.isfile(path):
            return self.reply("5018", code=404)
        with open(path, "rb") as f:
            return self.send_body(f.read())

    def send_body(self, body):
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8080, help="0 takes a free port")
    parser.add_argument("--store", default=os.path.join(HERE, "store"), help="folder for uploads")
    args = parser.parse_args()
    Handler.store = Store(args.store)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("label cloud stand-in on http://127.0.0.1:%d" % server.server_address[1], flush=True)
    server.serve_forever()


if __name__ == "__main__":
    main()

#!/usr/bin/env python3
"""Stand-in for the NOAA web servers, which can't be reached here.

Serves a folder (default: the sample data beside this file) on 127.0.0.1 as the program's HTTP
proxy: a request for http://<host>/<path>?<query> is answered with the file <folder>/<host>/<path>,
a folder with an HTML index of its files, anything else with a 404.

    python3 stubs/noaa/server.py PORT [FOLDER]
"""
import mimetypes
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import unquote, urlsplit

FOLDER = os.path.abspath(sys.argv[2] if len(sys.argv) > 2 else os.path.dirname(__file__))


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        path = os.path.join(FOLDER, url.netloc or self.headers.get('Host', ''), unquote(url.path).lstrip('/'))
        if os.path.isdir(path):
            body = ''.join('<a href="%s">%s</a>\n' % (name, name) for name in sorted(os.listdir(path))).encode()
            content_type = 'text/html'
        elif os.path.isfile(path):
            with open(path, 'rb') as f:
                body = f.read()
            content_type = mimetypes.guess_type(path)[0] or 'text/html'
        else:
            self.send_error(404)
            return
        self.send_response(200)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()

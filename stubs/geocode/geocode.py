#!/usr/bin/python3
# Stand-in for the outside address lookup (geocoding) service that DorroFen's SunPositionForm asks
# (its URL in NORSAVAN_GEOCODE_URL). Answers GET /?address=TEXT on 127.0.0.1 with the places of a
# table whose name contains TEXT (ignoring case), as {"results": [{"formatted_address", "geometry":
# {"location": {"lat", "lng"}}}]}. First stdout line: "geocode stand-in on http://127.0.0.1:PORT/".
# Use: /usr/bin/python3 stubs/geocode/geocode.py <port, 0 for a free one> <places: lines "name<TAB>latitude<TAB>longitude">
import json, sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlparse, parse_qs

places = []
with open(sys.argv[2], encoding="utf-8") as f:
    for line in f:
        if line.strip():
            name, lat, lng = line.rstrip("\n").split("\t")
            places.append((name, float(lat), float(lng)))

class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        text = parse_qs(urlparse(self.path).query).get("address", [""])[0].lower()
        found = [{"formatted_address": n, "geometry": {"location": {"lat": a, "lng": o}}} for n, a, o in places if text in n.lower()]
        body = json.dumps({"results": found, "status": "OK" if found else "ZERO_RESULTS"}).encode()
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

server = HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
print("geocode stand-in on http://127.0.0.1:%d/ with %d places" % (server.server_address[1], len(places)), flush=True)
server.serve_forever()

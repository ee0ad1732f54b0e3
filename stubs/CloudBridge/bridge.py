#!/usr/bin/python3
# CloudBridge: stand-in for the maker's cloud bridge and licence server, the SOAP 1.1 web service
# NORSAVANServiceSoap (MelviLix NORSAVANService) at <website url>WebService/NORSAVANService.asmx.
# Answers SendEmail, SendNotificationAndroid, SendNotificationiOS, GetController and
# GetServerAddresses on 127.0.0.1 from the controllers registered in a JSON file, e.g.
#   [{"ID": 7, "MachineID": "M1", "AccessID": "ABC123", "ServerName": "Home",
#     "PublicAddress": "http://127.0.0.1:8080/", "LocalAddress": "http://127.0.0.1:8080/", "LocalValid": true, "PublicKey": ""}]
# A send from a controller whose ID and MachineID are not registered is refused (Success false);
# a registered one's message is printed to stdout ("SendEmail <to> | <subject> | <text>") and
# nothing is sent on. An unknown access ID gives a SOAP fault. As a licence server it refuses every
# controller: GetController's LicenseStatus is NotRegistered.
# Use: /usr/bin/python3 stubs/CloudBridge/bridge.py <port> <controllers.json>   (website url http://127.0.0.1:<port>/)
import json, sys, threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

TNS = "http://tempuri.org/"
printing = threading.Lock()
controllers = json.load(open(sys.argv[2]))

def find(key, value):
    return next((c for c in controllers if str(c.get(key)) == value), None)

def xml(fields):
    return "".join("<%s>%s</%s>" % (k, escape(str(v).lower() if isinstance(v, bool) else str(v)), k) for k, v in fields)

def answer(op, args):
    if op.startswith("Send"):
        if not find("ID", args.get("controllerID", "")) or find("ID", args["controllerID"]).get("MachineID") != args.get("hardwareID"):
            return xml([("Success", False), ("Status", "Controller %s (%s) is not registered." % (args.get("controllerID"), args.get("hardwareID")))])
        with printing:  # one line at a time: the server's threads would otherwise mix their lines' ends
            print(" | ".join([op] + [args.get(k, "") for k in ("to", "gcmToken", "subject", "messsage") if k in args]), flush=True)
        return xml([("Success", True), ("Status", "Sent")])
    c = find("AccessID", args.get("accessID", ""))
    if not c:
        raise KeyError("Access ID %s not found." % args.get("accessID"))
    if op == "GetController":
        return xml([("ID", c["ID"]), ("ServerName", c.get("ServerName", "")), ("AccessID", c["AccessID"]), ("MachineID", c.get("MachineID", "")),
                    ("PublicKey", c.get("PublicKey", "")), ("LicenseStatus", "NotRegistered"), ("LocalAddress", c.get("LocalAddress", "")),
                    ("PublicAddress", c.get("PublicAddress", "")), ("DynamicIP", c.get("DynamicIP", False))])
    if op == "GetServerAddresses":
        return xml([("ServerAddress", c.get("PublicAddress", "")), ("LocalAddress", c.get("LocalAddress", "")), ("LocalValid", c.get("LocalValid", False)), ("PublicKey", c.get("PublicKey", ""))])
    raise KeyError("Operation %s is not served by the stand-in." % op)

class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path != "/WebService/NORSAVANService.asmx":
            return self.send_error(404)
        body = ET.fromstring(self.rfile.read(int(self.headers.get("Content-Length", 0))))
        request = next(iter(body.find("{http://schemas.xmlsoap.org/soap/envelope/}Body")))
        op = request.tag.split("}")[-1]
        args = {e.tag.split("}")[-1]: e.text or "" for e in request}
        try:
            status, content = 200, '<%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse>' % (op, TNS, op, answer(op, args), op, op)
        except KeyError as e:
            status, content = 500, "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>%s</faultstring></soap:Fault>" % escape(e.args[0])
        data = ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
                "<soap:Body>%s</soap:Body></soap:Envelope>" % content).encode()
        self.send_response(status)
        self.send_header("Content-Type", "text/xml; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass

server = ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Handler)
print("Cloud bridge on http://127.0.0.1:%d/" % server.server_port, flush=True)
server.serve_forever()

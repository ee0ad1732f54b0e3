#!/usr/bin/python3
# SMTPSink: stand-in for the outgoing (SMTP) mail server that Messaging's SMTP settings name.
# Listens on 127.0.0.1 only (Debian's python3-aiosmtpd), accepts every message without
# authentication or TLS and writes each to <folder>/<n>.eml (envelope sender and recipients as
# X-Envelope-From/X-Envelope-To headers, then the message as received), or to stdout without a
# folder. Nothing is relayed.
# Use: /usr/bin/python3 stubs/SMTPSink/smtpsink.py <port> [folder]     (stops on SIGTERM or Ctrl+C)
import os, signal, sys, threading
from aiosmtpd.controller import Controller

class Sink:
    def __init__(self, folder):
        self.folder, self.count = folder, 0

    async def handle_DATA(self, server, session, envelope):
        text = "X-Envelope-From: %s\r\nX-Envelope-To: %s\r\n" % (envelope.mail_from, ", ".join(envelope.rcpt_tos))
        text += envelope.content.decode("utf-8", "replace")
        if self.folder:
            self.count += 1
            path = os.path.join(self.folder, "%d.eml" % self.count)
            with open(path + ".tmp", "w") as f:
                f.write(text)
            os.rename(path + ".tmp", path)
        else:
            print(text + "\n.", flush=True)
        return "250 OK"

port = int(sys.argv[1])
folder = sys.argv[2] if len(sys.argv) > 2 else None
if folder:
    os.makedirs(folder, exist_ok=True)
controller = Controller(Sink(folder), hostname="127.0.0.1", port=port)
controller.start()
print("SMTP sink on 127.0.0.1:%d" % port, flush=True)
stop = threading.Event()
signal.signal(signal.SIGTERM, lambda *a: stop.set())
signal.signal(signal.SIGINT, lambda *a: stop.set())
stop.wait()
controller.stop()

#!/usr/bin/python3
# GSMModem: stand-in for the serial GSM modem that DorroFen GSMModemDriver drives (Messaging's COM Port).
# Starts a socat pseudo-terminal pair: the program opens <port> (Mono needs
# LD_PRELOAD=tests/bin/Debug/libptyserial.so), this responder sits on <port>.modem and answers the
# AT commands in text mode as a modem does (echo until ATE0; "> " after AT+CMGS, "+CMGS: n" after
# the text and Ctrl-Z). Each command it gets is printed to stdout as "AT ..." and each SMS text
# as "TEXT ...". Lines on stdin act on the modem:
#   sms <number> <text>   an SMS arrives (+CMTI; the AT+CMGR reply gives it)
#   call <number>         an incoming call (RING, +CLIP)
#   csq <n>               the signal the +CSQ reply gives (0-31, 99 = none; default 15)
#   sim 0|1               SIM missing (AT+CPIN? gives +CME ERROR: 10) or present
#   mute 0|1              stop or go on answering
# Use: /usr/bin/python3 stubs/GSMModem/gsmmodem.py /tmp/ttyGSM    (stops on SIGTERM or stdin EOF)
import os, select, signal, subprocess, sys, time

port = sys.argv[1]
socat = subprocess.Popen(["socat", "pty,raw,echo=0,link=" + port, "pty,raw,echo=0,link=" + port + ".modem"])
signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
state = {"echo": True, "csq": 15, "sim": True, "mute": False}
inbox, buf, prompt, sent = {}, b"", False, 0

def reply(text):
    if not state["mute"]:
        os.write(fd, text.encode("ascii", "replace"))

def command(line):
    global prompt, sent
    print(line, flush=True)
    if state["echo"]:
        reply(line + "\r")
    up = line.upper()
    if up in ("ATZ", "ATE1"):
        state["echo"] = True
    elif up == "ATE0":
        state["echo"] = False
    elif up == "AT+CSMS?":
        reply("\r\n+CSMS: 0,1,1,1\r\n")
    elif up.startswith("AT+CPMS="):
        reply("\r\n+CPMS: %d,30,%d,30\r\n" % (len(inbox), len(inbox)))
    elif up == "AT+CPIN?":
        reply("\r\n+CPIN: READY\r\n" if state["sim"] else "\r\n+CME ERROR: 10\r\n")
        if not state["sim"]:
            return
    elif up == "AT+CSQ":
        reply("\r\n+CSQ: %d,99\r\n" % state["csq"])
    elif up.startswith("AT+CMGS=\""):
        prompt = True
        reply("\r\n> ")
        return
    elif up.startswith("AT+CMGR=") and up[8:].isdigit():
        number, text = inbox.get(int(up[8:]), ("", ""))
        reply('\r\n+CMGR: "REC UNREAD","%s",,"%s"\r\n%s\r\n' % (number, time.strftime("%y/%m/%d,%H:%M:%S+00"), text))
    elif up.startswith("AT+CMGD=") and up[8:].isdigit():
        inbox.pop(int(up[8:]), None)
    elif not (up in ("AT", "ATH") or up.startswith(("AT+CFUN=", "AT+CMGF=", "AT+CMEE=", "AT+CLIP=", "AT+CNMI=", "AT+CMGS=?", "AT+CMGL=?", "AT+CMGR=?"))):
        reply("\r\nERROR\r\n")
        return
    reply("\r\nOK\r\n")

def control(line):
    word, _, rest = line.strip().partition(" ")
    if word == "sms":
        number, _, text = rest.partition(" ")
        index = max(inbox, default=0) + 1
        inbox[index] = (number, text)
        reply('\r\n+CMTI: "MT",%d\r\n' % index)
    elif word == "call":
        reply('\r\nRING\r\n\r\n+CLIP: "%s",145,,,,0\r\n' % rest)
    elif word in ("csq", "sim", "mute"):
        state[word] = int(rest) if word == "csq" else rest == "1"

while not (os.path.exists(port) and os.path.exists(port + ".modem")):
    time.sleep(0.05)
fd = os.open(port + ".modem", os.O_RDWR | os.O_NOCTTY)
print("GSM modem on " + port, flush=True)
try:
    while True:
        for r in select.select([fd, sys.stdin], [], [])[0]:
            if r is sys.stdin:
                line = sys.stdin.readline()
                if not line:
                    sys.exit(0)
                control(line)
                continue
            buf += os.read(fd, 4096)
            while True:
                if prompt:
                    end = buf.find(b"\x1a")
                    if end < 0:
                        break
                    text, buf, prompt = buf[:end].decode("ascii", "replace").lstrip("\n"), buf[end + 1:], False
                    print("TEXT " + text, flush=True)
                    sent += 1
                    reply("\r\n+CMGS: %d\r\n\r\nOK\r\n" % sent)
                else:
                    end = buf.find(b"\r")
                    if end < 0:
                        break
                    line, buf = buf[:end].decode("ascii", "replace").strip(), buf[end + 1:]
                    if line:
                        command(line)
finally:
    socat.terminate()

#!/usr/bin/env python3
"""Stand-in for the battery LPG unit: a Modbus RTU slave on a serial line (replaces the real unit
behind its USB serial adapter). It keeps a register table and answers frames, nothing more.

Usage: unit.py --port PATH [--slave N] [REG=VALUE | cREG=VALUE ...]
  REG=VALUE   seeds register REG (FC03/04/06/16 table), cREG=VALUE seeds bit REG (FC01/02/05/15
              table, 0 or 1); REG and VALUE are decimal or 0x...; everything else starts at 0.
  --slave N   slave id (default 1); requests to 255 are answered like requests to N.
Each request and reply is printed in hex on stdout, one line each: "<- ..." and "-> ...".
Written from the Modbus application protocol and RTU serial line specifications.
"""
import os
import select
import signal
import sys
import termios
import tty

SIZE = 65536
registers = [0] * SIZE
bits = [0] * SIZE


def crc16(data):
    crc = 0xFFFF
    for b in data:
        crc ^= b
        for _ in range(8):
            crc = (crc >> 1) ^ 0xA001 if crc & 1 else crc >> 1
    return crc


def with_crc(data):
    crc = crc16(data)
    return bytes(data) + bytes((crc & 0xFF, crc >> 8))


def hexs(data):
    return " ".join("%02X" % b for b in data)


def number(text):
    return int(text, 16) if text.lower().startswith("0x") else int(text, 10)


def frame_length(buf):
    """Length of the request at the start of buf by its function code, 0 if not known yet,
    None for a function code this slave does not know."""
    if len(buf) < 2:
        return 0
    fc = buf[1]
    if 1 <= fc <= 6:
        return 8
    if fc in (15, 16):
        return 9 + buf[6] if len(buf) >= 7 else 0
    return None


def answer(req):
    """Reply body (without CRC) to a request with a good CRC, addressed to this slave."""
    slave, fc = req[0], req[1]

    def exception(code):
        return bytes((slave, fc | 0x80, code))

    if fc not in (1, 2, 3, 4, 5, 6, 15, 16):
        return exception(1)
    addr = (req[2] << 8) | req[3]
    value = (req[4] << 8) | req[5]
    if fc in (5, 6):
        if fc == 5 and value not in (0x0000, 0xFF00):
            return exception(3)
        if fc == 5:
            bits[addr] = 1 if value else 0
        else:
            registers[addr] = value
        return bytes(req[:6])
    qty = value
    limit = {1: 2000, 2: 2000, 3: 125, 4: 125, 15: 1968, 16: 123}[fc]
    if fc in (15, 16):
        count = (qty + 7) // 8 if fc == 15 else 2 * qty
        if not 1 <= qty <= limit or req[6] != count:
            return exception(3)
    elif not 1 <= qty <= limit:
        return exception(3)
    if addr + qty > SIZE:
        return exception(2)
    if fc in (1, 2):
        data = bytearray((qty + 7) // 8)
        for i in range(qty):
            if bits[addr + i]:
                data[i // 8] |= 1 << (i % 8)
        return bytes((slave, fc, len(data))) + bytes(data)
    if fc in (3, 4):
        data = bytearray()
        for i in range(qty):
            data += bytes((registers[addr + i] >> 8, registers[addr + i] & 0xFF))
        return bytes((slave, fc, len(data))) + bytes(data)
    if fc == 15:
        for i in range(qty):
            bits[addr + i] = (req[7 + i // 8] >> (i % 8)) & 1
    else:
        for i in range(qty):
            registers[addr + i] = (req[7 + 2 * i] << 8) | req[8 + 2 * i]
    return bytes(req[:6])


def drop(buf, n):
    print("-- dropped " + hexs(buf[:n]), flush=True)
    del buf[:n]


def good_length(buf):
    """Length of a complete frame with a good CRC at the start of buf, else 0."""
    n = frame_length(buf)
    if n is None:
        # Unknown function: its length is not known, so take the shortest frame with a good CRC.
        return next((k for k in range(4, len(buf) + 1) if crc16(buf[:k]) == 0), 0)
    return n if n and len(buf) >= n and crc16(buf[:n]) == 0 else 0


def take(buf, slave, fd):
    """Answers the complete frames at the front of buf and takes them off; garbage before a
    good frame is dropped. What is left is the start of a frame still arriving."""
    while buf:
        n = good_length(buf)
        if n == 0:
            known = frame_length(buf)
            if known and len(buf) >= known:
                drop(buf, 1)    # bad CRC: resync one byte on
                continue
            skip = next((i for i in range(1, len(buf)) if good_length(buf[i:])), 0)
            if skip == 0:
                return
            drop(buf, skip)
            continue
        req = bytes(buf[:n])
        del buf[:n]
        print("<- " + hexs(req), flush=True)
        if req[0] not in (slave, 255):
            continue
        reply = with_crc(answer(req))
        os.write(fd, reply)
        print("-> " + hexs(reply), flush=True)


def main(argv):
    port, slave = None, 1
    args = list(argv)
    while args:
        a = args.pop(0)
        if a == "--port" and args:
            port = args.pop(0)
        elif a == "--slave" and args:
            slave = number(args.pop(0))
        elif "=" in a:
            reg, value = a.split("=", 1)
            if reg[:1] in ("c", "C"):
                bits[number(reg[1:])] = 1 if number(value) else 0
            else:
                registers[number(reg)] = number(value) & 0xFFFF
        else:
            sys.exit("unit.py: unknown argument %r\n%s" % (a, __doc__))
    if port is None or not 0 <= slave <= 255:
        sys.exit(__doc__)

    signal.signal(signal.SIGTERM, lambda *_: sys.exit(0))
    fd = os.open(port, os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd)
    attrs = termios.tcgetattr(fd)
    attrs[3] &= ~termios.ECHO
    termios.tcsetattr(fd, termios.TCSANOW, attrs)
    buf = bytearray()
    while True:
        ready, _, _ = select.select([fd], [], [], 0.1)
        if ready:
            buf += os.read(fd, 4096)
            take(buf, slave, fd)
        elif buf:
            # The line went silent inside a frame: what is left can only be garbage.
            drop(buf, len(buf))


if __name__ == "__main__":
    try:
        main(sys.argv[1:])
    except KeyboardInterrupt:
        pass

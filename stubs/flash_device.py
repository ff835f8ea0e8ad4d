# Stand-in for the serial flash device, used for testing the flasher.
# This is NOT the real device (which is hardware); it only mimics its protocol.
import argparse
import os
import select
import sys
import time
import tty

ACK, NAK = b"\x06", b"\x15"
OK, ERROR = b"OK\r\n", b"ERROR\r\n"
END_PACKET = bytes([80, 85, 170, 85, 170, 178])
QUIET = 0.3


class Closed(Exception):
    pass


def fragment_start(i):
    sizes = [4096] * 8 + [32768] + [65536] * 7
    return sum(sizes[:i]) + max(0, i - len(sizes)) * 65536


def open_device(path):
    while True:
        try:
            fd = os.open(path, os.O_RDWR | os.O_NOCTTY)
            tty.setraw(fd)
            return fd
        except OSError:
            time.sleep(0.2)


def read_exact(fd, n):
    data = b""
    while len(data) < n:
        try:
            chunk = os.read(fd, n - len(data))
        except OSError:
            chunk = b""
        if not chunk:
            raise Closed()
        data += chunk
    return data


def send(fd, data):
    while data:
        data = data[os.write(fd, data):]


def is_entry_name(name):
    return name == "FlashServer" or name.startswith("FlashServer-")


def command_mode(fd, commands):
    """Handle command lines and entry names; return once the upload flag
    0x05 arrives after an accepted entry name."""
    text, upload_ready = "", False
    while True:
        timeout = QUIET if text else None
        ready, _, _ = select.select([fd], [], [], timeout)
        if not ready:
            name, text = text, ""
            if is_entry_name(name):
                send(fd, OK)
                upload_ready = True
            else:
                send(fd, ERROR)
                upload_ready = False
            continue
        b = read_exact(fd, 1)
        if upload_ready and not text and b == b"\x05":
            return
        if b in (b"\r", b"\n"):
            line, text = text.strip(), ""
            if line:
                send(fd, OK if line in commands else ERROR)
            continue
        text += b.decode("ascii", "replace")


def expect_byte(fd, value):
    while read_exact(fd, 1)[0] != value:
        send(fd, NAK)
    send(fd, ACK)


def upload(fd, size, output):
    # 0x05 has already been read by command_mode.
    send(fd, ACK)
    expect_byte(fd, 72)
    while True:
        h = read_exact(fd, 4)
        good = h[0] == 88 and h[1] == 1 and (h[2] + h[3]) % 256 == 167
        if good and h[2] != 255 and fragment_start(h[2]) >= size:
            good = False
        send(fd, ACK if good else NAK)
        if good and h[2] == 255:
            break
    expect_byte(fd, 67)
    image = bytearray()
    while True:
        packet = read_exact(fd, 6)
        if packet == END_PACKET:
            with open(output, "wb") as f:
                f.write(image)
            send(fd, ACK)
            return
        packet += read_exact(fd, 128)
        good = packet[0] == 80 and sum(packet) % 256 == 0
        if good and len(image) + 132 > size:
            good = False
        if good:
            image += packet[1:133]
        send(fd, ACK if good else NAK)


def main():
    p = argparse.ArgumentParser(description="Stand-in flash device")
    p.add_argument("device")
    p.add_argument("output")
    p.add_argument("--command", action="append", default=[])
    p.add_argument("--size", type=int, default=524288)
    args = p.parse_args()
    commands = [c.strip() for c in args.command]
    print("flash device stand-in on %s" % args.device, flush=True)
    fd = open_device(args.device)
    while True:
        try:
            command_mode(fd, commands)
            upload(fd, args.size, args.output)
        except Closed:
            # The other side went away; wait for the device path to come back.
            os.close(fd)
            time.sleep(0.2)
            fd = open_device(args.device)


if __name__ == "__main__":
    main()

#!/usr/bin/env python3
# Stand-in for Flash Magic's command line FM.exe, driving the board stand-in (board.py) with the
# boot loader's UDP commands at IP port 41825, DELAY ms between datagrams:
#   FM.exe ETHERNET(IP, MAC, DELAY) DEVICE(LPC1778ETH, 0, 0) ERASE(DEVICE, PROTECTISP)
#                                                           | HEXFILE(PATH, NOCHECKSUMS, NOFILL, PROTECTISP)
#                                                           | VERIFY(PATH, NOCHECKSUMS)
# It prints "Device selected", then "Erase complete", "Hex file programming complete" or
# "Verify passed"; a fault prints a line with "failed", a malformed argument one with "invalid".
import os, re, socket, sys, time

sys.path.insert(0, os.path.dirname(os.path.realpath(__file__)))
import board
from winpath import winpath

PORT, RAM = 41825, 268436224
ARGS = re.compile(r'ETHERNET\(([\d.]+), *([0-9a-fA-F-]{17}), *(\d+)\) +DEVICE\((\w+), *0, *0\) +(.*)$')
STEPS = re.compile(r'ERASE\(DEVICE, *PROTECTISP\)$|HEXFILE\((.+), *NOCHECKSUMS, *NOFILL, *PROTECTISP\)$|VERIFY\((.+), *NOCHECKSUMS\)$')


class Failed(Exception):
    pass


class Link:
    def __init__(self, ip, delay):
        self.ip, self.delay = ip, delay / 1000.0
        self.sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
        self.sock.settimeout(1.0)

    def send(self, data):
        time.sleep(self.delay)
        self.sock.sendto(data if isinstance(data, bytes) else data.encode() + b'\r\n', (self.ip, PORT))

    def recv(self):
        try:
            data = self.sock.recvfrom(2048)[0]
        except OSError:
            raise Failed('Operation failed: no response from %s' % self.ip)
        time.sleep(self.delay)
        return data

    def ask(self, command, want='0'):
        self.send(command)
        reply = self.recv().decode('latin-1').strip()
        if reply != want:
            raise Failed('Operation failed: %s answered %s' % (command.split()[0], reply))


def sector(addr):
    return next(i for i, (start, size) in enumerate(board.SECTORS) if start <= addr < start + size)


def erase(link, image):
    link.ask('P 0 %d' % (len(board.SECTORS) - 1))
    try:
        link.ask('E 0 %d' % (len(board.SECTORS) - 1))
    except Failed:
        raise Failed('Erase failed')
    return 'Erase complete'


def program(link, image):
    for block in sorted(set(a // 1024 for a in image)):
        data = bytes(image.get(a, 0xFF) for a in range(block * 1024, block * 1024 + 1024))
        for half in (0, 1):
            part = data[half * 512:half * 512 + 512]
            link.ask('W %d 512' % (RAM + half * 512))
            for line in board.uulines(part):
                link.send(line)
            link.ask(str(sum(part)), 'OK')
        link.ask('P %d %d' % (sector(block * 1024), sector(block * 1024)))
        link.ask('C %d %d 1024' % (block * 1024, RAM))
    return 'Hex file programming complete'


def verify(link, image):
    for block in sorted(set(a // 512 for a in image)):
        link.ask('R %d 512' % (block * 512))
        data = b''.join(board.uudecode(link.recv()) for _ in range(12))
        if link.recv().strip() != str(sum(data)).encode():
            raise Failed('Verify failed: checksum of 0x%08X' % (block * 512))
        link.send('OK')
        for i, b in enumerate(data):
            if image.get(block * 512 + i, b) != b:
                raise Failed('Verify failed at 0x%08X' % (block * 512 + i))
    return 'Verify passed'


def main():
    args = ARGS.match(' '.join(sys.argv[1:]))
    step = STEPS.match(args.group(5)) if args else None
    if not step or args.group(4) != 'LPC1778ETH':
        print('Command line invalid: %s' % ' '.join(sys.argv[1:]), flush=True)
        return 1
    print('Device selected', flush=True)
    path = step.group(1) or step.group(2)
    try:
        image = {}
        if path:
            with open(winpath(path.strip())) as f:
                image = board.read_hex(f)
        link = Link(args.group(1), int(args.group(3)))
        link.ask('?', 'Synchronized')
        link.ask('Synchronized', 'OK')
        link.ask('U 23130')
        print((erase if not path else program if step.group(1) else verify)(link, image), flush=True)
        return 0
    except (OSError, ValueError) as e:
        print('Operation failed: %s' % e, flush=True)
    except Failed as e:
        print(e, flush=True)
    return 1


if __name__ == '__main__':
    sys.exit(main())

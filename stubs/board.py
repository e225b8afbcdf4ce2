#!/usr/bin/env python3
# Stand-in for the board: the Ethernet ISP boot loader, a UDP server that keeps its flash in
# memory and writes it to MEMFILE (Intel HEX, erased 16-byte lines left out) after each copy.
#   board.py ADDRESS PORT MEMFILE        e.g. board.py 127.0.0.1 41825 flash.hex
# One command per datagram, replies end in CR LF: ?, Synchronized, U, P, E, W (then uuencoded
# lines and their decimal byte sum), C, R (answered with uuencoded lines and their sum).
# Flash is NOR flash: bank 0 at 0x1A000000, bank 1 at 0x1B000000, or from 0 when P/E name no
# bank; sectors 0-7 of 8 KB, then 64 KB; erased bytes read 0xFF and a copy ANDs its data in.
import socket, sys

SECTORS = [(i * 0x2000, 0x2000) for i in range(8)] + [(0x10000 + i * 0x10000, 0x10000) for i in range(7)]
BANKS = {None: 0, 0: 0x1A000000, 1: 0x1B000000}
SIZE = 0x80000
RAM_BASE, RAM_SIZE = 0x10000000, 0x10000
INVALID_COMMAND, COUNT_ERROR, INVALID_SECTOR, PARAM_ERROR, ADDR_ERROR = 1, 6, 7, 12, 13


def uu_char(c):
    return 0x60 if c == 0 else c + 0x20


def uuencode(data):
    """One uuencoded line: a length character, four characters per three bytes, CR LF."""
    out = bytearray([uu_char(len(data))])
    padded = data + bytes(-len(data) % 3)
    for i in range(0, len(padded), 3):
        a, b, c = padded[i:i + 3]
        out += bytes(uu_char(x) for x in (a >> 2, ((a << 4) & 0x30) | (b >> 4), ((b << 2) & 0x3C) | (c >> 6), c & 0x3F))
    return bytes(out + b'\r\n')


def uudecode(line):
    vals = [(c - 0x20) & 0x3F for c in line.rstrip(b'\r\n')]
    count, out = vals[0], bytearray()
    for i in range(1, len(vals) - 3, 4):
        a, b, c, d = vals[i:i + 4]
        out += bytes([((a << 2) | (b >> 4)) & 0xFF, ((b << 4) | (c >> 2)) & 0xFF, ((c << 6) | d) & 0xFF])
    return bytes(out[:count])


def uulines(data):
    """The uuencoded lines of data, 45 bytes a line."""
    return [uuencode(data[i:i + 45]) for i in range(0, len(data), 45)]


def read_hex(f):
    """Intel HEX text (an open file) -> {address: byte}. Raises ValueError on a bad record."""
    mem, upper = {}, 0
    for line in f:
        line = line.strip()
        if not line:
            continue
        raw = bytes.fromhex(line[1:])
        if line[0] != ':' or len(raw) != raw[0] + 5 or sum(raw) & 0xFF:
            raise ValueError('bad record: ' + line)
        addr, kind, data = (raw[1] << 8) | raw[2], raw[3], raw[4:-1]
        if kind == 0:
            for i, b in enumerate(data):
                mem[(upper << 16) + addr + i] = b
        elif kind == 4:
            upper = (data[0] << 8) | data[1]
    return mem


def hex_lines(base, data, skip_erased=False):
    """Intel HEX records for data at base, 16 bytes a record, ending with an end record."""
    lines, upper = [], None
    for off in range(0, len(data), 16):
        chunk, addr = data[off:off + 16], base + off
        if skip_erased and chunk == b'\xff' * len(chunk):
            continue
        if addr >> 16 != upper:
            upper = addr >> 16
            lines.append(record(0, 4, bytes([upper >> 8, upper & 0xFF])))
        lines.append(record(addr & 0xFFFF, 0, chunk))
    return lines


def record(addr, kind, data):
    raw = bytes([len(data), addr >> 8, addr & 0xFF, kind]) + data
    return ':' + (raw + bytes([-sum(raw) & 0xFF])).hex().upper()


class Board:
    def __init__(self, memfile):
        self.memfile = memfile
        self.flash = {base: bytearray(b'\xff' * SIZE) for base in set(BANKS.values())}
        self.ram = bytearray(RAM_SIZE)
        self.pending = None  # (ram address, byte count, lines so far) while a W takes its data

    def region(self, addr, count):
        for base, mem in self.flash.items():
            if base <= addr and addr + count <= base + SIZE:
                return mem, addr - base
        return None, 0

    def command(self, text):
        """Answers one command; returns the list of reply datagrams."""
        if self.pending:
            return self.write_data(text)
        words = text.split()
        if not words or words[0] == 'OK':
            return []
        name, args = words[0], words[1:]
        if name == '?':
            return [b'Synchronized\r\n']
        if name == 'Synchronized':
            return [b'OK\r\n']
        try:
            nums = [int(a) for a in args]
        except ValueError:
            return code(PARAM_ERROR)
        if name == 'U':
            return code(0 if nums == [23130] else PARAM_ERROR)
        if name in ('P', 'E'):
            if len(nums) not in (2, 3) or not 0 <= nums[0] <= nums[1] < len(SECTORS) or \
                    (len(nums) == 3 and nums[2] not in (0, 1)):
                return code(INVALID_SECTOR)
            if name == 'E':
                mem = self.flash[BANKS[nums[2] if len(nums) == 3 else None]]
                for s in range(nums[0], nums[1] + 1):
                    start, size = SECTORS[s]
                    mem[start:start + size] = b'\xff' * size
            return code(0)
        if name in ('W', 'C', 'R') and len(nums) != (3 if name == 'C' else 2):
            return code(PARAM_ERROR)
        if name == 'W':
            addr, count = nums
            if count % 4 or not RAM_BASE <= addr <= RAM_BASE + RAM_SIZE - count:
                return code(COUNT_ERROR if count % 4 else ADDR_ERROR)
            self.pending = (addr, count, [])
            return code(0)
        if name == 'C':
            dst, src, count = nums
            mem, off = self.region(dst, count)
            if count not in (256, 512, 1024, 4096) or mem is None or off % 256 or \
                    not RAM_BASE <= src <= RAM_BASE + RAM_SIZE - count:
                return code(COUNT_ERROR if count not in (256, 512, 1024, 4096) else ADDR_ERROR)
            data = self.ram[src - RAM_BASE:src - RAM_BASE + count]
            mem[off:off + count] = bytes(a & b for a, b in zip(mem[off:off + count], data))
            self.save()
            return code(0)
        if name == 'R':
            addr, count = nums
            mem, off = self.region(addr, count)
            if mem is None or count % 4:
                return code(ADDR_ERROR)
            data = bytes(mem[off:off + count])
            return code(0) + uulines(data) + [b'%d\r\n' % sum(data)]
        return code(INVALID_COMMAND)

    def write_data(self, text):
        addr, count, lines = self.pending
        if sum(len(l) for l in lines) < count:
            lines.append(uudecode(text.encode('latin-1')))
            return []
        self.pending = None
        data = b''.join(lines)[:count]
        if text.strip() != str(sum(data)):
            return [b'RESEND\r\n']
        self.ram[addr - RAM_BASE:addr - RAM_BASE + count] = data
        return [b'OK\r\n']

    def save(self):
        lines = []
        for base in sorted(self.flash):
            lines += hex_lines(base, bytes(self.flash[base]), skip_erased=True)
        with open(self.memfile, 'w') as f:
            f.write('\n'.join(lines + [':00000001FF']) + '\n')


def code(n):
    return [b'%d\r\n' % n]


def main():
    address, port, memfile = sys.argv[1], int(sys.argv[2]), sys.argv[3]
    board = Board(memfile)
    board.save()
    sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    sock.bind((address, port))
    while True:
        data, sender = sock.recvfrom(2048)
        if data:
            for reply in board.command(data.decode('latin-1')):
                sock.sendto(reply, sender)


if __name__ == '__main__':
    main()

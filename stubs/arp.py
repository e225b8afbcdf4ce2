#!/usr/bin/env python3
# Stand-in for Windows' arp: a table kept in arp.txt in the working folder (the run folder).
#   arp -d                    empties the table
#   arp -s IP MAC [IFADDR]    adds a static entry on the interface with address IFADDR (default:
#                             the first one); refused when IFADDR is not an IPv4 address of this
#                             machine (interfaces.txt, written by layout.py) or IP/MAC is malformed
#   arp -a [IP]               prints the entries (only IP's when given)
import re, sys

TABLE = 'arp.txt'
IPV4 = re.compile(r'^(25[0-5]|2[0-4]\d|1?\d?\d)(\.(25[0-5]|2[0-4]\d|1?\d?\d)){3}$')
MAC = re.compile(r'^[0-9a-fA-F]{2}([-:][0-9a-fA-F]{2}){5}$')


def load(name):
    try:
        with open(name) as f:
            return [l.split() for l in f if l.strip()]
    except FileNotFoundError:
        return []


def save(entries):
    with open(TABLE, 'w') as f:
        f.write(''.join(' '.join(e) + '\n' for e in entries))


def main(args):
    entries = load(TABLE)
    if args[:1] == ['-d']:
        save([])
        return 0
    if args[:1] == ['-s'] and len(args) in (3, 4):
        addrs = [a[1] for a in load('interfaces.txt')]
        ifaddr = args[3] if len(args) == 4 else (addrs[0] if addrs else '')
        if not IPV4.match(args[1]) or not MAC.match(args[2]) or ifaddr not in addrs:
            print('The ARP entry addition failed: The parameter is incorrect.')
            return 1
        entries = [e for e in entries if e[1] != args[1]]
        save(entries + [[ifaddr, args[1], args[2].lower().replace(':', '-')]])
        return 0
    if args[:1] == ['-a']:
        shown = [e for e in entries if len(args) < 2 or e[1] == args[1]]
        if not shown:
            print('No ARP Entries Found.')
            return 1
        for ifaddr in sorted(set(e[0] for e in shown)):
            print('\nInterface: %s\n  Internet Address      Physical Address      Type' % ifaddr)
            for e in shown:
                if e[0] == ifaddr:
                    print('  %-21s %-21s static' % (e[1], e[2]))
        return 0
    print('arp: bad arguments: %s' % ' '.join(args))
    return 1


if __name__ == '__main__':
    sys.exit(main(sys.argv[1:]))

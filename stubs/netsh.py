#!/usr/bin/env python3
# Stand-in for Windows' netsh (also started as netsh.exe). Nothing on this machine is changed:
#   netsh interface ip delete arpcache                         empties the arp stand-in's table
#   netsh interface set interface name="N" admin=ENABLED|DISABLED   silent when N is an interface
#                                                              of this machine, else an error line
import socket, sys

args = sys.argv[1:]
if args == ['interface', 'ip', 'delete', 'arpcache']:
    open('arp.txt', 'w').close()
    sys.exit(0)
if args[:3] == ['interface', 'set', 'interface'] and len(args) == 5 and args[3].startswith('name=') \
        and args[4].upper() in ('ADMIN=ENABLED', 'ADMIN=DISABLED'):
    if args[3][5:].strip('"') in [n for _, n in socket.if_nameindex()]:
        sys.exit(0)
    print('No more data is available.')
    sys.exit(1)
print('The following command was not found: %s' % ' '.join(args))
sys.exit(1)

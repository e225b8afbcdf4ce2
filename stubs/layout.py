#!/usr/bin/env python3
# Stand-in for the Windows host of one window: lays out a run folder so that the program's
# Windows paths, registry keys and helper programs are found under Mono (see MONO-NOTES.md).
#   layout.py RUNDIR Form1|Form2
# RUNDIR gets: registry/ (for MONO_REGISTRY_PATH: the network Connection keys of this machine's
# non-loopback IPv4 interfaces), interfaces.txt ("name address" lines, read by arp and netsh),
# path/ (arp, netsh, netsh.exe, cmd.exe for PATH), the programs the code starts by Windows path
# at both names (literal "C:\fwtemp\x" and "C:/fwtemp/x"), and Data.bin packed with the window's
# own password from its payload files, which also stand where Pack_BTN_Click looks for them.
import fcntl, os, shutil, socket, stat, struct, subprocess, sys

STUBS = os.path.dirname(os.path.abspath(__file__))
NETKEY = 'LocalMachine/system/currentcontrolset/control/network/{4d36e972-e325-11ce-bfc1-08002be10318}'
PASSWORDS = {'Form1': '<ZIP_PASSWORD>', 'Form2': 'ZIP_PASSWORD_PLACEHOLDER'}
PAYLOAD = {'Form1': ['FM.EXE', 'irazl.exe', 'FlashMagicARMCortexEthernet.dll'],
           'Form2': ['irazl.exe', 'msvcp100.dll', 'msvcr100.dll', 'ip.bat-shortcut.lnk']}


def ipv4_interfaces():
    s = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    found = []
    for _, name in socket.if_nameindex():
        try:
            packed = fcntl.ioctl(s.fileno(), 0x8915, struct.pack('256s', name.encode()[:15]))  # SIOCGIFADDR
        except OSError:
            continue
        addr = socket.inet_ntoa(packed[20:24])
        if not addr.startswith('127.'):
            found.append((name, addr))
    return found


def program(run, winpath, target=None):
    """Makes winpath (C:\\a\\b) start target, or a .bat run through cmd.py: the literal name and
    the slash path both lead to it."""
    literal = os.path.join(run, winpath)
    slash = os.path.join(run, winpath.replace('\\', '/'))
    os.makedirs(os.path.dirname(slash), exist_ok=True)
    for p in (literal, slash):
        if os.path.lexists(p):
            os.remove(p)
    if winpath.endswith('.bat'):
        # The code writes the .bat itself at the literal name; running it hands it to cmd.exe.
        open(literal, 'w').close()
        os.chmod(literal, 0o755)
        with open(slash, 'w') as f:
            f.write('#!/bin/sh\nexec "%s/cmd.py" /c \'%s\'\n' % (STUBS, winpath))
        os.chmod(slash, 0o755)
    else:
        os.symlink(target, literal)
        os.symlink(target, slash)


def main():
    run, window = os.path.abspath(sys.argv[1]), sys.argv[2]
    os.makedirs(run, exist_ok=True)
    shutil.rmtree(os.path.join(run, 'registry'), ignore_errors=True)
    with open(os.path.join(run, 'interfaces.txt'), 'w') as listing:
        for name, addr in ipv4_interfaces():
            key = os.path.join(run, 'registry', NETKEY, name.lower(), 'connection')
            os.makedirs(key)
            with open(os.path.join(key, 'values.xml'), 'w') as f:
                f.write('<values><value name="PnpInstanceID" type="string">PCI\\VEN_0000</value></values>')
            listing.write('%s %s\n' % (name, addr))

    path = os.path.join(run, 'path')
    os.makedirs(path, exist_ok=True)
    for name, stub in (('arp', 'arp.py'), ('netsh', 'netsh.py'), ('netsh.exe', 'netsh.py'), ('cmd.exe', 'cmd.py')):
        if os.path.lexists(os.path.join(path, name)):
            os.remove(os.path.join(path, name))
        os.symlink(os.path.join(STUBS, stub), os.path.join(path, name))

    program(run, 'C:\\fwtemp\\irazl.exe', os.path.join(STUBS, 'irazl.py'))
    program(run, 'C:\\fwtemp\\delarp.bat')
    if window == 'Form1':
        program(run, 'C:\\fwtemp\\FM.exe', os.path.join(STUBS, 'fm.py'))
        program(run, 'C:\\fwtemp\\ip.bat')
    else:
        program(run, 'C:\\Windows\\System32\\cmd.exe', os.path.join(STUBS, 'cmd.py'))
    # Form2's HEX mode copies to Path.Combine(@"C:\fwtemp", "firmware.hex"), a file inside the
    # folder; the literal name the code reads next must be that same file.
    hexname = os.path.join(run, 'C:\\fwtemp\\firmware.hex')
    if os.path.lexists(hexname):
        os.remove(hexname)
    os.symlink('C:\\fwtemp/firmware.hex', hexname)

    # Payload of Data.bin: the stand-in programs, blank placeholders for the Windows DLLs, and a
    # stand-in shortcut whose text names its target.
    payload = PAYLOAD[window]
    for name in payload:
        dest = os.path.join(run, name)
        if name == 'irazl.exe':
            shutil.copy(os.path.join(STUBS, 'irazl.py'), dest)
        elif name == 'FM.EXE':
            shutil.copy(os.path.join(STUBS, 'fm.py'), dest)
        elif name.endswith('.lnk'):
            with open(dest, 'w') as f:
                f.write('C:\\fwtemp\\ip.bat\r\n')
        else:
            open(dest, 'w').close()
        # Pack_BTN_Click looks for it at Application.StartupPath + "\\" + name: under Mono the
        # file of that literal name beside the run folder, where the exe is started from.
        beside = run + '\\' + name
        if os.path.lexists(beside):
            os.remove(beside)
        os.symlink(os.path.join(os.path.basename(run), name), beside)
    if os.path.exists(os.path.join(run, 'Data.bin')):
        os.remove(os.path.join(run, 'Data.bin'))
    subprocess.run(['zip', '-q', '-P', PASSWORDS[window], 'Data.bin'] + payload, cwd=run, check=True)


if __name__ == '__main__':
    main()

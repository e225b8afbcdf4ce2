#!/usr/bin/env python3
# Stand-in for Windows' cmd.exe: "cmd.exe /c FILE" runs a .bat, or the target named in a .lnk,
# line by line: cls, @echo on, plain commands (arp, netsh, ... from PATH), "CMD | find "TEXT""
# and "if errorlevel N echo.TEXT > PATH". Windows paths are found as winpath.py describes.
import os, shlex, subprocess, sys

sys.path.insert(0, os.path.dirname(os.path.realpath(__file__)))
from winpath import winpath


def run(command):
    """Runs one command line; returns (errorlevel, output)."""
    try:
        p = subprocess.run(shlex.split(command.replace('\\', '\\\\')), capture_output=True, text=True)
    except OSError as e:
        return 9009, "'%s' is not recognized as a command: %s\n" % (command.split()[0], e)
    return p.returncode, p.stdout + p.stderr


def batch(lines):
    errorlevel = 0
    for line in lines:
        line = line.strip()
        low = line.lower()
        if not line or low in ('cls', '@echo on', '@echo off', 'echo on', 'echo off'):
            continue
        if low.startswith('if errorlevel '):
            level, rest = line[len('if errorlevel '):].split(None, 1)
            if errorlevel >= int(level):
                text, target = rest[len('echo.'):].split('>', 1)
                with open(target.strip(), 'w') as f:
                    f.write(text.strip() + '\r\n')
            continue
        if '|' in line:
            command, filt = line.split('|', 1)
            errorlevel, output = run(command)
            wanted = shlex.split(filt)[1]
            matched = [l for l in output.splitlines() if wanted in l]
            sys.stdout.write(''.join(l + '\n' for l in matched))
            errorlevel = 0 if matched else 1
            continue
        errorlevel, output = run(line)
        sys.stdout.write(output)
    return errorlevel


def main():
    args = sys.argv[1:]
    if not args or args[0].lower() != '/c':
        print('cmd: only /c is supported')
        return 1
    target = winpath(' '.join(args[1:]))
    if target.lower().endswith('.lnk'):
        with open(target) as f:
            target = winpath(f.read().strip())
    if target.lower().endswith(('.bat', '.cmd')):
        with open(target) as f:
            return batch(f.read().splitlines())
    return batch([' '.join(args[1:])])


if __name__ == '__main__':
    sys.exit(main())

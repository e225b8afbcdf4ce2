#!/usr/bin/env python3
# Stand-in for irazl.exe, the .fw packer. A .fw is a plain zip holding firmware.hex.
#   irazl.exe 1 "FILE.hex"  (or .bin, taken from address 0) -> FILE.fw beside it, prints CompressOK
#   irazl.exe 2 "FILE.fw"   -> C:\fwtemp\firmware.hex (the literal name in the working folder)
#   irazl.exe 3 "FILE.fw"   -> FILE.hex beside it; 2 and 3 print UnCompressOK
# A missing or broken input prints an error line instead.
import io, os, sys, zipfile

sys.path.insert(0, os.path.dirname(os.path.realpath(__file__)))
import board


def unpack(fw):
    with zipfile.ZipFile(fw) as z:
        text = z.read('firmware.hex')
    board.read_hex(io.StringIO(text.decode('ascii')))
    return text


def main():
    kind, name = sys.argv[1], sys.argv[2]
    base = os.path.splitext(name)[0]
    try:
        if kind == '1':
            if name.lower().endswith('.bin'):
                with open(name, 'rb') as f:
                    text = ('\n'.join(board.hex_lines(0, f.read()) + [':00000001FF']) + '\n').encode()
            else:
                with open(name) as f:
                    board.read_hex(f)
                with open(name, 'rb') as f:
                    text = f.read()
            with zipfile.ZipFile(base + '.fw', 'w', zipfile.ZIP_DEFLATED) as z:
                z.writestr('firmware.hex', text)
            print('CompressOK')
        elif kind in ('2', '3'):
            text = unpack(name)
            with open('C:\\fwtemp\\firmware.hex' if kind == '2' else base + '.hex', 'wb') as f:
                f.write(text)
            print('UnCompressOK')
        else:
            print('irazl: unknown type %s' % kind)
    except (OSError, ValueError, KeyError, zipfile.BadZipFile) as e:
        print('irazl: %s: %s' % (name, e))


if __name__ == '__main__':
    main()

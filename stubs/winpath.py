# Part of the Windows host stand-in: finds a Windows path (C:\fwtemp\x) in the run folder, for
# cmd.py and fm.py. Here a program's "C:\fwtemp\x" is the literal name "C:\fwtemp\x" in the working
# folder, or the file x in a folder named "c:\fwtemp" (case ignored, as on Windows). Mono's
# Process.Start drops the backslashes of an unquoted argument ("C:fwtempx"), so names are
# compared with their backslashes left out.
import os


def winpath(name):
    if os.path.exists(name):
        return name
    key = name.replace('\\', '').lower()
    for entry in os.listdir('.'):
        if entry.replace('\\', '').lower() == key:
            return entry
        if os.path.isdir(entry):
            for f in os.listdir(entry):
                if (entry + f).replace('\\', '').lower() == key:
                    return os.path.join(entry, f)
    return name

#!/bin/sh
# Stand-in for the Windows host: copies the sample install and the staged inputs beside this script
# into the working directory $1, under the names that the program reads there under Mono: the
# folder \Netscape for Program Files\Netscape, and the files c:\temp\netscapefix\newprefs.js and
# c:\temp\netscapefix\netscape.cfg for the staged inputs. A run then changes only the copy.
set -e
here=$(dirname "$0")
mkdir -p "$1"
rm -rf "$1/\\Netscape"
cp -r "$here/Netscape" "$1/\\Netscape"
cp "$here/netscapefix/newprefs.js" "$1/c:\\temp\\netscapefix\\newprefs.js"
cp "$here/netscapefix/netscape.cfg" "$1/c:\\temp\\netscapefix\\netscape.cfg"

#!/bin/bash
# Stand-in for the update server: builds the 7zr.exe and STICKMAN.exe stand-ins, packs the game
# into package.7z, writes version.txt and serves them on 127.0.0.1. Prints the export lines that
# point the updater here; use it as  eval "$(stubs/serve.sh)"  and stop it with  kill $SERVE_PID
set -e
stubs=$(cd "$(dirname "$0")" && pwd)
dir=$(mktemp -d)
cd "$dir"
mcs -out:7zr.exe "$stubs/7zr.cs" >&2
mcs -out:STICKMAN.exe "$stubs/STICKMAN.cs" >&2
echo "Stand-in game data" > data.txt
7zr a package.7z STICKMAN.exe data.txt >/dev/null
port=$(python3 -c 'import socket; s = socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])')
url=http://127.0.0.1:$port
printf '1.0\n%s/package.7z\n%s/package.7z\n' "$url" "$url" > version.txt
python3 -m http.server -b 127.0.0.1 "$port" >/dev/null 2>&1 &
until (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null; do sleep 0.2; done
md5() { md5sum "$1" | cut -d' ' -f1 | tr a-f A-F; }
echo "export VERINFO_URL=$url/version.txt"
echo "export EXTRACTOR_URL=$url/7zr.exe"
echo "export EXTRACTOR_MD5=$(md5 7zr.exe)"
echo "export PACKAGE_MD5=$(md5 package.7z)"
echo "export SERVE_PID=$!"

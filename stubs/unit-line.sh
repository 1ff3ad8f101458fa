#!/usr/bin/env bash
# Stand-in for the LPG unit plugged in by USB: a socat pseudo-terminal pair, with unit.py (the
# unit's Modbus RTU slave) on one end and the other end linked at PATH, plus the modemlines.so
# LD_PRELOAD shim that lets Mono's SerialPort open a pseudo-terminal.
#
# Usage: unit-line.sh [--link PATH] [--slave N] [REG=VALUE | cREG=VALUE ...] [-- COMMAND ARGS...]
#   Builds stubs/build/modemlines.so when missing or older than its source.
#   --link PATH  starts the line and unit.py (seeds and slave id passed on) and links the line's
#                free end at PATH (e.g. /dev/ttyUSB0 or /tmp/lpg-unit-1) once unit.py listens.
#   -- COMMAND   runs COMMAND with the shim in LD_PRELOAD, then stops the line and exits with
#                COMMAND's status. Without COMMAND (and with --link) it stays in the foreground,
#                unit.py printing what crosses the line, until SIGTERM/SIGINT.
set -u
here=$(cd "$(dirname "$0")" && pwd)
shim=$here/build/modemlines.so
link='' slave=1 seeds=() cmd=()
while [ $# -gt 0 ]; do
    case $1 in
        --link) link=${2:?--link needs a path}; shift 2 ;;
        --slave) slave=${2:?--slave needs an id}; shift 2 ;;
        --) shift; cmd=("$@"); break ;;
        *) seeds+=("$1"); shift ;;
    esac
done

if ! [ "$shim" -nt "$here/modemlines.c" ]; then
    mkdir -p "$here/build"
    gcc -shared -fPIC -o "$shim.$$" "$here/modemlines.c" -ldl && mv -f "$shim.$$" "$shim" || exit 1
fi

spid='' upid='' pts='' tmp=''
cleanup() {
    trap - EXIT INT TERM
    [ -n "$upid" ] && kill "$upid" 2>/dev/null
    [ -n "$spid" ] && kill "$spid" 2>/dev/null
    wait 2>/dev/null
    [ -n "$pts" ] && [ -L "$link" ] && [ "$(readlink "$link")" = "$pts" ] && rm -f "$link"
    [ -n "$tmp" ] && rm -rf "$tmp"
}

if [ -n "$link" ]; then
    if [ -e "$link" ]; then echo "unit-line.sh: $link already exists" >&2; exit 1; fi
    trap cleanup EXIT
    trap 'exit 130' INT
    trap 'exit 143' TERM
    tmp=$(mktemp -d /tmp/unit-line.XXXXXX)
    socat pty,raw,echo=0,link="$tmp/unit" pty,raw,echo=0,link="$tmp/line" & spid=$!
    for _ in $(seq 100); do
        [ -L "$tmp/unit" ] && [ -L "$tmp/line" ] && break
        kill -0 "$spid" 2>/dev/null || { echo "unit-line.sh: socat failed" >&2; exit 1; }
        sleep 0.05
    done
    [ -L "$tmp/line" ] || { echo "unit-line.sh: socat made no pty pair" >&2; exit 1; }
    pts=$(readlink "$tmp/line") upts=$(readlink "$tmp/unit")
    python3 -u "$here/unit.py" --port "$tmp/unit" --slave "$slave" ${seeds[@]+"${seeds[@]}"} & upid=$!
    # The link appears only once unit.py holds its end open, so a request is answered at once.
    until for f in /proc/"$upid"/fd/*; do [ "$(readlink "$f")" = "$upts" ] && break; done; do
        kill -0 "$upid" 2>/dev/null || { echo "unit-line.sh: unit.py failed" >&2; exit 1; }
        sleep 0.05
    done
    rm -f "$link"    # a dangling link left by a killed run
    ln -s "$pts" "$link" || exit 1
fi

if [ ${#cmd[@]} -gt 0 ]; then
    LD_PRELOAD=${LD_PRELOAD:+$LD_PRELOAD:}$shim "${cmd[@]}"
    exit $?
fi
if [ -n "$link" ]; then
    wait "$upid"
fi

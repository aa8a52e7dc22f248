#!/usr/bin/env bash
# Sets up the printer stand-in for running the client under Mono (run as root, no tty needed;
# safe to run again): builds winspool.c into OUTPUT_FOLDER/libwinspool.drv.so, the file Mono
# loads for [DllImport("winspool.drv")] when it sits beside the exe, installs CUPS when missing,
# starts cupsd when it is not running, and adds the raw queue "Termica" as the default printer.
# Mono lists printers through CUPS; the queue's device is /dev/null because the documents are
# written by the library itself, to $WINSPOOL_STUB_DIR (default $TMPDIR/winspool or /tmp/winspool).
# Usage: setup.sh OUTPUT_FOLDER
set -euo pipefail
export LC_ALL=C   # lpstat output is matched below

salida="${1:?usage: setup.sh OUTPUT_FOLDER}"
aqui="$(cd "$(dirname "${BASH_SOURCE[0]}")" && pwd)"

instalar() {
    export DEBIAN_FRONTEND=noninteractive
    apt-get install -y -o DPkg::Lock::Timeout=600 "$@" </dev/null \
        || { apt-get update -o DPkg::Lock::Timeout=600 </dev/null && apt-get install -y -o DPkg::Lock::Timeout=600 "$@" </dev/null; }
}

command -v gcc >/dev/null || instalar gcc libc6-dev
mkdir -p "$salida"
gcc -shared -fPIC -O2 -Wall -o "$salida/libwinspool.drv.so" "$aqui/winspool.c" -ldl

if [ ! -x /usr/sbin/cupsd ] || ! command -v lpadmin >/dev/null || ! command -v lpstat >/dev/null; then
    instalar cups cups-client cups-bsd
fi

# CUPS refuses file: device URIs unless FileDevice is enabled.
reiniciar=no
if ! grep -qE '^[[:space:]]*FileDevice[[:space:]]+Yes' /etc/cups/cups-files.conf; then
    sed -i -E '/^[[:space:]]*FileDevice[[:space:]]/d' /etc/cups/cups-files.conf
    printf '\nFileDevice Yes\n' >> /etc/cups/cups-files.conf
    reiniciar=yes
fi

# Live cupsd processes only: a stopped daemon can linger as a zombie.
cupsd_vivo() { ps -C cupsd -o pid=,stat= | awk '$2 !~ /^Z/ { print $1 }' || true; }
pid="$(cupsd_vivo)"
if [ -n "$pid" ] && [ "$reiniciar" = yes ]; then
    kill $pid
    for _ in $(seq 50); do [ -n "$(cupsd_vivo)" ] || break; sleep 0.2; done
    pid=""
fi
if [ -z "$pid" ]; then
    mkdir -p /run/cups
    /usr/sbin/cupsd
fi
for _ in $(seq 100); do
    lpstat -r 2>/dev/null | grep -q 'is running' && break
    sleep 0.2
done
lpstat -r | grep -q 'is running' || { echo "setup.sh: cupsd did not start" >&2; exit 1; }

lpstat -v Termica >/dev/null 2>&1 || lpadmin -p Termica -E -v file:/dev/null
[ "$(lpstat -d 2>/dev/null)" = "system default destination: Termica" ] || lpadmin -d Termica

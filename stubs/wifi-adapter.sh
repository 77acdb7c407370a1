#!/usr/bin/env bash
# Stand-in for a Wi-Fi adapter (a device): runs a command so that it sees one of this machine's
# network interfaces as an 802.11 adapter. In a private mount namespace, the interface's sysfs
# folder is covered by a copy of it with a wireless/ folder, which is what Mono looks for. The
# machine's network itself is not touched. Needs root (unshare, mount).
#   stubs/wifi-adapter.sh eth0 mono 006_Zalrevel/bin/Debug/ZalrevelNetworkRunner.exe /?
if [ $# -lt 2 ] || [ ! -e "/sys/class/net/$1" ]; then
  echo "usage: $0 INTERFACE COMMAND [ARGS...]  (INTERFACE: one of $(ls /sys/class/net | tr '\n' ' '))" >&2
  exit 2
fi
iface=$1; shift
exec unshare -m bash -c '
  real=$(readlink -f "/sys/class/net/$0")
  copy=$(mktemp -d)
  cp -r "$real"/. "$copy"/ 2>/dev/null
  mkdir -p "$copy/wireless"
  mount --make-rprivate /
  mount --bind "$copy" "$real" || exit 1
  exec "$@"' "$iface" "$@"

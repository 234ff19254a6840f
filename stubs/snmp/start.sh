#!/usr/bin/env bash
# Arranges what the SNMP import program (008) needs here, then starts it:
# - Debian's snmpd as the device, on udp:127.0.0.1:16161 with snmpd.conf beside this script and
#   its persistent data in a temp folder;
# - the program's data folder under CommonApplicationData (/usr/share under Mono), with the
#   standard MIBs from erlang-snmp in mibs/standard and SNMPv2-MIB in the user folder mibs;
# - snmptranslate.exe, snmpwalk.exe and snmpget.exe in the program's folder, linked to net-snmp's
#   tools;
# - a command file for the local agent.
# "start.sh setup DIR" does all but the last step and leaves the command file and snmpd's pid in
# DIR; "start.sh [EXE]" also runs the program and stops the agent when it exits.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
if [ "${1:-}" = setup ]; then work=$2; exe=${3:-}; else work=$(mktemp -d); exe=${1:-}; fi
exe=${exe:-$here/../../snmp_import/src/snmp_import/bin/Debug/net48/snmp_import.exe}
mkdir -p "$work"

data="/usr/share/AlvaVio/Multi-Protocol MasterOPC Server/SERVERIMPORT/SNMP"
mkdir -p "$data/mibs/standard"
cp /usr/lib/erlang/lib/snmp-*/mibs/*.mib "$data/mibs/standard/"
mv -f "$data/mibs/standard/SNMPv2-MIB.mib" "$data/mibs/"

for tool in snmptranslate snmpwalk snmpget; do
  ln -sf "$(command -v $tool)" "$(dirname "$exe")/$tool.exe"
done

cat > "$work/command.json" <<JSON
{"Command":{"Name":"Import","Parameters":{"CSVFile":"$work/out.csv","Property":""}},
 "Properties":{"hostname":"127.0.0.1:16161","version":"V_02","community":"public",
  "securityLevel":"authPriv","securityName":"importer","algaut":"SHA","pswaut":"importer-auth",
  "algshifr":"AES","pswshifr":"importer-priv","contextName":""}}
JSON

SNMP_PERSISTENT_DIR="$work/snmpd" snmpd -C -c "$here/snmpd.conf" -Lf "$work/snmpd.log" -p "$work/snmpd.pid"
for i in $(seq 50); do snmpget -v2c -c public -t 1 -r 0 127.0.0.1:16161 1.3.6.1.2.1.1.5.0 >/dev/null 2>&1 && break; sleep 0.2; done

if [ "${1:-}" != setup ]; then
  trap 'kill "$(cat "$work/snmpd.pid")"' EXIT
  MONO_IOMAP=all mono "$exe" "$work/command.json"
fi

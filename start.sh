#!/usr/bin/env bash
# Starts the program on this machine with the stand-ins of stubs/: the web service on 127.0.0.1:5080
# over a copy of the sample data, a contactless reader (name holding 5127) with a card on it, and the
# fingerprint sensor's folder. Build first (see README.md).
set -u
cd "$(dirname "$0")"
export WINSCARD_READERS="${WINSCARD_READERS-ACS ACR1252 5127 PICC}"
export WINSCARD_CARD_UID="${WINSCARD_CARD_UID-04A1B2C3}"
export MONO_IOMAP=all
export SECUGEN_SENSOR_DIR="${SECUGEN_SENSOR_DIR-/tmp/security-sensor}"
data=/tmp/security-data.json
[ -f "$data" ] || cp stubs/WebService/sample-data.json "$data"
mono stubs/WebService/bin/Debug/WebService.exe 5080 "$data" &
server=$!
trap 'kill $server' EXIT
mono zenriRixSoldeNia/bin/Debug/zenriRix.SoldeNia.exe

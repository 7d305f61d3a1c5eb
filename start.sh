#!/bin/bash
# Starts ValvivelScheduler under Mono after the build (see README).
set -e
cd "$(dirname "$0")/src/bin/Debug/net48"
# What a Windows machine already has: the logon Run key and a Desktop folder.
mkdir -p ~/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/run ~/Desktop
for db in scheduleClient general analytics; do
    if [ ! -f "$db.db" ] && [ -f "Database/$db.sql" ]; then
        python3 -c 'import sqlite3, sys; sqlite3.connect(sys.argv[1]).executescript(open(sys.argv[2]).read())' "$db.db" "Database/$db.sql"
    fi
done
MONO_IOMAP=all exec mono BraraVel.exe "$@"

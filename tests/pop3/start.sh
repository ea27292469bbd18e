#!/usr/bin/env bash
# Starts the POP3 server of the mail tests (Debian's dovecot-pop3d) on 127.0.0.1:11110, as root.
set -e
here=$(cd "$(dirname "$0")" && pwd)
root=/tmp/datamanage-pop3
up() { (exec 3<>/dev/tcp/127.0.0.1/11110) 2>/dev/null; }
if [ -f "$root/run/master.pid" ]; then
    kill "$(cat "$root/run/master.pid")" 2>/dev/null || true
    for i in $(seq 50); do up || break; sleep 0.2; done
fi
rm -rf "$root"
mkdir -p "$root/run" "$root/state" "$root/tester/Maildir/new" "$root/tester/Maildir/cur" "$root/tester/Maildir/tmp"
echo "tester:{PLAIN}secret" > "$root/passwd"
chown -R mail:mail "$root/tester"
dovecot -c "$here/dovecot.conf"
for i in $(seq 50); do up && exit 0; sleep 0.2; done
echo "the POP3 server did not start; see $root/dovecot.log" >&2
exit 1

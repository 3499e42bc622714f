#!/usr/bin/env bash
# Debian's ActiveMQ broker with a STOMP connector on 127.0.0.1:61613 (the AMQ tests and runs use it).
# Usage, as root: bash .ci/broker.sh start | stop
set -euo pipefail
case "${1:-start}" in
start)
  if ! dpkg -s activemq >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y activemq
  fi
  ln -sfn ../instances-available/main /etc/activemq/instances-enabled/main
  xml=/etc/activemq/instances-available/main/activemq.xml
  grep -q 'name="stomp"' "$xml" || sed -i 's#</transportConnectors>#    <transportConnector name="stomp" uri="stomp://127.0.0.1:61613"/>\n        </transportConnectors>#' "$xml"
  /etc/init.d/activemq start
  for _ in $(seq 90); do
    if (exec 3<>/dev/tcp/127.0.0.1/61613) 2>/dev/null; then exit 0; fi
    sleep 1
  done
  echo "activemq: nothing listens on 127.0.0.1:61613" >&2
  exit 1;;
stop)
  /etc/init.d/activemq stop || true;;
esac

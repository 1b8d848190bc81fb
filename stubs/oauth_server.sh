#!/bin/bash
# Starts the sign-in server stand-in, once trusting its certificate and naming its host.
set -e
host=app.evvetix.example
crt=/usr/local/share/ca-certificates/$host.crt key=/etc/ssl/private/$host.key
if [ ! -f $crt ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=$host \
    -addext subjectAltName=DNS:$host -keyout $key -out $crt 2>/dev/null
  update-ca-certificates >/dev/null
  cert-sync /etc/ssl/certs/ca-certificates.crt >/dev/null
fi
grep -q "127.0.0.1 $host" /etc/hosts || echo "127.0.0.1 $host" >> /etc/hosts
nohup python3 "$(dirname "$0")/oauth_server.py" YOUR_CLIENT_SECRET $crt $key >/dev/null 2>&1 &

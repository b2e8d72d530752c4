#!/usr/bin/env bash
# Starts the school API stand-in, then the app in the phone stand-in pointed at it.
set -e
cd "$(dirname "$0")"
dotnet build stubs/portal -v q -nologo >/dev/null
dotnet build stubs/phone -v q -nologo >/dev/null
dotnet stubs/portal/bin/Debug/net10.0/Portal.dll --urls http://127.0.0.1:5080 &
portal=$!
trap 'kill $portal' EXIT
sleep 2
SCHOOL_API_URL=http://127.0.0.1:5080/api/ dotnet stubs/phone/bin/Debug/net10.0/Phone.dll "$@"

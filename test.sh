#!/bin/bash
# Builds everything and runs all tests.
set -e
cd "$(dirname "$0")"
dotnet test tests/SmartSms.Tests.csproj

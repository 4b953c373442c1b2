#!/bin/bash
# Builds everything: the native stand-ins (gcc) and the C# projects (game, engine stand-in, player, server, tests).
set -e
cd "$(dirname "$0")"
make -s -C stubs/native
dotnet build Game.slnx -nologo -v q -clp:ErrorsOnly

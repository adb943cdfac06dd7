#!/usr/bin/env bash
# The start: the game server stand-in and the game together on this machine; the server stops when the game ends.
# Usage: example/start.sh [seconds of game time, default 120]
# Settings: PERSISTENT_DATA_PATH (the game's data folder, default ./save), SERVER_STATE (the file where the server keeps its
# users, profiles and fights, default server.json in the data folder; players with their own data folders share one by taking
# turns), PORT (the server's port, default 8090), FB_GRAPH_FILE (the Facebook stand-in's graph, default facebook.json
# beside the server state), DEBUG_MODE (1: the game's debug mode, with the test battle's teams put in the data folder).
set -e
root=$(dirname "$0")/..
data=${PERSISTENT_DATA_PATH:-./save}
state=${SERVER_STATE:-$data/server.json}
port=${PORT:-8090}
dotnet build -v q -nologo "$root/stubs/GameServer/GameServer.csproj"
dotnet build -v q -nologo "$root/example/Example.csproj"
mkdir -p "$data" "$(dirname "$state")"
if [ "${DEBUG_MODE:-0}" = 1 ]; then cp "$root/example/EnemyTeam.angoria" "$root/example/PlayerTeam.angoria" "$data/"; fi
dotnet run --no-build --project "$root/stubs/GameServer" -- "$port" "$root/src/Config" "$state" &
server=$!
trap 'kill $server' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null; do sleep 0.2; done
PERSISTENT_DATA_PATH="$data" GAME_SERVER_URL="http://127.0.0.1:$port/" FB_GRAPH_FILE="${FB_GRAPH_FILE:-$(dirname "$state")/facebook.json}" \
	dotnet run --no-build --project "$root/example" -- "$@"

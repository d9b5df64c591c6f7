#!/bin/bash
# ./run.sh test  - install what is missing, build, run the tests
# ./run.sh start - install what is missing, build, start the game
set -e
case "$1" in
  test) proj=tests/RoboMiner.Tests ;;
  start) proj=src/RoboMiner/DesktopGL ;;
  *) echo "usage: $0 test|start"; exit 2 ;;
esac
cd "$(dirname "$0")"
export DOTNET_ROLL_FORWARD=Major DOTNET_NOLOGO=1 DOTNET_CLI_TELEMETRY_OPTOUT=1
debs="xvfb xauth libgl1-mesa-dri libsdl2-2.0-0 libopenal-dev libfreeimage-dev libassimp5 ffmpeg fonts-dejavu-core fontconfig"
missing=$(for p in $debs; do dpkg -s $p >/dev/null 2>&1 || echo $p; done)
if [ -n "$missing" ]; then
  sudo=; [ "$(id -u)" = 0 ] || sudo=sudo
  $sudo apt-get update
  DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y $missing
fi

dotnet restore $proj
# MGCB: install it where the content task looks, use Debian's libassimp, find ffmpeg as mgcb-ffmpeg
tools="${NUGET_PACKAGES:-$HOME/.nuget/packages}/monogame.content.builder.task/3.8.3/build/dotnet-tools"
[ -x "$tools/mgcb" ] || dotnet tool install dotnet-mgcb --version 3.8.3 --tool-path "$tools"
for lib in "$tools"/.store/dotnet-mgcb/3.8.3/dotnet-mgcb/3.8.3/tools/*/any/runtimes/linux-*/native/libassimp.so; do
  [ -L "$lib" ] || ln -sf "/usr/lib/$(uname -m)-linux-gnu/libassimp.so.5" "$lib"
done
for f in ffmpeg ffprobe; do [ -e "$tools/mgcb-$f" ] || ln -s "$(command -v $f)" "$tools/mgcb-$f"; done
export PATH="$tools:$PATH"

dotnet build --no-restore $proj
case "$1" in
  test)
    export ALSOFT_DRIVERS=null
    exec xvfb-run -a -s "-screen 0 1280x720x24" dotnet test --no-build $proj ;;
  start)
    [ -e /dev/snd ] || export ALSOFT_DRIVERS=null
    run="dotnet run --no-build --project $proj"
    if [ -n "$DISPLAY" ]; then exec $run; else exec xvfb-run -a -s "-screen 0 800x480x24" $run; fi ;;
esac

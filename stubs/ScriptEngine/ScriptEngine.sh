#!/bin/sh
# Stand-in for the device's script engine, the host program that GSlide starts for each action as
# actions/ScriptEngines/<scriptEngine> "<script path>". It runs the script it is given as a shell script
# (with the rest of its arguments), taking the path in the Windows form that GSlide passes (\ separators).
script=$(printf '%s' "$1" | tr '\\' '/')
shift
exec sh "$script" "$@"

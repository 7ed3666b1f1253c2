#!/bin/sh
# Stand-in for TyCmd (TyTools' tycmd.exe), the host program the Teensy firmware updater
# (TyCmdTeensyUpdater: "upload -B @port file") and the board reset (TyCmdBoardReset:
# "reset -B @port") start; the library finds it through the setting
# IoDeviceLibrary.DataManager.SettingTyCmdPath. It touches no board: "upload" checks that the
# firmware file is there and not empty, and both commands append their arguments (and, for
# "upload", the firmware file's content) to the file named by TYCMD_STANDIN_LOG when that is set.
# Exit code 0 on success, 1 with a message on stderr otherwise, as the callers read it.
command="$1"
log="${TYCMD_STANDIN_LOG:-/dev/null}"
case "$command" in
  upload)
    file="$4"
    if [ ! -s "$file" ]; then
      echo "tycmd: firmware file '$file' missing or empty" >&2
      exit 1
    fi
    echo "$*" >> "$log"
    cat "$file" >> "$log"
    echo >> "$log"
    ;;
  reset)
    echo "$*" >> "$log"
    ;;
  *)
    echo "tycmd: unknown command '$command'" >&2
    exit 1
    ;;
esac
exit 0

#!/bin/sh
# Makes the update package the update stand-in serves (stubs/UpdateStandIn.cs): a zip holding, at its root,
# GarveNex.exe, DraroTra.dll, PriroLio.dll (from BIN_DIR, default <repo root>/bin) and ApplicationVersionNumber.txt
# containing VERSION — what the updater 001 checks. Usage: stubs/make-package.sh VERSION [OUTDIR]
# OUTDIR defaults to stubs/bin/data/update (the stand-in's default; it also reads STANDIN_PACKAGE_DIR).
set -eu
[ $# -ge 1 ] && [ -n "$1" ] || { echo "usage: $0 VERSION [OUTDIR]" >&2; exit 2; }
VERSION=$1
ROOT=$(cd "$(dirname "$0")/.." && pwd)
BIN_DIR=${BIN_DIR:-$ROOT/bin}
OUTDIR=${2:-$ROOT/stubs/bin/data/update}

for f in GarveNex.exe DraroTra.dll PriroLio.dll; do
  [ -s "$BIN_DIR/$f" ] || { echo "missing or empty: $BIN_DIR/$f" >&2; exit 1; }
done
mkdir -p "$OUTDIR"
OUTDIR=$(cd "$OUTDIR" && pwd)

# Written to a temporary name, then moved, so the stand-in never serves half a zip.
python3 - "$BIN_DIR" "$VERSION" "$OUTDIR/package.zip.tmp" <<'PY'
import sys, os, zipfile
bin_dir, version, out = sys.argv[1:]
with zipfile.ZipFile(out, "w", zipfile.ZIP_DEFLATED) as z:
    for name in ("GarveNex.exe", "DraroTra.dll", "PriroLio.dll"):
        z.write(os.path.join(bin_dir, name), name)   # at the zip root, as the updater extracts into its own folder
    z.writestr("ApplicationVersionNumber.txt", version)  # UTF-8, no BOM, no newline
PY
mv -f "$OUTDIR/package.zip.tmp" "$OUTDIR/package.zip"
echo "$OUTDIR/package.zip (version $VERSION)"

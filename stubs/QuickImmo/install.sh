#!/usr/bin/env bash
# Stand-in for the property-management program's installer step: registers this folder's build
# (stubs/QuickImmo/bin) as the installation of the given version, as the value hkey5 under
# HKEY_CURRENT_USER\Software\<key of that version>, in Mono's registry of the current user.
# Usage: stubs/QuickImmo/install.sh [2018|2017|2016|2015|2014|2013|2012]   (2017 on: the newer layout)
set -euo pipefail
declare -A keys=([2018]=7563E5A2-7374-4D57-A27D-580178DEFD13 [2017]=749c7a2d-f50e-4b5e-b17c-04fa924673fd
  [2016]=302705b2-73d2-4fa3-906a-9d7081e948a6 [2015]=7567378E-7084-4EDA-B393-8E0E361F894F
  [2014]=eebc3e9b-8168-4e9d-977b-ed59c8f7f13c [2013]=90937f24-5374-424d-8a38-d35666cfc18b
  [2012]=88dfd143-9afb-4aad-b0a7-8fa2886ccd57)
version=${1:-2018}
folder="$(cd "$(dirname "$0")" && pwd)/bin"
software="$HOME/.mono/registry/CurrentUser/software"
# The newest registered version wins, so the others are removed first.
for key in "${keys[@]}"; do rm -rf "$software/${key,,}"; done
mkdir -p "$software/${keys[$version],,}"
printf '<values>\n<value name="hkey5"\ntype="string">%s</value>\n</values>\n' "$folder" > "$software/${keys[$version],,}/values.xml"
echo "registered $folder as version $version"

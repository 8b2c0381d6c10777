#!/usr/bin/env bash
# 実行とテストに必要なものをDebianから入れ、ビルドし、PlaywrightのブラウザフォルダへDebianのchromiumをリンクします
set -euo pipefail
cd "$(dirname "$0")/.."

packages="mono-complete libgdiplus xvfb xauth chromium fonts-ipafont-gothic"
if ! dpkg -s $packages >/dev/null 2>&1; then
    export DEBIAN_FRONTEND=noninteractive
    apt-get update
    apt-get install -y --no-install-recommends $packages
fi

# GPUの無いXvfbでは、DebianのchromiumがGPUラスタライズを試みて、表示したウィンドウのスクリーンショットに失敗することがあります
echo 'export CHROMIUM_FLAGS="$CHROMIUM_FLAGS --disable-gpu"' > /etc/chromium.d/no-gpu

dotnet build src/WebTesterPlaywright.csproj

# Playwright自身のブラウザはダウンロードできないため、ビルドされた browsers.json のリビジョンの場所へ chromium を置きます
browsers_json=src/bin/Debug/net48/.playwright/package/browsers.json
rev=$(python3 -c 'import json,sys; print(next(b["revision"] for b in json.load(open(sys.argv[1]))["browsers"] if b["name"] == "chromium"))' "$browsers_json")
case "$(uname -m)" in
    x86_64) full=chrome-linux64; shell=chrome-headless-shell-linux64 ;;
    aarch64|arm64) full=chrome-linux-arm64; shell=chrome-headless-shell-linux-arm64 ;;
    *) echo "未対応のアーキテクチャです: $(uname -m)" >&2; exit 1 ;;
esac
root="${PLAYWRIGHT_BROWSERS_PATH:-${XDG_CACHE_HOME:-$HOME/.cache}/ms-playwright}"
mkdir -p "$root/chromium-$rev/$full" "$root/chromium_headless_shell-$rev/$shell"
ln -sf /usr/bin/chromium "$root/chromium-$rev/$full/chrome"
ln -sf /usr/bin/chromium "$root/chromium_headless_shell-$rev/$shell/chrome-headless-shell"
echo "chromium を $root へリンクしました(リビジョン $rev)"

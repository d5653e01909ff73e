#!/usr/bin/env bash
# 打印机的替身（stand-in）：打印机是设备，这里用 Debian 的 CUPS 和 CUPS-PDF 建一个默认打印队列 PDF，
# 打印出的单据成为打印用户 ~/PDF 下的 PDF 文件。须以 root 运行。
set -e
if ! command -v cupsd >/dev/null || [ ! -e /usr/lib/cups/backend/cups-pdf ]; then
    apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y cups printer-driver-cups-pdf
fi
pgrep -x cupsd >/dev/null || cupsd
until lpstat -r | grep -q "scheduler is running"; do sleep 1; done
lpadmin -p PDF -E -v cups-pdf:/ -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -d PDF

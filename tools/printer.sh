#!/bin/sh
# Gives Mono a printer, which its print preview needs to lay out pages: starts the CUPS scheduler
# (Debian's cups) when it is not running and adds a PDF printer (printer-driver-cups-pdf) as the
# default. Run as root (cupsd and lpadmin need it). Usage: tools/printer.sh
set -e
if ! lpstat -r | grep -q "is running"; then
  cupsd
  i=0
  until lpstat -r | grep -q "is running"; do
    i=$((i+1)); [ $i -gt 30 ] && { echo "cupsd did not start"; exit 1; }
    sleep 1
  done
fi
lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -E -v cups-pdf:/ -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd
lpadmin -p PDF -o PageSize=Letter
lpadmin -d PDF
echo "printer PDF is the default"

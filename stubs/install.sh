#!/usr/bin/env bash
# Stands in for the product's Windows installer: lays the built programs out in one install
# folder, writes the registry values that installer wrote (Mono's registry: /etc/mono/registry
# for root) and registers and starts each service through its ProjectInstaller with installutil
# (the stand-in in stubs/installutil: Mono's own runs no service installer).
#
# Build first (dotnet build Backend.sln), then:
#   stubs/install.sh [install folder]      install (folder: $MIVOVAN_DIR, else /opt/MivoVan)
#   stubs/install.sh -u [install folder]   stop the services and unregister them
# A second install first unregisters the services, as an upgrade of the product did.
#
# Settings, from the environment:
#   CONFIGURATION           the build to install (Debug)
#   UPDATE_PORT             port of the update server on 127.0.0.1 (8000): updateUrl
#   LICENSE_CENTER_ADDRESS  the licence center (net.tcp://127.0.0.1:8734/LicenseCenter)
#   SA_PASSWORD             password of the database user sa (the SQL Server stand-in's:
#                           $MSSQL_SA_PASSWORD, else <sa-password>): connectionString
set -e
REPO="$(cd "$(dirname "$0")/.." && pwd)"
UNINSTALL=
if [ "$1" = "-u" ]; then
    UNINSTALL=1
    shift
fi
export INSTALL_DIR="$(realpath -m "${1:-${MIVOVAN_DIR:-/opt/MivoVan}}")"
CONFIGURATION="${CONFIGURATION:-Debug}"
export UPDATE_URL="http://127.0.0.1:${UPDATE_PORT:-8000}/"
export LICENSE_CENTER_ADDRESS="${LICENSE_CENTER_ADDRESS:-net.tcp://127.0.0.1:8734/LicenseCenter}"
export CONNECTION_STRING="Data Source=127.0.0.1\\SQLEXPRESS;Initial Catalog=mneodb;User ID=sa;Password=${SA_PASSWORD:-${MSSQL_SA_PASSWORD:-<sa-password>}}"

# The parts whose programs are installed, and the service programs among them, in install order.
PARTS="MivoVan-Servermanager MivoVanLicenseService ZendeRex MivoVanUpdateService"
SERVICES="MivoVanLicenseService.exe MivoVanUpdateService.exe"
INSTALLUTIL="$REPO/stubs/installutil/bin/$CONFIGURATION/net48/installutil.exe"

if [ ! -f "$INSTALLUTIL" ]; then
    echo "$INSTALLUTIL is missing: build first (dotnet build Backend.sln)." >&2
    exit 1
fi

uninstall_services() {
    for program in $(echo $SERVICES | tr ' ' '\n' | tac); do
        if [ -f "$INSTALL_DIR/$program" ]; then
            mono "$INSTALLUTIL" /u "$INSTALL_DIR/$program"
        fi
    done
}

uninstall_services
if [ -n "$UNINSTALL" ]; then
    exit 0
fi

mkdir -p "$INSTALL_DIR"
for part in $PARTS; do
    if [ -d "$REPO/$part/bin/$CONFIGURATION/net48" ]; then
        cp -r "$REPO/$part/bin/$CONFIGURATION/net48/." "$INSTALL_DIR/"
    fi
done
# MsSqlBackup (net10.0), in the folder of its own where the server manager's backup plan runs it.
if [ -d "$REPO/MsSqlBackup/bin/$CONFIGURATION/net10.0" ]; then
    mkdir -p "$INSTALL_DIR/MsSqlBackup" && cp -r "$REPO/MsSqlBackup/bin/$CONFIGURATION/net10.0/." "$INSTALL_DIR/MsSqlBackup/"
fi

# The registry path is the one the programs choose: Wow6432Node on a 64-bit system. csharp
# prints any error but always exits 0, so any output is a failure.
output="$(csharp -e '
var software = Environment.Is64BitOperatingSystem ? @"Software\Wow6432Node\" : @"Software\";
var licenseService = System.IO.Path.Combine(Environment.GetEnvironmentVariable("INSTALL_DIR"), "MivoVanLicenseService.exe");
var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(software + "MivoVanLicenseService");
key.SetValue("Path", Environment.GetEnvironmentVariable("INSTALL_DIR"));
key.SetValue("ServerVersion", System.Reflection.AssemblyName.GetAssemblyName(licenseService).Version.ToString());
key.SetValue("updateUrl", Environment.GetEnvironmentVariable("UPDATE_URL"));
key.SetValue("licenseCenterAddress", Environment.GetEnvironmentVariable("LICENSE_CENTER_ADDRESS"));
key.SetValue("connectionString", Environment.GetEnvironmentVariable("CONNECTION_STRING"));
key.Close();
key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(software + "MivoVanUpdateService");
key.SetValue("FileShareName", "MivoVanClient");
key.Close();
')"
if [ -n "$output" ]; then
    echo "$output" >&2
    exit 1
fi

for program in $SERVICES; do
    if [ -f "$INSTALL_DIR/$program" ]; then
        mono "$INSTALLUTIL" "$INSTALL_DIR/$program"
    fi
done

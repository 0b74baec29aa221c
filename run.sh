#!/usr/bin/env bash
# Starts the application on http://127.0.0.1:8080/ (./run.sh), or starts it and runs the tests (./run.sh test).
set -euo pipefail
ROOT=$(cd "$(dirname "$0")" && pwd)
RUN="$ROOT/.run"
SITE="$RUN/site"
DB_DATA="$RUN/mysql"
DB_SOCKET="$DB_DATA/sock"
export MONO_IOMAP=all DOTNET_CLI_TELEMETRY_OPTOUT=1 DOTNET_NOLOGO=1

# Debian packages: Mono, its FastCGI server, nginx and MariaDB
if ! command -v mono >/dev/null || ! command -v fastcgi-mono-server4 >/dev/null || ! command -v nginx >/dev/null || ! command -v mariadbd >/dev/null; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete mono-fastcgi-server4 nginx-light mariadb-server
fi
mkdir -p "$RUN"

# MariaDB on 127.0.0.1:3306, with the application's database and user
if ! mariadb-admin --socket="$DB_SOCKET" -uroot ping >/dev/null 2>&1; then
    if [ ! -d "$DB_DATA/mysql" ]; then
        mariadb-install-db --user=root --datadir="$DB_DATA" >"$RUN/mariadb-install.log" 2>&1
    fi
    nohup mariadbd --user=root --datadir="$DB_DATA" --bind-address=127.0.0.1 --port=3306 --socket="$DB_SOCKET" >"$RUN/mariadb.log" 2>&1 &
    for _ in $(seq 60); do mariadb-admin --socket="$DB_SOCKET" -uroot ping >/dev/null 2>&1 && break; sleep 1; done
fi
if ! mariadb --socket="$DB_SOCKET" -uroot -e "USE time_attendance" >/dev/null 2>&1; then
    mariadb --socket="$DB_SOCKET" -uroot <"$ROOT/db/schema.sql"
fi

# Build into the site's bin folder
mkdir -p "$SITE/bin"
dotnet build "$ROOT/web/TimeAttendance.csproj" -c Release -o "$SITE/bin" -nologo -v quiet
dotnet build "$ROOT/web/App_GlobalResources/App_GlobalResources.csproj" -c Release -o "$SITE/bin" -nologo -v quiet

# The site: pages (their code-behind is built above), settings (web.config is kept once written: the
# configuration page rewrites it), the sign-in stand-in, the folders the pages use, and the services' configuration files
(cd "$ROOT/web/site" && find . -type f ! -name web.config ! -name '*.cs' -exec cp --parents {} "$SITE/" \;)
[ -f "$SITE/web.config" ] || cp "$ROOT/web/site/web.config" "$SITE/web.config"
cp "$ROOT/stubs/WindowsSignIn.aspx" "$SITE/"
mkdir -p "$SITE/LicenseFile" "$SITE/Masters" "$SITE/LoginImage"
for pair in CollectRawData:CollectRawDataService DataProcess:DataProcessService EmailScheduler:ReportSchedular; do
    folder=${pair%%:*} service=${pair#*:}
    mkdir -p "$RUN/services/$service" "$SITE/Timecheck${folder}Setup"
    [ -f "$RUN/services/$service/$service.config" ] || cp "$ROOT/stubs/$service.config" "$RUN/services/$service/"
    printf '%s\\%s.config' "$RUN/services/$service" "$service" >"$SITE/Timecheck${folder}Setup/path.txt"
done

# fastcgi-mono-server4 and nginx, both on loopback; a second run restarts the ones it started
for name in fastcgi nginx; do
    if [ -f "$RUN/$name.pid" ]; then kill "$(cat "$RUN/$name.pid")" 2>/dev/null || true; rm -f "$RUN/$name.pid"; fi
done
sleep 1
mkdir -p "$RUN/nginx"
cat >"$RUN/nginx.conf" <<CONF
pid $RUN/nginx.pid;
error_log $RUN/nginx/error.log;
events {}
http {
    access_log $RUN/nginx/access.log;
    client_body_temp_path $RUN/nginx/body;
    fastcgi_temp_path $RUN/nginx/fastcgi;
    proxy_temp_path $RUN/nginx/proxy;
    uwsgi_temp_path $RUN/nginx/uwsgi;
    scgi_temp_path $RUN/nginx/scgi;
    server {
        listen 127.0.0.1:8080;
        location / {
            root $SITE;
            index GetWindows_Login.aspx;
            fastcgi_index GetWindows_Login.aspx;
            fastcgi_pass 127.0.0.1:9000;
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
        }
    }
}
CONF
setsid nohup fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:9000 >"$RUN/fastcgi.log" 2>&1 &
echo $! >"$RUN/fastcgi.pid"
nginx -c "$RUN/nginx.conf"
for _ in $(seq 120); do curl -sf -o /dev/null http://127.0.0.1:8080/TA_UI_Database_Configuration.aspx && break; sleep 1; done

cat <<TXT
The application runs at http://127.0.0.1:8080/
  Database configuration: http://127.0.0.1:8080/TA_UI_Database_Configuration.aspx
    Server Name 127.0.0.1, Database Name time_attendance, User Name ta_app, Password ta_app_pw
    Super Admin: admin / admin@123
  Windows sign-in:         http://127.0.0.1:8080/GetWindows_Login.aspx
  Sign-in stand-in:        http://127.0.0.1:8080/WindowsSignIn.aspx?user=admin
  Landing:                 http://127.0.0.1:8080/Landing.aspx
  Help:                    http://127.0.0.1:8080/Help/Help.aspx
TXT

if [ "${1:-}" = "test" ]; then
    TA_SITE="$SITE" dotnet test "$ROOT/tests/TimeAttendance.Tests.csproj" -nologo
fi

#!/usr/bin/env bash
# Builds DM2Install and runs it as a user does, against the SQL Server stand-in.
cd "$(dirname "$0")/.." && dotnet build -nologo -v q || exit 1
t=$(mktemp -d) port=$((20000 + RANDOM % 20000))
export TMPDIR=$t MONO_REGISTRY_PATH=$t/reg
python3 stubs/tds_server.py $port $t/dm2.db src/DM2WebDB/dmSetting.sql &
trap "kill $!" EXIT
reg() {
    d=$t/reg/LocalMachine/software/welmelix/inst7/$1
    mkdir -p $d
    echo "<values><value name=\"$2\" type=\"string\">$3</value></values>" > $d/values.xml
}
reg base dGALAXYHOME /opt/welmelix
reg database sDM2ConnectionString "Data Source=127.0.0.1,$port;User ID=sa;Password=x"
run() { mono bin/Debug/net48/DM2Install.exe "$@" > $t/out; code=$?; }
rows() { python3 -c "import sqlite3; print(*['%s=%s' % r for r in sorted(sqlite3.connect('$t/dm2.db').execute('SELECT * FROM dmSetting'))])"; }
log=$t/inst7/DM2Install.log passed=0 failed=0
check() { if eval "$2"; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }
sleep 1

echo '<install><INSTANCE_NAME>inst7</INSTANCE_NAME><a><port>80</port><host>x</host></a><host>y</host><empty/></install>' > $t/a.xml
run $t/a.xml
check "leaf values saved, the last of a repeated one" '[ $code = 0 ] && [ "$(rows)" = "INSTANCE_NAME=inst7 host=y port=80" ]'
sed -i 's/80/81/' $t/a.xml
run $t/a.xml
check "second run updates rows" '[ $code = 0 ] && [ "$(rows)" = "INSTANCE_NAME=inst7 host=y port=81" ]'
check "log names instance and base path" 'grep -q "instance to \[inst7\]" $log && grep -q "Base Path : \[/opt/welmelix" $log'

run
check "no argument" '[ $code = 1 ] && grep -q "Missing installation xml file" $t/out'
echo '<install><a>' > $t/bad.xml
run $t/bad.xml
check "file that does not parse" '[ $code = 1 ] && grep -q "Fail to parse the xml file" $t/out'
python3 -c "import sqlite3; sqlite3.connect('$t/dm2.db').execute('DROP TABLE dmSetting')"
run $t/a.xml
check "database failure" '[ $code = 1 ] && grep -q "Failed connecting / saving" $log && grep -q "no such table" $log'

echo "$passed passed, $failed failed"
[ $failed = 0 ]

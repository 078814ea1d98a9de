# Stands in for SQL Server: a TDS listener that runs each statement it is sent on a SQLite file.
# Usage: python3 stubs/tds_server.py PORT DBFILE SCHEMA (SCHEMA runs when DBFILE is new).
import os, socket, sqlite3, struct, sys

port, dbfile, schema = int(sys.argv[1]), sys.argv[2], sys.argv[3]
new = not os.path.exists(dbfile)
db = sqlite3.connect(dbfile, isolation_level=None)
if new:
    db.executescript(open(schema).read())


def text(s, fmt):
    b = s.encode('utf-16le')
    return struct.pack(fmt, len(b) // 2) + b


def token(kind, body):
    return struct.pack('<BH', kind, len(body)) + body


def done(status, count=0):
    return b'\xfd' + struct.pack('<HHQ', status, 0, count)


def answer(kind, data):
    if kind == 0x12:  # PRELOGIN: version 11, encryption not supported
        return struct.pack('>BHHBHHB', 0, 11, 6, 1, 17, 1, 255) + bytes([11, 0, 0, 0, 0, 0, 2])
    if kind == 0x10:  # LOGIN7: any login; collation, LOGINACK for TDS 7.4
        return (token(0xE3, bytes([7, 5, 9, 4, 0xD0, 0, 0x34, 0]))
                + token(0xAD, bytes([1, 0x74, 0, 0, 4]) + text('tds_server', '<B') + bytes(4)) + done(0))
    # RPC sp_executesql: the statement, its declarations, then the named nvarchar values
    pos = struct.unpack_from('<I', data)[0] + 6
    params = []
    while pos < len(data):
        n = data[pos]
        name = data[pos + 1:pos + 1 + 2 * n].decode('utf-16le')
        pos += 2 * n + 10
        size = struct.unpack_from('<H', data, pos)[0]
        params.append((name[1:], data[pos + 2:pos + 2 + size].decode('utf-16le')))
        pos += 2 + size
    try:
        return done(0x10, db.execute(params[0][1], dict(params[2:])).rowcount)
    except sqlite3.Error as e:
        error = struct.pack('<IBB', 50000, 1, 16) + text(str(e), '<H') + text('', '<B') * 2 + bytes(4)
        return token(0xAA, error) + done(2)


server = socket.create_server(('127.0.0.1', port))
while True:
    conn = server.accept()[0]
    with conn:
        stream = conn.makefile('rb')
        data = b''
        while len(head := stream.read(8)) == 8:
            kind, status, size = struct.unpack('>BBH', head[:4])
            data += stream.read(size - 8)
            if status & 1:
                body = answer(kind, data)
                conn.sendall(struct.pack('>BBHHBB', 4, 1, len(body) + 8, 0, 1, 0) + body)
                data = b''

#!/usr/bin/env python3
"""STAND-IN for SQL Server, which these machines lack.

It speaks the part of TDS 7.4 that System.Data.SqlClient uses here: prelogin (answered with
encryption not supported), login, SQL batches, RPC sp_executesql with typed parameters, result
sets with column types, and errors. The statements run on SQLite, in the file given with --db,
after the few T-SQL forms of the given SQL are mapped (CONVERT(date, x), CONVERT(time, x)).
The schema files given with --schema are run once when the database is new.

    python3 tds_server.py --port 14330 --db /tmp/welsavio.sqlite --schema <table.sql>
"""
import argparse, datetime, re, socketserver, sqlite3, struct, threading

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # Latin1_General, CI_AS
PACKET = 4096
EPOCH_1900 = datetime.datetime(1900, 1, 1)
DATE_0001 = datetime.date(1, 1, 1)


def b_varchar(text):
    data = text.encode('utf-16-le')
    return bytes([len(text)]) + data


def us_varchar(text):
    return struct.pack('<H', len(text)) + text.encode('utf-16-le')


class Reader:
    def __init__(self, data):
        self.data, self.pos = data, 0

    def take(self, n):
        chunk = self.data[self.pos:self.pos + n]
        self.pos += n
        return chunk

    def u8(self): return self.take(1)[0]
    def u16(self): return struct.unpack('<H', self.take(2))[0]
    def u32(self): return struct.unpack('<I', self.take(4))[0]
    def u64(self): return struct.unpack('<Q', self.take(8))[0]
    def text(self, chars): return self.take(chars * 2).decode('utf-16-le')


# ---- parameters sent by the client (TYPE_INFO and value) ----

def read_plp(r):
    total = r.u64()
    if total == 0xFFFFFFFFFFFFFFFF:
        return None
    data = b''
    while True:
        size = r.u32()
        if size == 0:
            return data
        data += r.take(size)


def read_param_value(r):
    t = r.u8()
    if t in (0x26, 0x68, 0x6D, 0x6E, 0x6F, 0x24):           # INTN BITN FLTN MONEYN DATETIMN GUID
        r.u8()
        n = r.u8()
        raw = r.take(n)
        if n == 0:
            return None
        if t == 0x26: return int.from_bytes(raw, 'little', signed=True)
        if t == 0x68: return raw[0]
        if t == 0x6D: return struct.unpack('<d' if n == 8 else '<f', raw)[0]
        if t == 0x6E:
            v = (struct.unpack('<i', raw)[0] if n == 4 else (struct.unpack('<i', raw[:4])[0] << 32) + struct.unpack('<I', raw[4:])[0])
            return v / 10000.0
        if t == 0x6F:
            days, ticks = struct.unpack('<iI', raw) if n == 8 else (struct.unpack('<H', raw[:2])[0], struct.unpack('<H', raw[2:])[0] * 18000)
            return EPOCH_1900 + datetime.timedelta(days=days, milliseconds=round(ticks * 10 / 3))
        return raw.hex()
    if t in (0x6A, 0x6C):                                      # DECIMALN NUMERICN
        r.u8(); r.u8(); scale = r.u8()
        n = r.u8()
        if n == 0:
            return None
        raw = r.take(n)
        value = int.from_bytes(raw[1:], 'little') / (10 ** scale)
        return value if raw[0] == 1 else -value
    if t in (0x28, 0x29, 0x2A, 0x2B):                          # DATE TIME DATETIME2 DATETIMEOFFSET
        scale = 0 if t == 0x28 else r.u8()
        n = r.u8()
        if n == 0:
            return None
        raw = r.take(n)
        if t == 0x28:
            return DATE_0001 + datetime.timedelta(days=int.from_bytes(raw, 'little'))
        tlen = {0: 3, 1: 3, 2: 3, 3: 4, 4: 4}.get(scale, 5)
        units = int.from_bytes(raw[:tlen], 'little')
        time = datetime.timedelta(microseconds=units * 10 ** (6 - scale) if scale <= 6 else units // 10 ** (scale - 6))
        if t == 0x29:
            return (datetime.datetime.min + time).time()
        day = DATE_0001 + datetime.timedelta(days=int.from_bytes(raw[tlen:tlen + 3], 'little'))
        return datetime.datetime.combine(day, datetime.time()) + time
    if t in (0xE7, 0xA7, 0xEF, 0xAF, 0xA5, 0xAD):              # (N)VARCHAR (N)CHAR VARBINARY BINARY
        maxlen = r.u16()
        if t in (0xE7, 0xA7, 0xEF, 0xAF):
            r.take(5)
        if maxlen == 0xFFFF:
            raw = read_plp(r)
        else:
            n = r.u16()
            raw = None if n == 0xFFFF else r.take(n)
        if raw is None or t in (0xA5, 0xAD):
            return raw
        return raw.decode('utf-16-le' if t in (0xE7, 0xEF) else 'latin-1')
    raise ValueError('tipo di parametro TDS non gestito: 0x%02X' % t)


def read_rpc(data):
    r = Reader(data)
    r.take(r.u32() - 4)                                         # ALL_HEADERS
    name_len = r.u16()
    proc = r.u16() if name_len == 0xFFFF else r.text(name_len)
    r.u16()                                                     # option flags
    params = []
    while r.pos < len(r.data) and r.data[r.pos] not in (0x80, 0xFF):
        name = r.text(r.u8())
        r.u8()                                                  # status flags
        params.append((name, read_param_value(r)))
    if proc not in (10, 'sp_executesql'):
        raise ValueError('procedura non gestita: %s' % proc)
    sql = params[0][1]
    values = {name.lstrip('@'): value for name, value in params[2:]}
    return sql, values


# ---- SQL on SQLite ----

def to_sqlite(value):
    if isinstance(value, datetime.datetime):
        return value.strftime('%Y-%m-%d %H:%M:%S.%f')[:23]
    if isinstance(value, (datetime.date, datetime.time)):
        return value.isoformat()
    return value


def translate(sql):
    sql = re.sub(r'CONVERT\(\s*date\s*,', 'date(', sql, flags=re.I)
    return re.sub(r'CONVERT\(\s*time\s*,', 'time(', sql, flags=re.I)


def column_types(db, sql, names, rows):
    declared = {}
    for table in re.findall(r'\bFROM\s+\[?(\w+)', sql, re.I):
        for col in db.execute('PRAGMA table_info(%s)' % table):
            declared[col[1].lower()] = col[2].upper()
    for kind, alias in re.findall(r'CONVERT\(\s*(date|time)\s*,[^)]*\)\s+as\s+(\w+)', sql, re.I):
        declared[alias.lower()] = kind.upper()
    for source, alias in re.findall(r'(?<![\w)])(\w+)\s+as\s+(\w+)', sql, re.I):
        if source.lower() in declared and alias.lower() not in declared:
            declared[alias.lower()] = declared[source.lower()]
    types = []
    for i, name in enumerate(names):
        kind = declared.get(name.lower())
        if kind is None:
            sample = next((row[i] for row in rows if row[i] is not None), None)
            kind = 'BIGINT' if isinstance(sample, int) else 'FLOAT' if isinstance(sample, float) else 'VARBINARY' if isinstance(sample, bytes) else 'NVARCHAR'
        types.append(kind.split('(')[0])
    return types


def parse_datetime(text):
    return datetime.datetime.fromisoformat(text.replace('T', ' ')[:26].ljust(10))


def encode_column(kind, name):
    if kind in ('INT', 'INTEGER', 'SMALLINT', 'TINYINT', 'BIT'):
        info = bytes([0x26, 4])
    elif kind == 'BIGINT':
        info = bytes([0x26, 8])
    elif kind in ('FLOAT', 'REAL', 'DOUBLE', 'DECIMAL', 'NUMERIC', 'MONEY'):
        info = bytes([0x6D, 8])
    elif kind in ('DATETIME', 'DATETIME2', 'SMALLDATETIME'):
        info = bytes([0x6F, 8])
    elif kind == 'DATE':
        info = bytes([0x28])
    elif kind == 'TIME':
        info = bytes([0x29, 7])
    elif kind == 'VARBINARY':
        info = bytes([0xA5]) + struct.pack('<H', 8000)
    else:
        info = bytes([0xE7]) + struct.pack('<H', 8000) + COLLATION
    return struct.pack('<IH', 0, 0x0001) + info + b_varchar(name)


def encode_value(kind, value):
    if kind in ('INT', 'INTEGER', 'SMALLINT', 'TINYINT', 'BIT', 'BIGINT'):
        size = 8 if kind == 'BIGINT' else 4
        return b'\x00' if value is None else bytes([size]) + int(value).to_bytes(size, 'little', signed=True)
    if kind in ('FLOAT', 'REAL', 'DOUBLE', 'DECIMAL', 'NUMERIC', 'MONEY'):
        return b'\x00' if value is None else b'\x08' + struct.pack('<d', float(value))
    if kind in ('DATETIME', 'DATETIME2', 'SMALLDATETIME'):
        if value is None:
            return b'\x00'
        delta = parse_datetime(value) - EPOCH_1900
        ticks = round((delta.seconds + delta.microseconds / 1e6) * 300)
        return b'\x08' + struct.pack('<iI', delta.days, ticks)
    if kind == 'DATE':
        if value is None:
            return b'\x00'
        return b'\x03' + (parse_datetime(value).date() - DATE_0001).days.to_bytes(3, 'little')
    if kind == 'TIME':
        if value is None:
            return b'\x00'
        h, m, s = value.split(':')
        units = round((int(h) * 3600 + int(m) * 60 + float(s)) * 10 ** 7)
        return b'\x05' + units.to_bytes(5, 'little')
    if value is None:
        return b'\xff\xff'
    data = value if isinstance(value, bytes) else str(value).encode('utf-16-le')
    return struct.pack('<H', len(data)) + data


def done(token, status, count=0, command=0xC1):
    """DONE, DONEPROC or DONEINPROC; the client counts affected rows only when command is not SELECT (0xC1)."""
    return bytes([token]) + struct.pack('<HHQ', status, command, count)


def closing(rpc, status, count=0, command=0xC1):
    """The end of a reply: DONE for a batch; DONEINPROC, RETURNSTATUS 0 and DONEPROC for an RPC."""
    if not rpc:
        return done(0xFD, status, count, command)
    return done(0xFF, status, count, command) + b'\x79' + struct.pack('<i', 0) + done(0xFE, status & 0x02)


def error_token(message):
    body = struct.pack('<iBB', 50000, 1, 16) + us_varchar(message) + b_varchar('tds-stand-in') + b_varchar('') + struct.pack('<i', 1)
    return b'\xAA' + struct.pack('<H', len(body)) + body


class Handler(socketserver.BaseRequestHandler):
    def recv_exact(self, n):
        data = b''
        while len(data) < n:
            chunk = self.request.recv(n - len(data))
            if not chunk:
                raise ConnectionError
            data += chunk
        return data

    def recv_message(self):
        payload, kind = b'', None
        while True:
            header = self.recv_exact(8)
            kind, status, length = header[0], header[1], struct.unpack('>H', header[2:4])[0]
            payload += self.recv_exact(length - 8)
            if status & 0x01:
                return kind, payload

    def send_message(self, payload, kind=0x04):
        chunks = [payload[i:i + PACKET - 8] for i in range(0, len(payload), PACKET - 8)] or [b'']
        for i, chunk in enumerate(chunks):
            last = i == len(chunks) - 1
            self.request.sendall(struct.pack('>BBHHBB', kind, 1 if last else 0, len(chunk) + 8, 0, (i + 1) % 256, 0) + chunk)

    def handle(self):
        try:
            while True:
                kind, payload = self.recv_message()
                if kind == 0x12:
                    self.send_message(self.prelogin())
                elif kind == 0x10:
                    self.send_message(self.login())
                elif kind == 0x01:
                    r = Reader(payload)
                    r.take(r.u32() - 4)
                    sql = r.data[r.pos:].decode('utf-16-le')
                    self.send_message(self.execute(sql, {}, rpc=False))
                elif kind == 0x03:
                    try:
                        sql, values = read_rpc(payload)
                    except Exception as e:
                        self.send_message(error_token(str(e)) + done(0xFE, 0x02))
                        continue
                    self.send_message(self.execute(sql, values, rpc=True))
                elif kind == 0x06:
                    self.send_message(done(0xFD, 0x20))
                else:
                    self.send_message(error_token('tipo di pacchetto non gestito: %d' % kind) + done(0xFD, 0x02))
        except (ConnectionError, OSError):
            pass

    @staticmethod
    def prelogin():
        options = [(0x00, bytes([11, 0, 0x0C, 0x38, 0, 0])), (0x01, b'\x02'), (0x02, b'\x00'), (0x03, b''), (0x04, b'\x00')]
        offset = len(options) * 5 + 1
        head, body = b'', b''
        for token, data in options:
            head += struct.pack('>BHH', token, offset + len(body), len(data))
            body += data
        return head + b'\xff' + body

    @staticmethod
    def login():
        def envchange(kind, new, old):
            body = bytes([kind]) + new + old
            return b'\xE3' + struct.pack('<H', len(body)) + body
        ack = b'\x01' + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar('TDS stand-in') + bytes([11, 0, 0, 0])
        return (envchange(1, b_varchar('Welsavio'), b_varchar('master'))
                + envchange(7, bytes([5]) + COLLATION, b'\x00')
                + b'\xAD' + struct.pack('<H', len(ack)) + ack
                + envchange(4, b_varchar(str(PACKET)), b_varchar(str(PACKET)))
                + done(0xFD, 0x00))

    def execute(self, sql, values, rpc):
        db = self.server.db
        try:
            with self.server.lock:
                cursor = db.execute(translate(sql), {k: to_sqlite(v) for k, v in values.items()})
                rows = cursor.fetchall()
                count = cursor.rowcount
                if cursor.description is None:
                    return closing(rpc, 0x10, max(count, 0), 0xC3)
                names = [d[0] for d in cursor.description]
                types = column_types(db, sql, names, rows)
        except Exception as e:
            return error_token(str(e)) + closing(rpc, 0x02)
        out = b'\x81' + struct.pack('<H', len(names)) + b''.join(encode_column(t, n) for t, n in zip(types, names))
        for row in rows:
            out += b'\xD1' + b''.join(encode_value(t, v) for t, v in zip(types, row))
        return out + closing(rpc, 0x10, len(rows))


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--host', default='127.0.0.1')
    parser.add_argument('--port', type=int, default=14330)
    parser.add_argument('--db', default=':memory:')
    parser.add_argument('--schema', action='append', default=[])
    args = parser.parse_args()
    db = sqlite3.connect(args.db, check_same_thread=False, isolation_level=None)
    if not db.execute("SELECT name FROM sqlite_master WHERE type = 'table'").fetchall():
        for path in args.schema:
            with open(path, encoding='utf-8') as f:
                db.executescript(f.read())
    server = Server((args.host, args.port), Handler)
    server.db, server.lock = db, threading.Lock()
    print('TDS stand-in on %s:%d, database %s' % (args.host, args.port, args.db), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()

#!/usr/bin/env python3
"""Stand-in for Microsoft SQL Server holding the ERP database (not the real server).

Speaks TDS 7.4 on 127.0.0.1 as System.Data.SqlClient expects it (PRELOGIN without encryption,
LOGIN7, SQL batches, RPC sp_executesql) and executes the statements on SQLite after small
rewrites of the T-SQL that the program sends (TOP, INFORMATION_SCHEMA, sysobjects, triggers kept
as entries, bit literals). Column types follow the declared SQLite column types.

    python3 sqlserver_stub.py --port 14330 --db erp.db [--fresh erp.sql]
"""
import argparse
import datetime
import decimal
import os
import re
import socketserver
import sqlite3
import struct
import threading


class Bit(int):
    pass


def _int_or_text(b):
    try:
        return int(b)
    except ValueError:
        return b.decode('utf-8')


for _name in ('INT', 'INTEGER', 'SMALLINT', 'TINYINT', 'BIGINT'):
    sqlite3.register_converter(_name, _int_or_text)
sqlite3.register_converter('BIT', lambda b: Bit(1 if b in (b'1', b'True', b'true') else 0))
for _name in ('MONEY', 'DECIMAL', 'NUMERIC'):
    sqlite3.register_converter(_name, lambda b: decimal.Decimal(b.decode()))
sqlite3.register_converter('DATETIME', lambda b: datetime.datetime.fromisoformat(b.decode()))

HIDDEN = "name NOT LIKE 'sqlite_%' AND name <> 'stub_triggers'"
SETUP = [
    "CREATE TABLE IF NOT EXISTS stub_triggers(name TEXT COLLATE NOCASE PRIMARY KEY, tbl TEXT, body TEXT)",
    "CREATE VIEW IF NOT EXISTS sysobjects AS SELECT name COLLATE NOCASE AS name, 'U' AS type FROM sqlite_master"
    " WHERE type='table' AND " + HIDDEN + " UNION ALL SELECT name, 'TR' FROM stub_triggers",
    "CREATE VIEW IF NOT EXISTS INFORMATION_SCHEMA_TABLES AS SELECT name COLLATE NOCASE AS TABLE_NAME,"
    " 'BASE TABLE' AS TABLE_TYPE FROM sqlite_master WHERE type='table' AND " + HIDDEN,
    "CREATE VIEW IF NOT EXISTS INFORMATION_SCHEMA_COLUMNS AS SELECT m.name COLLATE NOCASE AS TABLE_NAME,"
    " p.name AS COLUMN_NAME FROM sqlite_master m JOIN pragma_table_info(m.name) p WHERE m.type='table' AND m." + HIDDEN,
]


class SqlError(Exception):
    pass


class Database:
    def __init__(self, path):
        self.lock = threading.Lock()
        self.conn = sqlite3.connect(path, detect_types=sqlite3.PARSE_DECLTYPES, isolation_level=None,
                                    check_same_thread=False)
        self.conn.create_function('DATALENGTH', 1, lambda v: None if v is None else len(
            v if isinstance(v, bytes) else str(v).encode('utf-16-le')))
        for sql in SETUP:
            self.conn.execute(sql)

    def trigger(self, m):
        name = m.group(2).strip('[]')
        exists = self.conn.execute('SELECT 1 FROM stub_triggers WHERE name=?', (name,)).fetchone()
        if m.group(1).upper() == 'CREATE':
            if exists:
                raise SqlError("There is already an object named '%s' in the database." % name)
            self.conn.execute('INSERT INTO stub_triggers VALUES(?,?,?)', (name, m.group(3), m.string))
        else:
            if not exists:
                raise SqlError("Cannot drop the trigger '%s', because it does not exist or you do not have permission." % name)
            self.conn.execute('DELETE FROM stub_triggers WHERE name=?', (name,))

    def run(self, sql, params):
        """Executes one batch; returns a list of (columns, rows) or rowcount per statement."""
        results = []
        with self.lock:
            for stmt in split_batch(sql):
                m = re.match(r'\s*(CREATE|DROP)\s+TRIGGER\s+(\S+)(?:\s+ON\s+(\S+))?', stmt, re.I)
                try:
                    if m:
                        self.trigger(m)
                        results.append(0)
                        continue
                    cur = self.conn.execute(translate(stmt), params)
                    if cur.description:
                        results.append(([d[0] for d in cur.description], cur.fetchall()))
                    else:
                        results.append(max(cur.rowcount, 0))
                except (sqlite3.Error, SqlError) as e:
                    if self.conn.in_transaction:
                        self.conn.execute('ROLLBACK')
                    raise SqlError(str(e))
        return results


def split_batch(sql):
    """Splits on ';' outside quotes and around the BEGIN/COMMIT TRANSACTION lines; a CREATE
    TRIGGER batch is one statement."""
    if re.match(r'\s*CREATE\s+TRIGGER', sql, re.I):
        return [sql]
    parts, cur, quote = [], '', False
    for ch in sql:
        if ch == "'":
            quote = not quote
        if ch == ';' and not quote:
            parts.append(cur)
            cur = ''
        else:
            cur += ch
    parts.append(cur)
    return [piece for part in parts
            for piece in re.split(r'^\s*((?:BEGIN|COMMIT|ROLLBACK)\s+TRANSACTION)\s*$', part, flags=re.I | re.M)
            if piece and piece.strip()]


def translate(stmt):
    """The T-SQL that the program sends, in SQLite's dialect."""
    stmt = re.sub(r'INFORMATION_SCHEMA\.(TABLES|COLUMNS)', r'INFORMATION_SCHEMA_\1', stmt, flags=re.I)
    stmt = re.sub(r"(=|<>|!=)\s*'(True|False)'", lambda m: m.group(1) + ('1' if m.group(2) == 'True' else '0'), stmt)
    m = re.match(r'(\s*SELECT\s+)TOP\s+\(?(\d+)\)?\s+(.*)$', stmt, re.I | re.S)
    if m:
        stmt = m.group(1) + m.group(3).rstrip() + ' LIMIT ' + m.group(2)
    return stmt


# ---------------------------------------------------------------- TDS encoding

def us(text):
    return text.encode('utf-16-le')


def b_varchar(text):
    return struct.pack('<B', len(text)) + us(text)


COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
DONE_MORE, DONE_ERROR, DONE_COUNT = 0x01, 0x02, 0x10


def done(token, status, count=0):
    return struct.pack('<BHHQ', token, status, 0xC1, count)


def error_token(message):
    body = struct.pack('<iBB', 50000, 1, 16) + struct.pack('<H', len(message)) + us(message) \
        + b_varchar('FENBENIA') + b_varchar('') + struct.pack('<i', 1)
    return struct.pack('<BH', 0xAA, len(body)) + body


def column_kind(values):
    kinds = set(type(v) for v in values if v is not None)
    for kind, test in (('text', str), ('binary', bytes), ('datetime', datetime.datetime),
                       ('decimal', decimal.Decimal), ('float', float)):
        if test in kinds:
            return kind
    if kinds == {Bit}:
        return 'bit'
    if kinds:
        return 'bigint' if any(abs(v) > 0x7FFFFFFF for v in values if v is not None) else 'int'
    return 'text'


TYPE_INFO = {
    'int': b'\x26\x04', 'bigint': b'\x26\x08', 'bit': b'\x68\x01', 'float': b'\x6D\x08',
    'decimal': b'\x6A\x11\x26\x04', 'datetime': b'\x6F\x08',
    'text': b'\xE7\xFF\xFF' + COLLATION, 'binary': b'\xA5\xFF\xFF',
}


def plp(data):
    if not data:
        return struct.pack('<QI', 0, 0)
    return struct.pack('<QI', len(data), len(data)) + data + struct.pack('<I', 0)


def encode_value(kind, v):
    if v is None:
        return b'\xFF' * 8 if kind in ('text', 'binary') else b'\x00'
    if kind == 'text':
        return plp(us(v if isinstance(v, str) else str(v)))
    if kind == 'binary':
        return plp(v)
    if kind in ('int', 'bigint', 'bit'):
        if not isinstance(v, int):
            try:
                v = int(v)
            except ValueError:
                return b'\x00'
        return struct.pack(*{'int': ('<Bi', 4), 'bigint': ('<Bq', 8), 'bit': ('<BB', 1)}[kind], v)
    if kind == 'float':
        return struct.pack('<Bd', 8, float(v))
    if kind == 'decimal':
        n = int((decimal.Decimal(v) * 10000).to_integral_value(decimal.ROUND_HALF_UP))
        return struct.pack('<BB', 17, 0 if n < 0 else 1) + abs(n).to_bytes(16, 'little')
    if kind == 'datetime':
        delta = v - datetime.datetime(1900, 1, 1)
        return struct.pack('<BiI', 8, delta.days, round((delta.seconds + delta.microseconds / 1e6) * 300))


def result_set(columns, rows):
    kinds = [column_kind([r[i] for r in rows]) for i in range(len(columns))]
    out = struct.pack('<BH', 0x81, len(columns))
    for name, kind in zip(columns, kinds):
        out += struct.pack('<IH', 0, 1) + TYPE_INFO[kind] + b_varchar(name[:128])
    for r in rows:
        out += b'\xD1' + b''.join(encode_value(k, v) for k, v in zip(kinds, r))
    return out


def response(db, sql, params, rpc):
    out = b''
    try:
        results = db.run(sql, params)
    except SqlError as e:
        out += error_token(str(e))
        if rpc:
            return out + struct.pack('<Bi', 0x79, 0) + done(0xFE, DONE_ERROR)
        return out + done(0xFD, DONE_ERROR)
    for i, res in enumerate(results):
        last = i == len(results) - 1
        if isinstance(res, tuple):
            out += result_set(*res)
            count = len(res[1])
        else:
            count = res
        if rpc:
            out += done(0xFF, DONE_COUNT | (0 if last else DONE_MORE), count)
        else:
            out += done(0xFD, DONE_COUNT | (0 if last else DONE_MORE), count)
    if rpc:
        out += struct.pack('<Bi', 0x79, 0) + done(0xFE, 0)
    return out


# ---------------------------------------------------------------- TDS decoding

class Reader:
    def __init__(self, data, pos=0):
        self.data, self.pos = data, pos

    def take(self, n):
        chunk = self.data[self.pos:self.pos + n]
        self.pos += n
        return chunk

    def unpack(self, fmt):
        return struct.unpack(fmt, self.take(struct.calcsize(fmt)))[0]

    def plp(self):
        total = self.unpack('<Q')
        if total == 0xFFFFFFFFFFFFFFFF:
            return None
        data = b''
        while True:
            n = self.unpack('<I')
            if n == 0:
                return data
            data += self.take(n)

    def value(self):
        """One RPC parameter value after its TYPE_INFO."""
        t = self.unpack('<B')
        if t in (0xE7, 0xEF, 0xA7, 0xAF, 0xA5, 0xAD):
            maxlen = self.unpack('<H')
            if t not in (0xA5, 0xAD):
                self.take(5)
            if maxlen == 0xFFFF:
                raw = self.plp()
            else:
                n = self.unpack('<H')
                raw = None if n == 0xFFFF else self.take(n)
            if raw is None or t in (0xA5, 0xAD):
                return raw
            return raw.decode('utf-16-le') if t in (0xE7, 0xEF) else raw.decode('cp1250')
        if t in (0x6A, 0x6C):
            self.take(3)
            n = self.unpack('<B')
            if n == 0:
                return None
            raw = self.take(n)
            return (1 if raw[0] else -1) * int.from_bytes(raw[1:], 'little')
        if t in (0x26, 0x68, 0x6D):
            self.take(1)
            n = self.unpack('<B')
            raw = self.take(n)
            if n == 0:
                return None
            if t == 0x6D:
                return struct.unpack('<d' if n == 8 else '<f', raw)[0]
            return int.from_bytes(raw, 'little', signed=True)
        raise SqlError('Unsupported parameter type 0x%02X' % t)


def parse_rpc(data):
    r = Reader(data, struct.unpack('<I', data[:4])[0])
    n = r.unpack('<H')
    proc = r.unpack('<H') if n == 0xFFFF else r.take(n * 2).decode('utf-16-le')
    r.take(2)
    params = []
    while r.pos < len(data):
        name = r.take(r.unpack('<B') * 2).decode('utf-16-le')
        r.take(1)
        params.append((name, r.value()))
    if proc not in (10, 'sp_executesql'):
        raise SqlError('Only sp_executesql is supported')
    values = {name.lstrip('@'): v for name, v in params[2:]}
    return params[0][1], values


def prelogin_reply():
    options = [(0x00, bytes([15, 0, 0x07, 0xD0, 0, 0])), (0x01, b'\x02'), (0x02, b'\x00'),
               (0x03, b''), (0x04, b'\x00')]
    offset = len(options) * 5 + 1
    head, body = b'', b''
    for token, data in options:
        head += struct.pack('>BHH', token, offset + len(body), len(data))
        body += data
    return head + b'\xFF' + body


def login_reply(database):
    ack_body = struct.pack('<B', 1) + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar('Microsoft SQL Server') + bytes([15, 0, 7, 208])
    env_db = struct.pack('<B', 1) + b_varchar(database) + b_varchar('master')
    env_coll = struct.pack('<B', 7) + struct.pack('<B', 5) + COLLATION + b'\x00'
    return (struct.pack('<BH', 0xE3, len(env_db)) + env_db + struct.pack('<BH', 0xE3, len(env_coll)) + env_coll
            + struct.pack('<BH', 0xAD, len(ack_body)) + ack_body + done(0xFD, 0))


class Handler(socketserver.BaseRequestHandler):
    def recv_exact(self, n):
        data = b''
        while len(data) < n:
            chunk = self.request.recv(n - len(data))
            if not chunk:
                raise ConnectionError
            data += chunk
        return data

    def read_message(self):
        kind, data = None, b''
        while True:
            head = self.recv_exact(8)
            kind, status, length = head[0], head[1], struct.unpack('>H', head[2:4])[0]
            data += self.recv_exact(length - 8)
            if status & 1:
                return kind, data

    def send_message(self, data, size=4096):
        chunks = [data[i:i + size - 8] for i in range(0, len(data), size - 8)] or [b'']
        for i, chunk in enumerate(chunks):
            status = 1 if i == len(chunks) - 1 else 0
            self.request.sendall(struct.pack('>BBHHBB', 4, status, len(chunk) + 8, 52, (i + 1) % 256, 0) + chunk)

    def handle(self):
        db = self.server.db
        try:
            while True:
                kind, data = self.read_message()
                if kind == 0x12:
                    self.send_message(prelogin_reply())
                elif kind == 0x10:
                    off, n = struct.unpack('<HH', data[68:72])
                    self.send_message(login_reply(data[off:off + n * 2].decode('utf-16-le')))
                elif kind == 0x01:
                    sql = data[struct.unpack('<I', data[:4])[0]:].decode('utf-16-le')
                    self.send_message(response(db, sql, {}, False))
                elif kind == 0x03:
                    try:
                        sql, params = parse_rpc(data)
                    except SqlError as e:
                        self.send_message(error_token(str(e)) + done(0xFE, DONE_ERROR))
                        continue
                    self.send_message(response(db, sql, params, True))
                elif kind == 0x06:
                    self.send_message(done(0xFD, 0x20))
                else:
                    self.send_message(error_token('Unsupported request') + done(0xFD, DONE_ERROR))
        except (ConnectionError, OSError):
            pass


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--host', default='127.0.0.1')
    parser.add_argument('--port', type=int, default=14330)
    parser.add_argument('--db', required=True, help='SQLite file holding the ERP database')
    parser.add_argument('--fresh', help='SQL script to create the database from, replacing the file')
    args = parser.parse_args()
    if args.fresh:
        if os.path.exists(args.db):
            os.remove(args.db)
        conn = sqlite3.connect(args.db)
        with open(args.fresh, encoding='utf-8') as f:
            conn.executescript(f.read())
        conn.close()
    server = Server((args.host, args.port), Handler)
    server.db = Database(args.db)
    server.serve_forever()


if __name__ == '__main__':
    main()

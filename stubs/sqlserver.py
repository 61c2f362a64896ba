#!/usr/bin/env python3
"""Stand-in for SQL Server (not SQL Server): speaks the TDS 7.4 that Mono's SqlClient sends,
on 127.0.0.1, and runs every statement on SQLite. No TLS, transactions, output parameters
or stored procedures. Usage: sqlserver.py PORT DBFILE [--init SCRIPT.sql]"""
import socket, socketserver, sqlite3, struct, sys

COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])  # SQL_Latin1_General_CP1_CI_AS
CURCMD = {"select": 0xC1, "insert": 0xC3, "delete": 0xC4, "update": 0xC5}
sqlite3.register_converter("bit", lambda _v: bool(int(_v)))


def b_varchar(_text):
    return bytes([len(_text)]) + _text.encode("utf-16-le")


def done(_status, _curcmd, _count, _token=0xFD):
    return struct.pack("<BHHQ", _token, _status, _curcmd, _count)


def error(_number, _message):
    body = struct.pack("<iBBH", _number, 1, 16, len(_message)) + _message.encode("utf-16-le")
    body += b_varchar("sqlserver.py") + b_varchar("") + struct.pack("<i", 1)
    return struct.pack("<BH", 0xAA, len(body)) + body + done(0x02, 0, 0)


class Params(dict):
    """T-SQL parameter names are case-insensitive."""
    def __missing__(self, _name):
        return dict.__getitem__(self, _name.lower())


class Reader:
    def __init__(self, _data):
        self.data, self.pos = _data, 0

    def take(self, _n):
        self.pos += _n
        return self.data[self.pos - _n:self.pos]

    def unpack(self, _fmt):
        return struct.unpack("<" + _fmt, self.take(struct.calcsize("<" + _fmt)))[0]

    def text(self, _chars):
        return self.take(_chars * 2).decode("utf-16-le")

    def value(self):
        """TYPE_INFO then the value of one RPC parameter (the types SqlClient sends for int, bool, float, string)."""
        kind = self.unpack("B")
        if kind in (0x26, 0x68, 0x6D):  # INTN, BITN, FLTN
            self.take(1)
            size = self.unpack("B")
            if size == 0:
                return None
            raw = self.take(size)
            if kind == 0x6D:
                return struct.unpack("<d" if size == 8 else "<f", raw)[0]
            return int.from_bytes(raw, "little", signed=kind == 0x26)
        if kind in (0xE7, 0xEF):  # NVARCHAR, NCHAR
            self.take(7)
            size = self.unpack("H")
            return None if size == 0xFFFF else self.take(size).decode("utf-16-le")
        raise ValueError("parameter type 0x%02X is not supported by the stand-in" % kind)


def column(_values):
    """TYPE_INFO of a result column and the encoder of its values, from the values SQLite gave."""
    kinds = {type(v) for v in _values if v is not None}
    if kinds == {bool}:
        return b"\x68\x01", lambda v: b"\x00" if v is None else b"\x01" + bytes([v])
    if kinds == {int}:
        size = 4 if all(-2**31 <= v < 2**31 for v in _values if v is not None) else 8
        return bytes([0x26, size]), lambda v: b"\x00" if v is None else bytes([size]) + v.to_bytes(size, "little", signed=True)
    if kinds and kinds <= {int, float}:
        return b"\x6D\x08", lambda v: b"\x00" if v is None else b"\x08" + struct.pack("<d", v)

    def nvarchar(v):
        if v is None:
            return b"\xFF\xFF"
        raw = str(v).encode("utf-16-le")
        return struct.pack("<H", len(raw)) + raw
    return b"\xE7\x40\x1F" + COLLATION, nvarchar


class Connection(socketserver.BaseRequestHandler):
    def setup(self):
        self.db = sqlite3.connect(self.server.dbfile, isolation_level=None, detect_types=sqlite3.PARSE_DECLTYPES)

    def finish(self):
        self.db.close()

    def receive(self):
        """One whole message (its packets up to the end-of-message bit): (type, payload)."""
        payload, status = b"", 0
        while not status & 0x01:
            header = self.request.recv(8, socket.MSG_WAITALL)
            if len(header) < 8:
                return None, None
            kind, status, length = struct.unpack(">BBH", header[:4])
            payload += self.request.recv(length - 8, socket.MSG_WAITALL)
        return kind, payload

    def send(self, _tokens):
        for start in range(0, max(len(_tokens), 1), 4088):
            chunk = _tokens[start:start + 4088]
            last = start + 4088 >= len(_tokens)
            self.request.sendall(struct.pack(">BBHHBB", 0x04, 1 if last else 0, len(chunk) + 8, 51, 1, 0) + chunk)

    def handle(self):
        while True:
            kind, payload = self.receive()
            if kind is None:
                return
            if kind == 0x12:
                self.send(self.prelogin())
            elif kind == 0x10:
                self.send(self.login())
            elif kind == 0x01:
                body = Reader(payload)
                body.take(body.unpack("I") - 4)
                self.send(self.execute(body.text((len(payload) - body.pos) // 2), {}, 0xFD))
            elif kind == 0x03:
                try:
                    self.send(self.rpc(Reader(payload)))
                except ValueError as ex:
                    self.send(error(50000, str(ex)))
            else:
                self.send(error(0, "message type 0x%02X is not supported by the stand-in" % kind))

    def prelogin(self):
        options = [(0, bytes([16, 0, 0, 0, 0, 0])), (1, b"\x02"), (2, b"\x00"), (4, b"\x00")]
        offset, heads, data = len(options) * 5 + 1, b"", b""
        for token, value in options:
            heads += struct.pack(">BHH", token, offset + len(data), len(value))
            data += value
        return heads + b"\xFF" + data

    def login(self):
        envchange = b"\x07" + bytes([len(COLLATION)]) + COLLATION + b"\x00"
        loginack = b"\x01" + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar("Microsoft SQL Server") + bytes([16, 0, 0, 0])
        return (struct.pack("<BH", 0xE3, len(envchange)) + envchange
                + struct.pack("<BH", 0xAD, len(loginack)) + loginack + done(0, 0, 0))

    def rpc(self, _body):
        _body.take(_body.unpack("I") - 4)
        name = _body.unpack("H")
        if name == 0xFFFF:
            name = _body.unpack("H")
        else:
            name = _body.text(name)
        _body.take(2)
        if name != 10:
            return error(2812, "Could not find stored procedure '%s'." % name)
        values = []
        while _body.pos < len(_body.data):
            param = _body.text(_body.unpack("B"))
            _body.take(1)
            values.append((param, _body.value()))
        params = Params((n.lstrip("@").lower(), v) for n, v in values[2:])
        return self.execute(values[0][1], params, 0xFE)

    def execute(self, _sql, _params, _done):
        try:
            cursor = self.db.execute(_sql, _params)
            rows = cursor.fetchall()
        except sqlite3.Error as ex:
            return error(50000, str(ex))
        verb = (_sql.split() or [""])[0].lower()
        if cursor.description is None:
            return done(0x10, CURCMD[verb], cursor.rowcount, _done) if verb in CURCMD else done(0, 0, 0, _done)
        columns = [column([r[i] for r in rows]) for i in range(len(cursor.description))]
        tokens = struct.pack("<BH", 0x81, len(columns))
        for (name, *_), (info, _) in zip(cursor.description, columns):
            tokens += struct.pack("<IH", 0, 0x01) + info + b_varchar(name)
        for row in rows:
            tokens += b"\xD1" + b"".join(encode(v) for (_, encode), v in zip(columns, row))
        return tokens + done(0x10, 0xC1, len(rows), _done)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    port, dbfile = int(sys.argv[1]), sys.argv[2]
    if "--init" in sys.argv:
        with open(sys.argv[sys.argv.index("--init") + 1], encoding="utf-8") as script:
            sqlite3.connect(dbfile, isolation_level=None).executescript(script.read())
    server = Server(("127.0.0.1", port), Connection)
    server.dbfile = dbfile
    print("sqlserver.py: SQL Server stand-in on 127.0.0.1,%d, database %s" % (port, dbfile), flush=True)
    server.serve_forever()

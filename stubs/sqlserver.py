# Stand-in for SQL Server: a TDS server on 127.0.0.1:1433 that runs each SQL batch on an
# in-memory SQLite database filled from the SQL file given as its one argument.
import socketserver, sqlite3, struct, sys, threading

db = sqlite3.connect(":memory:", isolation_level=None, check_same_thread=False)
db.executescript(open(sys.argv[1]).read())
lock = threading.Lock()


def name(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def done(status, count):
    return struct.pack("<BHHQ", 0xFD, status, 0xC1, count)


def token(kind, body):
    return struct.pack("<BH", kind, len(body)) + body


PRELOGIN = bytes.fromhex("00000b0006 0100110001 ff 0f0000000000 02")
LOGIN = token(0xAD, b"\x01\x74\x00\x00\x04" + name("stub") + bytes(4)) + done(0, 0)


def run(sql):
    try:
        with lock:
            cursor = db.execute(sql)
            rows = cursor.fetchall()
    except sqlite3.Error as e:
        text = str(e).encode("utf-16-le")
        body = struct.pack("<iBBH", 50000, 1, 16, len(text) // 2) + text
        return token(0xAA, body + name("stub") + bytes(5)) + done(2, 0)
    if cursor.description is None:
        return done(0x10, max(cursor.rowcount, 0))
    reply = struct.pack("<BH", 0x81, len(cursor.description))
    for column in cursor.description:
        reply += struct.pack("<IHBH5s", 0, 1, 0xE7, 8000, b"\x09\x04\xd0\x00\x34") + name(column[0])
    for row in rows:
        reply += b"\xd1"
        for value in row:
            data = str(value).encode("utf-16-le")
            reply += b"\xff\xff" if value is None else struct.pack("<H", len(data)) + data
    return reply + done(0x10, len(rows))


class Handler(socketserver.BaseRequestHandler):
    def handle(self):
        stream = self.request.makefile("rb")
        while True:
            message, status = b"", 0
            while not status & 1:
                header = stream.read(8)
                if len(header) < 8:
                    return
                kind, status, length = struct.unpack(">BBH", header[:4])
                message += stream.read(length - 8)
            if kind == 0x12:
                reply = PRELOGIN
            elif kind == 0x10:
                reply = LOGIN
            else:
                reply = run(message[struct.unpack("<I", message[:4])[0]:].decode("utf-16-le"))
            for start in range(0, len(reply), 4088):
                part, last = reply[start:start + 4088], start + 4088 >= len(reply)
                self.request.sendall(struct.pack(">BBHI", 4, last, len(part) + 8, 0) + part)


Server = socketserver.ThreadingTCPServer
Server.allow_reuse_address = Server.daemon_threads = True
Server(("127.0.0.1", 1433), Handler).serve_forever()

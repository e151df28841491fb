#!/usr/bin/env python3
"""Stand-in for Gmail's IMAP server (imap.gmail.com), which can't be reached from here.

Dovecot holds the mail and does the IMAP work: each connection is relayed to it over SSL. What
differs is what Gmail says when a command succeeds, which the reader of 005 reads: the tagged OK
line becomes Gmail's ("OK Success", "OK SEARCH completed (Success)", ...). Everything else, the
untagged data, literals and NO/BAD answers included, passes as dovecot sends it.

    gmail_imap.py LISTEN_HOST LISTEN_PORT CERT KEY BACKEND_HOST BACKEND_PORT
"""
import re
import socket
import ssl
import sys
import threading

LITERAL = re.compile(rb"\{(\d+)\+?\}\r\n$")
COMMAND = re.compile(rb"^(\S+) (?:UID )?(\S+)(?: (\S+))?", re.I)


def gmail_ok(command, argument):
    """The text Gmail gives a successful command."""
    if command == b"SEARCH":
        return b"OK SEARCH completed (Success)"
    if command in (b"SELECT", b"EXAMINE"):
        return b"OK [READ-WRITE] " + argument.strip(b'"') + b" selected. (Success)"
    if command == b"LOGIN":
        return b"OK " + argument + b" authenticated (Success)"
    return b"OK Success"


def client_to_server(client, server, commands):
    """Relays the client's commands and remembers each tag's command and first argument, before
    dovecot can answer it."""
    buffer = b""
    while True:
        data = client.recv(65536)
        if not data:
            break
        buffer += data
        while b"\r\n" in buffer:
            line, buffer = buffer.split(b"\r\n", 1)
            match = COMMAND.match(line)
            if match:
                commands[match.group(1)] = (match.group(2).upper(), match.group(3) or b"")
        server.sendall(data)


def server_to_client(server, client, commands):
    """Relays the server's answers line by line, literals unchanged, rewriting tagged OK lines."""
    reader = server.makefile("rb")
    while True:
        line = reader.readline()
        if not line:
            break
        tag, _, rest = line.partition(b" ")
        if tag not in (b"*", b"+") and rest.startswith(b"OK") and tag in commands:
            line = tag + b" " + gmail_ok(*commands.pop(tag)) + b"\r\n"
        client.sendall(line)
        literal = LITERAL.search(line)
        if literal:
            client.sendall(reader.read(int(literal.group(1))))


def serve(connection, backend):
    with connection:
        with socket.create_connection(backend) as raw:
            context = ssl.create_default_context()
            context.check_hostname = False
            context.verify_mode = ssl.CERT_NONE
            with context.wrap_socket(raw) as server:
                commands = {}
                relay = threading.Thread(target=server_to_client, args=(server, connection, commands), daemon=True)
                relay.start()
                try:
                    client_to_server(connection, server, commands)
                except OSError:
                    pass
                # The client is gone: its dovecot session ends with it. The relay thread's
                # reader keeps the socket open past close(), so it is shut down first.
                try:
                    server.shutdown(socket.SHUT_RDWR)
                except OSError:
                    pass
                server.close()
                relay.join(5)


def main():
    host, port, cert, key, backend_host, backend_port = sys.argv[1:7]
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(cert, key)
    listener = socket.create_server((host, int(port)))
    while True:
        raw, _ = listener.accept()
        try:
            connection = context.wrap_socket(raw, server_side=True)
        except (OSError, ssl.SSLError):
            raw.close()
            continue
        threading.Thread(target=serve, args=(connection, (backend_host, int(backend_port))), daemon=True).start()


if __name__ == "__main__":
    main()

#!/usr/bin/env python3
"""Stand-in for SQL Server's HTTP endpoint, which does not run here.

Usage: sqlhttp_server.py PORT [DATABASE]  (DATABASE: an SQLite file; in memory when left out)

It listens on 127.0.0.1:PORT, takes the POSTed "sql=...&root=..." form of aaSqlHttpConnection and
hands the statement to SQLite, translating only the T-SQL that the library itself sends:
SERVERPROPERTY('Edition'), "name=expr" column aliases, a trailing "SELECT name=@@ROWCOUNT" and the
"FOR XML RAW, BINARY BASE64, XMLDATA" suffix. Rows come back as <row col="..."/> under the root
element after an inline XDR schema, so columns are typed; no result set gives an empty root.
"""
import base64
import http.server
import re
import sqlite3
import sys
from urllib.parse import unquote
from xml.sax.saxutils import escape, quoteattr

FOR_XML = re.compile(r'\s+FOR\s+XML\s+RAW\b.*$', re.I | re.S)
ROWCOUNT = re.compile(r'\s+SELECT\s+(\w+)\s*=\s*@@ROWCOUNT\s*$', re.I)
ALIAS = re.compile(r'^\s*(\w+)\s*=\s*(.+?)\s*$', re.S)


def split_top_level(text, separator=','):
    """Splits on separators outside brackets and quotes."""
    parts, depth, quote, current = [], 0, None, ''
    for c in text:
        if quote:
            quote = None if c == quote else quote
        elif c in '\'"':
            quote = c
        elif c == '(':
            depth += 1
        elif c == ')':
            depth -= 1
        elif c == separator and depth == 0:
            parts.append(current)
            current = ''
            continue
        current += c
    parts.append(current)
    return parts


def translate_aliases(statement):
    """SELECT name=expr, ... FROM ... becomes SELECT expr AS name, ... FROM ..."""
    match = re.match(r'\s*SELECT\s', statement, re.I)
    if not match:
        return statement
    rest = statement[match.end():]
    end = re.search(r'\sFROM\s', rest, re.I)
    columns, tail = (rest[:end.start()], rest[end.start():]) if end else (rest, '')
    items = []
    for item in split_top_level(columns):
        alias = ALIAS.match(item)
        items.append('%s AS %s' % (alias.group(2), alias.group(1)) if alias else item.strip())
    return 'SELECT ' + ', '.join(items) + tail


def xdr_type(values):
    for value in values:
        if isinstance(value, bool) or isinstance(value, int):
            return 'i4' if all(v is None or -2**31 <= v < 2**31 for v in values) else 'i8'
        if isinstance(value, float):
            return 'r8'
        if isinstance(value, bytes):
            return 'bin.base64'
        if isinstance(value, str):
            return 'string'
    return 'string'


def to_xml(names, rows, root):
    """The FOR XML RAW, XMLDATA form: an XDR schema, then one <row/> per row."""
    if not rows:
        return '<%s/>' % root
    types = [xdr_type([row[i] for row in rows]) for i in range(len(names))]
    schema = ['<Schema name="Schema1" xmlns="urn:schemas-microsoft-com:xml-data" '
              'xmlns:dt="urn:schemas-microsoft-com:datatypes">',
              '<ElementType name="row" content="empty" model="closed">']
    schema += ['<AttributeType name=%s dt:type="%s"/>' % (quoteattr(n), t) for n, t in zip(names, types)]
    schema += ['<attribute type=%s/>' % quoteattr(n) for n in names]
    schema.append('</ElementType></Schema>')
    lines = []
    for row in rows:
        cells = []
        for name, value in zip(names, row):
            if value is None:
                continue
            if isinstance(value, bytes):
                value = base64.b64encode(value).decode('ascii')
            cells.append('%s=%s' % (name, quoteattr(str(value))))
        lines.append('<row xmlns="x-schema:#Schema1" %s/>' % ' '.join(cells))
    return '<%s>%s%s</%s>' % (root, ''.join(schema), ''.join(lines), root)


class SqlHttpHandler(http.server.BaseHTTPRequestHandler):
    database = None

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0))).decode('utf-8')
        form = {}
        for pair in body.split('&'):
            name, _, value = pair.partition('=')
            form[unquote(name)] = unquote(value)
        statement = form.get('sql', '')
        root = form.get('root', 'root')
        for_xml = FOR_XML.search(statement) is not None
        statement = FOR_XML.sub('', statement)
        try:
            answer = self.execute(statement, root) if for_xml else self.execute_raw(statement)
        except sqlite3.Error as error:
            answer = '<%s><?MSSQLError Description=%s?></%s>' % (root, quoteattr(str(error)), root)
        data = answer.encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def execute_raw(self, statement):
        self.database.executescript(statement)
        return ''

    def execute(self, statement, root):
        cursor = self.database.cursor()
        rowcount = ROWCOUNT.search(statement)
        if rowcount:
            cursor.execute(statement[:rowcount.start()])
            self.database.commit()
            return to_xml([rowcount.group(1)], [(cursor.rowcount,)], root)
        cursor.execute(translate_aliases(statement))
        self.database.commit()
        if cursor.description is None:
            return '<%s/>' % root
        return to_xml([d[0] for d in cursor.description], cursor.fetchall(), root)

    def log_message(self, format, *args):
        sys.stderr.write('sqlhttp_server: %s\n' % (format % args))


def main():
    port = int(sys.argv[1])
    database = sqlite3.connect(sys.argv[2] if len(sys.argv) > 2 else ':memory:', isolation_level=None)
    database.create_function('SERVERPROPERTY', 1,
                               lambda name: 'SQLite ' + sqlite3.sqlite_version if name == 'Edition' else None)
    SqlHttpHandler.database = database
    server = http.server.HTTPServer(('127.0.0.1', port), SqlHttpHandler)
    print('sqlhttp_server: listening on 127.0.0.1:%d' % port, flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()

#!/usr/bin/env python3
"""Stand-in for the online shop's navireo_panel.php (not the real shop).

Serves /navireo_panel.php on 127.0.0.1, reads serialize_data (<base>COMMAND</base><tag>value</tag>...)
from the query or the POST body, records every request in a JSON file after each one, and answers
what the program reads back: OK, STAT, CHECK_ITEMID, CHECK_NAME, TRAN_SEND_SHIPP_NUMBER.

    python3 shop_stub.py --port 18080 --record shop.json
"""
import argparse
import json
import re
import threading
import urllib.parse
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

COMMANDS = re.compile(r'^(UPDATE_\d+(_remove)?|UPDATE_(END|CECHA|QIPN|MAG|MAG_DATA)|ACTIVE|SWITCH_OFF|ERROR_NAME|'
                      r'SERVICE_TW_RODZAJ|RESPONSE_ERROR|TRAN_REALIZE|TRAN_REMOVED|SpecialLocalization|'
                      r'INSERT_USER|InsertDoc|UpdateDoc|UpdateUserData|ERROR_REPORT)$')


class Shop:
    def __init__(self, record):
        self.record = record
        self.lock = threading.Lock()
        self.state = {'requests': [], 'items': {}, 'active': {}, 'parcels': {}}

    def answer(self, command, tags):
        item = tags.get('itemId')
        if command == 'STAT':
            return '1'
        if command == 'CHECK_ITEMID':
            return '1' if self.state['active'].get(item) else '0'
        if command == 'CHECK_NAME':
            return 'OK' if tags.get('name', '').strip() else 'Blad walidacji kodu: nazwa towaru jest pusta'
        if command == 'TRAN_SEND_SHIPP_NUMBER':
            held = self.state['parcels'].get(tags.get('rand'))
            if held:
                return '|' + held
            self.state['parcels'][tags.get('rand')] = tags.get('np', '')
            return 'OK'
        if not COMMANDS.match(command):
            return 'Nieznane polecenie: ' + command
        if command == 'ACTIVE':
            self.state['active'][item] = tags.get('active') == 'True'
        elif command == 'SWITCH_OFF':
            self.state['active'][item] = False
        return 'OK'

    def handle(self, serialize_data):
        m = re.match(r'<base>(.*?)</base>(.*)$', serialize_data, re.S)
        if not m:
            return 'Brak polecenia'
        command = m.group(1)
        tags = {}
        for name, value in re.findall(r'<(\w+)>(.*?)</\1>', m.group(2), re.S):
            tags[name] = value
        with self.lock:
            reply = self.answer(command, tags)
            self.state['requests'].append({'command': command, 'tags': tags, 'reply': reply})
            if 'itemId' in tags:
                self.state['items'].setdefault(tags['itemId'], {})[command] = tags
            with open(self.record, 'w', encoding='utf-8') as f:
                json.dump(self.state, f, ensure_ascii=False, indent=1)
        return reply


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        self.do_POST()

    def do_POST(self):
        url = urllib.parse.urlsplit(self.path)
        body = self.rfile.read(int(self.headers.get('Content-Length') or 0)).decode('utf-8', 'replace')
        if url.path != '/navireo_panel.php':
            return self.reply(404, 'Nie znaleziono')
        if body.startswith('update_type=POST&serialize_data='):
            data = body[len('update_type=POST&serialize_data='):]
        else:
            data = urllib.parse.parse_qs(url.query).get('serialize_data', [''])[0]
        self.reply(200, self.server.shop.handle(data))

    def reply(self, code, text):
        data = text.encode('iso-8859-2', 'replace')
        self.send_response(code)
        self.send_header('Content-Type', 'text/html; charset=ISO-8859-2')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--host', default='127.0.0.1')
    parser.add_argument('--port', type=int, default=18080)
    parser.add_argument('--record', default='shop.json', help='JSON file with every request received')
    args = parser.parse_args()
    server = ThreadingHTTPServer((args.host, args.port), Handler)
    server.shop = Shop(args.record)
    server.serve_forever()


if __name__ == '__main__':
    main()

#!/usr/bin/env python3
"""STAND-IN for the WebTec e-invoice service, which these machines cannot reach.

It answers the calls that WebTecServiceProxy makes (POST /<root>/<request> with a JSON body
{Utente, Password, DbName, Parametri}) from a folder of received invoice files (.xml, or signed
.xml.p7m), in the shapes of the WebTec*Result classes. The invoices are numbered 1, 2, ... in
the order of their file names; the time a file was last written is its time of receipt, and of
its delivery notice. A wrong user or password is refused in the reply's error field.

    python3 webtec_server.py --port 18080 --cartella <folder> --utente demo --password demo
"""
import argparse, base64, datetime, json, os, re
import xml.etree.ElementTree as ET
from http.server import ThreadingHTTPServer, BaseHTTPRequestHandler


def xml_of(data):
    """The invoice XML, taken out of a signed envelope when the file is one."""
    if data[:1] != b'\x30':
        return data
    start = data.find(b'<?xml')
    root = re.search(rb'<([\w:]+)', data[data.find(b'<', start + 1 if start >= 0 else 0):])
    close = b'</' + root.group(1) + b'>'
    return data[start if start >= 0 else data.find(b'<' + root.group(1)):data.find(close) + len(close)]


def text(node, path):
    found = node.find(path) if node is not None else None
    return found.text if found is not None else None


def name_of(party):
    return text(party, './/Denominazione') or ' '.join(filter(None, (text(party, './/Nome'), text(party, './/Cognome')))) or None


class Archive:
    def __init__(self, folder):
        self.folder = folder

    def invoices(self):
        names = sorted(n for n in os.listdir(self.folder) if n.lower().endswith(('.xml', '.p7m')))
        return [(i + 1, name, os.path.join(self.folder, name)) for i, name in enumerate(names)]

    def find(self, id_fattura):
        return next((inv for inv in self.invoices() if inv[0] == id_fattura), None)

    @staticmethod
    def received(path):
        return datetime.datetime.fromtimestamp(os.path.getmtime(path)).replace(microsecond=0)

    def record(self, id_fattura, name, path):
        with open(path, 'rb') as f:
            root = ET.fromstring(xml_of(f.read()))
        header, body = root.find('FatturaElettronicaHeader'), root.find('FatturaElettronicaBody')
        seller, buyer = header.find('CedentePrestatore'), header.find('CessionarioCommittente')
        total = text(body, './/ImportoTotaleDocumento')
        if total is None:
            total = sum(float(e.text) for e in body.findall('DatiBeniServizi/Importo'))
        when = self.received(path)
        return {
            'IdFattura': id_fattura, 'IdSDI': str(100000 + id_fattura), 'Nomefile': name,
            'FatturaData': text(body, './/DatiGeneraliDocumento/Data') + 'T00:00:00',
            'FatturaNumero': text(body, './/DatiGeneraliDocumento/Numero'),
            'FatturaImporto': float(total),
            'RicezioneData': when.date().isoformat() + 'T00:00:00', 'RicezioneOra': when.time().isoformat(),
            'CedenteAnagrafica': name_of(seller), 'CedenteCodiceFiscale': text(seller, './/CodiceFiscale'),
            'CedentePartitaIva': text(seller, './/IdFiscaleIVA/IdCodice'),
            'CessionarioAnagrafica': name_of(buyer), 'CessionarioCodiceFiscale': text(buyer, './/CodiceFiscale'),
            'CessionarioPartitaIva': text(buyer, './/IdFiscaleIVA/IdCodice'),
            'CodiceStatoGestionale': -1, 'StatoGestionale': 'Da gestire', '__clz': 'FAEPassiva',
        }

    def search(self, params):
        da = params.get('IdFatturaDa') or 1
        a = params.get('DataRicezioneA')
        limit = datetime.date.fromisoformat(a[:10]) if a else datetime.date.max
        found = [self.record(*inv) for inv in self.invoices() if inv[0] >= da and self.received(inv[2]).date() <= limit]
        return {'NumeroTotale': len(found), 'NumeroRecord': len(found), 'seq_FATTURE': found, '__clz': 'FAEPassivaSearch'}

    def xml(self, params):
        inv = self.find(params.get('IdFattura'))
        if inv is None:
            return {'Error': 'Fattura %s non trovata' % params.get('IdFattura')}
        with open(inv[2], 'rb') as f:
            content = f.read()
        return {'NomeFileBase64': inv[1], 'FileBase64': base64.b64encode(content).decode('ascii'), 'TipoXML': params.get('TipoXML') or 'FA'}

    def status(self, params):
        inv = self.find(params.get('IdFattura'))
        if inv is None:
            return {'StatoFattura': None, 'CodiceStatoFattura': 0}
        record, when = self.record(*inv), self.received(inv[2])
        notice = {'TipoNotifica': 'RC', 'DataInvio': when.date().isoformat(), 'OraInvio': when.time().isoformat(),
                  'DataRicezione': when.date().isoformat(), 'OraRicezione': when.time().isoformat(), '__clz': 'Notifica'}
        return {'StatoFattura': 'Consegnata', 'idfattura': inv[0], 'CodiceStatoFattura': 4,
                'StatoEstesoFattura': 'Consegnata al destinatario', 'CdanCodiceStatoFattura': 0, 'CdanStatoFattura': 'Da verificare',
                'DenominazioneCreditore': record['CessionarioAnagrafica'], 'CodiceFiscaleCreditore': record['CessionarioCodiceFiscale'],
                'CodiceUfficio': None, 'Id_SDI': record['IdSDI'], 'DataInvio': when.date().isoformat(),
                'seq_NOTIFICA': [notice], '__clz': 'FAEStatus'}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        parts = self.path.strip('/').split('/')
        body = json.loads(self.rfile.read(int(self.headers.get('Content-Length') or 0)) or b'{}')
        calls = {'FAEPassivaSearch': self.server.archive.search, 'FAEGetXmlbyId': self.server.archive.xml, 'FAEGetStatusbyId': self.server.archive.status}
        name = parts[-1]
        if len(parts) != 2 or name not in calls:
            self.reply(404, {'error': 'richiesta sconosciuta: ' + self.path, 'request_name': name, 'result': None})
        elif (body.get('Utente'), body.get('Password')) != (self.server.user, self.server.password):
            self.reply(200, {'error': 'Utente o password non validi', 'request_name': name, 'result': None})
        else:
            self.reply(200, {'error': None, 'request_name': name, 'result': calls[name](body.get('Parametri') or {})})

    def reply(self, code, content):
        data = json.dumps(content).encode('utf-8')
        self.send_response(code)
        self.send_header('Content-Type', 'application/json; charset=utf-8')
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument('--host', default='127.0.0.1')
    parser.add_argument('--port', type=int, default=18080)
    parser.add_argument('--cartella', required=True)
    parser.add_argument('--utente', default='demo')
    parser.add_argument('--password', default='demo')
    args = parser.parse_args()
    server = ThreadingHTTPServer((args.host, args.port), Handler)
    server.archive, server.user, server.password = Archive(args.cartella), args.utente, args.password
    print('WebTec stand-in on http://%s:%d, invoices in %s' % (args.host, args.port, args.cartella), flush=True)
    server.serve_forever()


if __name__ == '__main__':
    main()

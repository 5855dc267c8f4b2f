// Stand-in for the Mandrill mail API: POST /api/1.0/messages/send.json on 127.0.0.1:1338.
// Each message is kept as a JSON file in the mailbox folder (server/mailbox, or MAILBOX_DIR),
// named so that the files sort by arrival, and a short line about it is printed.
const http = require('http');
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');

const port = Number(process.env.PORT || 1338);
const mailbox = process.env.MAILBOX_DIR || path.join(__dirname, '..', '..', 'server', 'mailbox');
fs.mkdirSync(mailbox, { recursive: true });
let count = 0;

function answer(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json' });
  res.end(JSON.stringify(body));
}

http.createServer((req, res) => {
  if (req.method !== 'POST' || req.url.split('?')[0] !== '/api/1.0/messages/send.json') {
    return answer(res, 404, { status: 'error', name: 'Unknown_Method', message: 'Not found' });
  }
  let data = '';
  req.setEncoding('utf8');
  req.on('data', chunk => (data += chunk));
  req.on('end', () => {
    let body;
    try {
      body = JSON.parse(data);
    } catch (e) {
      return answer(res, 500, { status: 'error', name: 'ValidationError', message: 'You must specify a message value' });
    }
    const message = (body && body.message) || {};
    const to = Array.isArray(message.to) ? message.to : [];
    const id = crypto.randomBytes(16).toString('hex');
    const stamp = new Date().toISOString().replace(/[-:.]/g, '');
    const file = `${stamp}-${String(++count).padStart(6, '0')}-${id}.json`;
    fs.writeFileSync(path.join(mailbox, file), JSON.stringify({ _id: id, received: new Date().toISOString(), ...body }, null, 2));
    console.log(`mail to ${to.map(r => r.email).join(', ')} | ${message.subject} | ${message.text}`);
    answer(res, 200, to.map(r => ({ email: r.email, status: 'sent', _id: id, reject_reason: null })));
  });
}).listen(port, '127.0.0.1', () => console.log(`Mandrill stand-in on http://127.0.0.1:${port}/api/1.0, mailbox ${mailbox}`));

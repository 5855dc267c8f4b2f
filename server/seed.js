// Loads seed.json into Parse Server through the master key, once: it does nothing when the
// conference (ConferenceDetails 64KxNe1vjC, written last) and the finished session (Agenda
// agenda0007, added later to the sample data) are already there. Records already there are kept.
const seed = require('./seed.json');

const base = 'http://127.0.0.1:1337/parse';
const headers = {
  'X-Parse-Application-Id': 'YOUR_PARSE_APPLICATION_ID',
  'X-Parse-Master-Key': 'YOUR_PARSE_MASTER_KEY',
  'Content-Type': 'application/json',
};

async function call(method, path, body) {
  const res = await fetch(base + path, { method, headers, body: body && JSON.stringify(body) });
  return { status: res.status, json: await res.json() };
}

async function main() {
  const there = async path => (await call('GET', path)).status === 200;
  if (await there('/classes/ConferenceDetails/64KxNe1vjC') && await there('/classes/Agenda/agenda0007')) return;
  const { results: existing } = (await call('GET', '/schemas')).json;
  for (const [className, types] of Object.entries(seed.schemas)) {
    const current = existing.find(c => c.className === className);
    const fields = {};
    for (const [name, type] of Object.entries(types)) if (!current || !current.fields[name]) fields[name] = { type };
    if (!current) await must('POST', `/schemas/${className}`, { className, fields });
    else if (Object.keys(fields).length) await must('PUT', `/schemas/${className}`, { className, fields });
  }
  let count = 0;
  for (const [className, rows] of Object.entries(seed.classes)) {
    for (const row of rows) {
      const res = await call('POST', className === '_User' ? '/users' : `/classes/${className}`, row);
      // 137: a record with this objectId is there from an earlier or interrupted load.
      if (res.status !== 201 && res.json.code !== 137) throw new Error(`${className} ${row.objectId}: ${JSON.stringify(res.json)}`);
      if (res.status === 201) count++;
    }
  }
  console.log(`Loaded ${count} sample records.`);
}

async function must(method, path, body) {
  const res = await call(method, path, body);
  if (res.status !== 200 && res.status !== 201) throw new Error(`${method} ${path}: ${JSON.stringify(res.json)}`);
}

main().catch(err => {
  console.error(err.message);
  process.exit(1);
});

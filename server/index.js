// Parse Server for MultiEventsApp on the local PostgreSQL.
// The keys are the ones in MultiEventsApp/src/Constants.cs, so the app keeps its own values.
// Log to the console only (start.sh sends it to server/logs/parse-server.log).
process.env.PARSE_SERVER_LOGS_FOLDER = 'null';
const express = require('express');
const { ParseServer } = require('parse-server');
const FSFilesAdapter = require('@parse/fs-files-adapter');

// The files adapter writes to ./files: keep uploads in server/files.
process.chdir(__dirname);

const port = Number(process.env.PORT || 1337);
const serverURL = `http://127.0.0.1:${port}/parse`;

const server = new ParseServer({
  appId: 'YOUR_PARSE_APPLICATION_ID',
  masterKey: 'YOUR_PARSE_MASTER_KEY',
  dotNetKey: 'YOUR_PARSE_DOTNET_KEY',
  restAPIKey: 'YOUR_PARSE_REST_KEY',
  masterKeyIps: ['127.0.0.1', '::1'],
  databaseURI: process.env.DATABASE_URI || 'postgres://multievents:multievents@127.0.0.1:5499/multievents',
  serverURL,
  publicServerURL: serverURL,
  allowCustomObjectId: true,
  allowClientClassCreation: true,
  // The app looks users up by email and username before anyone has logged in.
  enforcePrivateUsers: false,
  protectedFields: { _User: { '*': [] } },
  protectedFieldsOwnerExempt: false,
  fileUpload: { enableForPublic: true, enableForAnonymousUser: true, enableForAuthenticatedUser: true },
  filesAdapter: new FSFilesAdapter({ filesSubDirectory: '' }),
});

server.start().then(() => {
  const app = express();
  app.use('/parse', server.app);
  app.listen(port, '127.0.0.1', () => console.log(`Parse Server on ${serverURL}`));
});

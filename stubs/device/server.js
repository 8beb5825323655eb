// Stand-in for the Draridex device, for running the MelmeZo client without it: the device's REST API
// under /api/v1 and its socket.io events, answered from in-memory state. The access points it "sees"
// come from air.json. It also plays the licensing service, which always refuses: the licence stays
// in force. Start: npm ci && node server.js [--licensed]   (PORT, default 5000, on 127.0.0.1)
const http = require('http');
const crypto = require('crypto');
const path = require('path');
const fs = require('fs');
const { Server } = require('socket.io');

const air = JSON.parse(fs.readFileSync(path.join(__dirname, 'air.json'), 'utf8'));
const resetToken = crypto.randomBytes(6).toString('hex');
const JOIN_DELAY_MS = 1500;

const state = {
  licensed: false,
  trustedName: '',
  friendlyName: '',
  users: new Map(),
  sessions: new Map(),
  networks: [],
  nextNetworkId: 1,
  connection: null,
};

function newUser(machineName, operatingSystem, custom) {
  const user = {
    id: crypto.randomUUID(),
    password: crypto.randomBytes(12).toString('hex'),
    machine_name: machineName,
    operating_system: operatingSystem,
    custom,
    created: new Date().toISOString(),
    last_login: null,
  };
  state.users.set(user.id, user);
  return user;
}

function publicUser({ password, ...user }) {
  return user;
}

function publicNetwork(network) {
  return { network_id: network.network_id, ssid: network.ssid, bssid_whitelist: network.bssid_whitelist };
}

function purge() {
  state.users.clear();
  state.sessions.clear();
  state.networks = [];
  state.connection = null;
}

function sessionUser(req) {
  const cookie = (req.headers.cookie || '').split(';').map((c) => c.trim().split('=')).find(([name]) => name === 'session');
  const userId = cookie && state.sessions.get(cookie[1]);
  return userId ? state.users.get(userId) : undefined;
}

function send(res, status, body) {
  res.writeHead(status, { 'Content-Type': 'application/json' });
  res.end(body === undefined ? '' : JSON.stringify(body));
}

function alert(code, message) {
  io.emit('alert', { code, timestamp: new Date().toISOString(), message });
}

// Joins the saved network when it is in the air and its password matches, or it is open.
function join(network) {
  const candidates = air
    .filter((ap) => ap.ssid === network.ssid)
    .filter((ap) => network.bssid_whitelist.length === 0 || network.bssid_whitelist.includes(ap.bssid))
    .filter((ap) => ap.security_mode === 'open' || ap.password === network.password)
    .sort((a, b) => b.signal_strength - a.signal_strength);
  if (candidates.length === 0 || !state.networks.includes(network)) {
    console.log(`join ${network.ssid}: nothing joins`);
    return;
  }
  const ap = candidates[0];
  state.connection = {
    network: publicNetwork(network),
    bss: { bssid: ap.bssid, signal_strength: ap.signal_strength },
    forwarding: true,
  };
  io.emit('current_connection', state.connection);
}

// Each route: [method, path pattern, needs a session, handler(req, res, body, match, user)].
const routes = [
  ['GET', /^health$/, false, (req, res) => send(res, 200, { licensed: state.licensed })],
  ['GET', /^license$/, false, (req, res) => send(res, 200, { licensed: state.licensed, trusted_name: state.trustedName, friendly_name: state.friendlyName })],
  ['POST', /^license$/, false, (req, res) => send(res, 403, { message: 'The licensing service refused the activation.' })],
  ['POST', /^license\/email$/, false, (req, res) => send(res, 403, { message: 'The licensing service refused to send a token.' })],
  ['DELETE', /^license$/, true, (req, res) => {
    state.licensed = false;
    state.trustedName = '';
    send(res, 204);
  }],
  ['GET', /^session$/, true, (req, res, body, match, user) => send(res, 200, publicUser(user))],
  ['POST', /^session$/, false, (req, res, body) => {
    const user = state.users.get(body.id);
    if (!user || user.password !== body.password) {
      return send(res, 401, { message: 'Wrong credentials.' });
    }
    const session = crypto.randomBytes(16).toString('hex');
    state.sessions.set(session, user.id);
    user.last_login = new Date().toISOString();
    res.setHeader('Set-Cookie', `session=${session}; Path=/; HttpOnly`);
    send(res, 204);
  }],
  ['GET', /^users$/, true, (req, res) => send(res, 200, [...state.users.values()].map(publicUser))],
  ['POST', /^users$/, false, (req, res, body) => {
    if (!state.licensed || !body.token || !body.token_id) {
      return send(res, 403, { message: 'Users are created by token only on a licensed device.' });
    }
    const user = newUser(body.machine_name || '', body.operating_system || '', body.custom || '');
    send(res, 200, { id: user.id, password: user.password });
  }],
  ['DELETE', /^users\/([^/]+)$/, true, (req, res, body, match) => {
    const id = decodeURIComponent(match[1]);
    if (!state.users.delete(id)) {
      return send(res, 404, { message: 'No such user.' });
    }
    for (const [session, userId] of state.sessions) {
      if (userId === id) state.sessions.delete(session);
    }
    send(res, 204);
  }],
  ['GET', /^networks$/, false, (req, res) => send(res, 200, state.networks.map(publicNetwork))],
  ['PUT', /^networks$/, false, (req, res, body) => {
    if (!body.ssid) {
      return send(res, 400, { message: 'A network needs an ssid.' });
    }
    const network = {
      network_id: state.nextNetworkId++,
      ssid: body.ssid,
      password: body.password || null,
      bssid_whitelist: body.bssid_whitelist || [],
      priority: body.priority || 0,
      hidden: !!body.hidden,
    };
    state.networks.push(network);
    send(res, 200, publicNetwork(network));
  }],
  ['DELETE', /^networks\/(\d+)$/, false, (req, res, body, match) => {
    const count = state.networks.length;
    state.networks = state.networks.filter((n) => n.network_id !== Number(match[1]));
    send(res, state.networks.length < count ? 204 : 404);
  }],
  ['GET', /^connection$/, false, (req, res) => (state.connection ? send(res, 200, state.connection) : send(res, 404, { message: 'Not connected.' }))],
  ['PUT', /^connection$/, false, (req, res, body) => {
    const network = state.networks.find((n) => n.network_id === body.network_id);
    if (!network) {
      return send(res, 404, { message: 'No such network.' });
    }
    state.connection = null;
    setTimeout(() => join(network), JOIN_DELAY_MS);
    send(res, 204);
  }],
  ['DELETE', /^connection$/, false, (req, res) => {
    state.connection = null;
    alert(3, 'Disconnected.');
    send(res, 204);
  }],
  ['POST', /^actions$/, false, (req, res, body) => {
    if (body.action !== 'scan') {
      return send(res, 400, { message: 'Unknown action.' });
    }
    setTimeout(() => io.emit('scan_result', {
      timestamp: new Date().toISOString(),
      visible_aps: air.filter((ap) => !ap.hidden).map(({ ssid, bssid, signal_strength, security_mode }) => ({ ssid, bssid, signal_strength, security_mode })),
    }), 500);
    send(res, 204);
  }],
  ['POST', /^purge_data\/automatic$/, true, (req, res) => {
    purge();
    send(res, 204);
  }],
  ['POST', /^purge_data\/manual$/, false, (req, res, body) => {
    if (body.token !== resetToken) {
      return send(res, 403, { message: 'Wrong reset token.' });
    }
    purge();
    send(res, 204);
  }],
];

const server = http.createServer((req, res) => {
  let raw = '';
  req.on('data', (chunk) => { raw += chunk; });
  req.on('end', () => {
    const url = new URL(req.url, 'http://device');
    const route = url.pathname.startsWith('/api/v1/') && url.pathname.slice('/api/v1/'.length);
    for (const [method, pattern, needsSession, handler] of routes) {
      const match = route !== false && pattern.exec(route);
      if (match && method === req.method) {
        let body;
        try {
          body = raw ? JSON.parse(raw) : {};
        } catch {
          return send(res, 400, { message: 'The body is not JSON.' });
        }
        const user = sessionUser(req);
        if (needsSession && !user) {
          return send(res, 401, { message: 'Sign in first.' });
        }
        console.log(`${req.method} ${url.pathname}`);
        return handler(req, res, body, match, user);
      }
    }
    send(res, 404, { message: 'Not found.' });
  });
});

const io = new Server(server, { path: '/socket.io', allowEIO3: true });

if (process.argv.includes('--licensed')) {
  // A device that was activated earlier, holding the one user that the activation made.
  state.licensed = true;
  state.trustedName = 'DRX-' + crypto.randomBytes(4).toString('hex').toUpperCase();
  state.friendlyName = 'Stand-in device';
  const user = newUser('ACTIVATOR', 'Windows 11', 'Stand-in device');
  console.log(`Licensed as ${state.trustedName}. User id: ${user.id}  password: ${user.password}`);
}

const port = Number(process.env.PORT || 5000);
server.listen(port, '127.0.0.1', () => {
  console.log(`Device stand-in on http://127.0.0.1:${port} (reset token: ${resetToken})`);
});

// Loaded into Azurite (NODE_OPTIONS=--require) by .ci/run and start, for the clients that run
// under Mono. Azurite answers 204 No Content without a Content-Length. Mono's HttpWebRequest then
// closes the connection as soon as it has read that answer, at times before its own write of the
// request has completed: the request fails on the client although storage carried it out, and
// the storage client's retry sends it again (409 for an insert, 404 for a delete). With
// Content-Length: 0 the connection stays open and the answer arrives as it is.
const http = require('http');
const writeHead = http.ServerResponse.prototype.writeHead;
http.ServerResponse.prototype.writeHead = function (statusCode, ...rest) {
  if (statusCode === 204) this.setHeader('Content-Length', '0');
  return writeHead.call(this, statusCode, ...rest);
};

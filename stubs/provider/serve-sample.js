// Starts node-emberplus's provider with a JSON tree, as its serve tool does, after turning the hex
// text of octets parameters into bytes, which a JSON tree cannot hold; a trigger's value is written
// as an integer, for which node-emberplus's encoder has no tag of its own.
// Usage: node serve-sample.js [tree.json] [port] [host]
const fs = require('fs');
const { EmberServer } = require('node-emberplus/lib/server/ember-server');
const parameterType = require('node-emberplus/lib/common/parameter-type');
const { EMBER_INTEGER } = require('node-emberplus/lib/ber');
const { ParameterType } = parameterType;

const toBerTag = parameterType.ParameterTypeToBERTAG;
parameterType.ParameterTypeToBERTAG = type => type === ParameterType.trigger ? EMBER_INTEGER : toBerTag(type);

const [file = 'sample-tree.json', port = '9000', host = '127.0.0.1'] = process.argv.slice(2);
const tree = EmberServer.createTreeFromJSON(JSON.parse(fs.readFileSync(file, 'utf8')));

(function toBytes(node) {
    for (const child of node.getChildren() || []) {
        if (child.isParameter() && child.contents.type === ParameterType.octets && typeof child.contents.value === 'string') {
            child.contents.value = Buffer.from(child.contents.value, 'hex');
        }
        toBytes(child);
    }
})(tree);

const server = new EmberServer({ host, port: Number(port), tree });
server.on('error', e => console.log(e));
server.listen();
console.log(`serving ${file} on ${host}:${port}`);

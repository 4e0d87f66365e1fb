#!/usr/bin/python3
"""Stand-in for a MongoDB server, for the tests and the example of 012_MongoDB (MAM.MongoDB).

No MongoDB server can be had on these machines, so this small replacement speaks the wire protocol
that MongoDB.Driver 2.30 uses (OP_QUERY handshake, OP_MSG commands) and keeps the documents in
memory. It answers only the commands that the plug-in's calls send: hello/isMaster, buildInfo, ping,
listCollections, create, listIndexes, createIndexes (unique keys are enforced), find (equality
filters, $eq, $and), count, insert, update ($set), delete, getMore and killCursors.
BSON is read and written by the bson module of Debian's python3-pymongo.

    /usr/bin/python3 stubs/MongoReplacement/mongo_replacement.py [--host 127.0.0.1] [--port 27018]
"""
import argparse
import datetime
import itertools
import socketserver
import struct
import sys
import threading

import bson
from bson.int64 import Int64
from bson.objectid import ObjectId

OP_REPLY, OP_QUERY, OP_MSG = 1, 2004, 2013
FIRST_BATCH = 101

lock = threading.Lock()
databases = {}          # db name -> collection name -> Collection
cursors = {}            # cursor id -> (namespace, remaining documents)
cursor_ids = itertools.count(1)
connection_ids = itertools.count(1)


class CommandError(Exception):
    def __init__(self, code, message):
        super().__init__(message)
        self.code = code


class Collection:
    def __init__(self):
        self.documents = []
        self.indexes = [{"v": 2, "key": {"_id": 1}, "name": "_id_"}]

    def unique_keys(self):
        keys = [["_id"]]
        keys += [list(ix["key"]) for ix in self.indexes if ix.get("unique")]
        return keys

    def check_unique(self, document, ignore=None):
        for key in self.unique_keys():
            value = [document.get(k) for k in key]
            for other in self.documents:
                if other is not ignore and [other.get(k) for k in key] == value:
                    raise CommandError(11000, "E11000 duplicate key error dup key: %r" % (value,))


def matches(document, query):
    for field, condition in query.items():
        if field == "$and":
            if not all(matches(document, part) for part in condition):
                return False
            continue
        if isinstance(condition, dict) and condition and all(k.startswith("$") for k in condition):
            for op, value in condition.items():
                if op != "$eq":
                    raise CommandError(2, "unsupported query operator " + op)
                if field not in document or document[field] != value:
                    return False
        elif field not in document or document[field] != condition:
            return False
    return True


def database(command):
    return databases.setdefault(command.get("$db", "test"), {})


def collection(command, name, create=True):
    db = database(command)
    if name not in db and create:
        db[name] = Collection()
    return db.get(name)


def cursor_reply(namespace, documents, batch_size, key="firstBatch"):
    batch, rest = documents[:batch_size], documents[batch_size:]
    cursor_id = 0
    if rest:
        cursor_id = next(cursor_ids)
        cursors[cursor_id] = (namespace, rest)
    return {"cursor": {key: batch, "id": Int64(cursor_id), "ns": namespace}, "ok": 1.0}


def hello(command):
    return {"helloOk": True, "ismaster": True, "isWritablePrimary": True,
            "maxBsonObjectSize": 16 * 1024 * 1024, "maxMessageSizeBytes": 48000000,
            "maxWriteBatchSize": 100000, "localTime": datetime.datetime.utcnow(),
            "connectionId": next(connection_ids), "minWireVersion": 0, "maxWireVersion": 8,
            "readOnly": False, "ok": 1.0}


def list_collections(command):
    names = sorted(database(command))
    wanted = command.get("filter") or {}
    found = [{"name": n, "type": "collection", "options": {}, "info": {"readOnly": False}}
             for n in names]
    found = [c for c in found if matches(c, wanted)]
    return cursor_reply(command["$db"] + ".$cmd.listCollections", found,
                        command.get("cursor", {}).get("batchSize", FIRST_BATCH))


def create(command):
    if command["create"] in database(command):
        raise CommandError(48, "Collection already exists. NS: " + command["create"])
    collection(command, command["create"])
    return {"ok": 1.0}


def list_indexes(command):
    coll = collection(command, command["listIndexes"], create=False)
    if coll is None:
        raise CommandError(26, "ns does not exist")
    namespace = command["$db"] + "." + command["listIndexes"]
    return cursor_reply(namespace, [dict(ix) for ix in coll.indexes],
                        command.get("cursor", {}).get("batchSize", FIRST_BATCH))


def create_indexes(command):
    coll = collection(command, command["createIndexes"])
    before = len(coll.indexes)
    for spec in command["indexes"]:
        if any(ix["name"] == spec["name"] for ix in coll.indexes):
            continue
        index = {"v": 2, "key": spec["key"], "name": spec["name"]}
        if spec.get("unique"):
            index["unique"] = True
            values = [[d.get(k) for k in spec["key"]] for d in coll.documents]
            if any(values.count(v) > 1 for v in values):
                raise CommandError(11000, "E11000 duplicate key error building " + spec["name"])
        coll.indexes.append(index)
    return {"numIndexesBefore": before, "numIndexesAfter": len(coll.indexes), "ok": 1.0}


def find(command):
    coll = collection(command, command["find"], create=False)
    found = [d for d in (coll.documents if coll else []) if matches(d, command.get("filter") or {})]
    found = found[command.get("skip", 0):]
    limit = abs(command.get("limit", 0))
    if limit:
        found = found[:limit]
    batch = command.get("batchSize") or FIRST_BATCH
    if command.get("singleBatch"):
        batch = len(found)
    return cursor_reply(command["$db"] + "." + command["find"], found, batch)


def get_more(command):
    namespace, rest = cursors.pop(int(command["getMore"]), (None, None))
    if namespace is None:
        raise CommandError(43, "cursor id %d not found" % command["getMore"])
    batch = command.get("batchSize") or len(rest)
    return cursor_reply(namespace, rest, batch, key="nextBatch")


def kill_cursors(command):
    killed = [c for c in command["cursors"] if cursors.pop(int(c), None)]
    return {"cursorsKilled": killed, "cursorsNotFound": [c for c in command["cursors"] if c not in killed],
            "cursorsAlive": [], "cursorsUnknown": [], "ok": 1.0}


def count(command):
    coll = collection(command, command["count"], create=False)
    n = sum(1 for d in (coll.documents if coll else []) if matches(d, command.get("query") or {}))
    return {"n": n, "ok": 1.0}


def write_reply(n, errors, extra=None):
    reply = {"n": n, "ok": 1.0}
    reply.update(extra or {})
    if errors:
        reply["writeErrors"] = errors
    return reply


def insert(command):
    coll = collection(command, command["insert"])
    n, errors = 0, []
    for i, document in enumerate(command["documents"]):
        if "_id" not in document:
            document = dict(_id=ObjectId(), **document)
        try:
            coll.check_unique(document)
        except CommandError as e:
            errors.append({"index": i, "code": e.code, "errmsg": str(e)})
            if command.get("ordered", True):
                break
            continue
        coll.documents.append(document)
        n += 1
    return write_reply(n, errors)


def update(command):
    coll = collection(command, command["update"])
    n = modified = 0
    errors = []
    for i, statement in enumerate(command["updates"]):
        change = statement["u"]
        if any(op != "$set" for op in change):
            raise CommandError(9, "only $set updates are supported")
        targets = [d for d in coll.documents if matches(d, statement["q"])]
        if not statement.get("multi"):
            targets = targets[:1]
        try:
            for document in targets:
                changed = dict(document, **change.get("$set", {}))
                coll.check_unique(changed, ignore=document)
                n += 1
                if changed != document:
                    document.update(changed)
                    modified += 1
        except CommandError as e:
            errors.append({"index": i, "code": e.code, "errmsg": str(e)})
            if command.get("ordered", True):
                break
    return write_reply(n, errors, {"nModified": modified})


def delete(command):
    coll = collection(command, command["delete"], create=False)
    n = 0
    for statement in command["deletes"]:
        if coll is None:
            break
        targets = [d for d in coll.documents if matches(d, statement["q"])]
        if statement.get("limit") == 1:
            targets = targets[:1]
        coll.documents = [d for d in coll.documents if not any(d is t for t in targets)]
        n += len(targets)
    return write_reply(n, [])


COMMANDS = {
    "hello": hello, "ismaster": hello, "isMaster": hello,
    "buildInfo": lambda c: {"version": "4.2.0", "versionArray": [4, 2, 0, 0], "ok": 1.0},
    "buildinfo": lambda c: {"version": "4.2.0", "versionArray": [4, 2, 0, 0], "ok": 1.0},
    "ping": lambda c: {"ok": 1.0},
    "listCollections": list_collections, "create": create,
    "listIndexes": list_indexes, "createIndexes": create_indexes,
    "find": find, "getMore": get_more, "killCursors": kill_cursors, "count": count,
    "insert": insert, "update": update, "delete": delete,
}


def run_command(command):
    name = next(iter(command))
    handler = COMMANDS.get(name)
    if handler is None:
        return {"ok": 0.0, "code": 59, "codeName": "CommandNotFound", "errmsg": "no such command: '%s'" % name}
    try:
        with lock:
            return handler(command)
    except CommandError as e:
        return {"ok": 0.0, "code": e.code, "errmsg": str(e)}


def read_cstring(data, offset):
    end = data.index(b"\0", offset)
    return data[offset:end].decode(), end + 1


class Handler(socketserver.BaseRequestHandler):
    def read(self, n):
        data = b""
        while len(data) < n:
            chunk = self.request.recv(n - len(data))
            if not chunk:
                raise EOFError
            data += chunk
        return data

    def handle(self):
        try:
            while True:
                length, request_id, _, opcode = struct.unpack("<iiii", self.read(16))
                body = self.read(length - 16)
                if opcode == OP_QUERY:
                    reply = self.op_query(body)
                    payload = struct.pack("<iqii", 0, 0, 0, 1) + bson.encode(reply)
                    self.send(request_id, OP_REPLY, payload)
                elif opcode == OP_MSG:
                    flags, reply = self.op_msg(body)
                    if not flags & 2:          # moreToCome: the client wants no answer
                        self.send(request_id, OP_MSG, struct.pack("<I", 0) + b"\0" + bson.encode(reply))
                else:
                    return
        except (EOFError, ConnectionError):
            pass

    def send(self, response_to, opcode, payload):
        self.request.sendall(struct.pack("<iiii", 16 + len(payload), 0, response_to, opcode) + payload)

    def op_query(self, body):
        collection_name, offset = read_cstring(body, 4)
        query = bson.decode(body[offset + 8:offset + 8 + struct.unpack_from("<i", body, offset + 8)[0]])
        if "$query" in query:
            query = query["$query"]
        query["$db"] = collection_name.split(".")[0]
        return run_command(query)

    def op_msg(self, body):
        flags = struct.unpack_from("<I", body)[0]
        end = len(body) - (4 if flags & 1 else 0)
        offset, command = 4, None
        sequences = {}
        while offset < end:
            kind = body[offset]
            size = struct.unpack_from("<i", body, offset + 1)[0]
            if kind == 0:
                command = bson.decode(body[offset + 1:offset + 1 + size])
            else:
                name, start = read_cstring(body, offset + 5)
                sequences[name] = bson.decode_all(body[start:offset + 1 + size])
            offset += 1 + size
        command.update(sequences)
        return flags, run_command(command)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    parser = argparse.ArgumentParser(description="In-memory MongoDB wire-protocol replacement")
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--port", type=int, default=27018)
    args = parser.parse_args()
    with Server((args.host, args.port), Handler) as server:
        print("listening on %s:%d" % (args.host, args.port), flush=True)
        server.serve_forever()


if __name__ == "__main__":
    sys.exit(main())

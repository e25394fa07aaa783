#!/usr/bin/env python3
"""Faz o papel do navegador: enquadra um pedido JSON (4 bytes little-endian de tamanho + UTF-8),
envia ao host ICPBravo Access e imprime a resposta decodificada.

uso: python3 examples/request.py [arquivo.json]   (sem arquivo: examples/certificates.json)
"""
import json, os, struct, subprocess, sys

here = os.path.dirname(os.path.abspath(__file__))
host = os.path.join(here, "..", "001_version1", "ICPBravoAccess.Extension", "bin", "Debug", "net48", "ICPBravoAccess.Extension.exe")
path = sys.argv[1] if len(sys.argv) > 1 else os.path.join(here, "certificates.json")

with open(path, encoding="utf-8") as f:
    request = json.dumps(json.load(f)).encode("utf-8")

out = subprocess.run(["mono", host], input=struct.pack("<I", len(request)) + request, stdout=subprocess.PIPE, check=True).stdout
length = struct.unpack("<I", out[:4])[0]
response = json.loads(out[4:4 + length].decode("utf-8"))
if response.get("content"):
    response["content"] = json.loads(response["content"])
print(json.dumps(response, indent=2, ensure_ascii=False))

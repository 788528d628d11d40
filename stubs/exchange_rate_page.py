#!/usr/bin/env python3
"""Stand-in for the outside exchange-rate page that ExchangeRateTask reads (its address is the setting
CommonConfig.ExchangeRatePageUrl). Serves the rates of exchange_rates.txt beside this file (a currency
name and four prices a line, # lines skipped) as an HTML table, on 127.0.0.1. Run: python3 stubs/exchange_rate_page.py [port]"""
import http.server, os, sys

DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "exchange_rates.txt")


class Page(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        with open(DATA, encoding="utf-8") as f:
            rows = "".join("<tr>" + "".join(f"<td>{cell}</td>" for cell in line.split()) + "</tr>\n"
                           for line in f if line.strip() and not line.startswith("#"))
        body = f"<html><body><table>\n{rows}</table></body></html>".encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


http.server.HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 5080), Page).serve_forever()

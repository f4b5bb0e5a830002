{"rc_proxy_url": "http://127.0.0.1:8080/proxyroute/"}

{"rc_proxy_url": "http://127.0.0.1:8080/proxyroute/",
 "rc_lottery_unavailable": 0, "rc_videooffers_unavailable": 0, "rc_dailyquests_available": 1,
 "rc_mat_disabled": 0, "rc_appsflyer_disabled": 0, "rc_multiscreen_level": 0}

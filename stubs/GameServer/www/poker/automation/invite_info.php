{"result": [
 {"name": "chips", "desc": "Invite 5 friends", "max": 5, "progress": "1", "text": "INVITE_TEXT_CHIPS", "redeem": "5000 chips"},
 {"name": "gold", "desc": "Invite 10 friends", "max": 10, "progress": "1", "text": "INVITE_TEXT_GOLD", "redeem": "50 coins"}
]}

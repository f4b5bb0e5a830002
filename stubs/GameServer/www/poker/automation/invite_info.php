{"result":[{"name":"chips","desc":"Invite friends, get chips","max":10,"progress":"2","text":"Join me at the table!","redeem":"R-1001"}]}

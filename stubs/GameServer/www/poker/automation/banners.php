[{"place_id":"lobby_center","image":"http://127.0.0.1:8080/poker/automation/banner.png","url":"pil://cmd/moregames"},
{"place_id":"lobby_friends","image":"http://127.0.0.1:8080/poker/automation/banner.png","url":"pil://cmd/desks"}]

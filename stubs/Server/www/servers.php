Loopback Arena	127.0.0.1	7777	1	0
Locked Loopback	127.0.0.1	7777	0	1
Empty Loopback	127.0.0.1	7777	0	0

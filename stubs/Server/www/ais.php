1	Rookie	80
2	Veteran	110
3	Champion	140

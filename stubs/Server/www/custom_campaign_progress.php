3=Cloud Tour=1.1

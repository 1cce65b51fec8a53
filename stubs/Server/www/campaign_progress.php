old_kingdom=1.1 1.2

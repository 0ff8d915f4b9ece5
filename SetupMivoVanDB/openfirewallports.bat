@echo off
REM Opens the ports of SQL Server: TCP 1433 for the database engine, UDP 1434 for the SQL Browser.
netsh advfirewall firewall add rule name="SQL Server" dir=in action=allow protocol=TCP localport=1433
netsh advfirewall firewall add rule name="SQL Browser" dir=in action=allow protocol=UDP localport=1434

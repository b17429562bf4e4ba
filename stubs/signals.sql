CREATE TABLE Signals (Id INTEGER PRIMARY KEY, Name TEXT, Value REAL);
INSERT INTO Signals VALUES (1, 'Temperature', 21.5), (2, 'Pressure', 101.3), (3, 'Flow', NULL);

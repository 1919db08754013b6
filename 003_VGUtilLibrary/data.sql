-- Schema of the local database C:\VG_Play\Game\db\data.s3db: the tables and columns that the
-- code reads and writes. Make it with: sqlite3 'C:\VG_Play\Game\db\data.s3db' < data.sql
CREATE TABLE giochi (nome TEXT PRIMARY KEY, version TEXT, licenza TEXT, enable INTEGER);
CREATE TABLE Calnemex_giochi (nome TEXT PRIMARY KEY, licenza TEXT, enable INTEGER);
CREATE TABLE SoftwareVG (nome TEXT PRIMARY KEY, version TEXT);

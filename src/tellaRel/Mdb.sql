-- The tables of an MDB that SdfAusMdb reads. Points are in sheet coordinates.
CREATE TABLE T_Elemente (ENum INTEGER PRIMARY KEY, Thema TEXT, Tooltip TEXT);
CREATE TABLE T_Punkte (ENum INTEGER, PktNr INTEGER, Rechts DOUBLE, Hoch DOUBLE);
CREATE TABLE T_Polygon (ENum INTEGER PRIMARY KEY, Area DOUBLE);
CREATE TABLE T_Punkte_Innenliegende_Flaechen (ENum INTEGER, UmringNr INTEGER, PktNr INTEGER, Rechts DOUBLE, Hoch DOUBLE);
CREATE TABLE T_Abdeckung (ENum INTEGER PRIMARY KEY);
CREATE TABLE T_Polylinie (ENum INTEGER PRIMARY KEY);
CREATE TABLE T_Symbol (ENum INTEGER PRIMARY KEY, Drehung DOUBLE, Groesse DOUBLE);
CREATE TABLE T_Text (ENum INTEGER PRIMARY KEY, Text TEXT, Schriftart TEXT, Drehung DOUBLE, Hoehe DOUBLE);

CREATE TABLE Node (NodeID INTEGER PRIMARY KEY, ParentID INTEGER, NodeName TEXT);
INSERT INTO Node VALUES (1, 0, '新闻中心'), (2, 1, '国内新闻');

CREATE TABLE Model (ModelID INTEGER PRIMARY KEY, TableName TEXT);
INSERT INTO Model VALUES (1, 'Article');

CREATE TABLE ModelField (ModelID INTEGER, FieldName TEXT, FieldType TEXT, Content TEXT);
INSERT INTO ModelField VALUES (1, 'content', 'MultipleHtmlType', ''), (1, 'author', 'TextType', ''),
    (1, 'Period', 'DoubleDateType', ''), (1, 'Attach', 'FileType', 'ShowSize=True,SizeField=AttachSize');

CREATE TABLE Article (ID INTEGER PRIMARY KEY, content TEXT, author TEXT, Period TEXT, Attach TEXT, AttachSize TEXT);

CREATE TABLE CommonModel (GeneralID INTEGER PRIMARY KEY, NodeID INTEGER, ModelID INTEGER, ItemID INTEGER, TableName TEXT,
    Title TEXT, Status INTEGER, Inputer TEXT, EliteLevel INTEGER, InfoID TEXT, SpecialID TEXT, PdfLink TEXT,
    UpDateType INTEGER, UpDateTime TEXT, ParentTree TEXT);

CREATE TABLE Sensitivity (Word TEXT);
INSERT INTO Sensitivity VALUES ('赌博');

CREATE TABLE PicTure (PicID INTEGER PRIMARY KEY, PicCategID TEXT, PicUrl TEXT, PicUpTime TEXT, PicSize INTEGER);

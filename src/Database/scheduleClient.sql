-- schedule database: the office's works, assignments, hours and inventory (SQLite stands in for SQL Server).
CREATE TABLE [Params] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [Value] nvarchar
);
INSERT INTO [Params] ([Name], [Value]) VALUES ('doControl', '1');
INSERT INTO [Params] ([Name], [Value]) VALUES ('Version', '1.0.0.0');

-- general database: versions of the plug-ins, licences and shared reference data. No licence row is seeded.
CREATE TABLE [License] (
  [UID] nvarchar,
  [DurationInDays] integer NOT NULL,
  [Email] nvarchar,
  [GenerateDate] datetime NOT NULL,
  [Product] nvarchar,
  [LicBase64] nvarchar,
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [isActive] bit NOT NULL
);
CREATE TABLE [Version] (
  [Plugin] nvarchar,
  [Number] nvarchar,
  [Info] nvarchar,
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Data] blob
);
CREATE TABLE [C__MigrationHistory] (
  [MigrationId] nvarchar NOT NULL,
  [ContextKey] nvarchar NOT NULL,
  [Model] blob,
  [ProductVersion] nvarchar,
  PRIMARY KEY ([MigrationId], [ContextKey])
);
CREATE TABLE [Drawing] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [YachtType] nvarchar,
  [LengthCondition] nvarchar,
  [NameTr] nvarchar,
  [ParentName] nvarchar,
  [ParentNameTr] nvarchar,
  [ParentNumber] integer NOT NULL,
  [Number] integer NOT NULL,
  [CE] bit NOT NULL,
  [RINA] bit NOT NULL,
  [BV] bit NOT NULL
);
CREATE TABLE [Drawings] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [YachtType] nvarchar,
  [LengthCondition] nvarchar,
  [NameTr] nvarchar,
  [ParentName] nvarchar,
  [ParentNameTr] nvarchar,
  [ParentNumber] integer NOT NULL,
  [Number] integer NOT NULL,
  [CE] bit NOT NULL,
  [RINA] bit NOT NULL,
  [BV] bit NOT NULL
);
CREATE TABLE [Material] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [Density] real NOT NULL
);
CREATE TABLE [Materials] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [Density] real NOT NULL
);
CREATE TABLE [Projects] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar
);
CREATE TABLE [Shipyard] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [ServerID] integer NOT NULL,
  [UiName] nvarchar
);
CREATE TABLE [Shipyards] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [ServerID] integer NOT NULL,
  [UiName] nvarchar
);
CREATE TABLE [Users] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar
);
CREATE TABLE [Versions] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Plugin] nvarchar,
  [Number] nvarchar,
  [Info] nvarchar
);

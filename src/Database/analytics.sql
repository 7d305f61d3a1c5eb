-- analytics database: yachts and their weight items (SQLite stands in for SQL Server).
CREATE TABLE [Yacht] (
  [Name] nvarchar,
  [Beam] real NOT NULL,
  [Draught] real NOT NULL,
  [Mastori] integer NOT NULL,
  [BlockCount] integer NOT NULL,
  [FrameSpacing] integer NOT NULL,
  [DeckNumber] integer NOT NULL,
  [YachtType] nvarchar,
  [HullType] nvarchar,
  [MaxPassengers] integer NOT NULL,
  [MaxCrew] integer NOT NULL,
  [HullMaterialID] integer NOT NULL,
  [SSMaterialID] integer NOT NULL,
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [LengthWaterline] real NOT NULL,
  [LengthOverall] real NOT NULL,
  [Depth] real NOT NULL,
  [FuelCapacity] real NOT NULL,
  [GrossTonnage] real NOT NULL,
  [CompanyID] integer NOT NULL,
  [HullData] blob
);
CREATE TABLE [Category] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [CompanyID] integer,
  [Order] integer
);
CREATE TABLE [SubCategory] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [CategoryID] integer
);
CREATE TABLE [WeightInfo] (
  [YachtID] integer NOT NULL,
  [Weight] real NOT NULL,
  [Location] nvarchar,
  [LCG] real NOT NULL,
  [TCG] real NOT NULL,
  [VCG] real NOT NULL,
  [Category] nvarchar,
  [SubCategoryID] integer,
  [Item] nvarchar,
  [Brand] nvarchar,
  [LastEdit] datetime,
  [Area] real,
  [Density] real,
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Margin] real,
  [OnboardRatio] real,
  [ActualWeight] real,
  [Status] nvarchar,
  [Quantity] integer,
  [CategoryID] integer,
  [UnitWeight] real
);

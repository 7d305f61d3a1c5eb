-- schedule database: the office's works, assignments, hours and inventory (SQLite stands in for SQL Server).
-- Foreign keys are declared where the code's comments say the server has them; the connection strings
-- turn SQLite's enforcement on, as SQL Server enforces them.
CREATE TABLE [Company] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar
);
CREATE TABLE [User] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [Status] nvarchar,
  [CompanyID] integer NOT NULL
);
CREATE TABLE [Project] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [CompanyID] integer NOT NULL,
  [IsComplete] bit NOT NULL
);
CREATE TABLE [Department] (
  [Name] nvarchar,
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [CompanyID] integer NOT NULL
);
CREATE TABLE [Discipline] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [CompanyID] integer NOT NULL
);
CREATE TABLE [Folder] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [CompanyID] integer NOT NULL
);
CREATE TABLE [Resource] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [CompanyID] integer NOT NULL
);
CREATE TABLE [CompanySetting] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [ValueBool] bit,
  [CompanyID] integer NOT NULL,
  [ValueString] nvarchar
);
CREATE TABLE [Serialized] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [CompanyID] integer NOT NULL,
  [Name] nvarchar,
  [Data] blob
);
CREATE TABLE [Params] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [Value] nvarchar
);
CREATE TABLE [UserDiscipline] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [UserID] integer NOT NULL,
  [DisciplineID] integer NOT NULL
);
CREATE TABLE [Hiearchy] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [MasterUserID] integer NOT NULL,
  [ChildUserID] integer NOT NULL
);
CREATE TABLE [MasterApproveDate] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [MasterUserID] integer NOT NULL,
  [MostRecentApproveDate] datetime NOT NULL
);
CREATE TABLE [Work] (
  [Name] nvarchar,
  [EstimatedDuration] real NOT NULL,
  [Completed] bit NOT NULL,
  [Type] nvarchar,
  [ProjectID] integer NOT NULL,
  [AddedByID] integer NOT NULL,
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [JDOC] nvarchar,
  [WBS] nvarchar,
  [Sheet] nvarchar,
  [FolderID] integer NOT NULL REFERENCES [Folder] ([ID]),
  [DisciplineID] integer NOT NULL,
  [Title] nvarchar,
  [Subtitle] nvarchar,
  [DrawingNo] nvarchar,
  [StartDate] datetime,
  [EndDate] datetime,
  [EstimatedDurationFromActual] real,
  [ResourceID] integer REFERENCES [Resource] ([ID]),
  [IsStarted] bit,
  [ActivationID] nvarchar
);
CREATE TABLE [WorkDetail] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [WorkID] integer NOT NULL REFERENCES [Work] ([ID]),
  [Email] nvarchar,
  [Description] nvarchar
);
CREATE TABLE [WorkAfford] (
  [Hours] real NOT NULL,
  [Date] datetime NOT NULL,
  [OVERWORK] bit NOT NULL,
  [isRevision] bit,
  [PersonID] integer NOT NULL,
  [ProjectID] integer NOT NULL,
  [WorkID] integer NOT NULL REFERENCES [Work] ([ID]),
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Status] nvarchar,
  [Detail] nvarchar,
  [RejectDetail] nvarchar
);
CREATE TABLE [Assignment] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [AssignedToID] integer,
  [Priority] integer NOT NULL,
  [WorkID] integer REFERENCES [Work] ([ID]),
  [WorkName] nvarchar,
  [Type] nvarchar,
  [Deadline] datetime,
  [ProjectID] integer NOT NULL,
  [AssignedByID] integer NOT NULL,
  [Status] nvarchar,
  [DepartmentID] integer NOT NULL,
  [ControllerID] integer,
  [CreateDate] datetime NOT NULL,
  [ProgressStartDate] datetime,
  [EmployeeCompleteDate] datetime,
  [ControllerApproveDate] datetime,
  [CloseDate] datetime
);
CREATE TABLE [AssignmentMessage] (
  [OwnerID] integer NOT NULL,
  [OwnerStatus] nvarchar,
  [Text] nvarchar,
  [CreateDate] datetime NOT NULL,
  [AssignmentID] integer NOT NULL REFERENCES [Assignment] ([ID]),
  [ID] integer PRIMARY KEY AUTOINCREMENT
);
CREATE TABLE [Meeting] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [Date] datetime NOT NULL,
  [ProjectID] integer NOT NULL,
  [Note] nvarchar
);
CREATE TABLE [MeetingNote] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [MeetingID] integer NOT NULL,
  [Text] nvarchar,
  [Type] nvarchar,
  [Responsible] nvarchar,
  [DueDate] datetime
);
CREATE TABLE [QASubject] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [CompanyID] integer NOT NULL
);
CREATE TABLE [QAReportItemType] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [SubjectID] integer NOT NULL
);
CREATE TABLE [QAReport] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [ProjectID] integer NOT NULL,
  [QASubjectID] integer NOT NULL,
  [WorkID] integer NOT NULL REFERENCES [Work] ([ID]),
  [UserID] integer NOT NULL,
  [Date] datetime NOT NULL
);
CREATE TABLE [QAReportItem] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [QAReportID] integer NOT NULL REFERENCES [QAReport] ([ID]),
  [QAReportItemTypeID] integer NOT NULL,
  [IsControlled] bit NOT NULL,
  [Note] nvarchar
);
CREATE TABLE [EquipmentSystem] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [CompanyID] integer NOT NULL
);
CREATE TABLE [EquipmentSubCategory] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [Name] nvarchar,
  [EquipmentSystemID] integer NOT NULL REFERENCES [EquipmentSystem] ([ID])
);
CREATE TABLE [Equipment] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [EquipmentSystemID] integer NOT NULL,
  [Brand] nvarchar,
  [Model] nvarchar,
  [Notes] nvarchar,
  [CompanyID] integer NOT NULL,
  [GeneralDescription] nvarchar,
  -- Checked at commit: the model has no association here, so EF can't order a system's deletes by it.
  [EquipmentSubCategoryID] integer REFERENCES [EquipmentSubCategory] ([ID]) DEFERRABLE INITIALLY DEFERRED,
  [Watertightness] nvarchar,
  [ClearOpeningHxB] nvarchar,
  [CutoutHxB] nvarchar,
  [FireClass] nvarchar,
  [Weight] nvarchar
);
CREATE TABLE [ProjectEquipment] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [EquipmentID] integer NOT NULL REFERENCES [Equipment] ([ID]),
  [ProjectID] integer NOT NULL,
  [Quantity] integer NOT NULL,
  [PoseNumber] nvarchar,
  [Position] nvarchar,
  [SillHeightAbFinishedDeck] nvarchar,
  [HasDrawing] bit NOT NULL,
  [IsOrdered] bit NOT NULL,
  [Source] nvarchar
);
CREATE TABLE [EquipmentLink] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [SchedulerID] integer REFERENCES [ProjectEquipment] ([ID]),
  [WeightID] integer
);
CREATE TABLE [ProjectLink] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [SchedulerID] integer,
  [WeightID] integer
);
CREATE TABLE [Transmittal] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [ProjectID] integer NOT NULL,
  [RefCode] nvarchar,
  [Date] datetime NOT NULL,
  [UserID] integer NOT NULL
);
CREATE TABLE [TransmittalDwg] (
  [ID] integer PRIMARY KEY AUTOINCREMENT,
  [TransmittalID] integer NOT NULL,
  [Name] nvarchar,
  [No] nvarchar
);
INSERT INTO [Company] ([ID], [Name]) VALUES (1, 'Valvivel Design');
INSERT INTO [Params] ([Name], [Value]) VALUES ('doControl', '1');
INSERT INTO [Params] ([Name], [Value]) VALUES ('Version', '1.0.0.0');

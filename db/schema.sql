-- The tables of the Publish WebJob's library database (SQLite). A Guid is upper-case TEXT, as EF Core writes it;
-- an enum is its INTEGER value.
CREATE TABLE Bases (
    Id TEXT NOT NULL PRIMARY KEY,
    LockSource INTEGER NOT NULL DEFAULT 0,
    LockedBy TEXT
);

CREATE TABLE Changesets (
    Id TEXT NOT NULL PRIMARY KEY,
    BaseId TEXT NOT NULL REFERENCES Bases (Id),
    Status INTEGER NOT NULL,
    IsMarkedForDelete INTEGER NOT NULL DEFAULT 0,
    PublishedBy TEXT,
    PublishedByEmployeeId TEXT
);

CREATE TABLE BaseOperations (
    Id TEXT NOT NULL PRIMARY KEY,
    BaseId TEXT NOT NULL REFERENCES Bases (Id),
    OperationType INTEGER NOT NULL,
    ChangesetId TEXT NOT NULL,
    SourceChangesetId TEXT NOT NULL
);

CREATE TABLE Users (
    Username NVARCHAR(100) NOT NULL PRIMARY KEY,
    Password NVARCHAR(100) NOT NULL,
    Role INT NOT NULL,
    Room INT,
    Ip VARCHAR(50),
    Avatar VARCHAR(20)
);

CREATE TABLE Host (
    RoomID VARCHAR(50) NOT NULL PRIMARY KEY,
    RoomName VARCHAR(200),
    HostName VARCHAR(200),
    HostIP NVARCHAR(50),
    Port INT,
    LastTime DATETIME,
    Password VARCHAR(100),
    Status BIT NOT NULL
);

-- #31: the demo installation's database (install DEMO): users, roles, clients, rights and restrictions, as sign-in
-- reads and writes them. Demo data: client 1 "Demo", user admin (password "secret"; PASSWD is the password's hash as
-- VfmFactory checks it) in role Administratoren, which has the global right Administrator and client 1.

CREATE TABLE dbo.T_OBJ26 (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    M int NULL,
    USERID nvarchar(200) NOT NULL,
    LOGIN nvarchar(200) NULL,
    PASSWD nvarchar(200) NULL,
    ACCDOM nvarchar(200) NULL,
    ACCTYPE bigint NULL,
    USERACC bigint NULL,
    DEFWORLD nvarchar(200) NULL,
    USERLOCALE nvarchar(10) NULL,
    PWCHANGEDATE datetime NULL,
    F1 nvarchar(200) NULL,
    F2 nvarchar(200) NULL
);

CREATE TABLE dbo.T_ROLE (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    NAME nvarchar(200) NOT NULL,
    ROLETREE nvarchar(200) NOT NULL,
    LFT int NOT NULL,
    RGT int NOT NULL,
    PERS_FUNCTIONALGROUP bit NULL,
    ICON nvarchar(200) NULL,
    STARTDATE datetime NULL,
    ENDDATE datetime NULL,
    PWPOLICY bit NULL
);

CREATE TABLE dbo.T_USERROLE (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    USERID uniqueidentifier NOT NULL,
    ROLEID uniqueidentifier NOT NULL
);

CREATE TABLE dbo.T_MANDANT (
    CLIENTID int NOT NULL PRIMARY KEY,
    CLIENTNAME nvarchar(200) NOT NULL,
    CURRENCY nvarchar(50) NULL,
    TIMEZONE nvarchar(100) NULL,
    NONACTIVE bit NULL
);

CREATE TABLE dbo.T_MANDANT_USER (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    CLIENTID int NOT NULL,
    ROLE nvarchar(200) NOT NULL,
    USERNAME nvarchar(200) NULL,
    PCNAME nvarchar(200) NULL,
    TIMESTEMP nvarchar(20) NULL,
    PCUSERNAME nvarchar(200) NULL
);

CREATE TABLE dbo.T_GLOBALRIGHT (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    GLOBALRIGHT nvarchar(max) NULL
);

CREATE TABLE dbo.T_GLOBALRIGHTROLE (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    RIGHTID uniqueidentifier NOT NULL,
    ROLE nvarchar(200) NOT NULL
);

CREATE TABLE dbo.T_TABLERIGHT (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    TABLERIGHT int NOT NULL,
    TABLENO int NOT NULL
);

CREATE TABLE dbo.T_TABLERIGHTROLE (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    RIGHTID uniqueidentifier NOT NULL,
    ROLE nvarchar(200) NOT NULL
);

CREATE TABLE dbo.T_FIELDRIGHT (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    FIELDRIGHT int NOT NULL,
    TABLENO int NOT NULL,
    FIELDID int NOT NULL
);

CREATE TABLE dbo.T_FIELDRIGHTROLE (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    RIGHTID uniqueidentifier NOT NULL,
    ROLE nvarchar(200) NOT NULL
);

CREATE TABLE dbo.T_RESTRICT (
    G uniqueidentifier NOT NULL PRIMARY KEY,
    F1 nvarchar(200) NOT NULL,
    F2 nvarchar(200) NULL,
    F3 nvarchar(max) NULL,
    USERNAME nvarchar(200) NULL,
    PCNAME nvarchar(200) NULL,
    TIMESTEMP nvarchar(20) NULL,
    PCUSERNAME nvarchar(200) NULL,
    ISANDRESTRICTION bit NULL
);

CREATE TABLE dbo.T_MASTERINIT (
    F1 nvarchar(10) NULL,
    F3 nvarchar(10) NULL,
    USERNAME nvarchar(200) NULL,
    PCNAME nvarchar(200) NULL,
    TIMESTEMP nvarchar(20) NULL,
    PCUSERNAME nvarchar(200) NULL
);

INSERT INTO dbo.T_MANDANT (CLIENTID, CLIENTNAME, CURRENCY, TIMEZONE, NONACTIVE) VALUES (1, N'Demo', N'Euro', NULL, 0);

INSERT INTO dbo.T_OBJ26 (G, M, USERID, LOGIN, PASSWD, ACCDOM, ACCTYPE, USERACC, DEFWORLD, USERLOCALE, PWCHANGEDATE)
VALUES ('0b5e7c1a-3f0e-4c52-9d51-6a3e2f1c0001', 1, N'admin', N'admin', N'K7gNU3sdo+OL0wNhqoVWhr3g6s1xYv72ol/pe/Unols=', NULL, 1, 1, NULL, N'de-DE', NULL);

INSERT INTO dbo.T_ROLE (G, NAME, ROLETREE, LFT, RGT, PERS_FUNCTIONALGROUP, ICON, STARTDATE, ENDDATE, PWPOLICY)
VALUES ('0b5e7c1a-3f0e-4c52-9d51-6a3e2f1c0002', N'Administratoren', N'Administratoren', 1, 2, 0, NULL, NULL, NULL, 0);

INSERT INTO dbo.T_USERROLE (G, USERID, ROLEID)
VALUES ('0b5e7c1a-3f0e-4c52-9d51-6a3e2f1c0003', '0b5e7c1a-3f0e-4c52-9d51-6a3e2f1c0001', '0b5e7c1a-3f0e-4c52-9d51-6a3e2f1c0002');

INSERT INTO dbo.T_MANDANT_USER (G, CLIENTID, ROLE) VALUES ('0b5e7c1a-3f0e-4c52-9d51-6a3e2f1c0004', 1, N'Administratoren');

-- the global right Administrator (1) as BitEncoder stores it
INSERT INTO dbo.T_GLOBALRIGHT (G, GLOBALRIGHT) VALUES ('0b5e7c1a-3f0e-4c52-9d51-6a3e2f1c0005', N'01');
INSERT INTO dbo.T_GLOBALRIGHTROLE (G, RIGHTID, ROLE) VALUES ('0b5e7c1a-3f0e-4c52-9d51-6a3e2f1c0006', '0b5e7c1a-3f0e-4c52-9d51-6a3e2f1c0005', N'Administratoren');

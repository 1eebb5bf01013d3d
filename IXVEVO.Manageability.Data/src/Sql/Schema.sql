-- Tables read and written by the MsSql data sources of IXVEVO.Manageability.Data (MsSqlPlatformList,
-- MsSqlModelCatalog, MsSqlReferenceImage). Each row holds one whole document as the XML text its
-- file form holds; Name is the reference image's file name, and the platform list and the model
-- catalog are the first row of their table by Name.
CREATE TABLE PlatformList (
    Name NVARCHAR(260) NOT NULL PRIMARY KEY,
    Document NVARCHAR(MAX) NOT NULL
);

CREATE TABLE ModelCatalog (
    Name NVARCHAR(260) NOT NULL PRIMARY KEY,
    Document NVARCHAR(MAX) NOT NULL
);

CREATE TABLE ReferenceImage (
    Name NVARCHAR(260) NOT NULL PRIMARY KEY,
    Document NVARCHAR(MAX) NOT NULL
);

-- The tables the cost analysis report reads; the rest of the POS system fills them.
CREATE TABLE IF NOT EXISTS productlevel (
    ProductLevelID INT NOT NULL PRIMARY KEY,
    ProductLevelName VARCHAR(100) NOT NULL,
    ProductLevelOrder INT NOT NULL DEFAULT 0,
    Deleted TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS department (
    DepartmentCode VARCHAR(20) NOT NULL PRIMARY KEY,
    DepartmentName VARCHAR(100) NOT NULL,
    Deleted TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- ProductLevelID: the inventory; InvoiceRef: the department's code
CREATE TABLE IF NOT EXISTS document (
    DocumentID INT NOT NULL PRIMARY KEY,
    ShopID INT NOT NULL,
    DocumentTypeID INT NOT NULL,
    DocumentStatus INT NOT NULL,
    ProductLevelID INT NOT NULL,
    InvoiceRef VARCHAR(20) NULL,
    DocumentDate DATE NOT NULL,
    DocumentYear INT NOT NULL,
    DocumentMonth INT NOT NULL,
    DocumentNumber INT NOT NULL
) DEFAULT CHARSET=utf8mb4;

-- ProductID: the material; UnitID: the line's unit, ProductUnit: the material's small unit;
-- ProductSmallAmount: the quantity in small units; ProductNetPrice: the line's net price
CREATE TABLE IF NOT EXISTS docdetail (
    DocumentID INT NOT NULL,
    ProductID INT NOT NULL,
    ProductAmount DECIMAL(18,4) NOT NULL,
    UnitID INT NOT NULL,
    ProductUnit INT NOT NULL,
    UnitName VARCHAR(50) NOT NULL,
    ProductSmallAmount DECIMAL(18,4) NOT NULL,
    ProductNetPrice DECIMAL(18,4) NOT NULL
) DEFAULT CHARSET=utf8mb4;

-- MovementInStock: 1 where the type brings stock in
CREATE TABLE IF NOT EXISTS documenttype (
    DocumentTypeID INT NOT NULL,
    ShopID INT NOT NULL,
    LangID INT NOT NULL,
    DocumentTypeHeader VARCHAR(20) NOT NULL,
    MovementInStock TINYINT NOT NULL DEFAULT 0,
    PRIMARY KEY (DocumentTypeID, ShopID, LangID)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS materials (
    MaterialID INT NOT NULL PRIMARY KEY,
    MaterialCode VARCHAR(50) NOT NULL,
    MaterialName VARCHAR(200) NOT NULL,
    MaterialDeptID INT NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS materialdept (
    MaterialDeptID INT NOT NULL PRIMARY KEY,
    MaterialDeptCode VARCHAR(50) NOT NULL,
    MaterialDeptName VARCHAR(100) NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS unitratio (
    UnitLargeID INT NOT NULL,
    UnitSmallID INT NOT NULL,
    UnitSmallRatio DECIMAL(18,4) NOT NULL,
    PRIMARY KEY (UnitLargeID, UnitSmallID)
) DEFAULT CHARSET=utf8mb4;

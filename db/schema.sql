-- SOLRANEX database (PostgreSQL dialect of the Cube's SQL Server tables), from Common.DbPropertyLayer.
-- Identifiers are unquoted, so PostgreSQL keeps them in lower case; Dapper matches columns case-insensitively.

CREATE TABLE Bank (
    Id            bigserial PRIMARY KEY,
    Code          varchar(50),
    Name          varchar(200) NOT NULL,
    Logo          bytea,
    MonoLogo      bytea,
    InsertionDate timestamp DEFAULT now(),
    UpdateDate    timestamp
);

CREATE TABLE ExchangeRate (
    Id           bigserial PRIMARY KEY,
    CurrencyName varchar(100) NOT NULL,
    CurrencyCode varchar(10) NOT NULL UNIQUE,
    Buy          numeric(18, 6) NOT NULL,
    Sell         numeric(18, 6) NOT NULL
);

CREATE TABLE ConfParameter (
    Id          bigserial PRIMARY KEY,
    BankId      bigint REFERENCES Bank (Id),
    ParamKey    varchar(200) NOT NULL,
    ParamValue  text,
    IsSystem    boolean NOT NULL DEFAULT false,
    IsEncrypted boolean NOT NULL DEFAULT false,
    Description text
);
CREATE UNIQUE INDEX ConfParameter_Key ON ConfParameter (coalesce(BankId, 0), ParamKey);

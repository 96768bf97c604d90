-- The invoice table that GestioneDatabase inserts into and searches (SQL Server).
CREATE TABLE T2_FattureElettroniche (
    Intermediario INT NOT NULL,            -- 1 WebTec, 2 FatturaPerTutti
    TipoFattura INT NOT NULL,              -- 1 received
    IdIntermediario INT NULL,              -- the intermediary's id of the invoice
    idSDI NVARCHAR(50) NULL,
    RagioneSociale NVARCHAR(200) NULL,
    CodiceFiscale NVARCHAR(28) NULL,
    TipoDocumento NVARCHAR(10) NULL,
    DataDocumento DATETIME NULL,
    ImportoFattura FLOAT NULL,
    NDocumento NVARCHAR(50) NULL,
    DataOraInvioRicezione DATETIME NULL,
    NomeFileXml NVARCHAR(260) NULL,
    CodiceStatoGestionale INT NULL         -- StatoGestionale
);

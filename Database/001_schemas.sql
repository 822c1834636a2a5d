-- 001_schemas.sql
-- The schemas the service desk's SQL names. dbo exists already. JALDETRO is declared once:
-- SQL Server compares names case-insensitively, so the code's "jaldetro." and "JALDETRO." are the
-- same schema. Each CREATE SCHEMA has to stand alone in its batch.
CREATE SCHEMA kasadmin
GO
CREATE SCHEMA JALDETRO
GO
CREATE SCHEMA hermes
GO
CREATE SCHEMA logging
GO
CREATE SCHEMA reportCenter
GO
CREATE SCHEMA ksb
GO
CREATE SCHEMA psa
GO
CREATE SCHEMA tree
GO
CREATE SCHEMA AgentProcedures
GO
CREATE SCHEMA Inventory
GO

-- A stage "Working" of the example desk whose entry procedure is the one the procedure editor saved
-- (examples/procedures/save-new.json; put the Id its save answered in place of PROCEDURE-ID).
INSERT INTO kasadmin.SDStage (id, ref, partitionId, codeRef, orgServDeskDefnFK, stageTranType, stageKProcFK)
VALUES (133, 'Standard||Working', 1, 'Working', 101, 'Middle', PROCEDURE-ID)
GO

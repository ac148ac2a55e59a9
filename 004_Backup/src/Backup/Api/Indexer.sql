-- Schema of a backup's index, run on every create and open (so each statement tolerates an existing index).
CREATE TABLE IF NOT EXISTS `backupparts` (`id` INTEGER PRIMARY KEY AUTOINCREMENT, `date` DATETIME, `filescount` INTEGER, `deletecount` INTEGER);
CREATE TABLE IF NOT EXISTS `fileinfo` (`id` INTEGER PRIMARY KEY AUTOINCREMENT, `name` TEXT, `path` TEXT, `lastwritetime` DATETIME, `length` INTEGER,
    `backuppartid` INTEGER, `partscount` INTEGER, `pathLength` INTEGER GENERATED ALWAYS AS (length(`path`)) VIRTUAL);
-- Grouped by path and name, the queries take a file's first row in this order: its newest version (up to the part asked for).
CREATE INDEX IF NOT EXISTS `fileinfo_path` ON `fileinfo` (`path`, `name`, `id` DESC, `backuppartid`);
CREATE TABLE IF NOT EXISTS `fileparts` (`id` INTEGER PRIMARY KEY AUTOINCREMENT, `fileid` INTEGER, `startpos` INTEGER, `endpos` INTEGER, `backupparts` INTEGER, `compression` INTEGER);
CREATE INDEX IF NOT EXISTS `fileparts_fileid` ON `fileparts` (`fileid`);
-- A deleted file: `id` is the deleted file's id, marked in part `backuppartid`.
CREATE TABLE IF NOT EXISTS `filedelete` (`idfile` INTEGER, `backuppartid` INTEGER, `id` INTEGER GENERATED ALWAYS AS (`idfile`) VIRTUAL);
CREATE TABLE IF NOT EXISTS `tempfiles` (`lastwritetimeutc` DATETIME, `name` TEXT, `path` TEXT);
CREATE TABLE IF NOT EXISTS `fileids` (`id` INTEGER PRIMARY KEY);
-- ftsdocid is the file's id once all its parts are recorded, else 0 (a file cut off by a crash, which Repair removes).
CREATE VIEW IF NOT EXISTS `fileinfo_offset` AS
    SELECT `id`, `id` AS `docid`,
        CASE WHEN `partscount` = (SELECT COUNT(*) FROM `fileparts` WHERE `fileparts`.`fileid` = `fileinfo`.`id`) THEN `id` ELSE 0 END AS `ftsdocid`
    FROM `fileinfo`;
-- fileCount counts all files and ftsoffset the complete ones: they differ while Repair has work to do.
-- A base path is the first folder of a file's path (the drive on Windows).
CREATE VIEW IF NOT EXISTS `info` AS
    SELECT 'fileCount' AS `name`, COUNT(*) AS `value` FROM `fileinfo`
    UNION ALL SELECT DISTINCT 'basepath', substr(`path`, 1, instr(`path` || '\', '\') - 1) FROM `fileinfo`;
CREATE VIEW IF NOT EXISTS `ftsoffset` AS
    SELECT COUNT(*) AS `count` FROM `fileinfo_offset` WHERE `ftsdocid` = `id`;

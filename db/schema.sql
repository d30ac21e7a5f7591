-- The site's database on MariaDB: every connection name of web.config points here.
-- It can be loaded again over an existing database: settings and messages already there are kept.
CREATE DATABASE IF NOT EXISTS ftpg CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'ftpg'@'localhost' IDENTIFIED BY 'ftpg';
CREATE USER IF NOT EXISTS 'ftpg'@'127.0.0.1' IDENTIFIED BY 'ftpg';
GRANT ALL PRIVILEGES ON ftpg.* TO 'ftpg'@'localhost';
GRANT ALL PRIVILEGES ON ftpg.* TO 'ftpg'@'127.0.0.1';
USE ftpg;

-- PG administrator's settings (PGConfigManager)
CREATE TABLE IF NOT EXISTS PG_SETTINGS (
    sKey VARCHAR(100) NOT NULL PRIMARY KEY,
    sValue VARCHAR(1000) NOT NULL DEFAULT ''
);

-- Message texts (MsgManager) and disclaimers (GenericMethods.GetDisclaimerDetails)
CREATE TABLE IF NOT EXISTS MSG_MASTER (
    sMsgCode VARCHAR(50) NOT NULL PRIMARY KEY,
    sMsgText TEXT NOT NULL
);

CREATE TABLE IF NOT EXISTS PAGE_MENU (
    sMenuName VARCHAR(50) NOT NULL,
    nSequenceId INT NOT NULL,
    sItemText VARCHAR(100) NOT NULL,
    sItemUrl VARCHAR(500) NOT NULL,
    PRIMARY KEY (sMenuName, nSequenceId)
);

-- Trading users with their web session, allowed segments and products, bank template (trading platform's data)
CREATE TABLE IF NOT EXISTS USER_MASTER (
    sUserId VARCHAR(50) NOT NULL,
    sGroupId VARCHAR(50) NOT NULL,
    sUserCode VARCHAR(50) NOT NULL,
    sGroupCode VARCHAR(50) NOT NULL,
    sDealerCode VARCHAR(50) NOT NULL DEFAULT '',
    sManagerVersion VARCHAR(20) NOT NULL,
    sSessionId VARCHAR(100) NOT NULL DEFAULT '',
    bOdinUser BOOLEAN NOT NULL DEFAULT FALSE,
    bLoginThroughOdin BOOLEAN NOT NULL DEFAULT FALSE,
    bInactive BOOLEAN NOT NULL DEFAULT FALSE,
    sMktSegments VARCHAR(500) NOT NULL DEFAULT '',
    sProductsAllowed VARCHAR(100) NOT NULL DEFAULT '',
    sBankTemplate VARCHAR(500) NOT NULL DEFAULT '',
    nValidHold INT NOT NULL DEFAULT 0,
    sOMConString VARCHAR(100) NOT NULL DEFAULT 'OM',
    sOCProfileDBConString VARCHAR(100) NOT NULL DEFAULT 'OCProfile',
    sPGWDBConString VARCHAR(100) NOT NULL DEFAULT 'PGW',
    sRMSMsmqPath VARCHAR(200) NOT NULL DEFAULT '',
    PRIMARY KEY (sUserId, sGroupId)
);

CREATE TABLE IF NOT EXISTS WA_MANAGER_STATUS (
    sManagerId VARCHAR(50) NOT NULL PRIMARY KEY,
    sStatus VARCHAR(10) NOT NULL
);

CREATE TABLE IF NOT EXISTS PG_PRODUCT_MASTER (
    sProductId VARCHAR(10) NOT NULL PRIMARY KEY,
    sProductName VARCHAR(100) NOT NULL,
    bSystemProduct BOOLEAN NOT NULL DEFAULT TRUE,
    nOMMktSegId INT NOT NULL,
    nSequenceId INT NOT NULL,
    nBankMapping INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS PG_PRODUCT_PERIODICITY (
    sProductId VARCHAR(10) NOT NULL,
    nPGPeriodicityId INT NOT NULL,
    PRIMARY KEY (sProductId, nPGPeriodicityId)
);

-- The RMS's funds view: one row a head ('Available Balance', 'Cash Deposit', ...) a periodicity, in rupees
CREATE TABLE IF NOT EXISTS RMS_FUNDS_VIEW (
    sUserId VARCHAR(50) NOT NULL,
    sGroupId VARCHAR(50) NOT NULL,
    nPeriodicity BIGINT NOT NULL,
    nMarketSegmentId INT NOT NULL,
    sHead VARCHAR(100) NOT NULL,
    nAmount DECIMAL(18, 2) NOT NULL,
    PRIMARY KEY (sUserId, sGroupId, nPeriodicity, sHead)
);

CREATE TABLE IF NOT EXISTS RMS_REPORT_REQUEST (
    nRequestId BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    sUserId VARCHAR(50) NOT NULL,
    sGroupId VARCHAR(50) NOT NULL,
    sUserCode VARCHAR(50) NOT NULL,
    sGroupCode VARCHAR(50) NOT NULL,
    sMsmqPath VARCHAR(200) NOT NULL,
    sManagerVersion VARCHAR(20) NOT NULL,
    nReportType INT NOT NULL,
    nReportSubType INT NOT NULL,
    nMarketSegmentId INT NOT NULL,
    nFlag INT NOT NULL,
    dtRequested DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Banks and gateways; bLinkStatus is the bank link's status (BOB, AXISHOLD)
CREATE TABLE IF NOT EXISTS PG_BANK_MASTER (
    sBankId VARCHAR(50) NOT NULL PRIMARY KEY,
    sBankName VARCHAR(100) NOT NULL,
    sBankURL VARCHAR(500) NOT NULL DEFAULT '',
    bActive BOOLEAN NOT NULL DEFAULT TRUE,
    sS2S VARCHAR(20) NULL,
    sBrokerCode VARCHAR(50) NOT NULL DEFAULT '',
    bLinkStatus BOOLEAN NOT NULL DEFAULT TRUE
);

CREATE TABLE IF NOT EXISTS PG_BANK_PRODUCT_MAPPER (
    sProductId VARCHAR(10) NOT NULL,
    sMasterBankId VARCHAR(50) NOT NULL,
    sBankId VARCHAR(50) NOT NULL,
    sAggregatorBankId VARCHAR(50) NOT NULL DEFAULT '',
    sMerchantId VARCHAR(50) NOT NULL DEFAULT '',
    nBlockThirdParty INT NOT NULL DEFAULT 0,
    nGroupId INT NOT NULL DEFAULT 0,
    sMappedBankName VARCHAR(100) NOT NULL,
    sMemberId VARCHAR(50) NOT NULL DEFAULT '',
    PRIMARY KEY (sProductId, sMasterBankId, sBankId, sMemberId)
);

-- The users' bank accounts (web admin); nProductCode '0' is every product
CREATE TABLE IF NOT EXISTS WA_USER_BANK (
    sUserId VARCHAR(50) NOT NULL,
    sGroupId VARCHAR(50) NOT NULL,
    sBankId VARCHAR(50) NOT NULL,
    sAccountNo VARCHAR(50) NOT NULL,
    sCustomerId VARCHAR(50) NOT NULL,
    nProductCode VARCHAR(10) NOT NULL DEFAULT '0',
    bDefault BOOLEAN NOT NULL DEFAULT FALSE,
    PRIMARY KEY (sUserId, sGroupId, sBankId, sAccountNo, nProductCode)
);

CREATE TABLE IF NOT EXISTS PG_ERROR_CODES (
    sErrorCode VARCHAR(10) NOT NULL PRIMARY KEY,
    sErrorDesc VARCHAR(500) NOT NULL,
    nMessageMode INT NOT NULL
);

-- Requests sent to the banks (balance inquiry 1, hold 2, release 3) and their answers, balances in paise
CREATE TABLE IF NOT EXISTS PG_TRANSACTION (
    sBankId VARCHAR(50) NOT NULL,
    sTransRefNo VARCHAR(50) NOT NULL,
    sUserId VARCHAR(50) NOT NULL,
    sGroupId VARCHAR(50) NOT NULL,
    nTransType INT NOT NULL,
    sAccountNo VARCHAR(50) NOT NULL,
    nAmount DECIMAL(18, 2) NOT NULL,
    sProductCode VARCHAR(10) NOT NULL DEFAULT '',
    bBOBTCPStatus BOOLEAN NOT NULL DEFAULT TRUE,
    bResponseRecd BOOLEAN NOT NULL DEFAULT FALSE,
    nLedgerBalance BIGINT NOT NULL DEFAULT 0,
    nAvailBalance BIGINT NOT NULL DEFAULT 0,
    nBlockedAmt BIGINT NOT NULL DEFAULT 0,
    sResponse VARCHAR(500) NOT NULL DEFAULT '',
    nDate BIGINT NOT NULL,
    sCreatedBy VARCHAR(50) NOT NULL DEFAULT '',
    PRIMARY KEY (sBankId, sTransRefNo)
);

CREATE SEQUENCE IF NOT EXISTS SEQ_PG_UNIQUE_ID START WITH 1 INCREMENT BY 1;

INSERT IGNORE INTO PG_SETTINGS (sKey, sValue) VALUES
    ('PG_ALLOWEDBANKS', ''),
    ('PG_SEPERATOR_AMOUNT', 'INDIAN'),
    ('ATOM_MINIMUM_AMOUNT', '100'),
    ('PG_CHECK_BALANCE_LINK_TEXT', 'Check Balance'),
    ('PG_BLOCKED_AMOUNT_TEXT', 'Blocked Amount'),
    ('PG_AVAILABLE_BALANCE_TEXT', 'Available Balance'),
    ('PG_LEDGER_BALANCE_TEXT', 'Ledger Balance'),
    ('PG_RELEASABLE_AMOUNT_TEXT', 'Releasable Amount'),
    ('PG_SIB_CHECKBALANCE', 'ON'),
    ('PG_HOLD_EXPIRY_DAYS', '30'),
    ('WAVE_PRIMARY_PG_OPTION', 'NB'),
    ('PG_EXTERNAL_FUND_TRANSFER_STATUS', 'OFF'),
    ('PG_EXTERNAL_FUND_TRANSFER_URL', ''),
    ('PG_SHOW_PG_ACTIVEBANKS_LINK_IN_IWIN', 'OFF'),
    ('PG_RALLETIX_SIBHOLD', 'OFF'),
    ('PG_TransactionCharge_DisplayName', 'Transaction Charge'),
    ('PG_TransactionCharge', '0'),
    ('PG_TransactionCharge_Included', 'N'),
    ('PG_TransactionCharge_Display', 'OFF'),
    ('PG_FUND_TRANSFER_MAX_AMT_ALLOWED', '20000000'),
    ('PG_ALLOW_NON_SYSTEM_PRODUCT', 'ON'),
    ('PG_EXCHANGES_ALLOWED', 'ON'),
    ('PG_FUNDTRANSFER_IPO_OR_MF_PRODUCT_DISPLAY', 'OFF'),
    ('UCOHOLD_PG_BUTTON_CAPTION', 'Sync UCO Hold'),
    ('PG_BOB_DISPLAY_RELEASABLE_AMOUNT', 'ON'),
    ('PG_BOB_REQUEST_DBPOLL_COUNT', '5'),
    ('PG_BOB_REQUEST_SLEEP_INTERVAL', '200'),
    ('SIB_BLKREASON_CODE', '001'),
    ('SIB_SERVER_NAME', 'SIBBAL'),
    ('PG_PROXY_IP', ''),
    ('PG_PROXY_PORT', ''),
    ('PG_PROXY_USERNAME', ''),
    ('PG_PROXY_PWD', ''),
    ('PG_UPIRAZORPAY_VPA_VALIDATE', 'ON'),
    ('PG_DOWNTIME_FROM', ''),
    ('PG_DOWNTIME_TO', ''),
    ('PG_DOWNTIME_MSG', '');

INSERT IGNORE INTO MSG_MASTER (sMsgCode, sMsgText) VALUES
    ('OTP1', 'Please enter the e-Cipher sent to your registered mobile number.'),
    ('PG43', 'The minimum amount for a debit card transfer is Rs. {0}.'),
    ('PG50', 'Transaction not allowed in South Indian Bank HOLD through UPI'),
    ('PG42', 'UPI License or UPI Gateway mapping not available, Please contact the Administrator'),
    ('PG49', 'Net Banking, Debit Card, UPI License or PG Admin Mapping not available, Please contact the Administrator'),
    ('NNSL328', 'Please enter the amount.'),
    ('PG-BA', 'Funds transferred are credited to your trading account once the bank confirms the payment.');

INSERT IGNORE INTO PAGE_MENU (sMenuName, nSequenceId, sItemText, sItemUrl) VALUES
    ('General', 1, 'Transfer Funds', 'SendDataPG.aspx');

INSERT IGNORE INTO PG_ERROR_CODES (sErrorCode, sErrorDesc, nMessageMode) VALUES
    ('0', 'Connected', 1),
    ('-1', 'The bank link is down, kindly try after some time', 1),
    ('-2', 'The trading service is not available, kindly try after some time', 1);

DELIMITER //

DROP PROCEDURE IF EXISTS stp_PGGetSettings //
CREATE PROCEDURE stp_PGGetSettings()
BEGIN
    SELECT sKey, sValue FROM PG_SETTINGS;
END //

DROP PROCEDURE IF EXISTS stp_GetMsgCodeValue //
CREATE PROCEDURE stp_GetMsgCodeValue(IN p_sMsgCode VARCHAR(50))
BEGIN
    SELECT sMsgCode, sMsgText FROM MSG_MASTER WHERE sMsgCode = p_sMsgCode;
END //

DROP PROCEDURE IF EXISTS stp_PGGetDownTime //
CREATE PROCEDURE stp_PGGetDownTime()
BEGIN
    SELECT IF(f.sValue <> '' AND t.sValue <> '' AND NOW() BETWEEN CAST(f.sValue AS DATETIME) AND CAST(t.sValue AS DATETIME), 'True', 'False') AS IsDownTime,
           m.sValue AS PGDowntimeMsg
    FROM PG_SETTINGS f, PG_SETTINGS t, PG_SETTINGS m
    WHERE f.sKey = 'PG_DOWNTIME_FROM' AND t.sKey = 'PG_DOWNTIME_TO' AND m.sKey = 'PG_DOWNTIME_MSG';
END //

DROP PROCEDURE IF EXISTS stp_GetPageMenu //
CREATE PROCEDURE stp_GetPageMenu(IN p_sMenuName VARCHAR(50))
BEGIN
    SELECT sItemText, sItemUrl FROM PAGE_MENU WHERE sMenuName = p_sMenuName ORDER BY nSequenceId;
END //

DROP PROCEDURE IF EXISTS stp_GetUserDetails //
CREATE PROCEDURE stp_GetUserDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
    SELECT * FROM USER_MASTER WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END //

DROP PROCEDURE IF EXISTS stp_GetSessionId //
CREATE PROCEDURE stp_GetSessionId(IN p_sUserId VARCHAR(50))
BEGIN
    SELECT sSessionId FROM USER_MASTER WHERE sUserId = p_sUserId LIMIT 1;
END //

DROP PROCEDURE IF EXISTS stp_GetUserSessionForNetNet //
CREATE PROCEDURE stp_GetUserSessionForNetNet(IN p_sUserCode VARCHAR(50))
BEGIN
    SELECT sSessionId FROM USER_MASTER WHERE sUserCode = p_sUserCode;
END //

DROP PROCEDURE IF EXISTS stp_GetDealerCodeDetails //
CREATE PROCEDURE stp_GetDealerCodeDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
    SELECT sDealerCode, sGroupCode FROM USER_MASTER WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END //

DROP PROCEDURE IF EXISTS stp_GetManagerStatus //
CREATE PROCEDURE stp_GetManagerStatus(IN p_sManagerId VARCHAR(50))
BEGIN
    SELECT sStatus FROM WA_MANAGER_STATUS WHERE sManagerId = p_sManagerId;
END //

DROP PROCEDURE IF EXISTS stp_PGGetOTACDetails //
CREATE PROCEDURE stp_PGGetOTACDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
    SELECT nValidHold AS IsValidHold FROM USER_MASTER WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END //

DROP PROCEDURE IF EXISTS stp_PGGetProducts //
CREATE PROCEDURE stp_PGGetProducts(IN p_sManagerVersion VARCHAR(20))
BEGIN
    SELECT sProductId, sProductName, bSystemProduct, nOMMktSegId, nSequenceId, nBankMapping FROM PG_PRODUCT_MASTER;
    SELECT sProductId, nOMMktSegId AS nMarketSegmentId FROM PG_PRODUCT_MASTER WHERE bSystemProduct = FALSE;
END //

DROP PROCEDURE IF EXISTS stp_GetMappedPeriodicity //
CREATE PROCEDURE stp_GetMappedPeriodicity(IN p_nProductId INT, IN p_sManagerVersion VARCHAR(20))
BEGIN
    SELECT nPGPeriodicityId FROM PG_PRODUCT_PERIODICITY WHERE sProductId = CAST(p_nProductId AS CHAR);
END //

DROP PROCEDURE IF EXISTS stp_RMSBasedFundsViewForAll //
CREATE PROCEDURE stp_RMSBasedFundsViewForAll(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
    SELECT nPeriodicity, nAmount AS nAvailableBalance FROM RMS_FUNDS_VIEW
    WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sHead = 'Available Balance';
END //

DROP PROCEDURE IF EXISTS stp_PGGetAvailableProductBalanceForMFIPO //
CREATE PROCEDURE stp_PGGetAvailableProductBalanceForMFIPO(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_nProductId INT)
BEGIN
    SELECT nPeriodicity, nAmount AS nAvailableBalance FROM RMS_FUNDS_VIEW
    WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sHead = 'Available Balance' AND nPeriodicity = p_nProductId;
END //

-- Available balance in paise of product code 1 (equity: the least of its periodicities), 2 (MF) or 3 (IPO)
DROP PROCEDURE IF EXISTS stp_PGGetAvailableBalance //
CREATE PROCEDURE stp_PGGetAvailableBalance(IN p_sProductCode VARCHAR(10), IN p_sUserId VARCHAR(50), IN p_sType VARCHAR(5), IN p_sGroupId VARCHAR(50))
BEGIN
    SELECT IFNULL(MIN(nAmount), 0) * 100 AS nAmount FROM RMS_FUNDS_VIEW
    WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sHead = 'Available Balance'
      AND CASE p_sProductCode WHEN '2' THEN nPeriodicity = 8 WHEN '3' THEN nPeriodicity = 7 ELSE nPeriodicity NOT IN (7, 8) END;
END //

DROP PROCEDURE IF EXISTS stp_GetSegmentForMarginReport //
CREATE PROCEDURE stp_GetSegmentForMarginReport(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
    SELECT DISTINCT nPeriodicity, nMarketSegmentId FROM RMS_FUNDS_VIEW WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END //

DROP PROCEDURE IF EXISTS stp_RMSInsertReportRequest //
CREATE PROCEDURE stp_RMSInsertReportRequest(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sUserCode VARCHAR(50), IN p_sGroupCode VARCHAR(50),
    IN p_sMsmqPath VARCHAR(200), IN p_sManagerVersion VARCHAR(20), IN p_nReportType INT, IN p_nReportSubType INT, IN p_nMarketSegmentId INT, IN p_nFlag INT)
BEGIN
    INSERT INTO RMS_REPORT_REQUEST (sUserId, sGroupId, sUserCode, sGroupCode, sMsmqPath, sManagerVersion, nReportType, nReportSubType, nMarketSegmentId, nFlag)
    VALUES (p_sUserId, p_sGroupId, p_sUserCode, p_sGroupCode, p_sMsmqPath, p_sManagerVersion, p_nReportType, p_nReportSubType, p_nMarketSegmentId, p_nFlag);
    SELECT LAST_INSERT_ID() AS nRequestId;
END //

DROP PROCEDURE IF EXISTS stp_RMSGetAdvancedFundsView //
CREATE PROCEDURE stp_RMSGetAdvancedFundsView(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_nPeriodicity BIGINT, IN p_sSegment VARCHAR(50))
BEGIN
    SELECT nPeriodicity, sHead, nAmount FROM RMS_FUNDS_VIEW
    WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND nPeriodicity = p_nPeriodicity;
END //

-- Gateways of every product (0), the banks mapped to each product (1), the active banks that the installation is licensed for (2)
DROP PROCEDURE IF EXISTS stp_PGGetBankListMappedToProduct //
CREATE PROCEDURE stp_PGGetBankListMappedToProduct()
BEGIN
    SELECT m.sProductId, m.sMasterBankId, m.sBankId, m.sAggregatorBankId, m.sMerchantId, m.nBlockThirdParty, m.nGroupId, m.sMappedBankName, m.sMemberId
    FROM PG_BANK_PRODUCT_MAPPER m JOIN PG_BANK_MASTER b ON b.sBankId = m.sMasterBankId WHERE b.bActive;
    SELECT DISTINCT m.sProductId, m.sMasterBankId, b.sBankName
    FROM PG_BANK_PRODUCT_MAPPER m JOIN PG_BANK_MASTER b ON b.sBankId = m.sMasterBankId WHERE b.bActive;
    SELECT sBankId AS sMasterBankId, sBankName FROM PG_BANK_MASTER
    WHERE bActive AND FIND_IN_SET(sBankId, (SELECT REPLACE(sValue, ' ', '') FROM PG_SETTINGS WHERE sKey = 'PG_ALLOWEDBANKS')) ORDER BY sBankName;
END //

DROP PROCEDURE IF EXISTS stp_PGGetMasterDebitCardGateway //
CREATE PROCEDURE stp_PGGetMasterDebitCardGateway(IN p_sProductId VARCHAR(10))
BEGIN
    SELECT sMasterBankId, sBankId, sAggregatorBankId, sMerchantId, nBlockThirdParty, nGroupId, sMappedBankName
    FROM PG_BANK_PRODUCT_MAPPER WHERE sMasterBankId = 'ATOMPGDC' AND sProductId = p_sProductId;
END //

DROP PROCEDURE IF EXISTS stp_PGGetUPIGateway //
CREATE PROCEDURE stp_PGGetUPIGateway()
BEGIN
    SELECT sProductId, sMasterBankId, sBankId, sAggregatorBankId, sMerchantId, nBlockThirdParty, nGroupId, sMappedBankName
    FROM PG_BANK_PRODUCT_MAPPER WHERE sMasterBankId LIKE 'UPI%';
END //

DROP PROCEDURE IF EXISTS stp_PGGetS2SBankDetails //
CREATE PROCEDURE stp_PGGetS2SBankDetails()
BEGIN
    SELECT sBankId, sS2S FROM PG_BANK_MASTER WHERE sS2S IS NOT NULL AND bActive;
END //

DROP PROCEDURE IF EXISTS stp_GetActiveBankDetails //
CREATE PROCEDURE stp_GetActiveBankDetails(IN p_sBankId VARCHAR(50))
BEGIN
    SELECT sBankId, sBankName, sBankURL FROM PG_BANK_MASTER WHERE sBankId = p_sBankId AND bActive;
END //

DROP PROCEDURE IF EXISTS stp_GetPGBankBrokerCode //
CREATE PROCEDURE stp_GetPGBankBrokerCode(IN p_sBankId VARCHAR(50))
BEGIN
    SELECT sBrokerCode FROM PG_BANK_MASTER WHERE sBankId = p_sBankId;
END //

DROP PROCEDURE IF EXISTS stp_GetBankProductMappingDetails //
CREATE PROCEDURE stp_GetBankProductMappingDetails(IN p_sBankId VARCHAR(50), IN p_sProductId VARCHAR(10), IN p_sMemberId VARCHAR(50))
BEGIN
    SELECT sMasterBankId, sBankId, sMerchantId FROM PG_BANK_PRODUCT_MAPPER
    WHERE (sBankId = p_sBankId OR sMasterBankId = p_sBankId) AND sProductId = p_sProductId AND (p_sMemberId = '' OR sMemberId = p_sMemberId)
    ORDER BY sBankId = p_sBankId DESC;
END //

DROP PROCEDURE IF EXISTS stp_WAGetUserBankDetails //
CREATE PROCEDURE stp_WAGetUserBankDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sBankId VARCHAR(50), IN p_sAccountNo VARCHAR(50), IN p_sProductId VARCHAR(10))
BEGIN
    SELECT DISTINCT u.sBankId, b.sBankName FROM WA_USER_BANK u JOIN PG_BANK_MASTER b ON b.sBankId = u.sBankId
    WHERE u.sUserId = p_sUserId AND u.sGroupId = p_sGroupId AND (p_sBankId = '' OR u.sBankId = p_sBankId)
      AND (p_sAccountNo = '' OR u.sAccountNo = p_sAccountNo) AND u.nProductCode IN (p_sProductId, '0');
END //

DROP PROCEDURE IF EXISTS stp_GetUserBankDetailsForPG //
CREATE PROCEDURE stp_GetUserBankDetailsForPG(IN p_sUserId VARCHAR(50), IN p_sBankId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
    SELECT sAccountNo, sCustomerId, nProductCode FROM WA_USER_BANK
    WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sBankId = p_sBankId;
END //

DROP PROCEDURE IF EXISTS stp_GetDefaultBankDetails //
CREATE PROCEDURE stp_GetDefaultBankDetails(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sProductId VARCHAR(10))
BEGIN
    SELECT sBankId, sAccountNo, sCustomerId FROM WA_USER_BANK
    WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND bDefault AND nProductCode IN (p_sProductId, '0') LIMIT 1;
END //

DROP PROCEDURE IF EXISTS stp_WAGetUserBankTemplate //
CREATE PROCEDURE stp_WAGetUserBankTemplate(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50))
BEGIN
    SELECT sBankTemplate AS sBankList FROM USER_MASTER WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId;
END //

DROP PROCEDURE IF EXISTS stp_GetUniqueID //
CREATE PROCEDURE stp_GetUniqueID(IN p_nLength INT)
BEGIN
    SELECT LPAD(NEXT VALUE FOR SEQ_PG_UNIQUE_ID, p_nLength, '0') AS sUniqueId;
END //

DROP PROCEDURE IF EXISTS stp_PGBOBGetErrorCodeDetails //
CREATE PROCEDURE stp_PGBOBGetErrorCodeDetails(IN p_sErrorCode VARCHAR(10))
BEGIN
    SELECT sErrorDesc, nMessageMode FROM PG_ERROR_CODES WHERE sErrorCode = p_sErrorCode;
END //

DROP PROCEDURE IF EXISTS stp_PGBOBCheckTCPConnection //
CREATE PROCEDURE stp_PGBOBCheckTCPConnection(IN p_sBankId VARCHAR(50))
BEGIN
    SELECT b.bLinkStatus AS bStatus, e.sErrorDesc, e.nMessageMode
    FROM PG_BANK_MASTER b JOIN PG_ERROR_CODES e ON e.sErrorCode = IF(b.bLinkStatus, '0', '-1')
    WHERE b.sBankId = p_sBankId;
END //

DROP PROCEDURE IF EXISTS stp_PGInsertBOBRequest //
CREATE PROCEDURE stp_PGInsertBOBRequest(IN p_sBankId VARCHAR(50), IN p_sTransRefNo VARCHAR(50), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50),
    IN p_nTransType INT, IN p_sAccountNo VARCHAR(50), IN p_nAmount DECIMAL(18, 2), IN p_sProductCode VARCHAR(10), IN p_sCreatedBy VARCHAR(50))
BEGIN
    REPLACE INTO PG_TRANSACTION (sBankId, sTransRefNo, sUserId, sGroupId, nTransType, sAccountNo, nAmount, sProductCode, nDate, sCreatedBy)
    VALUES (p_sBankId, p_sTransRefNo, p_sUserId, p_sGroupId, p_nTransType, p_sAccountNo, p_nAmount, p_sProductCode, DATE_FORMAT(NOW(), '%Y%m%d'), p_sCreatedBy);
    SELECT ROW_COUNT();
END //

DROP PROCEDURE IF EXISTS stp_PGUpdateBOBResponse //
CREATE PROCEDURE stp_PGUpdateBOBResponse(IN p_sBankId VARCHAR(50), IN p_sTransRefNo VARCHAR(50), IN p_bTCPStatus BOOLEAN, IN p_bResponseRecd BOOLEAN,
    IN p_nLedgerBalance BIGINT, IN p_nAvailBalance BIGINT, IN p_nBlockedAmt BIGINT, IN p_sResponse VARCHAR(500))
BEGIN
    UPDATE PG_TRANSACTION SET bBOBTCPStatus = p_bTCPStatus, bResponseRecd = p_bResponseRecd, nLedgerBalance = p_nLedgerBalance,
        nAvailBalance = p_nAvailBalance, nBlockedAmt = p_nBlockedAmt, sResponse = p_sResponse
    WHERE sBankId = p_sBankId AND sTransRefNo = p_sTransRefNo;
    SELECT ROW_COUNT();
END //

DROP PROCEDURE IF EXISTS stp_PGCheckIfBOBRequestProcessed //
CREATE PROCEDURE stp_PGCheckIfBOBRequestProcessed(IN p_sBankId VARCHAR(50), IN p_sTransRefNo VARCHAR(50), IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50),
    IN p_nTransType INT, IN p_bBalance BOOLEAN)
BEGIN
    SELECT bBOBTCPStatus, bResponseRecd, nLedgerBalance, nAvailBalance, nBlockedAmt, sResponse FROM PG_TRANSACTION
    WHERE sBankId = p_sBankId AND sTransRefNo = p_sTransRefNo AND sUserId = p_sUserId AND sGroupId = p_sGroupId AND nTransType = p_nTransType;
END //

-- Releases answered by the bank today, in rupees
DROP PROCEDURE IF EXISTS stp_PGGetTodaysUploadedReleaseAmount //
CREATE PROCEDURE stp_PGGetTodaysUploadedReleaseAmount(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sBankId VARCHAR(50), IN p_nFromDate BIGINT, IN p_nToDate BIGINT)
BEGIN
    SELECT IFNULL(SUM(nAmount), 0) FROM PG_TRANSACTION
    WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sBankId = p_sBankId AND nTransType = 3 AND bResponseRecd
      AND nDate BETWEEN p_nFromDate AND p_nToDate;
END //

-- Held less released today, in rupees: what may still be released today
DROP PROCEDURE IF EXISTS stp_PGGetTodaysReleaseAmount //
CREATE PROCEDURE stp_PGGetTodaysReleaseAmount(IN p_sUserId VARCHAR(50), IN p_sGroupId VARCHAR(50), IN p_sBankId VARCHAR(50), IN p_nFromDate BIGINT, IN p_nToDate BIGINT, IN p_sProductCode VARCHAR(10))
BEGIN
    SELECT IFNULL(SUM(CASE nTransType WHEN 2 THEN nAmount WHEN 3 THEN -nAmount ELSE 0 END), 0) FROM PG_TRANSACTION
    WHERE sUserId = p_sUserId AND sGroupId = p_sGroupId AND sBankId = p_sBankId AND sProductCode = p_sProductCode AND bResponseRecd
      AND nDate BETWEEN p_nFromDate AND p_nToDate;
END //

DELIMITER ;

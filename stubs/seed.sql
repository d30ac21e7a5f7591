-- Sample data of the hosts the site reads (trading platform login and sessions, the RMS funds view,
-- banks and their product mapping, the users' bank accounts). Loaded after db/schema.sql; it licenses no bank.
-- Bank URLs point at the bank stand-in (stubs/Banks) on 127.0.0.1:8090.
USE ftpg;

DELETE FROM USER_MASTER;
INSERT INTO USER_MASTER (sUserId, sGroupId, sUserCode, sGroupCode, sDealerCode, sManagerVersion, sSessionId, bOdinUser, bLoginThroughOdin,
    sMktSegments, sProductsAllowed, sBankTemplate, nValidHold, sRMSMsmqPath) VALUES
    ('U1001', 'G1', 'UC1001', 'GC1', 'D01', '11.0', 'S1001-7F3A', TRUE, FALSE, '1,2', '2,3', '', 1, 'rms-queue/margin');

DELETE FROM WA_MANAGER_STATUS;
INSERT INTO WA_MANAGER_STATUS (sManagerId, sStatus) VALUES ('M1', '0');

DELETE FROM PG_PRODUCT_MASTER;
INSERT INTO PG_PRODUCT_MASTER (sProductId, sProductName, bSystemProduct, nOMMktSegId, nSequenceId, nBankMapping) VALUES
    ('1', 'Equity', TRUE, 1, 1, 0),
    ('2', 'Derivatives', TRUE, 2, 2, 0),
    ('7', 'IPO', TRUE, 99901, 3, 0),
    ('8', 'Mutual Fund', TRUE, 99902, 4, 0);

DELETE FROM PG_PRODUCT_PERIODICITY;
INSERT INTO PG_PRODUCT_PERIODICITY (sProductId, nPGPeriodicityId) VALUES ('1', 1), ('1', 2), ('2', 3);

DELETE FROM RMS_FUNDS_VIEW;
INSERT INTO RMS_FUNDS_VIEW (sUserId, sGroupId, nPeriodicity, nMarketSegmentId, sHead, nAmount) VALUES
    ('U1001', 'G1', 1, 1, 'Available Balance', 50000),
    ('U1001', 'G1', 1, 1, 'Cash Deposit', 20000),
    ('U1001', 'G1', 1, 1, 'Funds Transferred Today', 5000),
    ('U1001', 'G1', 1, 1, 'Funds Withdrawal/Allocation', 0),
    ('U1001', 'G1', 2, 1, 'Available Balance', 65000),
    ('U1001', 'G1', 3, 2, 'Available Balance', 120000),
    ('U1001', 'G1', 7, 99901, 'Available Balance', 15000),
    ('U1001', 'G1', 8, 99902, 'Available Balance', 25000);

DELETE FROM PG_BANK_MASTER;
INSERT INTO PG_BANK_MASTER (sBankId, sBankName, sBankURL, sS2S, sBrokerCode) VALUES
    ('HDFC', 'HDFC Bank', 'http://127.0.0.1:8090/bank/HDFC', NULL, ''),
    ('ICICI', 'ICICI Bank', 'http://127.0.0.1:8090/bank/ICICI', NULL, ''),
    ('SIBHOLD', 'South Indian Bank (Hold)', 'http://127.0.0.1:8090/bank/SIBHOLD', NULL, ''),
    ('BOB', 'Bank of Baroda', 'http://127.0.0.1:8090/bank/BOB', NULL, ''),
    ('AXISHOLD', 'Axis Bank (Hold)', 'http://127.0.0.1:8090/bank/AXISHOLD', NULL, ''),
    ('HDFCS2S', 'HDFC Bank S2S', 'http://127.0.0.1:8090/bank/HDFCS2S', 'S2S', ''),
    ('INGHOLD', 'ING Vysya Bank (Hold)', 'http://127.0.0.1:8090/bank/INGHOLD', NULL, ''),
    ('INDIAN', 'Indian Bank', 'http://127.0.0.1:8090/bank/INDIAN', NULL, ''),
    ('BOMHOLD', 'Bank of Maharashtra (Hold)', 'http://127.0.0.1:8090/bank/BOMHOLD', NULL, 'BRK7001'),
    ('ATOMPGDC', 'Debit Card (ATOM)', 'http://127.0.0.1:8090/bank/ATOMPGDC', NULL, ''),
    ('UPIRAZORPAY', 'UPI (Razorpay)', 'http://127.0.0.1:8090/bank/UPIRAZORPAY', NULL, ''),
    ('UPIPAYTM', 'UPI (Paytm)', 'http://127.0.0.1:8090/bank/UPIPAYTM', NULL, '');

DELETE FROM PG_BANK_PRODUCT_MAPPER;
INSERT INTO PG_BANK_PRODUCT_MAPPER (sProductId, sMasterBankId, sBankId, sAggregatorBankId, sMerchantId, nBlockThirdParty, nGroupId, sMappedBankName) VALUES
    ('1', 'HDFC', 'HDFC', '', 'MHDFC01', 1, 1, 'HDFC Bank'),
    ('1', 'ICICI', 'ICICI', '', 'MICICI01', 1, 1, 'ICICI Netbanking'),
    ('1', 'ICICI', 'TECHVIEW', 'TECHPROCESS', 'MTECH01', 0, 1, 'ICICI through TechProcess'),
    ('1', 'SIBHOLD', 'SIBHOLD', '', 'MSIB01', 1, 1, 'South Indian Bank Hold'),
    ('1', 'BOB', 'BOB', '', 'MBOB01', 1, 1, 'Bank of Baroda'),
    ('1', 'AXISHOLD', 'AXISHOLD', '', 'MAXIS01', 1, 1, 'Axis Bank Hold'),
    ('1', 'HDFCS2S', 'HDFCS2S', '', 'MHDFCS2S01', 1, 1, 'HDFC Bank S2S'),
    ('1', 'INGHOLD', 'INGHOLD', '', 'MING01', 1, 1, 'ING Vysya Bank Hold'),
    ('1', 'INDIAN', 'INDIAN', '', 'MIND01', 1, 1, 'Indian Bank'),
    ('1', 'BOMHOLD', 'BOMHOLD', '', 'MBOM01', 1, 1, 'Bank of Maharashtra Hold'),
    ('1', 'ATOMPGDC', 'ATOMPGDC', 'ATOM', 'MATOM01', 0, 1, 'Debit Card through ATOM'),
    ('1', 'UPIRAZORPAY', 'UPIRAZORPAY', 'RAZORPAY', 'MRZP01', 1, 1, 'UPI through Razorpay'),
    ('1', 'UPIPAYTM', 'UPIPAYTM', 'PAYTM', 'MPTM01', 1, 1, 'UPI through Paytm'),
    ('8', 'HDFC', 'HDFC', '', 'MHDFC08', 1, 1, 'HDFC Bank'),
    ('8', 'ICICI', 'ICICI', '', 'MICICI08', 1, 1, 'ICICI Netbanking');

DELETE FROM WA_USER_BANK;
INSERT INTO WA_USER_BANK (sUserId, sGroupId, sBankId, sAccountNo, sCustomerId, nProductCode, bDefault) VALUES
    ('U1001', 'G1', 'HDFC', '50100012345670', 'C1001', '0', TRUE),
    ('U1001', 'G1', 'HDFC', '50100012345688', 'C1001', '0', FALSE),
    ('U1001', 'G1', 'ICICI', '000401012345', 'C1001', '0', FALSE),
    ('U1001', 'G1', 'SIBHOLD', '0059053000012345', 'C1001', '0', FALSE),
    ('U1001', 'G1', 'BOB', '29040100012345', 'C1001', '0', FALSE),
    ('U1001', 'G1', 'AXISHOLD', '917010012345678', 'C1001', '0', FALSE),
    ('U1001', 'G1', 'HDFCS2S', '50100098765431', 'C1001', '0', FALSE),
    ('U1001', 'G1', 'INGHOLD', '40011234567', 'C1001', '0', FALSE),
    ('U1001', 'G1', 'INDIAN', '6012345678', 'C1001', '0', FALSE),
    ('U1001', 'G1', 'BOMHOLD', '60123456789', 'C1001', '0', FALSE);

DELETE FROM PG_TRANSACTION;

-- The tests' data, dated from today: this month's issues to departments and the receipts that cost them.
TRUNCATE productlevel; TRUNCATE department; TRUNCATE document; TRUNCATE docdetail; TRUNCATE documenttype;
TRUNCATE materials; TRUNCATE materialdept; TRUNCATE unitratio;
SET @m = DATE_FORMAT(CURDATE(), '%Y-%m-01'), @prev = DATE_FORMAT(CURDATE(), '%Y-%m-01') - INTERVAL 1 MONTH;

INSERT INTO productlevel VALUES (1, 'คลังกลาง', 2, 0), (2, 'คลังสาขา', 1, 0), (3, 'คลังปิด', 3, 1);
INSERT INTO department VALUES ('D01', 'ครัว', 0), ('D02', 'บาร์', 0), ('D03', 'แผนกเลิกใช้', 1);
INSERT INTO documenttype VALUES (1, 1, 1, 'RC', 1), (1, 1, 2, 'RC', 1), (2, 1, 1, 'RV', 1), (6, 1, 1, 'TO', 0), (6, 1, 2, 'TO', 0), (7, 1, 2, 'AJ', 0);
INSERT INTO materialdept VALUES (1, 'MD01', 'ผัก & ผลไม้'), (2, 'MD02', 'เครื่องดื่ม');
INSERT INTO materials VALUES (1, 'M001', 'แครอท', 1), (2, 'M002', 'น้ำส้ม', 2), (3, 'M003', 'กะหล่ำ', 1);
-- kilogram (10) of 1000 grams (11); box (20) of 12 bottles (21)
INSERT INTO unitratio VALUES (10, 11, 1000), (20, 21, 12);

-- receipts: only documents 1, 2 and 7 count for this month in inventory 1, each once
INSERT INTO document VALUES
    (1, 1, 1, 2, 1, NULL, @m, YEAR(@m), MONTH(@m), 1),
    (2, 1, 1, 2, 1, NULL, @m, YEAR(@m), MONTH(@m), 2),
    (3, 1, 1, 2, 1, NULL, @prev, YEAR(@prev), MONTH(@prev), 3),
    (4, 1, 1, 2, 2, NULL, @m, YEAR(@m), MONTH(@m), 4),
    (5, 1, 1, 1, 1, NULL, @m, YEAR(@m), MONTH(@m), 5),
    (6, 1, 7, 2, 1, NULL, @m, YEAR(@m), MONTH(@m), 6),
    (7, 1, 2, 2, 1, NULL, @m, YEAR(@m), MONTH(@m), 7);
INSERT INTO docdetail VALUES
    (1, 1, 5, 10, 11, 'กิโลกรัม', 5000, 250),
    (2, 2, 2, 20, 21, 'ลัง', 24, 360),
    (3, 1, 1, 10, 11, 'กิโลกรัม', 1000, 1000), (3, 3, 1, 10, 11, 'กิโลกรัม', 1000, 1000),
    (4, 1, 1, 10, 11, 'กิโลกรัม', 1000, 1000),
    (5, 1, 1, 10, 11, 'กิโลกรัม', 1000, 1000),
    (6, 1, 1, 10, 11, 'กิโลกรัม', 1000, 1000),
    (7, 2, 2, 20, 21, 'ลัง', 24, 480);

-- issues (type 6) to the departments, a day apart from day 1 of this month so that they sort by date
INSERT INTO document VALUES
    (101, 1, 6, 2, 1, 'D01', @m, YEAR(@m), MONTH(@m), 1),
    (102, 1, 6, 2, 1, 'D02', @m, YEAR(@m), MONTH(@m), 2),
    (103, 1, 6, 2, 1, 'D01', @m + INTERVAL 1 DAY, YEAR(@m), MONTH(@m), 3),
    (104, 1, 6, 2, 1, 'D02', @m + INTERVAL 1 DAY, YEAR(@m), MONTH(@m), 4),
    (105, 1, 6, 2, 1, 'D01', @m + INTERVAL 2 DAY, YEAR(@m), MONTH(@m), 5),
    (106, 1, 6, 1, 1, 'D01', @m, YEAR(@m), MONTH(@m), 6),
    (107, 1, 6, 2, 2, 'D01', @m, YEAR(@m), MONTH(@m), 7);
INSERT INTO docdetail VALUES
    (101, 1, 2, 10, 11, 'กิโลกรัม', 2000, 999),
    (102, 1, 3, 10, 11, 'กิโลกรัม', 3000, 999),
    (103, 1, 1, 10, 11, 'กิโลกรัม', 1000, 999),
    (104, 3, 4, 10, 11, 'กิโลกรัม', 4000, 999),
    (105, 2, 1, 20, 21, 'ลัง', 12, 999),
    (106, 1, 100, 10, 11, 'กิโลกรัม', 100000, 999),
    (107, 1, 50, 10, 11, 'กิโลกรัม', 50000, 999);

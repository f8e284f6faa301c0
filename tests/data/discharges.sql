-- The discharges of discharges.csv as the data load leaves them (row K12's bad age as NULL), for tests of
-- the jobs that come after a load.
DELETE discharge_main; DELETE discharge_diagnoses; DELETE discharge_procedures; DELETE discharge_patient_id;
INSERT INTO discharge_main (row_number, KEY_ID, hospid, age, sex, race, payer, pstco, atype, asource, point_of_origin, disp, los, year, dqtr, drg, drgver, mdc) VALUES
    (1, 'K01', 'H001', 70, 1, 1, 1, 99001, 1, 1, 1, 20, 5, 2022, 1, 246, 25, 5),
    (2, 'K02', 'H001', 55, 2, 2, 2, 99001, 1, 1, 1, 1, 3, 2022, 1, 247, 25, 5),
    (3, 'K03', 'H001', 80, 2, 1, 1, 99003, 1, 1, 1, 2, 4, 2022, 2, 246, 25, 5),
    (4, 'K04', 'H002', 66, 1, 1, 1, 99003, 1, 1, 1, 20, 7, 2022, 2, 246, 25, 5),
    (5, 'K05', 'H002', 45, 1, 3, 3, 99005, 1, 1, 1, 1, 2, 2022, 3, 339, 25, 6),
    (6, 'K06', 'H002', 30, 2, 1, 2, 99005, 1, 1, 1, 1, 2, 2022, 3, 812, 25, 16),
    (7, 'K07', 'H001', 10, 1, 1, 3, 99001, 1, 1, 1, 1, 3, 2022, 4, 339, 25, 6),
    (8, 'K08', 'H002', 12, 2, 2, 3, 99003, 4, 1, 1, 1, 3, 2022, 4, 339, 25, 6),
    (9, 'K09', 'H001', 0, 1, 1, 1, 99001, 4, 5, 5, 1, 3, 2022, 1, 795, 25, 15),
    (10, 'K10', 'H002', 0, 2, 1, 1, 99005, 4, 5, 5, 1, 2, 2022, 2, 795, 25, 15),
    (11, 'K11', 'H001', 62, 1, 2, 1, 99003, 1, 1, 1, 1, 4, 2022, 3, 193, 25, 4),
    (12, 'K12', 'H002', NULL, 2, 1, 2, 99005, 1, 1, 1, 1, 3, 2022, 4, 193, 25, 4);
INSERT INTO discharge_diagnoses (row_number, num, code, poa) VALUES
    (1, 1, 'I214', '1'),
    (1, 2, 'D62', '0'),
    (2, 1, 'I2510', '1'),
    (3, 1, 'I214', '1'),
    (4, 1, 'I214', '1'),
    (4, 2, 'I509', '1'),
    (5, 1, 'T8140', '1'),
    (6, 1, 'D62', '1'),
    (7, 1, 'K3580', '1'),
    (7, 2, 'T8141', '0'),
    (8, 1, 'K3580', '1'),
    (8, 2, 'T8141', '0'),
    (9, 1, 'Z3800', '1'),
    (9, 2, 'P369', '0'),
    (10, 1, 'Z3800', '1'),
    (11, 1, 'J189', '1'),
    (12, 1, 'J189', '1');
INSERT INTO discharge_procedures (row_number, num, code, prday) VALUES
    (1, 1, '0210093', 1),
    (2, 1, '0211093', 1),
    (3, 1, '0212093', 2),
    (4, 1, '0213093', 1),
    (5, 1, '0DTJ4ZZ', 1),
    (6, 1, '0W9G3ZZ', 1),
    (7, 1, '0DTJ4ZZ', 1),
    (8, 1, '0DTJ4ZZ', 1);
INSERT INTO discharge_patient_id (row_number, patient_id) VALUES
    (1, 'P01'),
    (2, 'P02'),
    (3, 'P03'),
    (4, 'P04'),
    (5, 'P05'),
    (6, 'P06'),
    (7, 'P07'),
    (8, 'P08'),
    (9, 'P09'),
    (10, 'P10'),
    (11, 'P11'),
    (12, 'P12');

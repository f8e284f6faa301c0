-- After discharges.sql: what the flag step leaves for those twelve discharges (the indicator_sql flags,
-- and discharge_expected as risk adjustment computes it from the coefficients noted in
-- qualityindicators.sql: IQI 30 p = 0.095238 for male 65+ or female under 65; PSI 9 p = 0.1 male, 0.2 female,
-- 0.181818 male with heart failure; NQI 1 p = 0.01 male, 0.019802 female), and the two hospitals of the
-- hospital table.
UPDATE discharge_main SET
    IQI30 = CASE row_number WHEN 1 THEN 1 WHEN 2 THEN 0 WHEN 4 THEN 1 END,
    PSI9 = CASE WHEN row_number = 1 THEN 1 WHEN row_number IN (2, 3, 4, 5) THEN 0 END,
    PDI3 = CASE row_number WHEN 7 THEN 1 END,
    NQI1 = CASE row_number WHEN 9 THEN 1 WHEN 10 THEN 0 END,
    PSI21 = CASE row_number WHEN 5 THEN 1 END;
DELETE discharge_expected;
INSERT INTO discharge_expected (indicator_id, row_number, wtd_num, rate, weight, wtd_num_wopoa, rate_wopoa, weight_wopoa) VALUES
    (1, 1, 1, 0.095238, 1, 1, 0.095238, 1),
    (1, 2, 0, 0.095238, 1, 0, 0.095238, 1),
    (1, 4, 1, 0.095238, 1, 1, 0.095238, 1),
    (2, 1, 1, 0.1, 1, 1, 0.1, 1),
    (2, 2, 0, 0.2, 1, 0, 0.2, 1),
    (2, 3, 0, 0.2, 1, 0, 0.2, 1),
    (2, 4, 0, 0.181818, 1, 0, 0.181818, 1),
    (2, 5, 0, 0.1, 1, 0, 0.1, 1),
    (4, 9, 1, 0.01, 1, 1, 0.01, 1),
    (4, 10, 0, 0.019802, 1, 0, 0.019802, 1);
DELETE lookup_hospital;
INSERT INTO lookup_hospital (hospid, hospstco, name, num_discharges, user_edited, is_selected) VALUES
    ('H001', 99001, 'North Hospital', 6, 'N', 'N'),
    ('H002', 99003, 'South Hospital', 6, 'N', 'N');

-- The hospital table of the twelve discharges of discharges.sql, as the Hospital Table window loads it.
DELETE lookup_hospital;
INSERT INTO lookup_hospital (hospid, hospstco, name, num_discharges, user_edited, is_selected) VALUES
    ('H001', 99001, 'North Hospital', 6, 'N', 'N'),
    ('H002', 99003, 'South Hospital', 6, 'N', 'N');

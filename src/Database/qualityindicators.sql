-- qualityindicators: schema and reference data of the QUALANIX database.
-- Run statement by statement on an empty database. Plain subset of T-SQL that SQLite also
-- accepts: CREATE TABLE / INSERT only. Indicator definitions, rules and numbers in this file
-- are small examples written for this project (not any published indicator definitions).

-- =====================================================================================
-- Options
-- =====================================================================================
-- Key/value settings read by Options.GetOptionsFromDatabase; values are the program defaults
-- (Options.cs), except 3M APR-DRG Selection = N: the grouper library is not shipped.
CREATE TABLE QI_OPTIONS (
    name varchar(100) NOT NULL,
    int_val int NULL,
    bool_val char(1) NULL,
    string_val varchar(100) NULL,
    bigint_val bigint NULL,
    PRIMARY KEY (name)
);

INSERT INTO QI_OPTIONS (name, bool_val) VALUES
    ('First Run', 'Y'),
    ('Skip Splash Window', 'N'),
    ('Skip Wizard Welcome Page', 'N'),
    ('Skip Report Welcome', 'N'),
    ('Mapping File Checked', 'N'),
    ('Use Mapping and Skip To Load', 'N'),
    ('3M APR-DRG Selection', 'N'),
    ('Show Prediction Module Seeds', 'N'),
    ('Show Queries To User', 'N'),
    ('Calculate Risk Adjusted Rates', 'N'),
    ('Show Observed Rates', 'Y'),
    ('Calculated Smoothed Rates', 'N'),
    ('Calculated Expected Rates', 'N'),
    ('Calculate OE Ratio', 'N'),
    ('Calculate Population Rate', 'N'),
    ('Use POVCAT in Area risk adjustment', 'N'),
    ('Apply Cell Suppression', 'N'),
    ('Calculate Confidence Interval', 'N'),
    ('Use POA rate calculation', 'Y'),
    ('Show Indicators As Columns', 'N'),
    ('Show Indicators Names', 'N'),
    ('Use Total Population', 'N'),
    ('Show Geography Names', 'Y'),
    ('Include Header In Exported Files', 'Y'),
    ('Calculate Totals', 'Y'),
    ('Export Discharge Data', 'Y'),
    ('ExportProcsAndDiags', 'Y'),
    ('Export Indicator Flags', 'Y'),
    ('Export Comorbidities', 'N'),
    ('Export Expected Rates', 'N'),
    ('Export Patient Id', 'N'),
    ('Export Temp Flags', 'N'),
    ('Export POA Flags', 'N'),
    ('Make web root directory files', 'Y'),
    ('Make web page elements files', 'Y'),
    ('Make web indicator definitions files', 'Y'),
    ('Make web image files', 'Y'),
    ('Make web hospital data files', 'Y');

INSERT INTO QI_OPTIONS (name, int_val) VALUES
    ('Number of Columns in Stage Table', 200),
    ('APR-DRG Birthweight Option', 5),
    ('Flag Query Timeout', 43200),
    ('Long Query Timeout', 600),
    ('Short Query Timeout', 60),
    ('Maximum rows in readability check', 0),
    ('Max Log File Size', 200000),
    ('Max Individual Errors To Log', 10),
    ('Max Total Errors To Log', 150),
    ('Rows Loaded Between Log Messages', 25000),
    ('Maximum number of Hospitals for selection', 400),
    ('Confidence Interval Percent', 95),
    ('Cell Suppression Size', 20),
    ('Digits of Precision', 6),
    ('Rates Per', 1);

INSERT INTO QI_OPTIONS (name, string_val) VALUES
    ('Text Separator', ','),
    ('Web save as directory', 'C:\Program Files\Example Vendor\Quality Indicators\/website'),
    ('Web root directory', '/'),
    ('Web page elements directory', '/page_elements'),
    ('Web indicator defs directory', '/indicators'),
    ('Web image directory', '/images'),
    ('Web hospital data directory', '/hospital_data');

INSERT INTO QI_OPTIONS (name, bigint_val) VALUES
    ('Prediction Module Seed 1', 1),
    ('Prediction Module Seed 2', 1);

-- =====================================================================================
-- Modules and indicators
-- =====================================================================================
CREATE TABLE modules (
    module varchar(3) NOT NULL,
    description varchar(100) NOT NULL,
    PRIMARY KEY (module)
);

INSERT INTO modules (module, description) VALUES
    ('IQI', 'Inpatient Quality Indicators'),
    ('NQI', 'Neonatal Quality Indicators'),
    ('PDI', 'Pediatric Quality Indicators'),
    ('PSI', 'Patient Safety Indicators');

-- One row per indicator. colname is the bit flag column in discharge_main (NULL = not in the
-- denominator, 0 = denominator only, 1 = numerator) and the prefix of its columns in
-- report_data_Area / report_data_Provider.
CREATE TABLE indicators (
    id tinyint NOT NULL,
    module varchar(3) NOT NULL,
    indicator_number smallint NOT NULL,
    parent_indicator smallint NULL,
    name varchar(100) NOT NULL,
    description varchar(255) NOT NULL,
    target varchar(10) NOT NULL,
    colname varchar(30) NOT NULL,
    summary_table varchar(40) NOT NULL,
    summarize_num char(1) NOT NULL,
    summarize_den char(1) NOT NULL,
    risk_adjust_discharge char(1) NOT NULL,
    risk_adjust_pop char(1) NOT NULL,
    is_composite char(1) NOT NULL,
    is_selected char(1) NULL,
    is_visible char(1) NOT NULL,
    risk_adj_method varchar(10) NOT NULL,
    has_rates char(1) NOT NULL,
    age_min int NULL,
    age_max int NULL,
    female_only char(1) NOT NULL,
    total_numerator int NULL,
    total_denominator int NULL,
    PRIMARY KEY (id)
);

-- Example indicators (numerator / denominator as set by the indicator_sql rules):
--  1 IQI 30 Provider: died (disp 20) / age >= 18 with a procedure code 021...; transfers out (disp 2)
--    excluded. Risk adjusted: logit = -2.944439 (rate 0.05) + 0.693147 female + 0.693147 age 65+
--    + 1.098612 transfer in (rawork/IQI/QI50_IQI_30_*.csv).
--  2 PSI 9 Provider: secondary diagnosis D62... not POA / age >= 18 with a procedure code 0...;
--    principal D62... excluded. Risk adjusted: logit = -2.197225 (rate 0.1) + 0.810930 female
--    + 0.693147 heart failure (rates 0.1, 0.2 female, 0.181818 CHF, 0.333333 both).
--  3 PDI 3 Provider: secondary diagnosis T81... not POA / age < 18 with a procedure code 0...;
--    newborn admissions (atype 4) excluded. Not risk adjusted.
--  4 NQI 1 Provider: secondary diagnosis P36... not POA / age 0. Risk adjusted: logit =
--    -4.595120 (rate 0.01) + 0.693147 female (rate 0.019802).
--  5 PSI 21 Area: age >= 18 with principal diagnosis T81... / resident population (area_population).
--    Expected rates from ra_base.
--  6 IQI 26 Area: age >= 45 with a procedure code 021... / resident population (area_population).
--    Expected rates from ra_base.
INSERT INTO indicators (id, module, indicator_number, name, description, target, colname, summary_table, summarize_num, summarize_den, risk_adjust_discharge, risk_adjust_pop, is_composite, is_selected, is_visible, risk_adj_method, has_rates, age_min, age_max, female_only) VALUES
    (1, 'IQI', 30, 'Death after a heart procedure (example)', 'In-hospital deaths among adult discharges with a heart procedure (procedure code 021...). Written for this project.', 'Provider', 'IQI30', 'sum_provider_w_denominator', 'Y', 'Y', 'Y', 'N', 'N', 'Y', 'Y', 'mcmc', 'Y', 18, 120, 'N'),
    (2, 'PSI', 9, 'Bleeding anemia after surgery (example)', 'Adult surgical discharges with a secondary diagnosis D62... not present on admission. Written for this project.', 'Provider', 'PSI9', 'sum_provider_w_denominator', 'Y', 'Y', 'Y', 'N', 'N', 'Y', 'Y', 'mcmc', 'Y', 18, 120, 'N'),
    (3, 'PDI', 3, 'Complication of care in children (example)', 'Surgical discharges under 18 with a secondary diagnosis T81... not present on admission. Written for this project.', 'Provider', 'PDI3', 'sum_provider_w_denominator', 'Y', 'Y', 'N', 'N', 'N', 'Y', 'Y', 'obsv', 'Y', 0, 17, 'N'),
    (4, 'NQI', 1, 'Newborn infection (example)', 'Discharges aged 0 with a secondary diagnosis P36... not present on admission. Written for this project.', 'Provider', 'NQI1', 'sum_provider_w_denominator', 'Y', 'Y', 'Y', 'N', 'N', 'Y', 'Y', 'mcmc', 'Y', 0, 0, 'N'),
    (5, 'PSI', 21, 'Admissions for a complication of care (example)', 'Adult residents admitted with a principal diagnosis T81..., per resident population. Written for this project.', 'Area', 'PSI21', 'sum_area_numerator', 'Y', 'N', 'N', 'Y', 'N', 'Y', 'Y', 'pop', 'Y', 18, 120, 'N'),
    (6, 'IQI', 26, 'Heart bypass procedures (example)', 'Residents aged 45 and over with a heart procedure (procedure code 021...), per resident population. Written for this project.', 'Area', 'IQI26', 'sum_area_numerator', 'Y', 'N', 'N', 'Y', 'N', 'Y', 'Y', 'pop', 'Y', 45, 120, 'N');

CREATE TABLE indicator_tabs (
    level1 varchar(50) NOT NULL,
    level2 varchar(100) NOT NULL,
    module varchar(3) NOT NULL,
    indicator_number smallint NOT NULL,
    PRIMARY KEY (level1, level2, module, indicator_number)
);

INSERT INTO indicator_tabs (level1, level2, module, indicator_number) VALUES
    ('By Module', 'Inpatient Quality Indicators', 'IQI', 30),
    ('By Module', 'Patient Safety Indicators', 'PSI', 9),
    ('By Module', 'Pediatric Quality Indicators', 'PDI', 3),
    ('By Module', 'Neonatal Quality Indicators', 'NQI', 1),
    ('By Module', 'Patient Safety Indicators', 'PSI', 21),
    ('By Module', 'Inpatient Quality Indicators', 'IQI', 26);

-- Composite measures (ids 1..4 = report_data_Provider.Composite1..4); the score is the weighted
-- mean of the smoothed rates of the indicators in composite_weights.
CREATE TABLE composites (
    id int NOT NULL,
    short_name varchar(20) NOT NULL,
    name varchar(100) NOT NULL,
    module varchar(3) NOT NULL,
    is_selected char(1) NULL,
    PRIMARY KEY (id)
);

INSERT INTO composites (id, short_name, name, module, is_selected) VALUES
    (1, 'PSI Comp', 'Surgical safety composite (example)', 'PSI', 'Y');

CREATE TABLE composite_weights (
    composite_id int NOT NULL,
    module varchar(3) NOT NULL,
    indicator_number smallint NOT NULL,
    weight float NOT NULL,
    PRIMARY KEY (composite_id, module, indicator_number)
);

INSERT INTO composite_weights (composite_id, module, indicator_number, weight) VALUES
    (1, 'PSI', 9, 0.5),
    (1, 'IQI', 30, 0.5);

-- Reference (population) rates and signal variances; the has_poa = N row is the one risk
-- adjustment reads.
CREATE TABLE indicator_rates (
    indicator_id tinyint NOT NULL,
    module varchar(3) NOT NULL,
    indicator_number smallint NOT NULL,
    has_poa char(1) NOT NULL,
    has_povcat char(1) NOT NULL,
    pop_rate float NULL,
    signal float NULL,
    pop_rate_wopoa float NULL,
    signal_wopoa float NULL,
    intercept_term float NULL,
    intercept_term_wopoa float NULL,
    PRIMARY KEY (indicator_id, has_poa, has_povcat)
);

INSERT INTO indicator_rates (indicator_id, module, indicator_number, has_poa, has_povcat, pop_rate, signal, pop_rate_wopoa, signal_wopoa, intercept_term, intercept_term_wopoa) VALUES
    (1, 'IQI', 30, 'N', 'X', 0.05, 0.0001, 0.05, 0.0001, 0.0, 0.0),
    (2, 'PSI', 9, 'N', 'X', 0.1, 0.0004, 0.1, 0.0004, 0.0, 0.0),
    (3, 'PDI', 3, 'N', 'X', 0.02, 0.0001, 0.02, 0.0001, 0.0, 0.0),
    (4, 'NQI', 1, 'N', 'X', 0.01, 5e-05, 0.01, 5e-05, 0.0, 0.0),
    (5, 'PSI', 21, 'N', 'X', 0.001, 1e-06, 0.001, 1e-06, 0.0, 0.0),
    (6, 'IQI', 26, 'N', 'X', 0.002, 1e-06, 0.002, 1e-06, 0.0, 0.0);

-- Which indicator_rates variant the reports use (one row).
CREATE TABLE ra_parameters (
    has_poa char(1) NOT NULL,
    PRIMARY KEY (has_poa)
);

INSERT INTO ra_parameters (has_poa) VALUES
    ('N');

-- Category -> covariate position for the discharge risk adjustment (0 = reference level).
CREATE TABLE ra_formats (
    module varchar(3) NOT NULL,
    indicator_number smallint NOT NULL,
    format varchar(10) NOT NULL,
    key_value varchar(10) NOT NULL,
    ra_value int NOT NULL,
    PRIMARY KEY (module, indicator_number, format, key_value)
);

INSERT INTO ra_formats (module, indicator_number, format, key_value, ra_value) VALUES
    ('IQI', 30, 'SEXCAT', '0', 0),
    ('IQI', 30, 'SEXCAT', '1', 0),
    ('IQI', 30, 'SEXCAT', '2', 1),
    ('IQI', 30, 'POPCAT', 'OTHER', 0),
    ('IQI', 30, 'MDC', 'OTHER', 0),
    ('IQI', 30, 'APRDRG', 'OTHER', 0),
    ('IQI', 30, 'MDRG', 'OTHER', 0),
    ('IQI', 30, 'PAGECAT', 'OTHER', 0),
    ('IQI', 30, 'AGEDCAT', 'OTHER', 0),
    ('IQI', 30, 'BWHTCAT', 'OTHER', 0),
    ('IQI', 30, 'POPCAT', '4', 2),
    ('PSI', 9, 'SEXCAT', '0', 0),
    ('PSI', 9, 'SEXCAT', '1', 0),
    ('PSI', 9, 'SEXCAT', '2', 1),
    ('PSI', 9, 'POPCAT', 'OTHER', 0),
    ('PSI', 9, 'MDC', 'OTHER', 0),
    ('PSI', 9, 'APRDRG', 'OTHER', 0),
    ('PSI', 9, 'MDRG', 'OTHER', 0),
    ('PSI', 9, 'PAGECAT', 'OTHER', 0),
    ('PSI', 9, 'AGEDCAT', 'OTHER', 0),
    ('PSI', 9, 'BWHTCAT', 'OTHER', 0),
    ('PDI', 3, 'SEXCAT', '0', 0),
    ('PDI', 3, 'SEXCAT', '1', 0),
    ('PDI', 3, 'SEXCAT', '2', 1),
    ('PDI', 3, 'POPCAT', 'OTHER', 0),
    ('PDI', 3, 'MDC', 'OTHER', 0),
    ('PDI', 3, 'APRDRG', 'OTHER', 0),
    ('PDI', 3, 'MDRG', 'OTHER', 0),
    ('PDI', 3, 'PAGECAT', 'OTHER', 0),
    ('PDI', 3, 'AGEDCAT', 'OTHER', 0),
    ('PDI', 3, 'BWHTCAT', 'OTHER', 0),
    ('NQI', 1, 'SEXCAT', '0', 0),
    ('NQI', 1, 'SEXCAT', '1', 0),
    ('NQI', 1, 'SEXCAT', '2', 1),
    ('NQI', 1, 'POPCAT', 'OTHER', 0),
    ('NQI', 1, 'MDC', 'OTHER', 0),
    ('NQI', 1, 'APRDRG', 'OTHER', 0),
    ('NQI', 1, 'MDRG', 'OTHER', 0),
    ('NQI', 1, 'PAGECAT', 'OTHER', 0),
    ('NQI', 1, 'AGEDCAT', 'OTHER', 0),
    ('NQI', 1, 'BWHTCAT', 'OTHER', 0);

-- Area risk adjustment: logit of the expected rate per sex and age category.
-- -6.906755 = logit(0.001), -6.212606 = logit(0.002), -5.517453 = logit(0.004).
CREATE TABLE ra_base (
    sex_cat int NOT NULL,
    age_cat int NOT NULL,
    indicator_id tinyint NOT NULL,
    total_coef float NOT NULL,
    PRIMARY KEY (indicator_id, sex_cat, age_cat)
);

INSERT INTO ra_base (sex_cat, age_cat, indicator_id, total_coef) VALUES
    (1, 1, 5, -6.906755),
    (1, 2, 5, -6.906755),
    (1, 3, 5, -6.906755),
    (1, 4, 5, -6.212606),
    (2, 1, 5, -6.906755),
    (2, 2, 5, -6.906755),
    (2, 3, 5, -6.906755),
    (2, 4, 5, -6.212606),
    (1, 3, 6, -6.212606),
    (1, 4, 6, -5.517453),
    (2, 3, 6, -6.212606),
    (2, 4, 6, -5.517453);

-- Area risk adjustment by poverty category (option "Use POVCAT", off by default; empty).
CREATE TABLE ra_area_povcat (
    sex_cat int NOT NULL,
    age_cat int NOT NULL,
    pov_cat int NOT NULL,
    indicator_id tinyint NOT NULL,
    total_coef float NOT NULL,
    PRIMARY KEY (indicator_id, sex_cat, age_cat, pov_cat)
);

-- Share of the population of an age category at risk (missing = 1.0; empty).
CREATE TABLE ind_agecat_fraction (
    age_cat int NOT NULL,
    module varchar(3) NOT NULL,
    indicator_number smallint NOT NULL,
    pop_fraction float NOT NULL,
    PRIMARY KEY (module, indicator_number, age_cat)
);

CREATE TABLE stratifiers (
    id smallint NOT NULL,
    name varchar(50) NOT NULL,
    column_name varchar(30) NULL,
    text_column_name varchar(30) NULL,
    lookup_table varchar(30) NULL,
    strat_desc varchar(30) NULL,
    geo_id varchar(30) NULL,
    geo_name varchar(30) NULL,
    geo_digits int NULL,
    has_input_mapped char(1) NULL,
    num_values int NULL,
    target varchar(10) NOT NULL,
    avail_for_reports char(1) NOT NULL,
    display_order int NOT NULL,
    PRIMARY KEY (id)
);

INSERT INTO stratifiers (id, name, column_name, text_column_name, lookup_table, strat_desc, geo_id, geo_name, geo_digits, has_input_mapped, num_values, target, avail_for_reports, display_order) VALUES
    (1, 'Year', 'year', NULL, NULL, NULL, NULL, NULL, NULL, 'Y', NULL, 'All', 'Y', 1),
    (2, 'Quarter', 'dqtr', NULL, 'lookup_quarter', 'name', NULL, NULL, NULL, 'Y', 4, 'All', 'Y', 2),
    (3, 'Age Category', 'age_cat', NULL, 'lookup_age_cat', 'name', NULL, NULL, NULL, 'Y', 4, 'All', 'Y', 3),
    (4, 'Sex', 'sex', NULL, 'lookup_sex_cat', 'name', NULL, NULL, NULL, 'Y', 2, 'All', 'Y', 4),
    (5, 'Race', 'race', 'race_text', 'lookup_race_cat', 'name', NULL, NULL, NULL, 'Y', 6, 'All', 'Y', 5),
    (6, 'County', 'pstco', NULL, 'lookup_county', 'county_desc', 'fips_stco', 'county_desc', 5, 'Y', NULL, 'Area', 'Y', 6),
    (7, 'Hospital ID', 'hospid', NULL, 'lookup_hospital', 'name', NULL, NULL, NULL, 'Y', NULL, 'Provider', 'Y', 7);

-- Stratifier choice per report target (default: County / Hospital ID).
CREATE TABLE stratifier_groups (
    group_number int NOT NULL,
    group_target varchar(10) NOT NULL,
    sort_order int NOT NULL,
    strat_id smallint NOT NULL,
    PRIMARY KEY (group_target, group_number, sort_order)
);

INSERT INTO stratifier_groups (group_number, group_target, sort_order, strat_id) VALUES
    (1, 'Area', 1, 6),
    (1, 'Provider', 1, 7);

-- =====================================================================================
-- Indicator flagging rules, run by RunIndicators in sort_order
-- =====================================================================================
-- Rule details shown in the flagging log (display only).
CREATE TABLE indicator_rules (
    id smallint NOT NULL,
    pal_code varchar(20) NULL,
    diag_set_1 varchar(20) NULL,
    exclusion_number tinyint NULL,
    comorbidity_bit varchar(20) NULL,
    bool_var varchar(20) NULL,
    PRIMARY KEY (id)
);

INSERT INTO indicator_rules (id, pal_code, diag_set_1, exclusion_number, comorbidity_bit, bool_var) VALUES
    (1, NULL, NULL, 1, NULL, NULL),
    (2, NULL, 'D62', 1, NULL, NULL),
    (3, 'SET_PAL_ONLY', 'D62', NULL, NULL, NULL),
    (4, NULL, NULL, 1, NULL, NULL),
    (5, 'SET_PAL_ONLY', 'P36', NULL, NULL, NULL),
    (6, NULL, NULL, NULL, 'CHF', NULL),
    (7, NULL, NULL, NULL, NULL, 'no_poa');

-- One statement per row. The Risk Adjustment / MCMC row is not executed: it starts
-- RiskAdj.CalculateRiskAdjustments() (the discharge risk adjustment that fills discharge_expected).
CREATE TABLE indicator_sql (
    sort_order int NOT NULL,
    task varchar(50) NOT NULL,
    module varchar(3) NULL,
    indicator_number smallint NULL,
    clause_type varchar(20) NULL,
    rule_id smallint NULL,
    sql varchar(4000) NOT NULL,
    PRIMARY KEY (sort_order)
);

INSERT INTO indicator_sql (sort_order, task, module, indicator_number, clause_type, rule_id, sql) VALUES
    (10, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM discharge_matching_sets'),
    (11, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM ra_flags'),
    (12, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM ra_xflags'),
    (13, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM discharge_expected'),
    (14, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM sum_area_numerator'),
    (15, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM sum_area_w_denominator'),
    (16, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM sum_area_keys'),
    (17, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM sum_provider_numerator'),
    (18, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM sum_provider_w_denominator'),
    (19, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM sum_provider_w_denom_wopoa'),
    (20, 'Clear Results', NULL, NULL, NULL, NULL, 'DELETE FROM sum_provider_keys'),
    (30, 'Derived Variables', NULL, NULL, NULL, NULL, 'UPDATE discharge_main SET sex = 0 WHERE sex IS NULL'),
    (31, 'Derived Variables', NULL, NULL, NULL, NULL, 'UPDATE discharge_main SET race = 0 WHERE race IS NULL'),
    (32, 'Derived Variables', NULL, NULL, NULL, NULL, 'UPDATE discharge_main SET payer = 0 WHERE payer IS NULL'),
    (33, 'Derived Variables', NULL, NULL, NULL, NULL, 'UPDATE discharge_main SET age_cat = (SELECT la.age_cat_id FROM lookup_age la WHERE la.age = discharge_main.age)'),
    (34, 'Derived Variables', NULL, NULL, NULL, NULL, 'UPDATE discharge_main SET age_cat = 0 WHERE age_cat IS NULL'),
    (35, 'Derived Variables', NULL, NULL, NULL, 7, 'UPDATE discharge_main SET no_poa = CASE WHEN EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.poa IS NOT NULL AND dx.poa <> '''') THEN 0 ELSE 1 END'),
    (36, 'Derived Variables', NULL, NULL, NULL, NULL, 'UPDATE discharge_main SET agedaycat = 0, bwhtcat = 0, comorb_flag2 = 0, comorb_flag3 = 0'),
    (37, 'Derived Variables', NULL, NULL, NULL, 6, 'UPDATE discharge_main SET comorb_flag1 = CASE WHEN EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.num > 1 AND dx.code LIKE ''I50%'') THEN 1 ELSE 0 END + CASE WHEN EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.num > 1 AND dx.code LIKE ''E11%'') THEN 2 ELSE 0 END + CASE WHEN EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.num > 1 AND dx.code LIKE ''J44%'') THEN 4 ELSE 0 END'),
    (40, 'Comorbidities', NULL, NULL, NULL, 6, 'INSERT INTO ra_flags (row_number, CHF, DM, CHRNLUNG) SELECT row_number, CASE WHEN comorb_flag1 IN (1, 3, 5, 7) THEN 1 ELSE 0 END, CASE WHEN comorb_flag1 IN (2, 3, 6, 7) THEN 1 ELSE 0 END, CASE WHEN comorb_flag1 >= 4 THEN 1 ELSE 0 END FROM discharge_main'),
    (41, 'Comorbidities', NULL, NULL, NULL, 6, 'INSERT INTO ra_xflags (row_number, CHF, DM, CHRNLUNG) SELECT dm.row_number, CASE WHEN EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = dm.row_number AND dx.num > 1 AND dx.poa = ''1'' AND dx.code LIKE ''I50%'') THEN 1 ELSE 0 END, CASE WHEN EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = dm.row_number AND dx.num > 1 AND dx.poa = ''1'' AND dx.code LIKE ''E11%'') THEN 1 ELSE 0 END, CASE WHEN EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = dm.row_number AND dx.num > 1 AND dx.poa = ''1'' AND dx.code LIKE ''J44%'') THEN 1 ELSE 0 END FROM discharge_main dm'),
    (100, 'Indicator Flags', 'IQI', 30, 'Denominator', NULL, 'UPDATE discharge_main SET IQI30 = 0 WHERE age >= 18 AND EXISTS (SELECT * FROM discharge_procedures pr WHERE pr.row_number = discharge_main.row_number AND pr.code LIKE ''021%'')'),
    (101, 'Indicator Flags', 'IQI', 30, 'Exclusion', 1, 'UPDATE discharge_main SET IQI30 = NULL WHERE IQI30 IS NOT NULL AND disp = 2'),
    (102, 'Indicator Flags', 'IQI', 30, 'Numerator', NULL, 'UPDATE discharge_main SET IQI30 = 1 WHERE IQI30 = 0 AND disp = 20'),
    (110, 'Indicator Flags', 'PSI', 9, 'Denominator', NULL, 'UPDATE discharge_main SET PSI9 = 0, PSI9_pal = 0 WHERE age >= 18 AND EXISTS (SELECT * FROM discharge_procedures pr WHERE pr.row_number = discharge_main.row_number AND pr.code LIKE ''0%'')'),
    (111, 'Indicator Flags', 'PSI', 9, 'Exclusion', 2, 'UPDATE discharge_main SET PSI9 = NULL, PSI9_pal = NULL WHERE PSI9 IS NOT NULL AND EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.num = 1 AND dx.code LIKE ''D62%'')'),
    (112, 'Indicator Flags', 'PSI', 9, 'Numerator', NULL, 'UPDATE discharge_main SET PSI9 = 1 WHERE PSI9 = 0 AND EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.num > 1 AND dx.code LIKE ''D62%'' AND (dx.poa IS NULL OR dx.poa <> ''1''))'),
    (113, 'Indicator Flags', 'PSI', 9, 'Flag', 3, 'UPDATE discharge_main SET PSI9_pal = 1 WHERE PSI9 = 0 AND EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.num > 1 AND dx.code LIKE ''D62%'' AND dx.poa = ''1'')'),
    (120, 'Indicator Flags', 'PDI', 3, 'Denominator', NULL, 'UPDATE discharge_main SET PDI3 = 0, PDI3_pal = 0 WHERE age < 18 AND EXISTS (SELECT * FROM discharge_procedures pr WHERE pr.row_number = discharge_main.row_number AND pr.code LIKE ''0%'')'),
    (121, 'Indicator Flags', 'PDI', 3, 'Exclusion', 4, 'UPDATE discharge_main SET PDI3 = NULL, PDI3_pal = NULL WHERE PDI3 IS NOT NULL AND atype = 4'),
    (122, 'Indicator Flags', 'PDI', 3, 'Numerator', NULL, 'UPDATE discharge_main SET PDI3 = 1 WHERE PDI3 = 0 AND EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.num > 1 AND dx.code LIKE ''T81%'' AND (dx.poa IS NULL OR dx.poa <> ''1''))'),
    (130, 'Indicator Flags', 'NQI', 1, 'Denominator', NULL, 'UPDATE discharge_main SET NQI1 = 0, NQI1_pal = 0 WHERE age = 0'),
    (131, 'Indicator Flags', 'NQI', 1, 'Numerator', NULL, 'UPDATE discharge_main SET NQI1 = 1 WHERE NQI1 = 0 AND EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.num > 1 AND dx.code LIKE ''P36%'' AND (dx.poa IS NULL OR dx.poa <> ''1''))'),
    (132, 'Indicator Flags', 'NQI', 1, 'Flag', 5, 'UPDATE discharge_main SET NQI1_pal = 1 WHERE NQI1 = 0 AND EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.num > 1 AND dx.code LIKE ''P36%'' AND dx.poa = ''1'')'),
    (140, 'Indicator Flags', 'PSI', 21, 'Numerator', NULL, 'UPDATE discharge_main SET PSI21 = 1 WHERE age >= 18 AND EXISTS (SELECT * FROM discharge_diagnoses dx WHERE dx.row_number = discharge_main.row_number AND dx.num = 1 AND dx.code LIKE ''T81%'')'),
    (150, 'Indicator Flags', 'IQI', 26, 'Numerator', NULL, 'UPDATE discharge_main SET IQI26 = 1 WHERE age >= 45 AND EXISTS (SELECT * FROM discharge_procedures pr WHERE pr.row_number = discharge_main.row_number AND pr.code LIKE ''021%'')'),
    (200, 'Risk Adjustment', NULL, NULL, 'MCMC', NULL, 'Risk adjustment: RunIndicators runs RiskAdj.CalculateRiskAdjustments() here, this text is not executed'),
    (300, 'Summaries', NULL, NULL, NULL, NULL, 'INSERT INTO sum_area_keys (id, pstco, age_cat, sex, race, race_text, year, dqtr, num_rows) SELECT MIN(row_number), pstco, age_cat, sex, race, '''', year, dqtr, COUNT(*) FROM discharge_main WHERE pstco IS NOT NULL AND year IS NOT NULL AND dqtr IS NOT NULL GROUP BY pstco, age_cat, sex, race, year, dqtr'),
    (301, 'Summaries', NULL, NULL, NULL, NULL, 'UPDATE discharge_main SET area_key_id = (SELECT ky.id FROM sum_area_keys ky WHERE ky.pstco = discharge_main.pstco AND ky.age_cat = discharge_main.age_cat AND ky.sex = discharge_main.sex AND ky.race = discharge_main.race AND ky.year = discharge_main.year AND ky.dqtr = discharge_main.dqtr)'),
    (302, 'Summaries', 'PSI', 21, NULL, NULL, 'INSERT INTO sum_area_numerator (stratifier_key_id, indicator_id, numerator) SELECT area_key_id, 5, COUNT(*) FROM discharge_main WHERE PSI21 = 1 AND area_key_id IS NOT NULL GROUP BY area_key_id'),
    (303, 'Summaries', 'IQI', 26, NULL, NULL, 'INSERT INTO sum_area_numerator (stratifier_key_id, indicator_id, numerator) SELECT area_key_id, 6, COUNT(*) FROM discharge_main WHERE IQI26 = 1 AND area_key_id IS NOT NULL GROUP BY area_key_id'),
    (350, 'Summaries', NULL, NULL, NULL, NULL, 'INSERT INTO lookup_hospital (hospid, hospstco, name, num_discharges, user_edited, is_selected) SELECT DISTINCT dm.hospid, NULL, NULL, 0, ''N'', ''Y'' FROM discharge_main dm WHERE dm.hospid IS NOT NULL AND NOT EXISTS (SELECT * FROM lookup_hospital h WHERE h.hospid = dm.hospid)'),
    (351, 'Summaries', NULL, NULL, NULL, NULL, 'UPDATE lookup_hospital SET num_discharges = (SELECT COUNT(*) FROM discharge_main dm WHERE dm.hospid = lookup_hospital.hospid)');

-- =====================================================================================
-- Lookup tables
-- =====================================================================================
CREATE TABLE lookup_age_cat (
    id tinyint NOT NULL,
    name varchar(20) NOT NULL,
    rangemin int NOT NULL,
    rangemax int NOT NULL,
    PRIMARY KEY (id)
);

INSERT INTO lookup_age_cat (id, name, rangemin, rangemax) VALUES
    (1, '0-17', 0, 17),
    (2, '18-44', 18, 44),
    (3, '45-64', 45, 64),
    (4, '65+', 65, 124);

CREATE TABLE lookup_age (
    age int NOT NULL,
    age_cat_id tinyint NOT NULL,
    PRIMARY KEY (age)
);

INSERT INTO lookup_age (age, age_cat_id) VALUES
    (0, 1),
    (1, 1),
    (2, 1),
    (3, 1),
    (4, 1),
    (5, 1),
    (6, 1),
    (7, 1),
    (8, 1),
    (9, 1),
    (10, 1),
    (11, 1),
    (12, 1),
    (13, 1),
    (14, 1),
    (15, 1),
    (16, 1),
    (17, 1),
    (18, 2),
    (19, 2),
    (20, 2),
    (21, 2),
    (22, 2),
    (23, 2),
    (24, 2),
    (25, 2),
    (26, 2),
    (27, 2),
    (28, 2),
    (29, 2),
    (30, 2),
    (31, 2),
    (32, 2),
    (33, 2),
    (34, 2),
    (35, 2),
    (36, 2),
    (37, 2),
    (38, 2),
    (39, 2),
    (40, 2),
    (41, 2),
    (42, 2),
    (43, 2),
    (44, 2),
    (45, 3),
    (46, 3),
    (47, 3),
    (48, 3),
    (49, 3),
    (50, 3),
    (51, 3),
    (52, 3),
    (53, 3),
    (54, 3),
    (55, 3),
    (56, 3),
    (57, 3),
    (58, 3),
    (59, 3),
    (60, 3),
    (61, 3),
    (62, 3),
    (63, 3),
    (64, 3),
    (65, 4),
    (66, 4),
    (67, 4),
    (68, 4),
    (69, 4),
    (70, 4),
    (71, 4),
    (72, 4),
    (73, 4),
    (74, 4),
    (75, 4),
    (76, 4),
    (77, 4),
    (78, 4),
    (79, 4),
    (80, 4),
    (81, 4),
    (82, 4),
    (83, 4),
    (84, 4),
    (85, 4),
    (86, 4),
    (87, 4),
    (88, 4),
    (89, 4),
    (90, 4),
    (91, 4),
    (92, 4),
    (93, 4),
    (94, 4),
    (95, 4),
    (96, 4),
    (97, 4),
    (98, 4),
    (99, 4),
    (100, 4),
    (101, 4),
    (102, 4),
    (103, 4),
    (104, 4),
    (105, 4),
    (106, 4),
    (107, 4),
    (108, 4),
    (109, 4),
    (110, 4),
    (111, 4),
    (112, 4),
    (113, 4),
    (114, 4),
    (115, 4),
    (116, 4),
    (117, 4),
    (118, 4),
    (119, 4),
    (120, 4),
    (121, 4),
    (122, 4),
    (123, 4),
    (124, 4);

CREATE TABLE lookup_sex_cat (
    id int NOT NULL,
    name varchar(20) NOT NULL,
    PRIMARY KEY (id)
);

INSERT INTO lookup_sex_cat (id, name) VALUES
    (1, 'Male'),
    (2, 'Female');

CREATE TABLE lookup_race_cat (
    id int NOT NULL,
    name varchar(30) NOT NULL,
    PRIMARY KEY (id)
);

INSERT INTO lookup_race_cat (id, name) VALUES
    (1, 'White'),
    (2, 'Black'),
    (3, 'Hispanic'),
    (4, 'Asian or Pacific Islander'),
    (5, 'Native American'),
    (6, 'Other');

CREATE TABLE lookup_quarter (
    id int NOT NULL,
    name varchar(10) NOT NULL,
    PRIMARY KEY (id)
);

INSERT INTO lookup_quarter (id, name) VALUES
    (1, '1'),
    (2, '2'),
    (3, '3'),
    (4, '4');

-- Report periods (is_selected_area, is_selected_provider) and the census year of each discharge
-- year. Area reports: 2022 only, since every selected year adds one year of population.
CREATE TABLE lookup_year_quarter (
    year int NOT NULL,
    dqtr int NOT NULL,
    is_selected_area char(1) NULL,
    is_selected_provider char(1) NULL,
    census_pop_year int NULL,
    population_multiplier float NULL,
    PRIMARY KEY (year, dqtr)
);

INSERT INTO lookup_year_quarter (year, dqtr, is_selected_area, is_selected_provider, census_pop_year, population_multiplier) VALUES
    (2019, 1, 'N', 'Y', 2020, 1.0),
    (2019, 2, 'N', 'Y', 2020, 1.0),
    (2019, 3, 'N', 'Y', 2020, 1.0),
    (2019, 4, 'N', 'Y', 2020, 1.0),
    (2020, 1, 'N', 'Y', 2020, 1.0),
    (2020, 2, 'N', 'Y', 2020, 1.0),
    (2020, 3, 'N', 'Y', 2020, 1.0),
    (2020, 4, 'N', 'Y', 2020, 1.0),
    (2021, 1, 'N', 'Y', 2020, 1.0),
    (2021, 2, 'N', 'Y', 2020, 1.0),
    (2021, 3, 'N', 'Y', 2020, 1.0),
    (2021, 4, 'N', 'Y', 2020, 1.0),
    (2022, 1, 'Y', 'Y', 2020, 1.0),
    (2022, 2, 'Y', 'Y', 2020, 1.0),
    (2022, 3, 'Y', 'Y', 2020, 1.0),
    (2022, 4, 'Y', 'Y', 2020, 1.0),
    (2023, 1, 'N', 'Y', 2020, 1.0),
    (2023, 2, 'N', 'Y', 2020, 1.0),
    (2023, 3, 'N', 'Y', 2020, 1.0),
    (2023, 4, 'N', 'Y', 2020, 1.0),
    (2024, 1, 'N', 'Y', 2020, 1.0),
    (2024, 2, 'N', 'Y', 2020, 1.0),
    (2024, 3, 'N', 'Y', 2020, 1.0),
    (2024, 4, 'N', 'Y', 2020, 1.0);

-- A few invented counties (state code 99).
CREATE TABLE lookup_county (
    fips_stco int NOT NULL,
    fips_state int NULL,
    ma_1999 int NULL,
    ma_2003 int NULL,
    county_desc varchar(50) NOT NULL,
    pov_cat int NULL,
    PRIMARY KEY (fips_stco)
);

INSERT INTO lookup_county (fips_stco, fips_state, ma_1999, ma_2003, county_desc, pov_cat) VALUES
    (99001, 99, 9901, 9901, 'Alder County', 1),
    (99003, 99, 9901, 9901, 'Birch County', 2),
    (99005, 99, 9901, 9901, 'Cedar County', 3);

-- Resident population per county, age category, sex and race (column pop_<census year>):
-- Alder 1000, Birch 2000, Cedar 500 per cell.
CREATE TABLE area_population (
    fips_stco int NOT NULL,
    age_cat int NOT NULL,
    sex_cat int NOT NULL,
    race_cat int NOT NULL,
    pop_2020 int NOT NULL,
    PRIMARY KEY (fips_stco, age_cat, sex_cat, race_cat)
);

INSERT INTO area_population (fips_stco, age_cat, sex_cat, race_cat, pop_2020) VALUES
    (99001, 1, 1, 1, 1000),
    (99001, 1, 1, 2, 1000),
    (99001, 1, 2, 1, 1000),
    (99001, 1, 2, 2, 1000),
    (99001, 2, 1, 1, 1000),
    (99001, 2, 1, 2, 1000),
    (99001, 2, 2, 1, 1000),
    (99001, 2, 2, 2, 1000),
    (99001, 3, 1, 1, 1000),
    (99001, 3, 1, 2, 1000),
    (99001, 3, 2, 1, 1000),
    (99001, 3, 2, 2, 1000),
    (99001, 4, 1, 1, 1000),
    (99001, 4, 1, 2, 1000),
    (99001, 4, 2, 1, 1000),
    (99001, 4, 2, 2, 1000),
    (99003, 1, 1, 1, 2000),
    (99003, 1, 1, 2, 2000),
    (99003, 1, 2, 1, 2000),
    (99003, 1, 2, 2, 2000),
    (99003, 2, 1, 1, 2000),
    (99003, 2, 1, 2, 2000),
    (99003, 2, 2, 1, 2000),
    (99003, 2, 2, 2, 2000),
    (99003, 3, 1, 1, 2000),
    (99003, 3, 1, 2, 2000),
    (99003, 3, 2, 1, 2000),
    (99003, 3, 2, 2, 2000),
    (99003, 4, 1, 1, 2000),
    (99003, 4, 1, 2, 2000),
    (99003, 4, 2, 1, 2000),
    (99003, 4, 2, 2, 2000),
    (99005, 1, 1, 1, 500),
    (99005, 1, 1, 2, 500),
    (99005, 1, 2, 1, 500),
    (99005, 1, 2, 2, 500),
    (99005, 2, 1, 1, 500),
    (99005, 2, 1, 2, 500),
    (99005, 2, 2, 1, 500),
    (99005, 2, 2, 2, 500),
    (99005, 3, 1, 1, 500),
    (99005, 3, 1, 2, 500),
    (99005, 3, 2, 1, 500),
    (99005, 3, 2, 2, 500),
    (99005, 4, 1, 1, 500),
    (99005, 4, 1, 2, 500),
    (99005, 4, 2, 1, 500),
    (99005, 4, 2, 2, 500);

CREATE TABLE lookup_mdc (
    mdc int NOT NULL,
    description varchar(60) NULL,
    PRIMARY KEY (mdc)
);

INSERT INTO lookup_mdc (mdc, description) VALUES
    (1, 'Nervous system'),
    (4, 'Respiratory system'),
    (5, 'Circulatory system'),
    (6, 'Digestive system'),
    (15, 'Newborns'),
    (16, 'Blood and immunological disorders'),
    (21, 'Injuries, poisonings and toxic effects');

-- Grouping before version 25 (a small subset).
CREATE TABLE lookup_drg (
    drg int NOT NULL,
    mdc int NULL,
    PRIMARY KEY (drg)
);

INSERT INTO lookup_drg (drg, mdc) VALUES
    (14, 1),
    (89, 4),
    (127, 5),
    (148, 6),
    (391, 15),
    (452, 21);

-- Grouping from version 25 on (a small subset; drg = ms_drg).
CREATE TABLE lookup_msdrg (
    ms_drg int NOT NULL,
    drg int NOT NULL,
    mdc int NULL,
    PRIMARY KEY (ms_drg)
);

INSERT INTO lookup_msdrg (ms_drg, drg, mdc) VALUES
    (65, 65, 1),
    (190, 190, 4),
    (216, 216, 5),
    (291, 291, 5),
    (329, 329, 6),
    (795, 795, 15),
    (812, 812, 16),
    (862, 862, 21);

-- Hospitals (filled from the data by the summary rules and by Load Hospitals).
CREATE TABLE lookup_hospital (
    hospid varchar(12) NOT NULL,
    hospstco int NULL,
    name varchar(50) NULL,
    num_discharges int NULL,
    user_edited char(1) NULL,
    is_selected char(1) NULL,
    PRIMARY KEY (hospid)
);

-- Code sets used by the IQI risk adjustment (PRAAARD, PRPAN2P); empty.
CREATE TABLE icd9cm_codes (
    code varchar(10) NOT NULL,
    set_name varchar(20) NOT NULL,
    PRIMARY KEY (set_name, code)
);

-- Bits of discharge_main.comorb_flag1 set by the Derived Variables rule.
CREATE TABLE comorbidities (
    id smallint NOT NULL,
    name varchar(50) NOT NULL,
    discharge_var varchar(20) NOT NULL,
    mask int NOT NULL,
    visible char(1) NOT NULL,
    PRIMARY KEY (id)
);

INSERT INTO comorbidities (id, name, discharge_var, mask, visible) VALUES
    (1, 'Heart failure', 'comorb_flag1', 1, 'Y'),
    (2, 'Diabetes', 'comorb_flag1', 2, 'Y'),
    (3, 'Chronic lung disease', 'comorb_flag1', 4, 'Y');

-- =====================================================================================
-- Input variables (data load)
-- =====================================================================================
-- One row per QI variable: where the loader puts it and how it checks it.
CREATE TABLE dataset_columns (
    target_column varchar(50) NOT NULL,
    database_column varchar(30) NOT NULL,
    database_table varchar(30) NOT NULL,
    database_num smallint NULL,
    target_type varchar(10) NOT NULL,
    description varchar(100) NOT NULL,
    is_required char(1) NOT NULL,
    aprdrg_required char(1) NOT NULL,
    aprdrg_available char(1) NOT NULL,
    expect_leading_0 char(1) NOT NULL,
    paired_null_check varchar(50) NULL,
    min_val int NULL,
    max_val int NULL,
    warn_on_decimals char(1) NOT NULL,
    source varchar(10) NOT NULL,
    set_nulls_to_zero char(1) NOT NULL,
    min_string_length smallint NULL,
    max_string_length smallint NULL,
    int_bytes smallint NULL,
    sort_order int NOT NULL,
    warning_msg varchar(100) NULL,
    PRIMARY KEY (target_column)
);

INSERT INTO dataset_columns (target_column, database_column, database_table, database_num, target_type, description, is_required, aprdrg_required, aprdrg_available, expect_leading_0, paired_null_check, min_val, max_val, warn_on_decimals, source, set_nulls_to_zero, min_string_length, max_string_length, int_bytes, sort_order, warning_msg) VALUES
    ('Key', 'KEY_ID', 'discharge_main', NULL, 'STRING', 'Record key', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 20, NULL, 1, NULL),
    ('Hospital ID', 'hospid', 'discharge_main', NULL, 'STRING', 'Hospital identifier', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 12, NULL, 2, NULL),
    ('Age', 'age', 'discharge_main', NULL, 'INTEGER', 'Age in years at admission', 'N', 'Y', 'Y', 'N', NULL, 0, 124, 'Y', 'FILE', 'N', NULL, NULL, 1, 3, NULL),
    ('Age in Days', 'ageday', 'discharge_main', NULL, 'INTEGER', 'Age in days (under one year)', 'N', 'N', 'Y', 'N', NULL, 0, 365, 'Y', 'FILE', 'N', NULL, NULL, 2, 4, NULL),
    ('Sex', 'sex', 'discharge_main', NULL, 'ENUM', 'Sex', 'N', 'Y', 'Y', 'N', NULL, 0, 2, 'Y', 'FILE', 'Y', NULL, NULL, NULL, 5, NULL),
    ('Race', 'race', 'discharge_main', NULL, 'ENUM', 'Race / ethnicity', 'N', 'N', 'Y', 'N', NULL, 0, 6, 'Y', 'FILE', 'Y', NULL, NULL, NULL, 6, NULL),
    ('Primary Payer', 'payer', 'discharge_main', NULL, 'ENUM', 'Expected primary payer', 'N', 'N', 'Y', 'N', NULL, 0, 6, 'Y', 'FILE', 'Y', NULL, NULL, NULL, 7, NULL),
    ('Patient State/County Code', 'pstco', 'discharge_main', NULL, 'INTEGER', 'Patient state and county FIPS code', 'N', 'N', 'Y', 'N', NULL, 1000, 99999, 'Y', 'FILE', 'N', NULL, NULL, 4, 8, NULL),
    ('Admission Type', 'atype', 'discharge_main', NULL, 'ENUM', 'Admission type', 'N', 'N', 'Y', 'N', NULL, 0, 5, 'Y', 'FILE', 'Y', NULL, NULL, NULL, 9, NULL),
    ('Admission Source', 'asource', 'discharge_main', NULL, 'ENUM', 'Admission source', 'N', 'N', 'Y', 'N', NULL, 0, 5, 'Y', 'FILE', 'Y', NULL, NULL, NULL, 10, NULL),
    ('Point of Origin', 'point_of_origin', 'discharge_main', NULL, 'ENUM', 'Point of origin for admission', 'N', 'N', 'Y', 'N', NULL, 0, 9, 'Y', 'FILE', 'Y', NULL, NULL, NULL, 11, NULL),
    ('Discharge Disposition', 'disp', 'discharge_main', NULL, 'ENUM', 'Patient disposition at discharge', 'N', 'Y', 'Y', 'N', NULL, 0, 20, 'Y', 'FILE', 'Y', NULL, NULL, NULL, 12, NULL),
    ('Length of Stay', 'los', 'discharge_main', NULL, 'INTEGER', 'Length of stay in days', 'N', 'N', 'Y', 'N', NULL, 0, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 13, NULL),
    ('Discharge Year', 'year', 'discharge_main', NULL, 'INTEGER', 'Year of discharge', 'Y', 'Y', 'Y', 'N', NULL, 1990, 2099, 'Y', 'FILE', 'N', NULL, NULL, 2, 14, NULL),
    ('Discharge Quarter', 'dqtr', 'discharge_main', NULL, 'INTEGER', 'Quarter of discharge', 'Y', 'Y', 'Y', 'N', NULL, 1, 4, 'Y', 'FILE', 'N', NULL, NULL, 1, 15, NULL),
    ('Diagnosis Related Group', 'drg', 'discharge_main', NULL, 'INTEGER', 'DRG or MS-DRG', 'N', 'N', 'Y', 'N', NULL, 0, 999, 'Y', 'FILE', 'N', NULL, NULL, 2, 16, NULL),
    ('MS DRG', 'msdrg', 'discharge_main', NULL, 'INTEGER', 'MS-DRG (from DRG for version 25 and later)', 'N', 'N', 'Y', 'N', NULL, 0, 999, 'Y', 'CALCULATED', 'N', NULL, NULL, 2, 17, NULL),
    ('DRG Version', 'drgver', 'discharge_main', NULL, 'INTEGER', 'DRG grouper version', 'N', 'N', 'Y', 'N', NULL, 0, 99, 'Y', 'FILE', 'N', NULL, NULL, 1, 18, NULL),
    ('Major Diagnostic Category', 'mdc', 'discharge_main', NULL, 'INTEGER', 'Major diagnostic category', 'N', 'N', 'Y', 'N', NULL, 0, 25, 'Y', 'FILE', 'N', NULL, NULL, 1, 19, NULL),
    ('ICD VER', 'icdver', 'discharge_main', NULL, 'INTEGER', 'ICD version (from year and quarter)', 'N', 'N', 'Y', 'N', NULL, 0, 99, 'Y', 'CALCULATED', 'N', NULL, NULL, 1, 20, NULL),
    ('Birth Weight Grams', 'bwt', 'discharge_main', NULL, 'INTEGER', 'Birth weight in grams', 'N', 'N', 'Y', 'N', NULL, 0, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 21, NULL),
    ('Days on Mech Ventilator', 'dmv', 'discharge_main', NULL, 'INTEGER', 'Days on mechanical ventilator (APR-DRG grouper input)', 'N', 'N', 'Y', 'N', NULL, 0, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 21, NULL),
    ('APR-DRG', 'apr_drg', 'discharge_main', NULL, 'INTEGER', 'APR-DRG', 'N', 'N', 'N', 'N', NULL, 0, 999, 'Y', 'FILE', 'N', NULL, NULL, 2, 22, NULL),
    ('APR-DRG Severity of Illness', 'severity', 'discharge_main', NULL, 'INTEGER', 'APR-DRG severity of illness', 'N', 'N', 'N', 'N', NULL, 0, 4, 'Y', 'FILE', 'N', NULL, NULL, 1, 23, NULL),
    ('APR-DRG Risk of Mortality', 'riskmort', 'discharge_main', NULL, 'INTEGER', 'APR-DRG risk of mortality', 'N', 'N', 'N', 'N', NULL, 0, 4, 'Y', 'FILE', 'N', NULL, NULL, 1, 24, NULL),
    ('XPR-DRG Risk of Mortality', 'xriskmort', 'discharge_main', NULL, 'INTEGER', 'APR-DRG risk of mortality (POA)', 'N', 'N', 'N', 'N', NULL, 0, 4, 'Y', 'FILE', 'N', NULL, NULL, 1, 25, NULL),
    ('Patient ID', 'patient_id', 'discharge_patient_id', NULL, 'STRING', 'Patient identifier', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 20, NULL, 26, NULL),
    ('Principal Diagnosis', 'code', 'discharge_diagnoses', 1, 'STRING', 'Principal diagnosis', 'N', 'Y', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 27, NULL),
    ('Diagnosis Code 2', 'code', 'discharge_diagnoses', 2, 'STRING', 'Diagnosis 2', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 28, NULL),
    ('Diagnosis Code 3', 'code', 'discharge_diagnoses', 3, 'STRING', 'Diagnosis 3', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 29, NULL),
    ('Diagnosis Code 4', 'code', 'discharge_diagnoses', 4, 'STRING', 'Diagnosis 4', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 30, NULL),
    ('Diagnosis Code 5', 'code', 'discharge_diagnoses', 5, 'STRING', 'Diagnosis 5', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 31, NULL),
    ('Diagnosis Code 6', 'code', 'discharge_diagnoses', 6, 'STRING', 'Diagnosis 6', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 32, NULL),
    ('Diagnosis Code 7', 'code', 'discharge_diagnoses', 7, 'STRING', 'Diagnosis 7', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 33, NULL),
    ('Diagnosis Code 8', 'code', 'discharge_diagnoses', 8, 'STRING', 'Diagnosis 8', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 34, NULL),
    ('Diagnosis Code 9', 'code', 'discharge_diagnoses', 9, 'STRING', 'Diagnosis 9', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 35, NULL),
    ('Diagnosis Code 10', 'code', 'discharge_diagnoses', 10, 'STRING', 'Diagnosis 10', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 36, NULL),
    ('Present on Admission 1', 'poa', 'discharge_diagnoses', 1, 'STRING', 'Present on admission flag for diagnosis 1', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 1, NULL, 37, NULL),
    ('Present on Admission 2', 'poa', 'discharge_diagnoses', 2, 'STRING', 'Present on admission flag for diagnosis 2', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 1, NULL, 38, NULL),
    ('Present on Admission 3', 'poa', 'discharge_diagnoses', 3, 'STRING', 'Present on admission flag for diagnosis 3', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 1, NULL, 39, NULL),
    ('Present on Admission 4', 'poa', 'discharge_diagnoses', 4, 'STRING', 'Present on admission flag for diagnosis 4', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 1, NULL, 40, NULL),
    ('Present on Admission 5', 'poa', 'discharge_diagnoses', 5, 'STRING', 'Present on admission flag for diagnosis 5', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 1, NULL, 41, NULL),
    ('Present on Admission 6', 'poa', 'discharge_diagnoses', 6, 'STRING', 'Present on admission flag for diagnosis 6', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 1, NULL, 42, NULL),
    ('Present on Admission 7', 'poa', 'discharge_diagnoses', 7, 'STRING', 'Present on admission flag for diagnosis 7', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 1, NULL, 43, NULL),
    ('Present on Admission 8', 'poa', 'discharge_diagnoses', 8, 'STRING', 'Present on admission flag for diagnosis 8', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 1, NULL, 44, NULL),
    ('Present on Admission 9', 'poa', 'discharge_diagnoses', 9, 'STRING', 'Present on admission flag for diagnosis 9', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 1, NULL, 45, NULL),
    ('Present on Admission 10', 'poa', 'discharge_diagnoses', 10, 'STRING', 'Present on admission flag for diagnosis 10', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 1, 1, NULL, 46, NULL),
    ('Principal Procedure', 'code', 'discharge_procedures', 1, 'STRING', 'Principal procedure', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 47, NULL),
    ('Procedure Code 2', 'code', 'discharge_procedures', 2, 'STRING', 'Procedure 2', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 48, NULL),
    ('Procedure Code 3', 'code', 'discharge_procedures', 3, 'STRING', 'Procedure 3', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 49, NULL),
    ('Procedure Code 4', 'code', 'discharge_procedures', 4, 'STRING', 'Procedure 4', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 50, NULL),
    ('Procedure Code 5', 'code', 'discharge_procedures', 5, 'STRING', 'Procedure 5', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 51, NULL),
    ('Procedure Code 6', 'code', 'discharge_procedures', 6, 'STRING', 'Procedure 6', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 52, NULL),
    ('Procedure Code 7', 'code', 'discharge_procedures', 7, 'STRING', 'Procedure 7', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 53, NULL),
    ('Procedure Code 8', 'code', 'discharge_procedures', 8, 'STRING', 'Procedure 8', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 54, NULL),
    ('Procedure Code 9', 'code', 'discharge_procedures', 9, 'STRING', 'Procedure 9', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 55, NULL),
    ('Procedure Code 10', 'code', 'discharge_procedures', 10, 'STRING', 'Procedure 10', 'N', 'N', 'Y', 'N', NULL, NULL, NULL, 'N', 'FILE', 'N', 3, 7, NULL, 56, NULL),
    ('Procedure Day 1', 'prday', 'discharge_procedures', 1, 'INTEGER', 'Days from admission to procedure 1', 'N', 'N', 'Y', 'N', NULL, -999, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 57, NULL),
    ('Procedure Day 2', 'prday', 'discharge_procedures', 2, 'INTEGER', 'Days from admission to procedure 2', 'N', 'N', 'Y', 'N', NULL, -999, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 58, NULL),
    ('Procedure Day 3', 'prday', 'discharge_procedures', 3, 'INTEGER', 'Days from admission to procedure 3', 'N', 'N', 'Y', 'N', NULL, -999, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 59, NULL),
    ('Procedure Day 4', 'prday', 'discharge_procedures', 4, 'INTEGER', 'Days from admission to procedure 4', 'N', 'N', 'Y', 'N', NULL, -999, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 60, NULL),
    ('Procedure Day 5', 'prday', 'discharge_procedures', 5, 'INTEGER', 'Days from admission to procedure 5', 'N', 'N', 'Y', 'N', NULL, -999, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 61, NULL),
    ('Procedure Day 6', 'prday', 'discharge_procedures', 6, 'INTEGER', 'Days from admission to procedure 6', 'N', 'N', 'Y', 'N', NULL, -999, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 62, NULL),
    ('Procedure Day 7', 'prday', 'discharge_procedures', 7, 'INTEGER', 'Days from admission to procedure 7', 'N', 'N', 'Y', 'N', NULL, -999, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 63, NULL),
    ('Procedure Day 8', 'prday', 'discharge_procedures', 8, 'INTEGER', 'Days from admission to procedure 8', 'N', 'N', 'Y', 'N', NULL, -999, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 64, NULL),
    ('Procedure Day 9', 'prday', 'discharge_procedures', 9, 'INTEGER', 'Days from admission to procedure 9', 'N', 'N', 'Y', 'N', NULL, -999, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 65, NULL),
    ('Procedure Day 10', 'prday', 'discharge_procedures', 10, 'INTEGER', 'Days from admission to procedure 10', 'N', 'N', 'Y', 'N', NULL, -999, 9999, 'Y', 'FILE', 'N', NULL, NULL, 2, 66, NULL);

-- Codes of the ENUM variables (0 = missing, stored as 0).
CREATE TABLE dataset_values (
    target_column varchar(50) NOT NULL,
    id smallint NOT NULL,
    description varchar(100) NOT NULL,
    PRIMARY KEY (target_column, id)
);

INSERT INTO dataset_values (target_column, id, description) VALUES
    ('Sex', 0, 'Missing'),
    ('Sex', 1, 'Male'),
    ('Sex', 2, 'Female'),
    ('Race', 0, 'Missing'),
    ('Race', 1, 'White'),
    ('Race', 2, 'Black'),
    ('Race', 3, 'Hispanic'),
    ('Race', 4, 'Asian or Pacific Islander'),
    ('Race', 5, 'Native American'),
    ('Race', 6, 'Other'),
    ('Primary Payer', 0, 'Missing'),
    ('Primary Payer', 1, 'Medicare'),
    ('Primary Payer', 2, 'Medicaid'),
    ('Primary Payer', 3, 'Private insurance'),
    ('Primary Payer', 4, 'Self-pay'),
    ('Primary Payer', 5, 'No charge'),
    ('Primary Payer', 6, 'Other'),
    ('Admission Type', 0, 'Missing'),
    ('Admission Type', 1, 'Emergency'),
    ('Admission Type', 2, 'Urgent'),
    ('Admission Type', 3, 'Elective'),
    ('Admission Type', 4, 'Newborn'),
    ('Admission Type', 5, 'Trauma center'),
    ('Admission Source', 0, 'Missing'),
    ('Admission Source', 1, 'Emergency room'),
    ('Admission Source', 2, 'Another hospital'),
    ('Admission Source', 3, 'Another facility'),
    ('Admission Source', 4, 'Court or law enforcement'),
    ('Admission Source', 5, 'Routine, birth or other'),
    ('Point of Origin', 0, 'Missing'),
    ('Point of Origin', 1, 'Non-health care facility'),
    ('Point of Origin', 2, 'Clinic'),
    ('Point of Origin', 4, 'Transfer from a hospital'),
    ('Point of Origin', 5, 'Transfer from a nursing facility'),
    ('Point of Origin', 6, 'Transfer from another health care facility'),
    ('Point of Origin', 7, 'Emergency room'),
    ('Point of Origin', 9, 'Information not available'),
    ('Discharge Disposition', 0, 'Missing'),
    ('Discharge Disposition', 1, 'Routine'),
    ('Discharge Disposition', 2, 'Transfer to a short-term hospital'),
    ('Discharge Disposition', 5, 'Transfer to another type of facility'),
    ('Discharge Disposition', 6, 'Home health care'),
    ('Discharge Disposition', 7, 'Against medical advice'),
    ('Discharge Disposition', 20, 'Died');

-- Input column headings matched to QI variables automatically.
CREATE TABLE automatch_columns (
    column_heading varchar(100) NOT NULL,
    target_column varchar(50) NOT NULL,
    PRIMARY KEY (column_heading)
);

INSERT INTO automatch_columns (column_heading, target_column) VALUES
    ('KEY', 'Key'),
    ('HOSPID', 'Hospital ID'),
    ('AGE', 'Age'),
    ('AGEDAY', 'Age in Days'),
    ('SEX', 'Sex'),
    ('RACE', 'Race'),
    ('PAY1', 'Primary Payer'),
    ('PSTCO', 'Patient State/County Code'),
    ('ATYPE', 'Admission Type'),
    ('ASOURCE', 'Admission Source'),
    ('POINTOFORIGIN', 'Point of Origin'),
    ('DISP', 'Discharge Disposition'),
    ('LOS', 'Length of Stay'),
    ('YEAR', 'Discharge Year'),
    ('DQTR', 'Discharge Quarter'),
    ('DRG', 'Diagnosis Related Group'),
    ('DRGVER', 'DRG Version'),
    ('MDC', 'Major Diagnostic Category'),
    ('BWT', 'Birth Weight Grams'),
    ('PATID', 'Patient ID'),
    ('DX1', 'Principal Diagnosis'),
    ('PR1', 'Principal Procedure'),
    ('DX2', 'Diagnosis Code 2'),
    ('DX3', 'Diagnosis Code 3'),
    ('DX4', 'Diagnosis Code 4'),
    ('DX5', 'Diagnosis Code 5'),
    ('DX6', 'Diagnosis Code 6'),
    ('DX7', 'Diagnosis Code 7'),
    ('DX8', 'Diagnosis Code 8'),
    ('DX9', 'Diagnosis Code 9'),
    ('DX10', 'Diagnosis Code 10'),
    ('DXPOA1', 'Present on Admission 1'),
    ('DXPOA2', 'Present on Admission 2'),
    ('DXPOA3', 'Present on Admission 3'),
    ('DXPOA4', 'Present on Admission 4'),
    ('DXPOA5', 'Present on Admission 5'),
    ('DXPOA6', 'Present on Admission 6'),
    ('DXPOA7', 'Present on Admission 7'),
    ('DXPOA8', 'Present on Admission 8'),
    ('DXPOA9', 'Present on Admission 9'),
    ('DXPOA10', 'Present on Admission 10'),
    ('PR2', 'Procedure Code 2'),
    ('PR3', 'Procedure Code 3'),
    ('PR4', 'Procedure Code 4'),
    ('PR5', 'Procedure Code 5'),
    ('PR6', 'Procedure Code 6'),
    ('PR7', 'Procedure Code 7'),
    ('PR8', 'Procedure Code 8'),
    ('PR9', 'Procedure Code 9'),
    ('PR10', 'Procedure Code 10'),
    ('PRDAY1', 'Procedure Day 1'),
    ('PRDAY2', 'Procedure Day 2'),
    ('PRDAY3', 'Procedure Day 3'),
    ('PRDAY4', 'Procedure Day 4'),
    ('PRDAY5', 'Procedure Day 5'),
    ('PRDAY6', 'Procedure Day 6'),
    ('PRDAY7', 'Procedure Day 7'),
    ('PRDAY8', 'Procedure Day 8'),
    ('PRDAY9', 'Procedure Day 9'),
    ('PRDAY10', 'Procedure Day 10');

-- =====================================================================================
-- Data load work tables
-- =====================================================================================
-- Raw input rows; 200 columns = option Number of Columns in Stage Table.
CREATE TABLE stage (
    row_number int NOT NULL,
    col1 varchar(50) NULL,
    col2 varchar(50) NULL,
    col3 varchar(50) NULL,
    col4 varchar(50) NULL,
    col5 varchar(50) NULL,
    col6 varchar(50) NULL,
    col7 varchar(50) NULL,
    col8 varchar(50) NULL,
    col9 varchar(50) NULL,
    col10 varchar(50) NULL,
    col11 varchar(50) NULL,
    col12 varchar(50) NULL,
    col13 varchar(50) NULL,
    col14 varchar(50) NULL,
    col15 varchar(50) NULL,
    col16 varchar(50) NULL,
    col17 varchar(50) NULL,
    col18 varchar(50) NULL,
    col19 varchar(50) NULL,
    col20 varchar(50) NULL,
    col21 varchar(50) NULL,
    col22 varchar(50) NULL,
    col23 varchar(50) NULL,
    col24 varchar(50) NULL,
    col25 varchar(50) NULL,
    col26 varchar(50) NULL,
    col27 varchar(50) NULL,
    col28 varchar(50) NULL,
    col29 varchar(50) NULL,
    col30 varchar(50) NULL,
    col31 varchar(50) NULL,
    col32 varchar(50) NULL,
    col33 varchar(50) NULL,
    col34 varchar(50) NULL,
    col35 varchar(50) NULL,
    col36 varchar(50) NULL,
    col37 varchar(50) NULL,
    col38 varchar(50) NULL,
    col39 varchar(50) NULL,
    col40 varchar(50) NULL,
    col41 varchar(50) NULL,
    col42 varchar(50) NULL,
    col43 varchar(50) NULL,
    col44 varchar(50) NULL,
    col45 varchar(50) NULL,
    col46 varchar(50) NULL,
    col47 varchar(50) NULL,
    col48 varchar(50) NULL,
    col49 varchar(50) NULL,
    col50 varchar(50) NULL,
    col51 varchar(50) NULL,
    col52 varchar(50) NULL,
    col53 varchar(50) NULL,
    col54 varchar(50) NULL,
    col55 varchar(50) NULL,
    col56 varchar(50) NULL,
    col57 varchar(50) NULL,
    col58 varchar(50) NULL,
    col59 varchar(50) NULL,
    col60 varchar(50) NULL,
    col61 varchar(50) NULL,
    col62 varchar(50) NULL,
    col63 varchar(50) NULL,
    col64 varchar(50) NULL,
    col65 varchar(50) NULL,
    col66 varchar(50) NULL,
    col67 varchar(50) NULL,
    col68 varchar(50) NULL,
    col69 varchar(50) NULL,
    col70 varchar(50) NULL,
    col71 varchar(50) NULL,
    col72 varchar(50) NULL,
    col73 varchar(50) NULL,
    col74 varchar(50) NULL,
    col75 varchar(50) NULL,
    col76 varchar(50) NULL,
    col77 varchar(50) NULL,
    col78 varchar(50) NULL,
    col79 varchar(50) NULL,
    col80 varchar(50) NULL,
    col81 varchar(50) NULL,
    col82 varchar(50) NULL,
    col83 varchar(50) NULL,
    col84 varchar(50) NULL,
    col85 varchar(50) NULL,
    col86 varchar(50) NULL,
    col87 varchar(50) NULL,
    col88 varchar(50) NULL,
    col89 varchar(50) NULL,
    col90 varchar(50) NULL,
    col91 varchar(50) NULL,
    col92 varchar(50) NULL,
    col93 varchar(50) NULL,
    col94 varchar(50) NULL,
    col95 varchar(50) NULL,
    col96 varchar(50) NULL,
    col97 varchar(50) NULL,
    col98 varchar(50) NULL,
    col99 varchar(50) NULL,
    col100 varchar(50) NULL,
    col101 varchar(50) NULL,
    col102 varchar(50) NULL,
    col103 varchar(50) NULL,
    col104 varchar(50) NULL,
    col105 varchar(50) NULL,
    col106 varchar(50) NULL,
    col107 varchar(50) NULL,
    col108 varchar(50) NULL,
    col109 varchar(50) NULL,
    col110 varchar(50) NULL,
    col111 varchar(50) NULL,
    col112 varchar(50) NULL,
    col113 varchar(50) NULL,
    col114 varchar(50) NULL,
    col115 varchar(50) NULL,
    col116 varchar(50) NULL,
    col117 varchar(50) NULL,
    col118 varchar(50) NULL,
    col119 varchar(50) NULL,
    col120 varchar(50) NULL,
    col121 varchar(50) NULL,
    col122 varchar(50) NULL,
    col123 varchar(50) NULL,
    col124 varchar(50) NULL,
    col125 varchar(50) NULL,
    col126 varchar(50) NULL,
    col127 varchar(50) NULL,
    col128 varchar(50) NULL,
    col129 varchar(50) NULL,
    col130 varchar(50) NULL,
    col131 varchar(50) NULL,
    col132 varchar(50) NULL,
    col133 varchar(50) NULL,
    col134 varchar(50) NULL,
    col135 varchar(50) NULL,
    col136 varchar(50) NULL,
    col137 varchar(50) NULL,
    col138 varchar(50) NULL,
    col139 varchar(50) NULL,
    col140 varchar(50) NULL,
    col141 varchar(50) NULL,
    col142 varchar(50) NULL,
    col143 varchar(50) NULL,
    col144 varchar(50) NULL,
    col145 varchar(50) NULL,
    col146 varchar(50) NULL,
    col147 varchar(50) NULL,
    col148 varchar(50) NULL,
    col149 varchar(50) NULL,
    col150 varchar(50) NULL,
    col151 varchar(50) NULL,
    col152 varchar(50) NULL,
    col153 varchar(50) NULL,
    col154 varchar(50) NULL,
    col155 varchar(50) NULL,
    col156 varchar(50) NULL,
    col157 varchar(50) NULL,
    col158 varchar(50) NULL,
    col159 varchar(50) NULL,
    col160 varchar(50) NULL,
    col161 varchar(50) NULL,
    col162 varchar(50) NULL,
    col163 varchar(50) NULL,
    col164 varchar(50) NULL,
    col165 varchar(50) NULL,
    col166 varchar(50) NULL,
    col167 varchar(50) NULL,
    col168 varchar(50) NULL,
    col169 varchar(50) NULL,
    col170 varchar(50) NULL,
    col171 varchar(50) NULL,
    col172 varchar(50) NULL,
    col173 varchar(50) NULL,
    col174 varchar(50) NULL,
    col175 varchar(50) NULL,
    col176 varchar(50) NULL,
    col177 varchar(50) NULL,
    col178 varchar(50) NULL,
    col179 varchar(50) NULL,
    col180 varchar(50) NULL,
    col181 varchar(50) NULL,
    col182 varchar(50) NULL,
    col183 varchar(50) NULL,
    col184 varchar(50) NULL,
    col185 varchar(50) NULL,
    col186 varchar(50) NULL,
    col187 varchar(50) NULL,
    col188 varchar(50) NULL,
    col189 varchar(50) NULL,
    col190 varchar(50) NULL,
    col191 varchar(50) NULL,
    col192 varchar(50) NULL,
    col193 varchar(50) NULL,
    col194 varchar(50) NULL,
    col195 varchar(50) NULL,
    col196 varchar(50) NULL,
    col197 varchar(50) NULL,
    col198 varchar(50) NULL,
    col199 varchar(50) NULL,
    col200 varchar(50) NULL,
    PRIMARY KEY (row_number)
);

CREATE TABLE stage_columns (
    column_number smallint NOT NULL,
    column_heading varchar(100) NULL,
    target_column varchar(50) NULL,
    PRIMARY KEY (column_number)
);

CREATE TABLE stage_values (
    target_column varchar(50) NOT NULL,
    value varchar(100) NULL,
    num_occurrences int NULL,
    dataset_value_id smallint NULL
);

CREATE TABLE dataset_column_errors (
    target_column varchar(50) NULL,
    pass smallint NOT NULL,
    severity smallint NOT NULL,
    num_rows int NULL,
    message varchar(100) NULL
);

CREATE TABLE dataset_column_statistics (
    target_column varchar(50) NOT NULL,
    pass smallint NOT NULL,
    null_rows int NULL,
    percent_null float NULL,
    min_val int NULL,
    max_val int NULL,
    total_bad_rows int NULL
);

-- =====================================================================================
-- Discharges (loaded by bulk copy) and the flags the rules set
-- =====================================================================================
-- One row per discharge. Indicator flag columns <module><number> and <module><number>_pal
-- exist for every indicator the risk-adjustment classes can be asked for; the rules set
-- those of the indicators defined above.
CREATE TABLE discharge_main (
    row_number int NOT NULL,
    KEY_ID varchar(20) NULL,
    hospid varchar(12) NULL,
    age int NULL,
    ageday int NULL,
    sex int NULL,
    race int NULL,
    race_text varchar(20) NULL,
    payer int NULL,
    pstco int NULL,
    atype int NULL,
    asource int NULL,
    point_of_origin int NULL,
    disp int NULL,
    los int NULL,
    year int NULL,
    dqtr int NULL,
    drg int NULL,
    msdrg int NULL,
    drgver int NULL,
    mdc int NULL,
    icdver int NULL,
    bwt int NULL,
    dmv int NULL,
    apr_drg int NULL,
    severity int NULL,
    riskmort int NULL,
    xriskmort int NULL,
    mdrg varchar(4) NULL,
    no_poa bit NULL,
    age_cat tinyint NULL,
    area_key_id int NULL,
    agedaycat int NULL,
    bwhtcat int NULL,
    comorb_flag1 int NULL,
    comorb_flag2 int NULL,
    comorb_flag3 int NULL,
    has_medical_drg bit NULL,
    has_surgical_drg bit NULL,
    has_adult_drg bit NULL,
    has_or_proc bit NULL,
    has_pediatric_or_proc bit NULL,
    has_pediatric_medical_drg bit NULL,
    is_neonate bit NULL,
    is_newborn bit NULL,
    OR_Procedure_Count int NULL,
    Cardiac_Count int NULL,
    Cardiac_PDA int NULL,
    hpd1 int NULL,
    hpd6 int NULL,
    hpd10 int NULL,
    rachs_multiple int NULL,
    premature_mdx4d int NULL,
    strcabn int NULL,
    pdi1_risk_cat int NULL,
    pdi2_risk_cat int NULL,
    pdi8_risk_cat int NULL,
    pdi10_risk_cat int NULL,
    pdi11_risk_cat int NULL,
    pdi12_risk_cat int NULL,
    IQI8 bit NULL,
    IQI8_pal bit NULL,
    IQI9 bit NULL,
    IQI9_pal bit NULL,
    IQI11 bit NULL,
    IQI11_pal bit NULL,
    IQI12 bit NULL,
    IQI12_pal bit NULL,
    IQI13 bit NULL,
    IQI13_pal bit NULL,
    IQI14 bit NULL,
    IQI14_pal bit NULL,
    IQI15 bit NULL,
    IQI16 bit NULL,
    IQI17 bit NULL,
    IQI18 bit NULL,
    IQI19 bit NULL,
    IQI20 bit NULL,
    IQI26 bit NULL,
    IQI30 bit NULL,
    IQI111 bit NULL,
    IQI111_pal bit NULL,
    IQI112 bit NULL,
    IQI112_pal bit NULL,
    IQI113 bit NULL,
    IQI113_pal bit NULL,
    IQI114 bit NULL,
    IQI114_pal bit NULL,
    IQI171 bit NULL,
    IQI172 bit NULL,
    IQI173 bit NULL,
    IQI901 bit NULL,
    IQI901_pal bit NULL,
    IQI902 bit NULL,
    IQI902_pal bit NULL,
    NQI1 bit NULL,
    NQI1_pal bit NULL,
    NQI2 bit NULL,
    NQI2_pal bit NULL,
    NQI3 bit NULL,
    NQI3_pal bit NULL,
    PDI1 bit NULL,
    PDI1_pal bit NULL,
    PDI2 bit NULL,
    PDI2_pal bit NULL,
    PDI3 bit NULL,
    PDI3_pal bit NULL,
    PDI5 bit NULL,
    PDI5_pal bit NULL,
    PDI6 bit NULL,
    PDI6_pal bit NULL,
    PDI8 bit NULL,
    PDI8_pal bit NULL,
    PDI9 bit NULL,
    PDI9_pal bit NULL,
    PDI10 bit NULL,
    PDI10_pal bit NULL,
    PDI11 bit NULL,
    PDI11_pal bit NULL,
    PDI12 bit NULL,
    PDI12_pal bit NULL,
    PDI13 bit NULL,
    PDI13_pal bit NULL,
    PSI2 bit NULL,
    PSI2_pal bit NULL,
    PSI3 bit NULL,
    PSI3_pal bit NULL,
    PSI4 bit NULL,
    PSI4_pal bit NULL,
    PSI5 bit NULL,
    PSI5_pal bit NULL,
    PSI6 bit NULL,
    PSI6_pal bit NULL,
    PSI7 bit NULL,
    PSI7_pal bit NULL,
    PSI8 bit NULL,
    PSI8_pal bit NULL,
    PSI9 bit NULL,
    PSI9_pal bit NULL,
    PSI10 bit NULL,
    PSI10_pal bit NULL,
    PSI11 bit NULL,
    PSI11_pal bit NULL,
    PSI12 bit NULL,
    PSI12_pal bit NULL,
    PSI13 bit NULL,
    PSI13_pal bit NULL,
    PSI14 bit NULL,
    PSI14_pal bit NULL,
    PSI15 bit NULL,
    PSI15_pal bit NULL,
    PSI16 bit NULL,
    PSI16_pal bit NULL,
    PSI21 bit NULL,
    PSI42 bit NULL,
    PSI42_pal bit NULL,
    PSI43 bit NULL,
    PSI43_pal bit NULL,
    PSI44 bit NULL,
    PSI44_pal bit NULL,
    PSI45 bit NULL,
    PSI45_pal bit NULL,
    PSI46 bit NULL,
    PSI46_pal bit NULL,
    PRIMARY KEY (row_number)
);

CREATE TABLE discharge_patient_id (
    row_number int NOT NULL,
    patient_id varchar(20) NULL,
    PRIMARY KEY (row_number)
);

CREATE TABLE discharge_diagnoses (
    row_number int NOT NULL,
    num smallint NOT NULL,
    code varchar(10) NULL,
    poa varchar(1) NULL,
    PRIMARY KEY (row_number, num)
);

CREATE TABLE discharge_procedures (
    row_number int NOT NULL,
    num smallint NOT NULL,
    code varchar(10) NULL,
    prday int NULL,
    PRIMARY KEY (row_number, num)
);

-- Expected values per discharge and indicator, written by the risk adjustment.
CREATE TABLE discharge_expected (
    indicator_id tinyint NOT NULL,
    row_number int NOT NULL,
    wtd_num float NULL,
    rate float NULL,
    weight float NULL,
    wtd_num_wopoa float NULL,
    rate_wopoa float NULL,
    weight_wopoa float NULL
);

CREATE TABLE discharge_matching_sets (
    row_number int NOT NULL,
    set_name varchar(20) NOT NULL,
    is_primary char(1) NULL,
    poa char(1) NULL
);

-- Comorbidities per discharge (all secondary diagnoses).
CREATE TABLE ra_flags (
    row_number int NOT NULL,
    CHF bit NULL,
    NEURO bit NULL,
    CHRNLUNG bit NULL,
    HYPOTHY bit NULL,
    RENLFAIL bit NULL,
    OBESE bit NULL,
    ANEMDEF bit NULL,
    DM bit NULL,
    DMCX bit NULL,
    AIDS bit NULL,
    WGHTLOSS bit NULL,
    DRUG bit NULL,
    PSYCH bit NULL,
    DEPRESS bit NULL,
    PULMCIRC bit NULL,
    PERIVASC bit NULL,
    PARA bit NULL,
    LIVER bit NULL,
    METS bit NULL,
    LYMPH bit NULL,
    ALCOHOL bit NULL,
    TUMOR bit NULL,
    VALVE bit NULL,
    ARTH bit NULL,
    BLDLOSS bit NULL,
    HTN_C bit NULL,
    PRIMARY KEY (row_number)
);

-- Comorbidities per discharge (secondary diagnoses present on admission only).
CREATE TABLE ra_xflags (
    row_number int NOT NULL,
    CHF bit NULL,
    NEURO bit NULL,
    CHRNLUNG bit NULL,
    HYPOTHY bit NULL,
    RENLFAIL bit NULL,
    OBESE bit NULL,
    ANEMDEF bit NULL,
    DM bit NULL,
    DMCX bit NULL,
    AIDS bit NULL,
    WGHTLOSS bit NULL,
    DRUG bit NULL,
    PSYCH bit NULL,
    DEPRESS bit NULL,
    PULMCIRC bit NULL,
    PERIVASC bit NULL,
    PARA bit NULL,
    LIVER bit NULL,
    METS bit NULL,
    LYMPH bit NULL,
    ALCOHOL bit NULL,
    TUMOR bit NULL,
    VALVE bit NULL,
    ARTH bit NULL,
    BLDLOSS bit NULL,
    HTN_C bit NULL,
    PRIMARY KEY (row_number)
);

CREATE TABLE sample_discharges (
    row_number int NOT NULL,
    sample_id int NULL,
    PRIMARY KEY (row_number)
);

-- =====================================================================================
-- Summaries (area ones filled by the Summaries rules, after risk adjustment)
-- =====================================================================================
CREATE TABLE sum_discharge_temp (
    row_number int NULL
);

CREATE TABLE sum_discharge_temp_2 (
    row_number int NULL
);

-- One row per patient county, age category, sex, race, year and quarter (id = lowest row_number).
CREATE TABLE sum_area_keys (
    id int NOT NULL,
    pstco int NULL,
    age_cat int NULL,
    sex int NULL,
    race int NULL,
    race_text varchar(20) NULL,
    year int NULL,
    dqtr int NULL,
    num_rows int NULL,
    PRIMARY KEY (id)
);

CREATE TABLE sum_area_numerator (
    stratifier_key_id int NOT NULL,
    indicator_id tinyint NOT NULL,
    numerator float NULL,
    PRIMARY KEY (stratifier_key_id, indicator_id)
);

CREATE TABLE sum_area_w_denominator (
    stratifier_key_id int NOT NULL,
    indicator_id tinyint NOT NULL,
    numerator float NULL,
    denominator float NULL,
    expected_numerator float NULL,
    expected_dse float NULL,
    PRIMARY KEY (stratifier_key_id, indicator_id)
);

-- Provider summaries: emptied by each data load; the provider report reads discharge_main and
-- discharge_expected itself, so no rule fills them.
CREATE TABLE sum_provider_keys (
    id int NOT NULL,
    hospid varchar(12) NULL,
    num_rows int NULL,
    PRIMARY KEY (id)
);

CREATE TABLE sum_provider_numerator (
    stratifier_key_id int NOT NULL,
    indicator_id tinyint NOT NULL,
    numerator float NULL,
    PRIMARY KEY (stratifier_key_id, indicator_id)
);

-- Named by indicators.summary_table of the provider indicators (with POA rates).
CREATE TABLE sum_provider_w_denominator (
    stratifier_key_id int NOT NULL,
    indicator_id tinyint NOT NULL,
    numerator float NULL,
    denominator float NULL,
    expected_numerator float NULL,
    expected_dse float NULL,
    PRIMARY KEY (stratifier_key_id, indicator_id)
);

-- Summary table name used for mcmc indicators when POA rate calculation is off.
CREATE TABLE sum_provider_w_denom_wopoa (
    stratifier_key_id int NOT NULL,
    indicator_id tinyint NOT NULL,
    numerator float NULL,
    denominator float NULL,
    expected_numerator float NULL,
    expected_dse float NULL,
    PRIMARY KEY (stratifier_key_id, indicator_id)
);

-- =====================================================================================
-- Reports
-- =====================================================================================
CREATE TABLE report_list (
    id int NOT NULL,
    name varchar(100) NULL,
    target varchar(30) NOT NULL,
    num_strats smallint NOT NULL,
    strats varchar(300) NOT NULL,
    date_generated datetime NOT NULL,
    has_observed_rates char(1) NOT NULL,
    has_expected_rates char(1) NOT NULL,
    has_risk_adj_rates char(1) NOT NULL,
    has_smoothed_rates char(1) NOT NULL,
    has_conf_interval char(1) NOT NULL,
    has_cell_suppression char(1) NOT NULL,
    rates_per int NOT NULL,
    supression_size smallint NOT NULL,
    population_date smallint NULL,
    indicators_as_columns char(1) NOT NULL,
    show_indicator_names char(1) NOT NULL,
    has_oe_ratio char(1) NOT NULL,
    has_pop_rates char(1) NOT NULL,
    strat_1_name varchar(50) NULL,
    strat_2_name varchar(50) NULL,
    strat_3_name varchar(50) NULL,
    strat_4_name varchar(50) NULL,
    strat_5_name varchar(50) NULL,
    strat_6_name varchar(50) NULL,
    strat_7_name varchar(50) NULL,
    strat_8_name varchar(50) NULL,
    strat_9_name varchar(50) NULL,
    strat_10_name varchar(50) NULL,
    source_data_filename varchar(200) NULL,
    loaded_from varchar(10) NULL,
    PRIMARY KEY (id)
);

-- Report rows; sort_order (display order) is numbered by the database on insert.
CREATE TABLE report_data (
    sort_order int IDENTITY(1,1) NOT NULL,
    report_id int NOT NULL,
    module varchar(3) NULL,
    indicator_number smallint NULL,
    parent_indicator smallint NULL,
    composite_id int NULL,
    is_total_row char(1) NULL,
    strat1 varchar(100) NULL,
    strat2 varchar(100) NULL,
    strat3 varchar(100) NULL,
    strat4 varchar(100) NULL,
    strat5 varchar(100) NULL,
    strat6 varchar(100) NULL,
    strat7 varchar(100) NULL,
    strat8 varchar(100) NULL,
    strat9 varchar(100) NULL,
    strat10 varchar(100) NULL,
    observed_numerator float NULL,
    observed_denominator float NULL,
    expected_numerator float NULL,
    expected_dse float NULL,
    pcount float NULL,
    observed_rate float NULL,
    expected_rate float NULL,
    risk_adjusted_rate float NULL,
    smoothed_rate float NULL,
    oe_ratio float NULL,
    pop_rate float NULL,
    signal float NULL,
    observed_se float NULL,
    expected_se float NULL,
    observed_ci_low float NULL,
    observed_ci_high float NULL,
    risk_adj_ci_low float NULL,
    risk_adj_ci_high float NULL
);

-- Report with one column set per Area indicator (colname_...).
CREATE TABLE report_data_Area (
    sort_order int IDENTITY(1,1) NOT NULL,
    report_id int NOT NULL,
    is_total_row char(1) NULL,
    strat1 varchar(100) NULL,
    strat2 varchar(100) NULL,
    strat3 varchar(100) NULL,
    strat4 varchar(100) NULL,
    strat5 varchar(100) NULL,
    strat6 varchar(100) NULL,
    strat7 varchar(100) NULL,
    strat8 varchar(100) NULL,
    strat9 varchar(100) NULL,
    strat10 varchar(100) NULL,
    PSI21_observed_numerator float NULL,
    PSI21_observed_denominator float NULL,
    PSI21_observed_rate float NULL,
    PSI21_observed_ci_low float NULL,
    PSI21_observed_ci_high float NULL,
    PSI21_oe_ratio float NULL,
    PSI21_pop_rate float NULL,
    PSI21_expected_rate float NULL,
    PSI21_risk_adjusted_rate float NULL,
    PSI21_smoothed_rate float NULL,
    PSI21_risk_adj_ci_low float NULL,
    PSI21_risk_adj_ci_high float NULL,
    IQI26_observed_numerator float NULL,
    IQI26_observed_denominator float NULL,
    IQI26_observed_rate float NULL,
    IQI26_observed_ci_low float NULL,
    IQI26_observed_ci_high float NULL,
    IQI26_oe_ratio float NULL,
    IQI26_pop_rate float NULL,
    IQI26_expected_rate float NULL,
    IQI26_risk_adjusted_rate float NULL,
    IQI26_smoothed_rate float NULL,
    IQI26_risk_adj_ci_low float NULL,
    IQI26_risk_adj_ci_high float NULL
);

-- Report with one column set per Provider indicator (colname_...) and the composites.
CREATE TABLE report_data_Provider (
    sort_order int IDENTITY(1,1) NOT NULL,
    report_id int NOT NULL,
    is_total_row char(1) NULL,
    strat1 varchar(100) NULL,
    strat2 varchar(100) NULL,
    strat3 varchar(100) NULL,
    strat4 varchar(100) NULL,
    strat5 varchar(100) NULL,
    strat6 varchar(100) NULL,
    strat7 varchar(100) NULL,
    strat8 varchar(100) NULL,
    strat9 varchar(100) NULL,
    strat10 varchar(100) NULL,
    Composite1 float NULL,
    Composite2 float NULL,
    Composite3 float NULL,
    Composite4 float NULL,
    IQI30_observed_numerator float NULL,
    IQI30_observed_denominator float NULL,
    IQI30_observed_rate float NULL,
    IQI30_observed_ci_low float NULL,
    IQI30_observed_ci_high float NULL,
    IQI30_oe_ratio float NULL,
    IQI30_pop_rate float NULL,
    IQI30_expected_rate float NULL,
    IQI30_risk_adjusted_rate float NULL,
    IQI30_smoothed_rate float NULL,
    IQI30_risk_adj_ci_low float NULL,
    IQI30_risk_adj_ci_high float NULL,
    PSI9_observed_numerator float NULL,
    PSI9_observed_denominator float NULL,
    PSI9_observed_rate float NULL,
    PSI9_observed_ci_low float NULL,
    PSI9_observed_ci_high float NULL,
    PSI9_oe_ratio float NULL,
    PSI9_pop_rate float NULL,
    PSI9_expected_rate float NULL,
    PSI9_risk_adjusted_rate float NULL,
    PSI9_smoothed_rate float NULL,
    PSI9_risk_adj_ci_low float NULL,
    PSI9_risk_adj_ci_high float NULL,
    PDI3_observed_numerator float NULL,
    PDI3_observed_denominator float NULL,
    PDI3_observed_rate float NULL,
    PDI3_observed_ci_low float NULL,
    PDI3_observed_ci_high float NULL,
    PDI3_oe_ratio float NULL,
    PDI3_pop_rate float NULL,
    PDI3_expected_rate float NULL,
    PDI3_risk_adjusted_rate float NULL,
    PDI3_smoothed_rate float NULL,
    PDI3_risk_adj_ci_low float NULL,
    PDI3_risk_adj_ci_high float NULL,
    NQI1_observed_numerator float NULL,
    NQI1_observed_denominator float NULL,
    NQI1_observed_rate float NULL,
    NQI1_observed_ci_low float NULL,
    NQI1_observed_ci_high float NULL,
    NQI1_oe_ratio float NULL,
    NQI1_pop_rate float NULL,
    NQI1_expected_rate float NULL,
    NQI1_risk_adjusted_rate float NULL,
    NQI1_smoothed_rate float NULL,
    NQI1_risk_adj_ci_low float NULL,
    NQI1_risk_adj_ci_high float NULL
);

-- =====================================================================================
-- Area report work tables
-- =====================================================================================
CREATE TABLE area_report_control (
    stco int NOT NULL,
    fips_state int NULL,
    ma_1999 int NULL,
    ma_2003 int NULL
);

CREATE TABLE area_county_counts (
    stco int NOT NULL,
    min_age_cat int NULL,
    max_age_cat int NULL,
    num_discharges int NULL,
    unused_reason varchar(30) NULL
);

CREATE TABLE area_population_temp (
    discharge_year int NULL,
    pop_year int NULL,
    pop float NULL,
    stco int NULL,
    age_cat int NULL,
    sex int NULL,
    race int NULL,
    pcount float NULL,
    expected_rate float NULL,
    expected_dse float NULL
);

CREATE TABLE area_stratified_populations (
    report_id int NOT NULL,
    strat1 varchar(100) NULL,
    strat2 varchar(100) NULL,
    strat3 varchar(100) NULL,
    strat4 varchar(100) NULL,
    strat5 varchar(100) NULL,
    strat6 varchar(100) NULL,
    strat7 varchar(100) NULL,
    strat8 varchar(100) NULL,
    strat9 varchar(100) NULL,
    strat10 varchar(100) NULL,
    population float NULL,
    expected_numerator float NULL,
    expected_dse float NULL,
    pcount float NULL
);

CREATE TABLE area_stratified_discharges (
    report_id int NOT NULL,
    strat1 varchar(100) NULL,
    strat2 varchar(100) NULL,
    strat3 varchar(100) NULL,
    strat4 varchar(100) NULL,
    strat5 varchar(100) NULL,
    strat6 varchar(100) NULL,
    strat7 varchar(100) NULL,
    strat8 varchar(100) NULL,
    strat9 varchar(100) NULL,
    strat10 varchar(100) NULL,
    observed_numerator float NULL,
    observed_denominator float NULL,
    expected_numerator float NULL,
    expected_dse float NULL
);

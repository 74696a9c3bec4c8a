-- The program's database: the tables and columns that the joined code reads and writes.
-- Loaded by db/start.sh into the database named in config.cfg.

create table users (
  id int unsigned not null auto_increment primary key,
  name varchar(64) not null,
  roles varchar(255) not null default '',
  developer tinyint(1) not null default 0
);

create table history (
  id int unsigned not null auto_increment primary key,
  obj_id int unsigned not null default 0,
  obj_type int unsigned not null default 0,
  obj_value text,
  ref_value int not null default 0,
  user_id int unsigned not null default 0,
  date datetime,
  key (obj_type, obj_id)
);

create table clients (
  id int unsigned not null auto_increment primary key,
  firstName varchar(64), lastName varchar(64), midName varchar(64),
  d_referral date, d_contact date, d_admission date, d_sof date, d_discharge date, d_birth date,
  real_birthday tinyint(1) not null default 1,
  address varchar(128), city varchar(64), room varchar(32), state varchar(16), zip varchar(16),
  phone1 varchar(32), phone2 varchar(32), phoneext1 varchar(16), phoneext2 varchar(16),
  county int unsigned, sex int unsigned, marital int unsigned, race int unsigned, culture int unsigned,
  language varchar(255), doctor int unsigned, nurse int unsigned, nurse1 int unsigned, pharmacy int unsigned,
  ssn varchar(11), medicaid varchar(32) not null default '', medicare varchar(32),
  medicaidA tinyint(1) not null default 0, medicaidB tinyint(1) not null default 0,
  medicaidC tinyint(1) not null default 0, medicaidD tinyint(1) not null default 0,
  privInsurance varchar(128), indigent tinyint(1) not null default 0, privpay tinyint(1) not null default 0,
  casemanager int unsigned, hospital1 int unsigned, hospital2 int unsigned,
  emname1 varchar(128), emphone1h varchar(32), emphone1w varchar(32), emphoneext1h varchar(16), emphoneext1w varchar(16), emrel1 varchar(64),
  emname2 varchar(128), emphone2h varchar(32), emphone2w varchar(32), emphoneext2h varchar(16), emphoneext2w varchar(16), emrel2 varchar(64),
  allergies text, advDir tinyint(1) not null default 0, livWill tinyint(1) not null default 0, admission text,
  r_address varchar(128), r_city varchar(64), r_room varchar(32), r_state varchar(16), r_zip varchar(16), r_county int unsigned,
  mapaddress varchar(255) not null default '',
  group_1 tinyint(1) not null default 0,
  codes varchar(255), specmark int unsigned
);

create table client_filters (
  id int unsigned not null auto_increment primary key,
  userId int unsigned not null, name varchar(16), program varchar(255)
);

create table client_notes (
  id int unsigned not null auto_increment primary key,
  uid int unsigned not null default 0, client int unsigned not null, date datetime, text text
);

create table client_tbtest (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, date date, xray tinyint(1) not null default 0, result int unsigned not null default 0
);

create table client_emroom (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, date date, hospital varchar(128), notes text
);

create table client_enroll (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, value int unsigned not null, date date, dateto date
);

create table client_programs (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, program int unsigned not null, date date, dateto date
);

create table client_diagnosis (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, icd10 text, date date, dateto date
);

create table client_diagnosis_entry (
  id int unsigned not null auto_increment primary key,
  owner int unsigned not null, code varchar(16), billing tinyint(1) not null default 0, sort int not null default 0
);

create table client_medprofile (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, date date, dateto date
);

create table client_medprofile_entry (
  id int unsigned not null auto_increment primary key,
  owner int unsigned not null, name varchar(128), dose varchar(64), route varchar(64), comment varchar(255),
  control tinyint(1) not null default 0
);

create table medication (id int unsigned not null auto_increment primary key, name varchar(128));
create table drugdose (id int unsigned not null auto_increment primary key, name varchar(64));
create table frequency (id int unsigned not null auto_increment primary key, name varchar(64));

create table client_ccp (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, date date, dateto date, smi varchar(255), symp varchar(255)
);

create table client_ccp_records (
  id int unsigned not null auto_increment primary key,
  owner int unsigned not null, code varchar(32) not null, value text
);

create table client_schedule (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, date date, dateto date
);

create table client_schedule_lines (
  id int unsigned not null auto_increment primary key,
  owner int unsigned not null, sort int not null default 0, totallen int unsigned not null default 0,
  monthlimit int unsigned not null default 0, start datetime, weekplan varchar(7), employee int unsigned not null default 0,
  code varchar(8)
);

create table county (id int unsigned not null auto_increment primary key, name varchar(64));
create table marital (id int unsigned not null auto_increment primary key, name varchar(64));
create table hospital (id int unsigned not null auto_increment primary key, name varchar(128));
create table cultures (id int unsigned not null auto_increment primary key, name varchar(64));
create table races (id int unsigned not null auto_increment primary key, name varchar(64), q varchar(16));
create table spec_marks (id int unsigned not null auto_increment primary key, name varchar(64));

create table cancel_reasons (
  id int unsigned not null auto_increment primary key,
  code varchar(16), name varchar(128), mcode int not null default 0
);

create table doctors (
  id int unsigned not null auto_increment primary key,
  name varchar(128), phone varchar(32), fax varchar(32), phoneext varchar(16), faxext varchar(16), upin varchar(32), address varchar(255)
);

create table nurse (
  id int unsigned not null auto_increment primary key,
  name varchar(128), userId int unsigned not null default 0
);

create table pharmacy (
  id int unsigned not null auto_increment primary key,
  name varchar(128), phone varchar(32), fax varchar(32), phoneext varchar(16), faxext varchar(16)
);

create table icd9 (code varchar(16) not null primary key, description varchar(255));

create table case_managers (
  id int unsigned not null auto_increment primary key,
  name varchar(128), phone varchar(32), fax varchar(32), email varchar(128)
);

create table medicaid_providers (
  id int unsigned not null auto_increment primary key,
  alias varchar(32), provider_id varchar(32), name varchar(128), city varchar(64), type int not null default 0
);

create table personal__trainings (
  id int unsigned not null auto_increment primary key,
  employee int unsigned not null, date date, title varchar(128), initial tinyint(1) not null default 0, changed tinyint(1) not null default 0
);

create table personal__dep_application (
  id int unsigned not null auto_increment primary key,
  employee int unsigned not null, department int unsigned not null, training_date date, training int unsigned,
  changed tinyint(1) not null default 0
);

create table outbox (
  id int unsigned not null auto_increment primary key,
  destination varchar(32) not null, type varchar(64) not null, data text, created datetime
);

create table employees (
  id int unsigned not null auto_increment primary key,
  ssn varchar(11), firstname varchar(64), lastname varchar(64), mapaddress varchar(255),
  selrabex_visit tinyint(1) not null default 0, supervisory_visit tinyint(1) not null default 0, admin tinyint(1) not null default 0
);

create table personal__employees (
  id int unsigned not null auto_increment primary key,
  ssn varchar(11), comment text, firstname varchar(64), lastname varchar(64), midname varchar(64),
  address varchar(128), room varchar(16), city varchar(64), state varchar(2), zip varchar(10),
  phone1 varchar(20), phone2 varchar(20), phoneext1 varchar(8), phoneext2 varchar(8), birthday date,
  county int unsigned, sex varchar(1), marital int unsigned, race int unsigned, privInsurance varchar(64),
  privPay tinyint(1) not null default 0, indigent tinyint(1) not null default 0, language varchar(64), culture int unsigned,
  EmName1 varchar(64), EmName2 varchar(64), EmPhone1H varchar(20), EmPhone1W varchar(20), EmPhone2H varchar(20),
  EmPhone2W varchar(20), EmRel1 varchar(32), EmRel2 varchar(32), EmPhoneExt1H varchar(8), EmPhoneExt1W varchar(8),
  EmPhoneExt2H varchar(8), EmPhoneExt2W varchar(8), EmEmail1 varchar(64), EmEmail2 varchar(64), Email varchar(64),
  app_changed datetime
);

alter table personal__dep_application add column date date;

create table personal__dep_enroll (
  id int unsigned not null auto_increment primary key,
  employee int unsigned not null, department int unsigned not null, date date, dateto date, daterecord datetime
);

create table personal__languages (id int unsigned not null auto_increment primary key, name varchar(64));

create table employee_expired_format (
  id int unsigned not null auto_increment primary key,
  title varchar(64), has_value tinyint(1) not null default 0, has_expire tinyint(1) not null default 0,
  expire_period int unsigned not null default 0
);

create table employee_expired_values (
  id int unsigned not null auto_increment primary key,
  type int unsigned not null, employee int unsigned not null, date date, value varchar(128), expired date,
  userrecord int unsigned
);

create table personal__chart_types (
  id int unsigned not null auto_increment primary key,
  title varchar(128), text_value tinyint(1) not null default 0, expire_date tinyint(1) not null default 0,
  expire_period int unsigned not null default 0, optional tinyint(1) not null default 0,
  reminder tinyint(1) not null default 0, sort int not null default 0
);

create table personal__chart_items (
  id int unsigned not null auto_increment primary key,
  type int unsigned not null, employee int unsigned not null, date date, value varchar(128), expired date,
  required int not null default 0, userrecord int unsigned
);

create table employee_pictures (employee int unsigned not null primary key, picture mediumblob);
create table billing__refferals (id int unsigned not null auto_increment primary key, name varchar(128));
create table billing__screeningforms (
  id int unsigned not null auto_increment primary key,
  lastname varchar(64), firstname varchar(64), ssn varchar(11), refferal int unsigned, username varchar(64)
);

-- Notice letters (Letter.cs, MIF.cs, CCNF.cs) and the stock comments (DataModel.Comment).
create table letters (
  id int unsigned not null auto_increment primary key,
  date date, type int unsigned not null default 0, client int unsigned not null default 0, key (client)
);
create table mif (
  id int unsigned not null auto_increment primary key,
  letter int unsigned, date date, client int unsigned, member varchar(128), medicaid varchar(32), cmname varchar(128),
  type int unsigned, serviceType int, direction int, resp int, c_checks varchar(32), provider varchar(128),
  c_date date, d_date date, c_text text, d_text text, comment text, key (letter)
);
create table ccnf (
  id int unsigned not null auto_increment primary key,
  letter int unsigned, date date, client int unsigned, type int unsigned, version int not null default 0,
  c_checks varchar(32), c_date date, d_date date, comment text, e_text text, d_text text, data blob, key (letter)
);
create table comments (
  id int unsigned not null auto_increment primary key,
  type int not null default 0, name varchar(255)
);

-- Client documents (RegDoc): a package is a type whose member types name it in package; a
-- document of a type holds its received date and its dated fields (packed in data).
create table regdoc_types (
  id int unsigned not null auto_increment primary key,
  code varchar(32) not null, title varchar(128), subgroup int not null default 0, package int unsigned, sort int not null default 0
);
create table regdoc_fields (
  id int unsigned not null auto_increment primary key,
  type varchar(32) not null, name varchar(64) not null, title varchar(128), fieldtype varchar(16) not null default 'date',
  required tinyint(1) not null default 0, sort int not null default 0
);
create table regdoc_pages (
  id int unsigned not null auto_increment primary key,
  type varchar(32) not null, page int not null default 0, title varchar(128)
);
create table regdoc_mappings (
  id int unsigned not null auto_increment primary key,
  type varchar(32) not null, page int not null default 0, field varchar(64) not null
);
create table regdoc_documents (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, type int unsigned not null, received date, data blob, key (client)
);

-- Progress notes of a client (ProgressNote.cs).
create table progress_notes (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, date date, note text,
  f_health tinyint(1) not null default 0, f_behavior tinyint(1) not null default 0, f_social tinyint(1) not null default 0,
  f_nutrition tinyint(1) not null default 0, f_other tinyint(1) not null default 0,
  v_center tinyint(1) not null default 0, v_home tinyint(1) not null default 0, v_phone tinyint(1) not null default 0,
  key (client)
);

-- reports: the case manager phone extension printed on the client information sheet
alter table case_managers add column phoneext varchar(16);

-- reports: what was printed, by whom and when (PrintRecord)
create table print_records (
  id int unsigned not null auto_increment primary key,
  type varchar(32), printId int unsigned, printCode varchar(64), userId int unsigned, date timestamp not null default current_timestamp
);

-- reports: the providers report prints the address, the old alias, the phones and the faxes (comma-separated)
alter table medicaid_providers add column address varchar(255), add column old_alias varchar(32), add column phones varchar(128), add column faxes varchar(128);

create table selrabex_visits (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null default 0, employee int unsigned, date date,
  step int unsigned, start datetime, len int unsigned not null default 0,
  status int unsigned not null default 0, warning tinyint(1) not null default 0,
  billingrate float not null default 0, letter int unsigned, creason int unsigned,
  key (date)
);

create table rn_visits (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null default 0, employee int unsigned, date date,
  step int unsigned, start datetime, len int unsigned not null default 0, spec_step int unsigned not null default 0,
  status int unsigned not null default 0, adm int unsigned not null default 0, warning tinyint(1) not null default 0,
  letter int unsigned, creason int unsigned, comment text,
  key (date)
);

create table emp_visits (
  id int unsigned not null auto_increment primary key,
  employee int unsigned, date date, step int unsigned, start datetime, len int unsigned not null default 0,
  status int unsigned not null default 0, warning tinyint(1) not null default 0
);

create table visits_custom (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, date date, userId int unsigned not null default 0
);

create table secured_docs (
  id int unsigned not null auto_increment primary key,
  medicaid varchar(32) not null default '', kind varchar(64) not null default '', title varchar(255),
  received datetime, rnvisit int unsigned, text text
);

create table sv_visits (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, date date, userrecord int unsigned not null default 0, daterecord datetime, nurse int unsigned,
  vital1 varchar(16), vital2 varchar(16), vital3 varchar(16), vital4 varchar(16), vital5 varchar(16), vital6 varchar(16), vital7 varchar(16),
  general int unsigned not null default 0, activityLevel int unsigned not null default 0, assistanceNeeded int unsigned not null default 0,
  datePCP date, dateSV date, comments text, signature mediumtext, signDate varchar(16)
);

create table sv_visits_d (
  id int unsigned not null auto_increment primary key,
  visit int unsigned not null, member varchar(32) not null, value int unsigned not null default 0
);

create table sv_visits_s (
  id int unsigned not null auto_increment primary key,
  visit int unsigned not null, member varchar(32) not null, value text
);

create table report_notes (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, date date, dateto date, text text
);

-- billing: the invoices of PCS visits (SYRETIA.CALSAVIA.SELRABEXClaim, DBInvoice), their visits
-- and the TCNs of their claims
create table selrabex_invoices (
  id int unsigned not null auto_increment primary key,
  date datetime, medicaid varchar(32), provider varchar(32), program varchar(32),
  units int unsigned not null default 0, rate float not null default 0, amount float not null default 0, key (date)
);
create table selrabex_invoice_visits (
  invoice int unsigned not null, visit int unsigned not null, key (invoice)
);
create table selrabex_invoice_tcn (
  invoice int unsigned not null, tcn varchar(32) not null, key (invoice)
);

create table member_versions (
  id int unsigned not null auto_increment primary key,
  client int unsigned not null, year int unsigned not null, code varchar(16) not null, date date, text varchar(255)
);
